/*
 * Supplies IPC channels to Xpam_0Manager: a client channel with a 10000 ms timeout, and a server
 * channel listening on PortName. Unless SetServiceMode(false) was called before InitServer, the
 * server channel gets a security descriptor whose access list grants full access to the built-in
 * Administrators and Power Users groups. In the other case no descriptor is passed. PortName must
 * be set before InitServer because the server factory reads it at that moment.
 */
using System.Runtime.Remoting;
using System.Collections;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;

namespace FcXpam_0
{
	//############################################################################################
	/// <summary>
	/// IPCリモートマネージャークラス
	/// </summary>
	public	class Xpam_0ManagerIPC : Xpam_0Manager
	{
		//メンバ定義
		//------------------------------------------------------------------------------------------
		//プライベートメンバ
		//------------------------------------------------------------------------------------------
		private string _portName;
		//============================================================================================
		//オーバーライド

		//============================================================================================
		/// <summary>
		/// IPC専用.
		/// IPCクライアントチャンネルの生成。
		/// IPCサーバーチャンネルと違い複数の種類を用いて通信できるので、TCPと同じだが、別クラスとして存在する
		/// パフォーマンス向上のためにあえて余分に作る。
		/// </summary>
		/// <returns>IPCクライアントチャンネル</returns>
		protected override IChannelSender CreateClientChannel() {
			// Called from InitClient; the null sink provider leaves the channel's default client
			// formatter in place.
			IDictionary dic;

			dic = new Hashtable();
			dic["timeout"] = 10000;
			return new IpcClientChannel(dic, null);
		}		//IChannelSender CreateClientChannel()


		//============================================================================================
		/// <summary>
		/// IPC専用。
		/// IPCサーバーチャンネルの生成
		/// </summary>
		/// <returns>IPCサーバーチャンネル</returns>
		protected override IChannelReceiver CreateServerChannel() {
			IDictionary dic;

			dic = new Hashtable();
			dic["portName"] = this.PortName;
			dic["timeout"] = 10000;


			if (m_bService)
			{
					System.Security.Principal.SecurityIdentifier adminSID = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);
					System.Security.Principal.SecurityIdentifier powerSID = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinPowerUsersSid, null);

					//一般ユーザーとしても利用できるように権限を渡す
					System.Security.AccessControl.DiscretionaryAcl DACL;
					// Not a container and not a directory-service ACL; the capacity of 1 is only a
					// starting size, and AddAccess grows it.
					DACL = new System.Security.AccessControl.DiscretionaryAcl(false, false, 1);
					// An access mask of -1 sets every bit, granting all rights to the group.
					DACL.AddAccess(System.Security.AccessControl.AccessControlType.Allow, adminSID, -1, System.Security.AccessControl.InheritanceFlags.None, System.Security.AccessControl.PropagationFlags.None);
					DACL.AddAccess(System.Security.AccessControl.AccessControlType.Allow, powerSID, -1, System.Security.AccessControl.InheritanceFlags.None, System.Security.AccessControl.PropagationFlags.None);
					System.Security.AccessControl.CommonSecurityDescriptor secDesc;
					// Owner and group are null with the Defaulted flags, and
					// DiscretionaryAclPresent makes the ACL above apply to the channel.
					secDesc = new System.Security.AccessControl.CommonSecurityDescriptor(false, false, System.Security.AccessControl.ControlFlags.OwnerDefaulted | System.Security.AccessControl.ControlFlags.GroupDefaulted | System.Security.AccessControl.ControlFlags.DiscretionaryAclPresent, null, null, null, DACL);

					// BinaryServerFormatterSinkProvider makes the channel read and write messages
					// in binary format.
					return new IpcServerChannel(dic, new BinaryServerFormatterSinkProvider(), secDesc);  //https://msdn.microsoft.com/ja-jp/library/system.runtime.remoting.channels.ipc.ipcchannel.aspx

			}

			//アプリケーションから起動した場合はアドミン権限のあるアプリケーションで起動される
			return new IpcServerChannel(dic, new BinaryServerFormatterSinkProvider());


		}		//IChannelReceiver CreateServerChannel()


		//--------------------------------------------------------------------------------------------

		public string PortName {
			get { return this._portName; }
			set { this._portName =  value ; }
		}
	}
}
