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
        style.normal.background = PlayerInventory.Rounded(TextureSize, TextureSize, Radius, color);
        style.border = new RectOffset(Border, Border, Border, Border);
        styles[color] = style;
        return style;
    }

    public static void Draw(Rect rect, Color color)
    {
        GUI.Box(rect, GUIContent.none, Style(color));
    }
}
