using System;
using System.Text;
using FcXpam_0;

namespace Example
{
	//############################################################################################
	/// <summary>
	/// FcXpam_0 の使用例.
	///   Example.exe server tcp PORT
	///   Example.exe server ipc NAME [app]
	///   Example.exe client URL CMD TEXT    (URL: tcp://HOST:PORT/Xpam_0 または ipc://NAME/Xpam_0)
	/// </summary>
	static class Program
	{
		//============================================================================================
		static int Main(string[] args) {
			// Server reads args[2] for the port or name, so at least three arguments are required;
			// args[3] is optional.
			if (args.Length >= 3 && args[0] == "server") {
				return Server(args);
			}
			if (args.Length == 4 && args[0] == "client") {
				// CMD must be a decimal integer, since int.Parse throws on anything else.
				return Client(args[1], int.Parse(args[2]), args[3]);
			}
			Console.WriteLine("使い方: server tcp PORT | server ipc NAME [app] | client URL CMD TEXT");
			return 1;
		}		//Int32 Main(string[] args) --

		//============================================================================================
		/// <summary>
		/// サーバーとして "Xpam_0" を公開し、Enter が押されるまで待つ.
		/// </summary>
		static int Server(string[] args) {
			Xpam_0Manager manager;

			if (args[1] == "tcp") {
				manager = new Xpam_0ManagerTCP { PortNo = int.Parse(args[2]) };
			} else {
				manager = new Xpam_0ManagerIPC { PortName = args[2] };
				if (args.Length == 4 && args[3] == "app") {
					// Only the IPC path reads "app", which turns service mode off.
					manager.SetServiceMode(false);
				}
			}
			manager.OnTranceData0 += OnTranceData;

			if (!manager.InitServer("Xpam_0")) {
				return 1;
			}
			Console.WriteLine("待機中です。Enter で終了します。");
			// ReadLine keeps the process alive, because returning from Main ends the process and
			// the served object with it.
			Console.ReadLine();
			return 0;
		}		//Int32 Server(string[] args) --

		//============================================================================================
		/// <summary>
		/// 受け取ったデータを逆順にして返す。状態はバイト数.
		/// </summary>
		static Xpam_0RemoteResult OnTranceData(int cmd, byte[] data) {
			byte[] reversed;

			Console.WriteLine("受信 cmd:{0} text:{1}", cmd, Encoding.UTF8.GetString(data));
			// The array is cloned so the received data is not reversed in place. The status is the
			// byte count, so five bytes give status 5.
			reversed = (byte[])data.Clone();
			Array.Reverse(reversed);
			return new Xpam_0RemoteResult(reversed, data.Length);
		}		//Xpam_0RemoteResult OnTranceData(Int32 cmd, Byte data[]) --

		//============================================================================================
		/// <summary>
		/// クライアントとして url のサーバーを呼び出し、結果を表示する.
		/// </summary>
		static int Client(string url, int cmd, string text) {
			Xpam_0Manager manager;
			Xpam_0RemoteResult result;
			// A malformed URL makes the Uri constructor throw before any manager is created.
			Uri uri = new Uri(url);

			if (uri.Scheme == "tcp") {
				manager = new Xpam_0ManagerTCP { PortNo = uri.Port };
				// The CheckConnect result is only printed, and the call below still runs if it is
				// false.
				Console.WriteLine("CheckConnect:{0}", manager.CheckConnect(uri.Host, uri.Port));
			} else {
				manager = new Xpam_0ManagerIPC();
			}

			if (!manager.InitClient(url)) {
				return 1;
			}
			result = manager.DataTrance0(cmd, Encoding.UTF8.GetBytes(text));
			Console.WriteLine(result);
			return 0;
		}		//Int32 Client(string url, Int32 cmd, string text) --
	}
}
