/// <summary>
/// アプリ内課金の共通部分．各状態は Busy の間ポーリングされる．
/// </summary>
public abstract class PurchaseBase
{
	/// <summary>
	/// Success, Cancel and Error each end a wait; PurchaseRecovery, for one, loops while
	/// ConsumeState is Busy.
	/// </summary>
	public enum State
	{
		Busy,
		Success,
		Cancel,
		Error,
	}

	public State PurchaseState { get; protected set; }
	public State ConsumeState { get; protected set; }
	/// <summary>
	/// PurchaseRecovery passes these to the server after FindUnconsumed returns true.
	/// </summary>
	public string Receipt { get; protected set; }
	public string TransactionID { get; protected set; }

	public abstract void Initialize();
	public abstract void Release();
	public abstract void RequestProductData(string[] productIds);
	public abstract void PurchaseProduct(string productId, string payload);
	public abstract void ConsumeProduct(string productId);

	/// <summary>
	/// 支払い済みでまだ消費していない購入があれば true．Receipt と TransactionID にその購入の値が入る
	/// </summary>
	public abstract bool FindUnconsumed(string productId);
}
