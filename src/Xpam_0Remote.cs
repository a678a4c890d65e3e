/*
 * Defines the object that carries calls across the channel and the value that comes back.
 * Xpam_0Remote derives from MarshalByRefObject, so a client holds a proxy and DataTrance0 runs on
 * the server instance, which hands cmd and data to its OnTrance handlers. Xpam_0RemoteResult is
 * serializable, so the result travels back to the client as a copy.
 */
using System;

namespace FcXpam_0
{
	[Serializable]
	public class Xpam_0RemoteResult
	{
		private byte[] Data;
		private int Status;
		public Xpam_0RemoteResult(byte[] data, int status) {
			Data = data;
			Status = status;
		}

		public Xpam_0RemoteResult(byte[] data) {
			Data = data;
			// -1 is the status whenever none is given.
			Status = -1;
		}

		public Xpam_0RemoteResult() {
			Data = null;
			Status = -1;
		}

		public override string ToString()
		{
			string d;
			if (Data == null){
				d = "NULLです";
			}else if (Data.Length == 0) {
				d = "空です";
			} else {
				// BitConverter gives hyphenated hex: {0x01, 0xAB} with status 0 prints Status:0 /
				// Data:01-AB.
				d = BitConverter.ToString(Data);
			}
			return string.Format("Status:{0} / Data:{1}", Status, d);
		}

		//----------------------------------------------------
		public void SetData(byte[] data){
			Data = data;
		}

		public byte[] GetData(){
			return Data;
		}

		//----------------------------------------------------
		public void SetStatus(int status){
			Status = status;
		}

		public int GetStatus(){
			return Status;
		}

	}

	/// <summary>
	/// クライアントから呼び出されるリモートオブジェクト
	/// </summary>
	internal class Xpam_0Remote : MarshalByRefObject
	{
		internal delegate Xpam_0RemoteResult CallEventHandler(object sender, int cmd, byte[] data);

		private CallEventHandler _onTrance;

		public Xpam_0Remote() {
		}

		// 受け取ったデータを登録されたハンドラに渡す
		public Xpam_0RemoteResult DataTrance0(int cmd, byte[] data) {
			// Passes this instance as sender; with no handler registered the client receives null.
			return raise_OnTrance(this, cmd, data);
		}

		public event CallEventHandler OnTrance {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				_onTrance = (CallEventHandler)System.Delegate.Combine(_onTrance, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				_onTrance = (CallEventHandler)System.Delegate.Remove(_onTrance, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected Xpam_0RemoteResult raise_OnTrance(object sender, int cmd, byte[] data) {
			CallEventHandler ev = _onTrance;
			if (ev != null) {
				return ev(sender, cmd, data);
			} else {
				return null;
			}
		}
	}
}
