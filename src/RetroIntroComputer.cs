/*
 * Runs an intro scene that draws a fake computer desktop with IMGUI inside a part of the screen.
 * It opens a letter window first, then lets the player start a camera recording that plays static
 * before the game scene loads. OnGUI maps a virtual 1000×700 canvas onto screenArea through
 * GUI.matrix, so every drawing rectangle uses that canvas's coordinates. The recording button sets
 * playingRecording and a start time, and Update polls these to load the scene after staticSeconds.
 * Styles and the two scrollbar textures are built on the first OnGUI call, and OnDestroy releases
 * the textures.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class RetroIntroComputer : MonoBehaviour
{
    [Header("Переход в основную игру")]
    [SerializeField] private string gameSceneName = "Game";
    [SerializeField, Min(.1f)] private float staticSeconds = 2f;

    [Header("Экран на модели компьютера")]
    [Tooltip("Положение и размер интерфейса на экране Game: от 0 до 1; X/Y отсчитываются от левого верхнего угла")]
    [SerializeField] private Rect screenArea = new Rect(.1f, .08f, .8f, .84f);
    [SerializeField] private Font pixelFont;

    [Header("Письмо")]
    [SerializeField, TextArea(8, 16)] private string letterText =
        "Здравствуйте!\n\n" +
        "Рад, что вы откликнулись на наше предложение. Думаю, вы уже ознакомились с задачей, но ещё раз напомню.\n\n" +
        "Вам предстоит выращивать растения в лунном модуле, следить за условиями и отправлять урожай на корабль. " +
        "Всё необходимое можно заказать через бортовой компьютер.\n\n" +
        "Ваша работа очень важна для нас. Надеемся на вас!\n\nУдачи!";
    [SerializeField] private AudioClip letterVoice;
    [Tooltip("Через сколько секунд после первого открытия можно закрыть письмо")]
    [SerializeField, Min(0)] private float firstCloseDelay = 20f;

    [Header("Звуки")]
    [SerializeField] private AudioClip mouseClick;
    [SerializeField, Range(0, 1)] private float clickVolume = .8f;
    [SerializeField, Range(0, 1)] private float staticVolume = .5f;
    [SerializeField] private AudioClip staticSound;

    private AudioSource sound;
    /// <summary>
    /// letterOpen starts true, and hasClosedLetter is never reset once set.
    /// </summary>
    private bool letterOpen = true, hasClosedLetter, playingRecording;
    private float letterOpenedAt, staticStartedAt;
    private string error = "";
    private Vector2 letterScroll;
    private GUIStyle desktopIcon, header, text, small, close, windowButton, scrollbar, scrollbarThumb;
    private Texture2D track, thumb;

    private void Start()
    {
        sound = GetComponent<AudioSource>();
        sound.spatialBlend = 0;
        // The saved volume defaults to 1 when the key is absent and is clamped to the 0–1 range.
        AudioListener.volume = Mathf.Clamp01(PlayerPrefs.GetFloat("settings_volume", 1));
        // The cursor is unlocked and shown so the IMGUI buttons can be clicked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        OpenLetter();
    }

    private void OpenLetter()
    {
        letterOpen = true;
        // The timers use unscaledTime, so they keep running even when Time.timeScale is changed.
        letterOpenedAt = Time.unscaledTime;
        letterScroll = Vector2.zero;
        // The voice is set as the source's main clip, so the later sound.Stop calls cut it off
        // when the letter closes or the recording starts.
        if (letterVoice) { sound.clip = letterVoice; sound.Play(); }
    }

    private void Click() { if (mouseClick) sound.PlayOneShot(mouseClick, clickVolume); }

    private void Update()
    {
        // The wait is at least 0.1 s even if staticSeconds is set lower from code, because the Min
        // attribute only limits the inspector.
        if (!playingRecording ||
            Time.unscaledTime - staticStartedAt < Mathf.Max(.1f, staticSeconds)) return;

        // The flag is cleared before loading, so a missing scene sets the error once and the
        // desktop comes back instead of retrying every frame.
        playingRecording = false;
        // The check passes only for scenes that are in the build settings.
        if (Application.CanStreamedLevelBeLoaded(gameSceneName))
            SceneManager.LoadScene(gameSceneName);
        else error = "Не найдена сцена «" + gameSceneName + "». Добавьте её в список сцен для сборки.";
    }

    private Texture2D Solid(Color c)
    {
        // The caller owns the 1×1 texture, and OnDestroy destroys the two made here.
        var t = new Texture2D(1, 1); t.SetPixel(0, 0, c); t.Apply(); return t;
    }

    private void MakeStyles()
    {
        // GUI.skin can only be read inside OnGUI, so the styles are built there once, and a
        // non-null text style marks that they are done.
        if (text != null) return;

        text = new GUIStyle(GUI.skin.label)
        {
            fontSize = 20, wordWrap = true,
            alignment = TextAnchor.UpperLeft,
            padding = new RectOffset(5, 5, 5, 5)
        };
        text.normal.textColor = new Color(.08f, .08f, .12f);
        // Hover gets the same colour as normal so the labels don't change when the mouse is over
        // them.
        text.hover.textColor = text.normal.textColor;

        small = new GUIStyle(text) { fontSize = 14, alignment = TextAnchor.MiddleLeft };

        header = new GUIStyle(text)
        {
            fontSize = 20, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft
        };
        header.normal.textColor = Color.white;
        header.hover.textColor = Color.white;

        desktopIcon = new GUIStyle(GUI.skin.button)
        {
            fontSize = 18, alignment = TextAnchor.MiddleCenter, wordWrap = true,
            fontStyle = FontStyle.Bold
        };
        desktopIcon.normal.textColor = Color.white;
        desktopIcon.hover.textColor = Color.white;

        windowButton = new GUIStyle(GUI.skin.button)
        {
            fontSize = 17, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter
        };
        close = new GUIStyle(windowButton) { fontSize = 22 };

        // The font is only replaced when one is assigned; otherwise the skin's font stays.
        if (pixelFont) foreach (var s in new[] { text, small, header, desktopIcon, windowButton, close }) s.font = pixelFont;
        track = Solid(new Color(.8f, .82f, .85f));
        thumb = Solid(new Color(.35f, .45f, .6f));
        (scrollbar = new GUIStyle(GUI.skin.verticalScrollbar)).normal.background = track;
        (scrollbarThumb = new GUIStyle(GUI.skin.verticalScrollbarThumb)).normal.background = thumb;
    }

    private void OnGUI()
    {
        MakeStyles();

        // The colours and matrix are saved here and put back at the end, so other OnGUI drawing
        // isn't affected.
        Color backup = GUI.color, backupText = GUI.contentColor;
        Matrix4x4 backupMatrix = GUI.matrix;
        GUI.color = GUI.contentColor = Color.white;

        float x = screenArea.x * Screen.width, y = screenArea.y * Screen.height;
        // The size is kept at least 1 so the scale never becomes zero.
        float areaWidth = Mathf.Max(1, screenArea.width * Screen.width), areaHeight = Mathf.Max(1, screenArea.height * Screen.height);
        GUI.matrix = Matrix4x4.TRS(new Vector3(x, y, 0), Quaternion.identity, new Vector3(areaWidth / 1000f, areaHeight / 700f, 1));
        GUI.BeginGroup(new Rect(0, 0, 1000, 700));

        Fill(new Rect(0, 0, 1000, 700), new Color(.23f, .55f, .76f));
        Fill(new Rect(0, 658, 1000, 42), new Color(.1f, .25f, .52f));
        GUI.Label(new Rect(12, 660, 300, 35), "ЛУННЫЙ АРХИВ", header);

        if (playingRecording)
        {
            Fill(new Rect(0, 0, 1000, 700), new Color(.05f, .06f, .08f));
            if (Event.current.type == EventType.Repaint)
            {
                // The seed changes about 14 times a second, so the noise holds still between
                // repaints in that window; at 2.0 s the seed is 28. It only runs on Repaint
                // because Fill draws nothing on other events.
                var random = new System.Random(unchecked((int)(Time.unscaledTime * 14f)));
                for (int i = 0; i < 260; i++)
                {
                    float value = (float)random.NextDouble();
                    Fill(new Rect(random.Next(0, 990), random.Next(0, 690), random.Next(4, 55), random.Next(1, 5)),
                        new Color(value, value, value, .65f));
                }
            }
            GUI.Label(new Rect(270, 310, 500, 50), "ВОСПРОИЗВЕДЕНИЕ ЗАПИСИ...", header);
        }
        else
        {
            bool canUse = GUI.enabled;
            // The desktop icons are disabled while the letter is open, and the earlier enabled
            // state is put back afterwards.
            GUI.enabled = canUse && !letterOpen;
            if (GUI.Button(new Rect(35, 45, 175, 120), "▤\nПрочитать", desktopIcon)) { Click(); OpenLetter(); }
            if (GUI.Button(new Rect(35, 190, 175, 120), "▶\nЗапись камеры", desktopIcon))
            { sound.Stop(); Click(); if (staticSound) sound.PlayOneShot(staticSound, staticVolume); playingRecording = true; staticStartedAt = Time.unscaledTime; error = ""; }
            GUI.enabled = canUse;
            if (!string.IsNullOrEmpty(error)) GUI.Label(new Rect(240, 580, 700, 55), error, text);
            if (letterOpen) DrawLetter();
        }

        if (Event.current.type == EventType.Repaint)
            for (int yy = 0; yy < 700; yy += 5) Fill(new Rect(0, yy, 1000, 1), new Color(0, 0, 0, .09f));

        GUI.EndGroup();
        GUI.matrix = backupMatrix;
        GUI.color = backup;
        GUI.contentColor = backupText;
    }

    private void DrawLetter()
    {
        Fill(new Rect(110, 55, 790, 555), new Color(.08f, .12f, .2f));
        Fill(new Rect(114, 59, 782, 547), new Color(.8f, .83f, .86f));
        Fill(new Rect(118, 63, 774, 39), new Color(.1f, .27f, .57f));
        GUI.Label(new Rect(130, 65, 650, 35), "Прочитать — Блокнот", header);
        // Before the first close, the letter may only close once firstCloseDelay seconds have
        // passed since it was opened.
        bool canClose = hasClosedLetter || Time.unscaledTime - letterOpenedAt >= Mathf.Max(0, firstCloseDelay);
        bool canUse = GUI.enabled;
        GUI.enabled = canUse && canClose;
        if (GUI.Button(new Rect(850, 66, 37, 32), "×", close))
        { sound.Stop(); Click(); letterOpen = false; hasClosedLetter = true; }
        GUI.enabled = canUse;

        Fill(new Rect(126, 112, 758, 440), Color.white);
        // The coloured scrollbar styles stand in for the skin's while the scroll view is drawn;
        // the skin's own are put back after it, so other screens keep the default look.
        GUIStyle bar = GUI.skin.verticalScrollbar, barThumb = GUI.skin.verticalScrollbarThumb;
        GUI.skin.verticalScrollbar = scrollbar; GUI.skin.verticalScrollbarThumb = scrollbarThumb;
        // The text is measured at 700 wide to match the label; the extra 24 covers the label's
        // 10-unit offset. A floor of 420 keeps short text from shrinking the content.
        float contentHeight = Mathf.Max(420, text.CalcHeight(new GUIContent(letterText), 700) + 24);
        letterScroll = GUI.BeginScrollView(new Rect(130, 116, 750, 432), letterScroll, new Rect(0, 0, 716, contentHeight), false, true);
        GUI.Label(new Rect(10, 10, 700, contentHeight - 20), letterText, text);
        GUI.EndScrollView();
        GUI.skin.verticalScrollbar = bar; GUI.skin.verticalScrollbarThumb = barThumb;
        // The countdown rounds up: with a 20 s delay and 7.3 s gone, 12.7 shows as 13 sec.
        string status = canClose ? "Можно закрыть письмо" : "Закрыть можно через " +
            Mathf.CeilToInt(firstCloseDelay - (Time.unscaledTime - letterOpenedAt)) + " сек.";
        GUI.Label(new Rect(130, 560, 700, 32), status, small);
    }

    internal static void Fill(Rect r, Color c)
    {
        // Fill draws only on Repaint, so Layout and input events pass through without drawing.
        if (Event.current.type != EventType.Repaint) return;
        var backup = GUI.color; GUI.color = c;
        GUI.DrawTexture(r, Texture2D.whiteTexture);
        GUI.color = backup;
    }

    private void OnDestroy()
    {
        // These textures were made by Solid in MakeStyles and are freed here; both stay null if
        // OnGUI never ran.
        if (track) Destroy(track);
        if (thumb) Destroy(thumb);
    }
}
