using UnityEngine;

/// <summary>
/// Draws the camera-recording look of the game scene: a REC mark, plus static interference that
/// grows as the chasing creature comes closer.
/// </summary>
public class RecordingOverlay : MonoBehaviour
{
    /// <summary>
    /// From 0 to 1; set by NightHorrorManager during a chase and cleared when it ends.
    /// </summary>
    public static float ThreatIntensity { get; set; }

    [Header("Помехи")]
    [Tooltip("Число полос помех при наибольшей угрозе")]
    [SerializeField, Min(0)] private int maxNoiseBars = 220;
    [Tooltip("Прозрачность полос помех при наибольшей угрозе")]
    [SerializeField, Range(0f, 1f)] private float maxNoiseAlpha = 0.65f;

    [Header("Шрифт")]
    [SerializeField] private Font uiFont;

    private GUIStyle rec;

    private void InitStyles()
    {
        // GUI.skin can only be used inside OnGUI, so the style is built lazily on the first draw.
        if (rec != null)
        {
            return;
        }

        rec = new GUIStyle(GUI.skin.label)
        {
            fontSize = 24,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleLeft
        };
        rec.normal.textColor = new Color(0.95f, 0.15f, 0.12f);

        if (uiFont != null)
        {
            rec.font = uiFont;
        }
    }

    private void OnGUI()
    {
        // A higher depth draws below the other screens, so menus and prompts stay on top of the
        // recording picture.
        GUI.depth = 1;
        InitStyles();

        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color;
        Color oldContent = GUI.contentColor;
        float scale = Mathf.Min(Screen.width / 900f, Screen.height / 650f);
        GUI.matrix = Matrix4x4.TRS(
            new Vector3((Screen.width - 900f * scale) / 2f, (Screen.height - 650f * scale) / 2f, 0f),
            Quaternion.identity,
            Vector3.one * scale);
        GUI.color = Color.white;
        GUI.contentColor = Color.white;
        // The real screen in canvas units, so the overlay covers the whole screen and the mark
        // hugs its corner instead of the canvas edge.
        float left = -(Screen.width - 900f * scale) / (2f * scale);
        float top = -(Screen.height - 650f * scale) / (2f * scale);
        float width = Screen.width / scale;
        float height = Screen.height / scale;

        float threat = Mathf.Clamp01(ThreatIntensity);
        int bars = Mathf.RoundToInt(maxNoiseBars * threat);
        // Random bars are only generated on Repaint, like the static in RetroIntroComputer.
        if (bars > 0 && Event.current.type == EventType.Repaint)
        {
            Noise(new Rect(left, top, width, height), bars, maxNoiseAlpha * threat);
        }

        GUI.Label(new Rect(left + width - 130f, top + 10f, 120f, 40f), "● REC", rec);

        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
        GUI.contentColor = oldContent;
    }

    /// <summary>
    /// Grey bars of static scattered over the area, drawn on Repaint. The seed changes about 14
    /// times per second, so the pattern holds between steps.
    /// </summary>
    internal static void Noise(Rect area, int bars, float alpha)
    {
        var random = new System.Random(unchecked((int)(Time.unscaledTime * 14f)));
        for (int i = 0; i < bars; i++)
        {
            float value = (float)random.NextDouble();
            Rect bar = new Rect(
                area.x + (float)random.NextDouble() * area.width,
                area.y + (float)random.NextDouble() * area.height,
                random.Next(4, 55),
                random.Next(1, 5));
            RetroIntroComputer.Fill(bar, new Color(value, value, value, alpha));
        }
    }
}
