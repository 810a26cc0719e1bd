/// <summary>
/// Builds a BGParts prefab path from two hex digits of the id: 0x3A gives BGP3A.
/// </summary>
public class BGParts
{
    public static string GetPrefabName(int id)
    {
        int parts = (id & 0xF0) >> 4;
        int rnd   = id & 0x0F;

        return "Prefabs/Stage/BGParts/BGP" + parts.ToString("X") + rnd.ToString("X");
    }
}
