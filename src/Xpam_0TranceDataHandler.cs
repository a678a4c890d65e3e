/*
 * Holds a TranceDataEventHandler delegate and two unsafe pointer fields, both set to null by the
 * constructor.
 */
namespace FcXpam_0
{
	/// <summary>
	/// Xpam_0Manager のコールバックを保持するクラス
	/// </summary>
	public partial class Xpam_0TranceDataHandler
	{
		public Xpam_0Manager.TranceDataEventHandler Handler;
		private unsafe void* m_pParam;
		private unsafe void* m_Func;

		public unsafe Xpam_0TranceDataHandler() {
			m_pParam = null;
			m_Func = null;
		}
	}
}
