/*
 * Loads every Sprite under the given paths into one name-keyed dictionary, where a later sprite
 * replaces an earlier one with the same name. fillSprite assigns a sprite by name, falls back to
 * defaultKey, and sets null when neither name is found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトシートを読み込み，スプライト名で引けるようにしておく
/// </summary>
public class ConstantSprites
{
	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	// 見つからない時に使うスプライト名
	protected string defaultKey;

	protected void load(string[] paths)
	{
		foreach (string path in paths)
		{
			foreach (Sprite s in Resources.LoadAll<Sprite>(path))
			{
				this.sprites[s.name] = s;
			}
		}
	}

	protected void fillSprite(UI2DSprite sprite2D, string key)
	{
		Sprite s;
		if (!this.sprites.TryGetValue(key, out s) && this.defaultKey != null)
		{
			this.sprites.TryGetValue(this.defaultKey, out s);
		}
		sprite2D.sprite2D = s;
	}
}
