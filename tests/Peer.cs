/*
 * Runs one Xpam_0Manager inside its own AppDomain for the tests. Create returns a remoting proxy,
 * so every later call runs in that domain. A server peer calls Serve, after ShortLease if needed,
 * and a client peer calls Connect and then Call. Both store the manager in m_manager, so each Peer
 * plays one role.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Lifetime;
using FcXpam_0;

namespace FcXpam_0.Tests
{
	//====================================================
	// テスト用: サーバーとクライアントをそれぞれ別の AppDomain で動かす
	// (mono では同じ名前のチャンネルを 1 つの AppDomain に 1 つしか登録できない)
	//====================================================
	public class Peer : MarshalByRefObject
	{
		private Xpam_0Manager m_manager;

		// 新しい AppDomain に Peer を作る
		public static Peer Create(string name) {
			AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
			return (Peer)domain.CreateInstanceAndUnwrap(typeof(Peer).Assembly.FullName, typeof(Peer).FullName);
		}

		// 空いているループバックのポートNo
		public static int FreePort() {
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			// Binding to port 0 makes the OS pick an unused port, which is read back before the
			// listener is released.
			int FreePort_ret = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return FreePort_ret;
		}

		// テスト用の Peer 自体は寿命を迎えない
		public override object InitializeLifetimeService() {
			// A null lease never expires, so the test's proxy stays valid however long the test
			// sleeps.
			return null;
		}

		// URL のスキームに合うマネージャーを作る（Uri.Host は小文字になるので IPC のポート名は URL から切り出す）
		private static Xpam_0Manager Make(string url) {
			Uri uri = new Uri(url);
			if (uri.Scheme == "tcp") {
				return new Xpam_0ManagerTCP { PortNo = uri.Port };
			}
			return new Xpam_0ManagerIPC { PortName = url.Split('/')[2] };
		}

		// この AppDomain のリース時間を短くする（InitServer の前に呼ぶ）
		public void ShortLease() {
			// These settings are global to the current AppDomain, so they only affect objects that
			// are published afterwards.
			LifetimeServices.LeaseTime = TimeSpan.FromSeconds(1);
			LifetimeServices.RenewOnCallTime = TimeSpan.FromSeconds(1);
			LifetimeServices.LeaseManagerPollTime = TimeSpan.FromMilliseconds(200);
		}

		// url のオブジェクトを公開する。handler があれば Xpam_0TranceDataHandler に保持したコールバックで、受け取ったデータを逆順にし、コマンド番号＋長さを状態で返す
		public bool Serve(string url, bool handler, bool service) {
			m_manager = Make(url);
			m_manager.SetServiceMode(service);
			if (handler) {
				Xpam_0TranceDataHandler h = new Xpam_0TranceDataHandler();
				h.Handler = Reverse;
				m_manager.OnTranceData0 += h.Handler;
			}
			// Index 3 is the object name after the host part, "Xpam_0" in the tests' URLs.
			return m_manager.InitServer(url.Split('/')[3]);
		}

		private static Xpam_0RemoteResult Reverse(int cmd, byte[] data) {
			byte[] r = (byte[])data.Clone();
			Array.Reverse(r);
			// For example, cmd 3 with 5 bytes gives status 8, which lets tests check that both
			// values arrived.
			return new Xpam_0RemoteResult(r, cmd + data.Length);
		}

		public bool Connect(string url) {
			m_manager = Make(url);
			return m_manager.InitClient(url);
		}

		public Xpam_0RemoteResult Call(int cmd, byte[] data) {
			return m_manager.DataTrance0(cmd, data);
		}
	}
}
