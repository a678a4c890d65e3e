/*
 * Wraps .NET Remoting so one process can publish an Xpam_0Remote object and another can call it,
 * with subclasses supplying the transport through CreateClientChannel and CreateServerChannel. On
 * the server, InitServer registers the channel, publishes a local Xpam_0Remote under the given URI
 * and sponsors its lease. It also routes that object's OnTrance calls through OnTranceDataCore to
 * the OnTranceData0 subscribers. On the client, InitClient registers a channel and stores a proxy;
 * DataTrance0 then sends a command and bytes to the server and returns the handlers'
 * Xpam_0RemoteResult.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Net.NetworkInformation;
using System.Text;

namespace FcXpam_0
{
	/// <summary>
	/// _remote holds the published object after InitServer, or the proxy after InitClient;
	/// whichever ran last is the one kept.
	/// </summary>
	public abstract class Xpam_0Manager
	{
		//##############################################################################################
		// クラス定義
		//##############################################################################################

		//==============================================================================================
		//メンバ定義
		//==============================================================================================
		//----------------------------------------------------------------------------------------------
		// プライベートメンバ

		//クライアント用のチャネル
		private IChannelSender    m_clientChannel;
		//サーバー用のチャネル
		private IChannelReceiver  m_servChannel;
		//実際の処理を行うコントローラ(サーバー用)
		private Xpam_0Remote _remote;

		//----------------------------------------------------------------------------------------------
		// プロテクトメンバ

		//サービスプロセスかどうかのフラグ　IPCサーバーの権限設定で使用する。(Receiverインスタンスの設定時に使用するので初期化高速化のため初期値をセット)
		protected bool m_bService = true;

		//==============================================================================================
		//メソッド定義
		//==============================================================================================
		//Channelを生成する
		protected abstract IChannelSender CreateClientChannel();
		/// <summary>
		/// Either factory may return null, in which case the matching Init method returns false and
		/// registers nothing.
		/// </summary>
		protected abstract IChannelReceiver CreateServerChannel();

		//----------------------------------------------------------------------------------------------
		// パブリックメソッド

		//==============================================================================================
		// コンストラクタ
		protected Xpam_0Manager() {
        }

		//==============================================================================================
		/// <summary>
		/// リモート上のXpam_0Remote機能の呼び出し.
		/// </summary>
		/// <param name="cmd">コマンド番号</param>
		/// <param name="data">データ（入力）</param>
		
		/// <returns>Xpam_0Remote のコールバックの返り値</returns>
		
		/// <exception cref="NullReferenceException">
		/// 必要な情報がない場合にスローされます
		/// </exception>
		
		public Xpam_0RemoteResult DataTrance0(int cmd, byte[] data) {
			Xpam_0RemoteResult DataTrance0_ret;

			// m_clientChannel is set only by InitClient, so a manager that has only run InitServer
			// returns null here rather than calling its local object.
			if (m_clientChannel != null)
			{
				// Activator.GetObject does not contact the server, so an unreachable server or a
				// failure inside the server's handler surfaces as an exception from this call.
				DataTrance0_ret = _remote.DataTrance0(cmd , data);
			}else{
				DataTrance0_ret = null;
			}

			return DataTrance0_ret;
		}		//Xpam_0RemoteResult DataTrance0(Int32 cmd, Byte data[]) --

		//==============================================================================================
		/// <summary>
		/// リモートサーバーとして初期化します.
		/// </summary>
		/// <param name="objURI">サーバーが扱うオブジェクトのURI（IPC使用時にはっていた名前＋サーバーの区別ができっれば何でもOKっぽい）</param>
		
		/// <returns>設定ができた場合 true.</returns>
		
		[return:MarshalAs(UnmanagedType.U1)]
		public bool InitServer(string objURI) {
			bool InitServer_ret;
			InitServer_ret = false;    //戻り値初期化

			//デフォルトではサーバー用チャンネルは登録されない
			m_servChannel = CreateServerChannel();
			if (null != m_servChannel)
			{
				//サーバーチャンネルとして登録
				ChannelServices.RegisterChannel(m_servChannel, false);
				//サービスインスタンスとして　接続してきたクライアントに返す
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(Xpam_0Remote), "Xpam0Remote",WellKnownObjectMode.Singleton);

				//ファクトリメソッドを使わないとAppDomain間で受け渡しするときにInfiniteSponsorクラスが読み込まれていないので例外が発生する

				//クライアントから呼び出すオブジェクトを登録
				_remote = new Xpam_0Remote();
				if (null != _remote) {
					// Hooking the handler before Marshal means no client call can reach the object
					// before it has a route to OnTranceData0.
					_remote.OnTrance += new Xpam_0Remote.CallEventHandler(OnTranceDataCore);
					//全てのインスタンスをサーバーで保持する。(宣言がないクラスのnewはサーバーに複製せず、クライアント側で行ってしまうらしい・・・)
					RemotingServices.Marshal(_remote, objURI, typeof(Xpam_0Remote));
					// Without a sponsor the published object's lease would expire and later client
					// calls would no longer find it.
					InfiniteSponsorFactory.CreateSponsor(_remote);  //リモート上のオブジェクトが寿命を迎えないようにする

					InitServer_ret = true;
				}

			}

			return InitServer_ret;
		}		//Boolean InitServer(string objURI) --

		//==============================================================================================
		/// <summary>
		/// リモートクライアントとして初期化します.
		/// </summary>
		/// <param name="url">接続先オブジェクトのURL（tcp://サーバー:ポートNo/objURI または ipc://ポート名/objURI）</param>
		
		/// <returns>設定ができた場合 true.</returns>
		
		[return:MarshalAs(UnmanagedType.U1)]
		public bool InitClient(string url) {
			bool InitClient_ret;
			InitClient_ret = false;    //戻り値初期化

			m_clientChannel = CreateClientChannel();
			if (null != m_clientChannel)
			{
				//クライアントチャンネルとして登録
				ChannelServices.RegisterChannel(m_clientChannel, false);
				//サーバーが公開したオブジェクトのプロキシを取得
				_remote = (Xpam_0Remote)Activator.GetObject(typeof(Xpam_0Remote), url);

				InitClient_ret = true;
			}

			return InitClient_ret;
		}		//Boolean InitClient(string url) --

		//==============================================================================================

		/// <summary>
		/// リモートサーバーへの疎通確認.
		/// </summary>
		/// <param name="server">接続先のサーバー</param>
		/// <param name="portNo">リモート接続用のポートNo</param>
		/// <returns>疎通確認できた場合 true.</returns>
		
		/// <exception cref="NullReferenceException">
		/// 必要な情報がない場合にスローされます
		/// </exception>
		
		[return:MarshalAs(UnmanagedType.U1)]
		public bool CheckConnect(string server, int portNo) {
			PingOptions op;
			bool isConnect;
			Ping p;

			//対象あるのか？
			if (server.Length == 0)
			{
				// An empty name returns false without pinging; a null name has already thrown
				// NullReferenceException on Length.
				return false;
			}

			//接続確認
			byte[] bs;
			// 32 ASCII bytes used as the ICMP echo payload.
			string s = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa"; //32文字
			bs = System.Text.Encoding.ASCII.GetBytes(s);
			p = new Ping();

			op = new PingOptions();
			op.DontFragment = true;

			// Waits up to 6000 ms; any reply status other than Success, such as TimedOut, counts
			// as not connected, while failures such as an unresolvable host name make Send throw
			// PingException.
			isConnect =(p.Send(server,6000, bs, op).Status == IPStatus.Success);
			p.Dispose();

			return isConnect;
		}		//Boolean CheckConnect(string server,Int32 portNo) --

		//==============================================================================================
		/// <summary>
		/// Xpam_0Remote のコールバック.
		/// </summary>
		/// <param name="cmd">コマンド番号</param>
		/// <param name="data">データ（入力）</param>
		/// <returns>制御上の返り値（こちらはCOM出力なし）</returns>
		//----------------------------------------------------------

		public delegate Xpam_0RemoteResult TranceDataEventHandler(int cmd, byte[] data);
		private TranceDataEventHandler _onTranceData0;

		/// <summary>
		///  Xpam_0Remote のコールバック用デリゲートです
		/// 呼び出し側を担う.
		/// </summary>
		public event TranceDataEventHandler OnTranceData0 {
			// Synchronized locks on this instance, so concurrent subscriptions cannot lose each
			// other's Combine results.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				_onTranceData0 = (TranceDataEventHandler)System.Delegate.Combine(_onTranceData0, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				// Removing a handler that was never added leaves the list unchanged.
				_onTranceData0 = (TranceDataEventHandler)System.Delegate.Remove(_onTranceData0, value);
			}
		}

		/// <summary>
		/// リモート側から受け取ったコールバックのブリッジ.
		/// </summary>
		/// <param name="cmd">コマンド番号</param>
		/// <param name="data">受け取ったデータ</param>
		/// <returns>登録されたハンドラの返り値。ハンドラがなければ null</returns>
		[System.Runtime.CompilerServices.SpecialName]
		protected Xpam_0RemoteResult raise_OnTranceData0(int cmd, byte[] data) {
			// Copying the field first means a concurrent remove cannot make it null between the
			// check and the call.
			TranceDataEventHandler ev = _onTranceData0;
			if (ev != null) {
				return ev(cmd, data);
			} else {
				return null;
			}
		}

		/// <summary>
		/// サービスプロセスとして動作するかを設定する
		/// </summary>
		public void SetServiceMode([MarshalAs(UnmanagedType.U1)]bool bService) {
			// Read by the subclasses' CreateServerChannel, so it takes effect only if called
			// before InitServer.
			m_bService = bService;
		}		//Void SetServiceMode(Boolean bService)

		/// <summary>
		/// リモートサーバーが受け取ったデータから呼び出すデリゲート
		/// </summary>
		private Xpam_0RemoteResult OnTranceDataCore(object sender, int cmd, byte[] data) {
			TranceDataEventHandler ev;
			Xpam_0RemoteResult OnTranceDataCore_ret;

			// Runs on the server when a client calls DataTrance0 on the published object; sender
			// is not used.
			ev = _onTranceData0;
			if (ev != null)
			{
				//再度COMに制御を渡す。
				OnTranceDataCore_ret =  ev(cmd, data);
			}else{
				OnTranceDataCore_ret = null;
			}

			return OnTranceDataCore_ret;
		}		//Xpam_0RemoteResult OnTranceDataCore(Object sender, Int32 cmd, Byte data[]) --
	}
}
