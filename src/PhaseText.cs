/*
 * Swaps this object's sprite to a phase banner; the SpriteIds values are array indexes with gaps,
 * so sprites needs at least twelve entries.
 */
using UnityEngine;

public class PhaseText : MonoBehaviour
{
    public enum SpriteIds
    {
        Id_GameClear = 0,
        Id_Ready = 1,
        Id_Go = 2,
        Id_GameOver = 6,
        Id_NoMore = 10,
        Id_Fever = 11,
    };

    public Sprite[] sprites;

    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetSprite(SpriteIds id)
    {
        spriteRenderer.sprite = sprites[(int)id];
    }
}
