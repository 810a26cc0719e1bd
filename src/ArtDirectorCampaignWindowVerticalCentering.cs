/*
 * Waits until a child sprite's height stays the same for several frames, then shifts this object
 * vertically, using that height and the sprite's pivot, and removes the component. Awake finds the
 * sprite and records its height, and Update counts the stable frames and positions the object
 * once.
 */
using UnityEngine;

/// <summary>
/// アートディレクター感謝キャンペーン画面の縦方向の真ん中調整用。
/// TextContent内でテキストの長さによってウィンドウの高さが変わり
/// 毎回画面の真ん中を割り出してやるのはかなりの手間となるため、最初の1回だけで行わせたい。
/// 但し、ウィンドウの枠までアタッチするのでは無駄が生じるので、
/// 中身に割り当てて、その中身からウィンドウの大きさを参照して座標の調整を行う。
/// </summary>
public class ArtDirectorCampaignWindowVerticalCentering : MonoBehaviour {
    private const int FRAME = 3;

    private UISprite target;
    private int frame;
    private int height = -1;
    
    private void Awake() {
        var transform = this.transform;
        // Sprite_Frame is preferred over Sprite_Base. If neither child exists, or the child has no
        // UISprite, the component removes itself without moving anything.
        transform = transform.Find("Sprite_Frame") ?? transform.Find("Sprite_Base");
        if(transform == null) {
            DestroyObject(this);
            return;
        }

        target = transform.GetComponent<UISprite>();
        if(target == null) {
            DestroyObject(this);
            return;
        }

        this.height = this.target.height;
    }

    private void Update() {
        if(target == null) {
            DestroyObject(this);
            return;
        }
        
        // Any height change resets the counter, so the height must stay the same for four Update
        // calls in a row: frame goes 1, 2, 3, 4, and FRAME < frame is first true at 4.
        if(this.height == this.target.height) {
            ++this.frame;
            if(FRAME < this.frame) {
                float y = 0.0f;
                switch(this.target.pivot) {
                case global::UIWidget.Pivot.BottomLeft:
                case global::UIWidget.Pivot.Bottom:
                case global::UIWidget.Pivot.BottomRight:
                    // For a bottom pivot, half the height is added to reach the sprite's centre.
                    // For example, localPosition.y -100 and height 301 give -100 + 150 + 57 = 107,
                    // because >>1 rounds down.
                    y = this.target.transform.localPosition.y + (this.height >> 1) + 57.0f;
                    break;

                case global::UIWidget.Pivot.Left:
                case global::UIWidget.Pivot.Center:
                case global::UIWidget.Pivot.Right:
                    y = this.target.transform.localPosition.y + 57.0f;
                    break;

                case global::UIWidget.Pivot.TopLeft:
                case global::UIWidget.Pivot.Top:
                case global::UIWidget.Pivot.TopRight:
                default:
                    y = this.target.transform.localPosition.y - (this.height >> 1) + 57.0f;
                    break;
                }

                // The target is a child of this object, so with unit scale its centre ends up 57
                // units below the parent's origin.
                this.transform.localPosition = new Vector3(0, -y);
                // Positioning happens once, and then the component is removed.
                DestroyObject(this);
            }
        } else {
            this.height = this.target.height;
            this.frame = 0;
        }
    }
}
