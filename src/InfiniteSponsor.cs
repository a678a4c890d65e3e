/*
 * Keeps a remoted object alive indefinitely. CreateSponsor attaches an InfiniteSponsor to the
 * object's lease. Whenever that lease is due to expire, Renewal extends it by the lease's initial
 * lease time, so the object does not expire while the process runs.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace FcXpam_0
{
	// 無限ライフタイムリース

	//====================================================
	// クラスの定義
	//====================================================
	class InfiniteSponsor : MarshalByRefObject, ISponsor
	{
		//====================================================
		// コンストラクタ／デストラクタ
		//====================================================
		// コンストラクタ
		public InfiniteSponsor()
		{
        }

		//====================================================
		// メソッド
		//====================================================
		// リース再取得待ち時間
		// 本来は無料期間待ち時間より少し小さくしておいて、リース料を再払いする期間。
		// 今回は延滞することもないし、客に再び根負けするまで無料に対応する従業員がいる会社です。
		// GetLifetimeService()がInitialLeaseTimeを返すので、それを利用してずっと無料(無限）です。
        public virtual TimeSpan Renewal(ILease lease)
        {
            // Returning InitialLeaseTime gives the lease a fresh full period on every expiry, so
            // renewals repeat without end.
            return lease.InitialLeaseTime;
        }
    }

	/// <summary>
	/// ファクトリクラス
	/// </summary>
	static class InfiniteSponsorFactory
	{
		// ファクトリメソッド
		public static ISponsor CreateSponsor(MarshalByRefObject refObj)
        {
            InfiniteSponsor sponsor = new InfiniteSponsor();
			ILease lease = (ILease)refObj.InitializeLifetimeService();
			lease.Register(sponsor);
			return sponsor;
        }
    }
}
