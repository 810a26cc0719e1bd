/// <summary>
/// Vector2配列(リストでもいいかもね)
/// </summary>
/// <typeparam name="T"></typeparam>
public struct Vector2<T>
{
    /// <summary>
    /// A plain generic pair, distinct from UnityEngine.Vector2, copied by value.
    /// </summary>
    public T x;
    public T y;

    public Vector2(T x, T y)
    {
        this.x = x;
        this.y = y;
    }
}
