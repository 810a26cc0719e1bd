/*
 * Converts hue in degrees plus saturation and value from 0 to 1 into a Unity Color with the
 * six-sector HSV formula.
 */
using UnityEngine;

public class HSVColor : MonoBehaviour
{
    public static Color GetRGBColorFromHSV(float hue, float saturation, float val)
    {
        // 彩度が0以下のときは白（グレースケール）を返してとっとと終了する
        if (saturation <= 0.0f)
            return new Color(val, val, val);

        // Hue(0-360)未満になるようにする
        int i = (int)hue / 60 % 6;
        // i picks the 60-degree sector and f the position inside it; hue 90 with full saturation
        // and value gives i 1, f 0.5 and Color(0.5, 1, 0).
        float f = hue / 60 - i;

        // 基本となるRGB値

        float c = (val) * (1 - saturation);
        float r = (val) * (1 - (f * saturation));
        float b = (val) * (1 - (1 - f) * saturation);

        if (i == 0)
            return new Color(val, b, c);
        else
            if (i == 1)
                return new Color(r, val, c);
            else
                if (i == 2)
                    return new Color(c, val, b);
                else
                    if (i == 3)
                        return new Color(c, r, val);
                    else
                        if (i == 4)
                            return new Color(b, c, val);
                        else
                            if (i == 5)
                                return new Color(val, c, r);


        // Reached only when i is outside 0–5, e.g. hue −90 gives i −1.
        return Color.white;
    }
}
