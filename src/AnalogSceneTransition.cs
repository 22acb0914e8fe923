using UnityEngine;

/// <summary>
/// Placed in the Outro scene. When the previous scene armed it before loading, it plays an analog
/// distortion while the picture fades in from black; unarmed, it does nothing.
/// </summary>
public class AnalogSceneTransition : MonoBehaviour
{
    public static float Duration { get; set; }
    public static float FadeInDuration { get; set; }
    public static bool Armed { get; set; }

    [Header("Помехи")]
    [Tooltip("Число полос помех в начале перехода; к концу их становится меньше")]
    [SerializeField, Min(0)] private int noiseBars = 260;
    [Tooltip("Прозрачность полос помех")]
    [SerializeField, Range(0f, 1f)] private float noiseAlpha = 0.65f;

    private bool playing;
    private float startedAt;
    private float duration;
    private float fadeInDuration;

    private void Start()
    {
        if (!Armed)
        {
            return;
        }

        // Disarmed at once, so a later load of this scene without an outro plays nothing.
        Armed = false;
        duration = Mathf.Max(0.1f, Duration);
        fadeInDuration = Mathf.Max(0.1f, FadeInDuration);
        startedAt = Time.unscaledTime;
        playing = true;
    }

    private void OnGUI()
    {
        // Above the scene's own screens, below SceneFade's black.
        GUI.depth = -100;
        // Everything is drawn on Repaint only; layout and input passes would draw nothing anyway.
        if (!playing || Event.current.type != EventType.Repaint)
        {
            return;
        }

        float elapsed = Time.unscaledTime - startedAt;
        if (elapsed >= Mathf.Max(duration, fadeInDuration))
        {
            playing = false;
            return;
        }

        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color;
        // A 1000x700 canvas stretched over the whole screen, as in RetroIntroComputer's static.
        GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(Screen.width / 1000f, Screen.height / 700f, 1f));

        float black = 1f - Mathf.Clamp01(elapsed / fadeInDuration);
        if (black > 0f)
        {
            RetroIntroComputer.Fill(new Rect(0, 0, 1000, 700), new Color(0f, 0f, 0f, black));
        }

        // The distortion weakens from full to none over its duration.
        float distortion = 1f - Mathf.Clamp01(elapsed / duration);
        if (distortion > 0f)
        {
            // Bars start inside 990x690, as in RetroIntroComputer's static.
            RecordingOverlay.Noise(new Rect(0, 0, 990, 690), Mathf.RoundToInt(noiseBars * distortion), noiseAlpha);
            for (int y = 0; y < 700; y += 5)
            {
                RetroIntroComputer.Fill(new Rect(0, y, 1000, 1), new Color(0f, 0f, 0f, 0.2f * distortion));
            }
        }

        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
    }
}
