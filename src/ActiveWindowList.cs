/*
 * Keeps one static list of open windows, ordered by the depth of the nearest UIPanel above each
 * window, and shows the shared shadow for whichever window ends up last. Register inserts a window
 * by panel depth and Unregister removes one. Both drop entries whose object or transform is gone,
 * then call adjustShadow so the shadow follows the current last window or closes when the list is
 * empty.
 */
using System;
using System.Collections.Generic;

public class ActiveWindowList
{
    private static LinkedList<Window> list;

    static ActiveWindowList()
    {
        list = new LinkedList<Window>();
    }

    public static void Register(Window w)
    {
        if (w == null) return;

        UIPanel panel = NGUITools.FindInParents<UIPanel>(w.GameObject);
        if (panel == null) return;

        removeInvalid();
        if (list.Count <= 0) {
            list.AddLast(w);
        } else {
            // Walks back from the end to the first window whose panel is shallower and skips
            // windows that have no panel. A new window therefore goes ahead of existing windows of
            // equal depth: with depths 1,3,3 and a new 3, the new window is inserted right after
            // the 1.
            var node = list.Last;
            while (node != null) {
                var p = NGUITools.FindInParents<UIPanel>(node.Value.GameObject);
                if (p == null) {
                    node = node.Previous;
                } else {
                    if (p.depth < panel.depth) {
                        list.AddAfter(node, w);
                        break;
                    } else {
                        node = node.Previous;
                    }
                }
            }
            // No shallower panel was found, so the window becomes first.
            if (node == null) {
                list.AddFirst(w);
            }
        }
        adjustShadow();
    }

    public static void Unregister(Window w)
    {
        list.Remove(w);
        removeInvalid();
        adjustShadow();
    }

    private static void removeInvalid()
    {
        var node = list.Last;
        while (node != null) {
            // Previous is read before removal so the walk can continue from it.
            var prev = node.Previous;
            if (node.Value == null || node.Value.Transform == null) {
                list.Remove(node);
            }
            node = prev;
        }
    }

    private static void adjustShadow()
    {
        if (list.Count <= 0) {
            Shadow.Close();
        } else {
            Shadow.Show(list.Last.Value.GameObject);
        }
    }
        
}
