/*
 * Loads the rarity sprite sheet once and fills a UI2DSprite by key formatted to two digits, so key
 * 7 looks up "07".
 */
using UnityEngine;

public class RaritySprites : ConstantSprites
{
	private static RaritySprites inst = null;

	static RaritySprites()
	{
		inst = new RaritySprites();
	}

	public RaritySprites() : base()
	{
		load( new string[] { "Sprites/cult_Rarity" } );
	}
	
    public static void Fill(UI2DSprite sprite2D, int key)
    {
        if( inst == null )
			inst = new RaritySprites();
        inst.fillSprite(sprite2D, key.ToString("D2"));
    }
}
