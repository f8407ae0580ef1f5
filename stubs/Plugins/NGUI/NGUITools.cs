// Stand-in for NGUI's NGUITools and NGUIText helpers that the game calls.
using System.Globalization;
using UnityEngine;

public static class NGUITools
{
    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        return comp != null ? comp : go.AddComponent<T>();
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }
}

public static class NGUIText
{
    // "RRGGBB", as in [RRGGBB] colour codes.
    public static string EncodeColor(Color c)
    {
        return Byte(c.r).ToString("X2") + Byte(c.g).ToString("X2") + Byte(c.b).ToString("X2");
    }

    static int Byte(float f)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
    }

    // Reads "RRGGBB" at offset.
    public static Color ParseColor(string text, int offset)
    {
        int r = int.Parse(text.Substring(offset, 2), NumberStyles.HexNumber);
        int g = int.Parse(text.Substring(offset + 2, 2), NumberStyles.HexNumber);
        int b = int.Parse(text.Substring(offset + 4, 2), NumberStyles.HexNumber);
        return new Color(r / 255f, g / 255f, b / 255f);
    }
}
