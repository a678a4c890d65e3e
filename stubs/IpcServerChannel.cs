// スタブ: Windows 以外（mono）でのみビルドに含める IpcServerChannel の代替.
// mono の IpcServerChannel は Unix ソケット上で動くため、Windows の ACL を受け取る
// (IDictionary, IServerChannelSinkProvider, CommonSecurityDescriptor) コンストラクタを持たない。
// ここでは mono 本来の IpcServerChannel を継承し、セキュリティ記述子は捨てて基底に渡す。
extern alias Remoting;

using System.Collections;
using System.Security.AccessControl;

namespace System.Runtime.Remoting.Channels.Ipc
{
	//############################################################################################
	/// <summary>
	/// mono 用 IPCサーバーチャンネル（Xpam_0ManagerIPC.CreateServerChannel が呼ぶコンストラクタのみ）
	/// </summary>
	internal class IpcServerChannel : Remoting::System.Runtime.Remoting.Channels.Ipc.IpcServerChannel
	{
		//アプリケーションモード用
		public IpcServerChannel(IDictionary properties, IServerChannelSinkProvider sinkProvider)
			: base(properties, sinkProvider) {
		}

		//サービスモード用。Unix ソケットには ACL がないため secDesc は使わない
		public IpcServerChannel(IDictionary properties, IServerChannelSinkProvider sinkProvider, CommonSecurityDescriptor securityDescriptor)
			: base(properties, sinkProvider) {
		}
	}
}
