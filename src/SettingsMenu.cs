/*
 * Shows a settings panel on Escape in which the player sets master volume and mouse sensitivity.
 * Update toggles the static IsOpen flag and frees or relocks the cursor. OnGUI draws the panel
 * only while that flag is set, building its styles on the first drawn frame. Volume is read from
 * PlayerPrefs in Start, applied to AudioListener on each slider change and written to disk in
 * Close. OnDisable also runs Close, so an open panel never outlives its object.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Escape opens it during play. It does not open while the computer or the tutorial is open, or
/// in the frame in which Escape closed the computer: if this Update runs first the computer is
/// still open, and if it runs later LastClosedFrame is this frame, so both orders hold.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    private const string VolumeKey = "settings_volume";

    [Tooltip("Управление игроком; если пусто, ищется в сцене")]
    [SerializeField] private MoonPlayerController player;

    [Header("Шрифт")]
    [SerializeField] private Font uiFont;

    public static bool IsOpen { get; private set; }

    private float volume = 1f;
    private GUIStyle title, text, button;

    private void Awake()
    {
        // Statics keep their value across scene loads, so each new instance clears the flag
        // instead of inheriting an open state.
        IsOpen = false;
    }

    private void Start()
    {
        if (player == null)
        {
            // Only active objects are searched; with none found, player stays null and OnGUI
            // leaves out the sensitivity row.
            player = FindFirstObjectByType<MoonPlayerController>();
        }

        // A missing setting counts as full volume, as in the intro.
        volume = Mathf.Clamp01(PlayerPrefs.GetFloat(VolumeKey, 1f));
        AudioListener.volume = volume;
    }

    private void Update()
    {
        // Keyboard.current is null when no keyboard is connected, which reads here as no press.
        bool escape = Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame;

        if (!escape)
        {
            return;
        }

        // Escape always closes an open panel, with none of the checks that guard opening.
        if (IsOpen)
        {
            Close();
        }
        else if (!ComputerMenu.IsOpen && !LunarTutorial.IsOpen && ComputerMenu.LastClosedFrame != Time.frameCount)
        {
            Open();
        }
    }

    private void Open()
    {
        IsOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void Close()
    {
        IsOpen = false;
        // The volume is written to disk once per visit rather than on every slider step.
        PlayerPrefs.Save();
        // Close always ends with a locked, hidden cursor, whatever the cursor state was before
        // Open.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void OnDisable()
    {
        // Closing here keeps the static flag from staying true after the object is disabled or
        // destroyed, and still saves the volume.
        if (IsOpen)
        {
            Close();
        }
    }

    private void InitStyles()
    {
        // Styles are built here rather than in Awake because GUI.skin can only be read inside
        // OnGUI; the title style serves as the built-once marker.
        if (title != null)
        {
            return;
        }

        title = new GUIStyle(GUI.skin.label)
        {
            fontSize = 30,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter
        };
        title.normal.textColor = Color.white;

        text = new GUIStyle(GUI.skin.label)
        {
            fontSize = 20,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleLeft
        };
        text.normal.textColor = new Color(0.09f, 0.20f, 0.30f);

        button = new GUIStyle(GUI.skin.button)
        {
            fontSize = 20,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            border = new RectOffset(14, 14, 14, 14)
        };
        button.normal.background = RoundedUI.Style(new Color(0.30f, 0.65f, 0.85f)).normal.background;
        button.hover.background = RoundedUI.Style(new Color(0.16f, 0.48f, 0.72f)).normal.background;
        button.active.background = button.hover.background;
        button.normal.textColor = Color.white;
        button.hover.textColor = new Color(0.82f, 0.90f, 0.96f);
        button.active.textColor = Color.white;

        if (uiFont != null)
        {
            title.font = uiFont;
            text.font = uiFont;
            button.font = uiFont;
        }
    }

    private void OnGUI()
    {
        if (!IsOpen)
        {
            return;
        }
        InitStyles();

        // The saved matrix and colours are put back at the end so that later OnGUI drawing is not
        // scaled or tinted.
        Matrix4x4 prevMatrix = GUI.matrix;
        Color prevColor = GUI.color;
        Color prevContent = GUI.contentColor;
        // The layout is authored on a 900x650 canvas, scaled evenly and centred.
        float scale = Mathf.Min(Screen.width / 900f, Screen.height / 650f);
        // At 1920x1080 the scale is min(2.133, 1.662) = 1.662, the canvas becomes 1495x1080, and
        // it is offset by (212, 0).
        GUI.matrix = Matrix4x4.TRS(
            new Vector3((Screen.width - 900f * scale) / 2f, (Screen.height - 650f * scale) / 2f, 0f),
            Quaternion.identity,
            Vector3.one * scale);
        GUI.color = Color.white;
        GUI.contentColor = Color.white;

        // Each dark rectangle under a lighter one inset by 5 or 6 pixels leaves a dark frame
        // around it.
        RoundedUI.Draw(new Rect(200, 140, 500, 380), new Color(0.07f, 0.14f, 0.24f));
        RoundedUI.Draw(new Rect(206, 146, 488, 368), new Color(0.83f, 0.93f, 0.97f));
        RoundedUI.Draw(new Rect(270, 115, 360, 70), new Color(0.07f, 0.14f, 0.24f));
        RoundedUI.Draw(new Rect(275, 120, 350, 60), new Color(0.16f, 0.48f, 0.72f));
        GUI.Label(new Rect(275, 120, 350, 60), "НАСТРОЙКИ", title);

        // A volume of 0.456 shows as 46 %.
        GUI.Label(new Rect(250, 215, 400, 35), "Громкость: " + Mathf.RoundToInt(volume * 100f) + " %", text);
        float newVolume = GUI.HorizontalSlider(new Rect(250, 258, 400, 20), volume, 0f, 1f);
        // The comparison skips the audio and prefs writes on frames when the slider is not moved.
        if (newVolume != volume)
        {
            volume = newVolume;
            AudioListener.volume = volume;
            PlayerPrefs.SetFloat(VolumeKey, volume);
        }

        if (player != null)
        {
            GUI.Label(new Rect(250, 305, 400, 35), "Чувствительность мыши: " + player.MouseSensitivity.ToString("F3"), text);
            // The range matches the clamp in the MouseSensitivity setter.
            player.MouseSensitivity = GUI.HorizontalSlider(new Rect(250, 348, 400, 20), player.MouseSensitivity, 0.001f, 1.5f);
        }

        if (ComputerMenu.SoundButton(new Rect(350, 430, 200, 48), "Закрыть", button))
        {
            Close();
        }

        GUI.matrix = prevMatrix;
        GUI.color = prevColor;
        GUI.contentColor = prevContent;
    }
}
