// Stand-in for NGUI's drawing widgets (UIRect, UIWidget, UISprite, UITexture, UILabel, UIPanel, UIRoot, UIFont): they hold their values.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public Transform cachedTransform { get { return transform; } }
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Vector2 localSize { get { return new Vector2(width, height); } }

    // (0,0) bottom left .. (1,1) top right.
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    // Snaps the widget to whole pixels.
    public void MakePixelPerfect()
    {
        // Only rounds the local position; NGUI's version also resets the scale to unit size, and
        // sprites and textures also snap their size to their image.
        Vector3 pos = cachedTransform.localPosition;
        cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip = Flip.Nothing;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    public string text = "";
    public UIFont bitmapFont;
    public int fontSize = 20;
    public FontStyle fontStyle = FontStyle.Normal;
    public int spacingX;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public bool autoResizeBoxCollider;

    static readonly Regex s_symbols = new Regex(@"\[[^\[\]]*\]");
    static readonly Regex s_url = new Regex(@"\[url=([^\]]*)\](.*?)\[/url\]");

    // Size of the text laid out in lines of at most width, each character fontSize wide.
    public Vector2 printedSize
    {
        get
        {
            float charW = fontSize + spacingX, w = 0f;
            int lines = 0;
            foreach (string line in s_symbols.Replace(text ?? "", "").Split('\n'))
            {
                float lw = line.Length * charW;
                int n = width > 0 ? Mathf.Max(1, Mathf.CeilToInt(lw / width)) : 1;
                lines += n;
                w = Mathf.Max(w, n > 1 ? width : lw);
            }
            return new Vector2(w, lines * fontSize);
        }
    }

    // The [url=...] link under a world position, the text taken as one line from the label's left edge.
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        float x = worldPos.x - cachedTransform.position.x + printedSize.x * pivotOffset.x;
        int index = Mathf.FloorToInt(x / (fontSize + spacingX)), start = 0;
        string raw = text ?? "";
        int last = 0;
        foreach (Match m in s_url.Matches(raw))
        {
            start += s_symbols.Replace(raw.Substring(last, m.Index - last), "").Length;
            int len = s_symbols.Replace(m.Groups[2].Value, "").Length;
            if (index >= start && index < start + len) return m.Groups[1].Value;
            start += len;
            last = m.Index + m.Length;
        }
        return null;
    }
}

public class UIPanel : UIRect
{
    public Vector4 baseClipRegion;
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    // Clipped width, or the screen's when not clipped.
    public float width { get { return baseClipRegion.z > 0f ? baseClipRegion.z : Screen.width; } }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// pixelSizeAdjustment always divides this fixed height by the screen height, whatever the
    /// scaling style; NGUI's UIRoot takes its active height from its scaling style and its minimum
    /// and maximum heights.
    /// </summary>
    public int manualHeight = 640;

    // Virtual pixels per screen pixel.
    public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; } }
}
