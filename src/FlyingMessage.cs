/*
 * Scrolls a single label from right to left across the screen and starts it again at the right
 * edge once it has fully left on the left. A static reference, found once by searching the scene
 * and cleared in OnDestroy, lets callers push new text or restore earlier text. Replaced text is
 * kept on a stack, so messages can be undone in last-in, first-out order.
 */
using System;
using UnityEngine;

public class FlyingMessage : MonoBehaviour
{
    /// <summary>
    /// The scroll speed is in local units per second and is scaled by the frame time in Update.
    /// </summary>
    private const float speed = 80f;
    private const float prefix = 0.5f;
    private const float subfix = 1.5f;
    
    private UILabel label;
    /// <summary>
    /// Once the label's x position reaches this value, initializePosition sets a new start point
    /// and recomputes the value.
    /// </summary>
    private int limit = -320;

    private System.Collections.Generic.Stack<string> textStack = new System.Collections.Generic.Stack<string>();
    
    private static FlyingMessage fm = null;

    private void Awake()
    {
        label = gameObject.GetComponent<UILabel>();
        initializePosition();
    }

    private void Update()
    {
        float flow = speed * Time.deltaTime;
        
        Vector3 pos = label.transform.localPosition;
        pos.x -= flow;

        label.transform.localPosition = pos;

        if (pos.x <= limit)
            initializePosition();
    }

    private void OnDestroy()
    {
        if (fm == this)
            fm = null;
    }

    public static void Push(string text)
    {
        if (fm == null)
            fm = FindObjectOfType(typeof(FlyingMessage)) as FlyingMessage;

        if (fm == null)
            return;

        fm.PushText(text);
    }

    public void PushText(string text)
    {
        // The current text is pushed before it is replaced, so RetrieveText can bring it back.
        textStack.Push(label.text);
        label.text = text;
        initializePosition();
    }

    public static void Retrieve()
    {
        if (fm == null)
            fm = FindObjectOfType(typeof(FlyingMessage)) as FlyingMessage;

        if (fm == null)
            return;

        fm.RetrieveText();
    }

    public void RetrieveText()
    {
        // An empty stack leaves the label unchanged.
        if (textStack.Count <= 0)
            return;

        label.text = textStack.Pop();
        initializePosition();
    }

    public static void RetrieveTill(int n)
    {
        if (fm == null)
            fm = FindObjectOfType(typeof(FlyingMessage)) as FlyingMessage;

        if (fm == null)
            return;

        fm.RetrieveTextTill(n);
    }

    public void RetrieveTextTill(int n)
    {
        // Text is popped until at most n entries are left, and a negative n counts as 0, so
        // RetrieveTill(1) on three entries pops twice.
        while (textStack.Count > Math.Max(n, 0))
            RetrieveText();
    }

    private void initializePosition()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
        // The screen width is converted into the root's local units. For example, a manualHeight
        // of 1136 on a 640x1136 screen gives a ratio of 1, a width of 640, a start x of 360 and a
        // y of -552.
        float ratio = 1.0f * root.manualHeight / Screen.height;
        int width = Convert.ToInt32(ratio * Screen.width);
        int height = root.manualHeight;

        limit = width / 2;
        label.transform.localPosition = new Vector3(limit + 40, 16 - height / 2);
        // The limit is placed past the left edge by half the width, plus 120, plus the label
        // width, so a label 200 wide on that screen gets a limit of -640.
        limit = Convert.ToInt32(-limit - 120 - label.width);
    }
}
