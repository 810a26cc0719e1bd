/*
 * A ButtonLoader with a jagged string array field and a public LoadFromAsset entry point that
 * takes a TextAsset.
 */
using UnityEngine;

public class ButtonLoader
{
    private string[][] loadList;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ButtonLoader ()
    {
    }

    public void LoadFromAsset (TextAsset ta)
    {
    }

    private void load ()
    {
    }
}
