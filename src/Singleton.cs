/// <summary>
/// MonoBehaviour でないシングルトン（ステージの状態機械の各状態など）．
/// Singleton.Instance&lt;T&gt;() と Singleton&lt;T&gt;.Instance は同じインスタンスを返す．
/// </summary>
public class Singleton
{
	public static T Instance<T>() where T : class, new()
	{
		return Singleton<T>.Instance;
	}
}

public static class Singleton<T> where T : class, new()
{
	/// <summary>
	/// There is one lazily created instance per T, made on first access; Instance&lt;T&gt;() reads
	/// this same field.
	/// </summary>
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}
			return instance;
		}
	}
}
