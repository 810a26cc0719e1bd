/// <summary>
/// Holds one shared sprite set loaded from the bonus item sheet, with "combo1" as its default key.
/// Fill draws a keyed sprite from it into a UI2DSprite and creates the set first if it is missing.
/// </summary>
public class BonusSprites : ConstantSprites
{
    static BonusSprites inst;

    public BonusSprites ()
    {
        load (new string[]{"Sprites/cult_BonusItems01"});
        defaultKey = "combo1";
    }

    static BonusSprites ()
    {
        inst = new BonusSprites ();
    }

    public static void Fill (UI2DSprite sprite2D, string key)
    {
        if (inst == null)
            inst = new BonusSprites ();
        inst.fillSprite (sprite2D, key);
    }
}
