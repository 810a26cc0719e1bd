/*
 * Manages one selection cursor sprite, added as a child of the selected item, and remembers that
 * item. Select first calls Dismiss, which destroys the old cursor and deselects the old item, so
 * no more than one cursor exists at a time.
 */
using UnityEngine;

public class BpCursor
{
    private const string CURSOR_LEADER = "obake_leaderselect";
    private const string CURSOR_NORMAL = "obake_faceselect";

    private static UISprite cursor;
    private static BpItem current;

    static BpCursor()
    {
        cursor = null;
        current = null;
    }

    public enum Type
    {
        Leader,
        Sub,
        Reserve,
    }

    public static BpItem Current
    {
        get { return current; }
    }

    public static void Select(BpItem target)
    {
        Dismiss();
        cursor = NGUITools.AddChild<UISprite>(target.gameObject);
        cursor.name = "Sprite_Cursor";
        UISprite reference = null;
        if (target is LeaderBpItem) {
            // Leader items get a 256x234 cursor drawn just above their frame. Other items get a
            // square cursor drawn just below their level plate: 124 wide for SubBpItem and 97 for
            // any other item.
            reference = target.transform.Find("Sprite_Frame").GetComponent<UISprite>();
            cursor.atlas = reference.atlas;
            cursor.spriteName = CURSOR_LEADER;
            cursor.width = 256;
            cursor.height = 234;
            cursor.depth = reference.depth + 1;
        } else {
            int size = (target is SubBpItem) ? 124 : 97;
            reference = target.transform.Find("Sprite_Level").GetComponent<UISprite>();
            cursor.atlas = reference.atlas;
            cursor.spriteName = CURSOR_NORMAL;
            cursor.width = size;
            cursor.height = size;
            cursor.depth = reference.depth - 1;
        }
        TweenLoader.Load(cursor.gameObject, "UITweens/select_tweenanim");
        current = target;
    }

    public static void Dismiss()
    {
        if (cursor != null) {
            // Destroyed immediately, so the old cursor is gone before Select adds the new one.
            GameObject.DestroyImmediate(cursor.gameObject);
            cursor = null;
        }
        if (current != null) {
            // The item is told it was deselected before the reference is cleared.
            current.Deselect();
            current = null;
        }
    }
}
