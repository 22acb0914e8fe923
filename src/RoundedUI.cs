using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rounded panels for the IMGUI screens. One texture and style per colour, built on first use.
/// </summary>
public static class RoundedUI
{
    // The corner radius stays inside the 14-pixel border, so corners are never stretched.
    private const int TextureSize = 32;
    private const float Radius = 12f;
    private const int Border = 14;

    private static readonly Dictionary<Color, GUIStyle> styles = new Dictionary<Color, GUIStyle>();

    /// <summary>
    /// Must be called inside OnGUI, because the style is based on GUI.skin.
    /// </summary>
    public static GUIStyle Style(Color color)
    {
        // The texture is rebuilt if Unity has unloaded it, for example after a scene change.
        if (styles.TryGetValue(color, out GUIStyle style) && style.normal.background != null)
        {
            return style;
        }

        style = new GUIStyle(GUI.skin.box);
        style.normal.background = Rounded(TextureSize, TextureSize, Radius, color);
        style.border = new RectOffset(Border, Border, Border, Border);
        styles[color] = style;
        return style;
    }

    public static void Draw(Rect rect, Color color)
    {
        GUI.Box(rect, GUIContent.none, Style(color));
    }

    /// <summary>
    /// Same rounding as PlayerInventory: alpha fades over about one pixel where the distance to
    /// the clamped centre passes the radius.
    /// </summary>
    private static Texture2D Rounded(int width, int height, float radius, Color color)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Clamping to the inner rectangle makes distance zero everywhere except in the
                // four corner areas.
                float cx = Mathf.Clamp(x + 0.5f, radius, width - radius);
                float cy = Mathf.Clamp(y + 0.5f, radius, height - radius);
                float distance = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(cx, cy));

                Color pixel = color;
                pixel.a *= Mathf.Clamp01(radius + 0.5f - distance);
                texture.SetPixel(x, y, pixel);
            }
        }

        texture.Apply();
        return texture;
    }
}
