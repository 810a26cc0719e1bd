/*
 * Shows one item icon picked from a sprite sheet. Awake orders the sheet's sprites by their
 * numeric name suffix, and setting Id swaps the sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DropItemResult : MonoBehaviour
{
    UI2DSprite sprite2D;
    int itemMax;
    IList<Sprite> itemSprites;

    /// <summary>
    /// A negative Id clears the sprite. Any other Id indexes the ordered list, so it must be below
    /// the sprite count.
    /// </summary>
    int id; public int Id
	{
		get { return id; }
		set 
        { 
			id = value;
			if(sprite2D){
				if(id<0){
					sprite2D.sprite2D = null;
				}else if (itemSprites.Count>0){
					sprite2D.sprite2D = itemSprites[id];
				}
			}
        }
	}
	
	// Use this for initialization
	void Awake () {
        sprite2D = gameObject.GetComponent<UI2DSprite>();

        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/cult_ITEMEGG001");
        string[] names = new string[sprites.Length];

        for (int i = 0; i < names.Length; i++)
        {
            names[i] = sprites[i].name;
        }

        itemMax = names.Length;
        itemSprites = new List<Sprite>();
        for (int i = 0; i < itemMax; i++)
        {
            string itemName = "cult_ITEMEGG001" + "_" + i;
            // The lookup by name orders sprites by suffix rather than load order, so the sprite
            // named "_2" lands at index 2.
            itemSprites.Add(sprites[Array.IndexOf(names, itemName)]);
        }

        // Assigned directly to the field, so the sprite is not touched here.
        id = -1;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
