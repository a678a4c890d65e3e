/*
 * Supplies TCP channels to Xpam_0Manager: a client channel with a 10000 ms timeout, and a
 * binary-format server channel listening on PortNo. PortNo must be set before InitServer, since
 * the server factory reads it when called.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Net.NetworkInformation;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;

namespace FcXpam_0
{
	//############################################################################################
	/// <summary>
	/// TCPリモートマネージャークラス
	/// </summary>
	public class Xpam_0ManagerTCP : Xpam_0Manager
	{
		//メンバ定義
		//------------------------------------------------------------------------------------------
		//プライベートメンバ
		//------------------------------------------------------------------------------------------
		private int _portNo;

		//メソッド
		//------------------------------------------------------------------------------------------
		//TCPクライアントチャンネルの生成
		protected override IChannelSender CreateClientChannel(){
			IDictionary dic;

			dic = new Hashtable();
			dic["timeout"] = 10000;
			// The null sink provider keeps the channel's default client formatter; a client
			// channel needs no port.
			return new TcpClientChannel(dic, null);
		}		//IChannelSender CreateClientChannel()

		//TCPサーバーチャンネルの生成
		protected override IChannelReceiver CreateServerChannel(){
			IDictionary dic;

			dic = new Hashtable();
			dic["port"] = this.PortNo;
			// Unlike the IPC server, no timeout or security descriptor is set here.
			return new TcpServerChannel(dic, new BinaryServerFormatterSinkProvider());
		}		//IChannelReceiver CreateServerChannel()

		//--------------------------------------------------------------------------------------------
		//プロパティ

		//--------------------------------------------------------------------------------------------

		public int PortNo
		{
			get { return this._portNo; }
			set { this._portNo =  value ; }
		}
	}
}
