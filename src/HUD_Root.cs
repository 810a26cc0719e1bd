/*
 * Loads every sprite from one battle UI texture sheet once in Awake and serves them by name
 * through the singleton instance.
 */
using System;
using UnityEngine;

public class HUD_Root : SingletonMonoBehaviour<HUD_Root> {
	private Sprite[] sprites;
	private string[] names;

	protected override void Awake() {
		// 全オブジェクトの読み込み
		this.sprites = Resources.LoadAll<Sprite>("Sprites/Stage/cult_BATTLE_UITEXTURE00");
		this.names = new string[this.sprites.Length];
		for (int i = 0; i < this.names.Length; i++) {
			this.names[i] = this.sprites[i].name;
		}
	}

	public Sprite GetSprite(string spriteName) {
		Sprite result = default(Sprite);
		// An unknown name makes IndexOf return -1, and the array access then throws.
		result = this.sprites[Array.IndexOf(this.names, spriteName)];
		return result;
	}
}
