/*
 * Shows a paged instruction overlay once per scene, a set delay after Start, as long as the
 * computer and settings menus are both closed. While the static IsOpen flag is set, LateUpdate
 * unlocks the cursor every frame and OnGUI draws the current page scaled to the screen. The last
 * page's button closes the overlay and locks the cursor again. Execution order 200 makes its
 * Update and LateUpdate run after scripts with a lower order in the same frame.
 */
using UnityEngine;

[DefaultExecutionOrder(200)]
public class LunarTutorial : MonoBehaviour
{
    [Header("Появление инструкции")]
    [Tooltip("Задержка после начала сцены в секундах")]
    [SerializeField, Min(0f)] private float showDelaySeconds = 10f;

    [Tooltip("Текст каждой страницы можно изменить")]
    [SerializeField, TextArea(3, 7)] private string[] pages =
    {
        "Вы прибыли на Луну. Осмотритесь и войдите в модуль через шлюз. Для взаимодействия используйте клавишу E.",
        "Подойдите к компьютеру в модуле. Закажите семена: они появятся в точке доставки.",
        "Возьмите семена, выберите их в инвентаре и посадите на свободную грядку.",
        "Следите за условиями в модуле и дождитесь роста растений. При необходимости восстановите питание.",
        "Соберите растения, положите их в коробку и отправьте урожай через вкладку задач на компьютере. Там же можно увидеть прогресс."
    };
    [SerializeField] private Font font;

    /// <summary>
    /// The flag is static so other scripts can query it; Awake clears it because a static value
    /// survives scene loads.
    /// </summary>
    public static bool IsOpen { get; private set; }

    private int page;
    private float showAt;
    private bool shown;
    private GUIStyle heading;
    private GUIStyle body;
    private GUIStyle button;

    private void Awake()
    {
        IsOpen = false;
    }

    private void Start()
    {
        // Uses unscaled time, so a paused or slowed timescale does not delay the overlay.
        showAt = Time.unscaledTime + Mathf.Max(0f, showDelaySeconds);
    }

    private void Update()
    {
        // Инструкция не прерывает чтение компьютера или настройки, если игроку хватило терпения дождаться показа.
        if (shown || Time.unscaledTime < showAt || ComputerMenu.IsOpen || SettingsMenu.IsOpen)
        {
            return;
        }

        // The overlay is marked as shown before the empty check, so an empty page list is never
        // retried.
        shown = true;
        if (pages == null || pages.Length == 0)
        {
            return;
        }
        IsOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void LateUpdate()
    {
        if (IsOpen)
        {
            // This repeats every frame so that any cursor locking done elsewhere in Update is
            // undone while the overlay is up.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    private void InitStyles()
    {
        // Styles are built on the first OnGUI call because GUI.skin can only be read inside OnGUI;
        // heading serves as the flag for all three.
        if (heading != null)
        {
            return;
        }

        heading = new GUIStyle(GUI.skin.label)
        {
            fontSize = 28,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter
        };
        body = new GUIStyle(GUI.skin.label)
        {
            fontSize = 19,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            wordWrap = true
        };
        button = new GUIStyle(GUI.skin.button)
        {
            fontSize = 18,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            border = new RectOffset(14, 14, 14, 14)
        };
        // Only the background textures are taken from RoundedUI styles; the rest of each style
        // comes from the default skin.
        button.normal.background = RoundedUI.Style(new Color(0.2f, 0.55f, 0.78f)).normal.background;
        button.hover.background = RoundedUI.Style(new Color(0.12f, 0.38f, 0.58f)).normal.background;
        button.active.background = button.hover.background;

        heading.normal.textColor = Color.white;
        body.normal.textColor = Color.white;
        button.normal.textColor = Color.white;
        button.hover.textColor = new Color(0.85f, 0.93f, 1f);
        button.active.textColor = Color.white;

        if (font != null)
        {
            heading.font = font;
            body.font = font;
            button.font = font;
        }
    }

    private void OnGUI()
    {
        if (!IsOpen || pages == null || pages.Length == 0)
        {
            return;
        }
        InitStyles();

        // The previous matrix and colours are saved here and put back at the end, so other OnGUI
        // code is drawn unscaled.
        Matrix4x4 prevMatrix = GUI.matrix;
        Color prevColor = GUI.color;
        Color prevContent = GUI.contentColor;
        // The layout is authored on a 900x650 canvas. The scale fits it to the screen and the
        // offset centres it; on 1800x1300, the scale is 2 and the offset is 0.
        float scale = Mathf.Min(Screen.width / 900f, Screen.height / 650f);
        GUI.matrix = Matrix4x4.TRS(
            new Vector3((Screen.width - 900f * scale) / 2f, (Screen.height - 650f * scale) / 2f, 0),
            Quaternion.identity,
            Vector3.one * scale);
        GUI.color = Color.white;
        GUI.contentColor = Color.white;

        // Draws a dark outer panel, then a lighter inset panel, then the title tab overlapping the
        // top edge.
        RoundedUI.Draw(new Rect(130, 35, 640, 580), new Color(0.04f, 0.08f, 0.14f));
        RoundedUI.Draw(new Rect(135, 40, 630, 570), new Color(0.13f, 0.28f, 0.39f));
        RoundedUI.Draw(new Rect(260, 25, 380, 60), new Color(0.2f, 0.55f, 0.78f));
        GUI.Label(new Rect(260, 25, 380, 60), "ИНСТРУКЦИЯ", heading);
        GUI.Label(new Rect(180, 125, 540, 55), "Шаг " + (page + 1) + " из " + pages.Length, heading);
        GUI.Label(new Rect(185, 195, 530, 250), pages[page], body);
        if (GUI.Button(new Rect(350, 550, 200, 42), page == pages.Length - 1 ? "Понятно" : "Далее", button))
        {
            GameAudio.PlayEffect(GameAudio.Effect.Button);
            // After the last page, page stays equal to pages.Length. OnGUI never indexes it again
            // because Close clears IsOpen.
            page++;
            if (page >= pages.Length)
            {
                Close();
            }
        }
        GUI.matrix = prevMatrix;
        GUI.color = prevColor;
        GUI.contentColor = prevContent;
    }

    private void Close()
    {
        IsOpen = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void OnDisable()
    {
        // Closing on disable keeps the static IsOpen flag from staying set and the cursor from
        // staying unlocked.
        if (IsOpen)
        {
            Close();
        }
    }
}
