/*
 * Runs an in-game computer screen, drawn with immediate-mode GUI while IsOpen is set. On it the
 * player buys seed packages that appear at a delivery point, buys upgrade levels that brighten the
 * lamp lights, reads simulated air readings and ships the harvest box contents for money. Money
 * and TotalUpgradeLevels are static, so other scripts read one shared balance, which Awake resets
 * to startingMoney. Open unlocks the cursor; Close, reached from the close button, Escape in
 * Update or OnDisable, locks it again and records the frame. Once each of the first six crops has
 * been shipped up to its target, a coroutine loads the outro scene after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The screen only draws and takes input while the static IsOpen is true, so at most one open state
/// exists across all instances.
/// </summary>
public class ComputerMenu : MonoBehaviour
{
    /// <summary>
    /// Catalog entry for one crop; name is also the key that harvest stacks and sold counts are
    /// matched against, compared case-insensitively.
    /// </summary>
    [System.Serializable]
    public class Seed
    {
        public string name;
        [Min(0)] public int price;
        public Texture2D icon;
        [Tooltip("Иконка урожая на вкладке задач; если пусто, используется иконка семян")]
        public Texture2D taskIcon;
        /// <summary>
        /// Optional per-crop package; BuySeed falls back to seedPackagePrefab when this is null.
        /// </summary>
        public SeedPackage packagePrefab;
        /// <summary>
        /// Money paid per harvested unit in SendHarvest; a negative value is treated as zero there.
        /// </summary>
        [Min(0)] public int harvestPayout = 50;
        [Tooltip("Сколько растений этого вида нужно отправить для задачи"), Min(1)]
        public int taskRequired = 5;

        /// <summary>
        /// Only the name and price are set here, so entries built this way keep the field
        /// initializers, such as a payout of 50 and a task target of 5.
        /// </summary>
        public Seed(string name, int price)
        {
            this.name = name;
            this.price = price;
        }
    }

    /// <summary>
    /// UpdateTasksCompleted and DrawTasks look only at the first six entries, so the order and
    /// count of this array decide which crops make up the tasks.
    /// </summary>
    [SerializeField]
    Seed[] seeds = new Seed[]
    {
        new Seed("Томат", 10),
        new Seed("Нут", 20),
        new Seed("Резуховидка", 30),
        new Seed("Картофель", 40),
        new Seed("Хлопок", 45),
        new Seed("Чай", 50)
    };

    [System.Serializable]
    public class Upgrade
    {
        public string name;
        public Texture2D icon;
        /// <summary>
        /// The length of prices is the number of levels, and prices[level] is the cost of the next
        /// level, so level equal to prices.Length means the upgrade is maxed.
        /// </summary>
        public int[] prices = new int[] { 100, 200, 300, 400 };
        /// <summary>
        /// Runtime only; Awake sets it back to zero.
        /// </summary>
        [System.NonSerialized] public int level;

        public Upgrade(string name) { this.name = name; }
    }

    [Header("Тестовый баланс и улучшения")]
    [SerializeField, Min(0)] int startingMoney = 1000;
    [SerializeField] Upgrade[] upgrades = new Upgrade[]
    {
        new Upgrade("Лампа"),
        new Upgrade("Влажность"),
        new Upgrade("Проветривание")
    };
    [Header("Источники света для улучшения лампы")]
    [Tooltip("Назначьте пять источников света")]
    [SerializeField] Light[] lampLights = new Light[5];
    /// <summary>
    /// Baseline intensities captured in Awake, indexed like lampLights; UpdateLampLights adds to
    /// these rather than to the current intensity, so buying levels never compounds.
    /// </summary>
    float[] initialLightIntensities;
    [Tooltip("На сколько увеличивается интенсивность каждого источника за уровень лампы")]
    [SerializeField, Min(0)] float intensityPerLevel = 0.25f;
    /// <summary>
    /// One message shared by every tab; switching tabs clears it.
    /// </summary>
    string statusMessage = "";
    /// <summary>
    /// Guards against starting the outro coroutine a second time if another shipment arrives while
    /// it waits.
    /// </summary>
    bool outroScheduled;
    /// <summary>
    /// Case-insensitive keys so counts line up with the case-insensitive Seed.name matching in
    /// SendHarvest.
    /// </summary>
    readonly Dictionary<string, int> soldCounts = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
    public static int Money { get; private set; }
    public static int TotalUpgradeLevels { get; private set; }
    public bool AllTasksCompleted { get; private set; }
    [Header("Конец игры")]
    [SerializeField] string outroSceneName = "Outro";
    [SerializeField, Min(0f)] float outroDelaySeconds = 2f;
    [SerializeField, Min(0.1f)] float outroDistortionSeconds = 2f;
    [SerializeField, Min(0.01f)] float outroFadeOutSeconds = 1f;
    [SerializeField, Min(0.01f)] float outroFadeInSeconds = 1.5f;
    [Header("Отправка урожая")]
    [SerializeField] HarvestBox harvestBox;
    /// <summary>
    /// Time.time of the last ventilation; DrawIndicators measures the oxygen wave from this moment.
    /// </summary>
    float gasResetTime;

    [Header("Доставка семян")]
    [SerializeField] Transform deliveryPoint;
    [SerializeField] SeedPackage seedPackagePrefab;

    [Header("Шрифт и расположение текста")]
    [SerializeField] Font uiFont;
    [SerializeField, Tooltip("Сдвиг заголовка: X — вправо, Y — вниз")] Vector2 titleOffset;
    [SerializeField, Tooltip("Сдвиг названий семян: X — вправо, Y — вниз")] Vector2 seedNameOffset;
    [SerializeField, Tooltip("Сдвиг цен: X — вправо, Y — вниз")] Vector2 priceOffset;
    [SerializeField, Tooltip("Сдвиг текста на вкладках: X — вправо, Y — вниз")] Vector2 tabTextOffset;
    /// <summary>
    /// 0 is seeds, 1 upgrades, 2 indicators; any other value draws the tasks tab.
    /// </summary>
    int tab;
    Vector2 scroll;
    /// <summary>
    /// Built once by InitStyles on the first OnGUI while the screen is open, because they copy
    /// styles from GUI.skin.
    /// </summary>
    GUIStyle title, button, selectedButton, row, text, closeButton;
    Texture2D darkTex, blueTex, selectedTex, rowTex, redTex;
    [SerializeField] int titleFontSize = 30;
    [SerializeField] int buttonFontSize = 20;
    [SerializeField] int seedFontSize = 19;
    Texture2D circleTex;
    GUIStyle smallText, cardTitle;
    public static bool IsOpen { get; private set; }
    /// <summary>
    /// Frame number of the most recent Close, or -1 if the screen has never been closed.
    /// </summary>
    public static int LastClosedFrame { get; private set; } = -1;

    void Awake()
    {
        GameSessionStats.StartIfNeeded();
        // Because Money is static, every Awake of this component overwrites any balance left from
        // before.
        Money = startingMoney;
        // Sized to match lampLights; slots with no light keep a baseline of 0 and are skipped
        // later anyway.
        initialLightIntensities = new float[lampLights.Length];
        for (int i = 0; i < lampLights.Length; i++)
            if (lampLights[i] != null) initialLightIntensities[i] = lampLights[i].intensity;
        TotalUpgradeLevels = 0;
        foreach (Upgrade u in upgrades) u.level = 0;
    }

    public void Open()
    {
        IsOpen = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void Close()
    {
        IsOpen = false;
        // Lets other code compare against Time.frameCount to tell whether the screen closed this
        // very frame.
        LastClosedFrame = Time.frameCount;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void OnDisable()
    {
        // Without this, disabling the object while open would leave the static IsOpen true and the
        // cursor unlocked.
        if (IsOpen) Close();
    }

    void Update()
    {
        if (!IsOpen) return;
        // Keyboard.current is null when no keyboard is connected, so Escape is then simply not
        // checked.
        bool escape = Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame;
        if (escape) Close();
    }

    /// <summary>
    /// Each call creates a new 1×1 texture; the ones kept in fields are destroyed in OnDestroy.
    /// </summary>
    Texture2D MakeTexture(Color c)
    {
        Texture2D t = new Texture2D(1, 1);
        t.SetPixel(0, 0, c);
        t.Apply();
        return t;
    }

    void InitStyles()
    {
        // All styles are built together, so a non-null title means the rest already exist.
        if (title != null) return;
        darkTex = MakeTexture(new Color(0.07f, 0.14f, 0.24f));
        blueTex = MakeTexture(new Color(0.30f, 0.65f, 0.85f));
        selectedTex = MakeTexture(new Color(0.16f, 0.48f, 0.72f));
        rowTex = MakeTexture(new Color(0.83f, 0.93f, 0.97f));
        redTex = MakeTexture(new Color(0.84f, 0.30f, 0.35f));

        title = new GUIStyle(GUI.skin.label)
        {
            fontSize = titleFontSize,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter
        };
        title.normal.textColor = Color.white;
        title.hover.textColor = Color.white;
        title.active.textColor = Color.white;
        title.focused.textColor = Color.white;

        button = new GUIStyle(GUI.skin.button)
        {
            fontSize = buttonFontSize,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter
        };
        // A 14-pixel border keeps the rounded corners of the background at their size while the
        // middle stretches to the button rect.
        button.border = new RectOffset(14, 14, 14, 14);
        button.normal.background = RoundedUI.Style(new Color(0.30f, 0.65f, 0.85f)).normal.background;
        button.normal.textColor = Color.white;
        button.hover.background = RoundedUI.Style(new Color(0.16f, 0.48f, 0.72f)).normal.background;
        button.hover.textColor = new Color(0.82f, 0.90f, 0.96f);
        button.active.background = RoundedUI.Style(new Color(0.16f, 0.48f, 0.72f)).normal.background;
        button.active.textColor = Color.white;

        // Copies button and swaps only the normal background to the darker hover colour, so the
        // current tab looks pressed.
        selectedButton = new GUIStyle(button);
        selectedButton.normal.background = RoundedUI.Style(new Color(0.16f, 0.48f, 0.72f)).normal.background;

        row = new GUIStyle(GUI.skin.box);
        row.normal.background = RoundedUI.Style(new Color(0.83f, 0.93f, 0.97f)).normal.background;
        row.border = new RectOffset(14, 14, 14, 14);

        text = new GUIStyle(GUI.skin.label)
        {
            fontSize = seedFontSize,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleLeft
        };
        text.normal.textColor = new Color(0.09f, 0.20f, 0.30f);
        text.hover.textColor = text.normal.textColor;
        text.active.textColor = text.normal.textColor;
        text.focused.textColor = text.normal.textColor;

        // Copied before contentOffset is assigned below, so the close button keeps no tab text
        // offset.
        closeButton = new GUIStyle(button);

        if (uiFont != null)
        {
            title.font = uiFont;
            button.font = uiFont;
            selectedButton.font = uiFont;
            text.font = uiFont;
            closeButton.font = uiFont;
        }

        // Set after the copies above, so only tab and action buttons get the offset.
        button.contentOffset = tabTextOffset;
        selectedButton.contentOffset = tabTextOffset;

        // Derived from text after the font was assigned, so it inherits uiFont and the dark text
        // colour.
        smallText = new GUIStyle(text)
        {
            fontSize = 13,
            alignment = TextAnchor.MiddleCenter,
            wordWrap = true
        };

        cardTitle = new GUIStyle(text)
        {
            fontSize = 17,
            alignment = TextAnchor.MiddleCenter,
            wordWrap = true
        };

        // Filled circle used for upgrade level dots; the centre 15.5 lies between pixels, so the
        // shape is symmetric. Pixel (0,15) is 15.5 away and transparent, while (1,15) is 14.5 away
        // and opaque.
        circleTex = new Texture2D(32, 32, TextureFormat.ARGB32, false);
        for (int y = 0; y < 32; y++)
            for (int x = 0; x < 32; x++)
            {
                float d = Vector2.Distance(new Vector2(x, y), new Vector2(15.5f, 15.5f));
                circleTex.SetPixel(x, y, new Color(1, 1, 1, d <= 15 ? 1 : 0));
            }
        circleTex.Apply();
    }

    /// <summary>
    /// Returns true only on the frame the button is clicked, and plays the button sound in that
    /// case.
    /// </summary>
    internal static bool SoundButton(Rect rect, string caption, GUIStyle style)
    {
        if (!GUI.Button(rect, caption, style)) return false;
        GameAudio.PlayEffect(GameAudio.Effect.Button);
        return true;
    }

    void OnGUI()
    {
        if (!IsOpen) return;
        InitStyles();

        // The layout is authored for 900×650 and scaled uniformly to fit. At 1920×1080 the ratios
        // are 2.13 and 1.66, so scale is 1.66. The content is 1495 wide and is shifted about 212
        // right to centre it, with no vertical shift.
        float scale = Mathf.Min(Screen.width / 900f, Screen.height / 650f);
        // Saved so the scaled matrix does not leak into other OnGUI code; restored at the end.
        Matrix4x4 saved = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(new Vector3((Screen.width - 900f * scale) / 2f, (Screen.height - 650f * scale) / 2f, 0f), Quaternion.identity, Vector3.one * scale);

        // Each panel is a dark rect with a lighter one inset by 6, which gives the outline.
        RoundedUI.Draw(new Rect(95, 65, 710, 540), new Color(.07f, .14f, .24f));
        RoundedUI.Draw(new Rect(101, 71, 698, 528), new Color(.83f, .93f, .97f));
        RoundedUI.Draw(new Rect(240, 45, 420, 70), new Color(.07f, .14f, .24f));
        RoundedUI.Draw(new Rect(245, 50, 410, 60), new Color(.16f, .48f, .72f));
        GUI.Label(new Rect(245f + titleOffset.x, 50f + titleOffset.y, 410f, 60f), "КОМПЬЮТЕР", title);

        if (SoundButton(new Rect(750, 80, 45, 38), "×", closeButton)) Close();

        // Changing tab clears the status so a message from one tab does not show on another.
        if (SoundButton(new Rect(120, 135, 155, 55), "Семена", tab == 0 ? selectedButton : button))
        {
            tab = 0;
            statusMessage = "";
        }
        if (SoundButton(new Rect(280, 135, 155, 55), "Улучшения", tab == 1 ? selectedButton : button))
        {
            tab = 1;
            statusMessage = "";
        }
        if (SoundButton(new Rect(440, 135, 155, 55), "Показатели", tab == 2 ? selectedButton : button))
        {
            tab = 2;
            statusMessage = "";
        }
        if (SoundButton(new Rect(600, 135, 155, 55), "Задачи", tab == 3 ? selectedButton : button))
        {
            tab = 3;
            statusMessage = "";
        }

        if (tab == 0)
        {
            GUI.Label(new Rect(145, 205, 610, 30), "СЕМЕНА                                      ЦЕНА", text);

            // Rows are 66 apart and the view is at least 310 tall; six seeds need 396, so the list
            // scrolls.
            float contentHeight = Mathf.Max(310f, seeds.Length * 66f);
            scroll = GUI.BeginScrollView(new Rect(140, 242, 620, 315), scroll, new Rect(0, 0, 595, contentHeight));
            for (int i = 0; i < seeds.Length; i++)
            {
                float y = i * 66f;
                GUI.Box(new Rect(0, y, 585, 58), GUIContent.none, row);
                if (seeds[i].icon != null) GUI.DrawTexture(new Rect(12, y + 5, 48, 48), seeds[i].icon, ScaleMode.ScaleToFit, true);
                GUI.Label(new Rect(70f + seedNameOffset.x, y + 4f + seedNameOffset.y, 320f, 50f), seeds[i].name, text);
                GUI.Label(new Rect(350f + priceOffset.x, y + 4f + priceOffset.y, 100f, 50f), seeds[i].price + " ₽", text);
                // Coordinates inside the scroll view are relative to its content, so y is just the
                // row offset.
                if (SoundButton(new Rect(460, y + 7, 115, 44), "Купить", button)) BuySeed(i);
            }
            GUI.EndScrollView();
            GUI.Label(new Rect(145, 560, 610, 30), statusMessage, smallText);
        }
        else if (tab == 1)
            DrawUpgrades();
        else if (tab == 2)
            DrawIndicators();
        else
            DrawTasks();

        GUI.matrix = saved;
    }

    /// <summary>
    /// Spawns a package at the delivery point and charges the price. It aborts with a status
    /// message, charging nothing, when setup is missing or money is short.
    /// </summary>
    void BuySeed(int index)
    {
        SeedPackage prefab = seeds[index].packagePrefab != null ? seeds[index].packagePrefab : seedPackagePrefab;
        if (deliveryPoint == null || prefab == null)
        {
            statusMessage = "Назначьте точку доставки и префаб пачки";
            return;
        }
        // A negative price is treated as 0, so it can never add money.
        int price = Mathf.Max(0, seeds[index].price);
        if (Money < price)
        {
            statusMessage = "Недостаточно денег";
            return;
        }
        SeedPackage package = Instantiate(prefab, deliveryPoint.position, deliveryPoint.rotation);
        package.Setup(seeds[index].name, seeds[index].icon);
        // If the delivery point carries a floating area, the package is given a FloatingSeed,
        // added when the prefab lacks one, and started in that area.
        SeedFloatingArea floatingArea = deliveryPoint.GetComponent<SeedFloatingArea>();
        if (floatingArea != null)
        {
            FloatingSeed floater = package.GetComponent<FloatingSeed>();
            if (floater == null) floater = package.gameObject.AddComponent<FloatingSeed>();
            floater.Begin(floatingArea);
        }
        Money -= price;
        GameAudio.PlayEffect(GameAudio.Effect.Payment);
        GameSessionStats.AddSpent(price);
        statusMessage = "Пачка доставлена!";
    }

    void DrawUpgrades()
    {
        GUI.Label(new Rect(135, 195, 300, 30), "Баланс: " + Money + " ₽", text);
        // Only the first three upgrades are drawn, in fixed cards 215 apart.
        int upgradeCount = Mathf.Min(3, upgrades.Length);
        for (int i = 0; i < upgradeCount; i++)
        {
            Upgrade u = upgrades[i];
            float cardX = 130 + i * 215;
            RoundedUI.Draw(new Rect(cardX, 230, 200, 290), new Color(.30f, .65f, .85f));
            GUI.Box(new Rect(cardX + 4, 234, 192, 282), GUIContent.none, row);
            GUI.Label(new Rect(cardX + 8f, 240f, 184f, 42f), u.name, cardTitle);
            if (u.icon != null) GUI.DrawTexture(new Rect(cardX + 60f, 285f, 80f, 75f), u.icon, ScaleMode.ScaleToFit, true);
            int priceCount = u.prices == null ? 0 : u.prices.Length;
            // Dots shrink to fit the levels: 4 levels give min(22, 41.25) = 22, and 10 give 16.5.
            // With 4 dots of 25 each including the gap, dotX is cardX + (200 − 100) / 2 = cardX +
            // 50.
            float dotSize = Mathf.Min(22f, 165f / Mathf.Max(1, priceCount));
            float dotX = cardX + (200f - (priceCount * (dotSize + 3f))) / 2f;
            for (int p = 0; p < priceCount; p++)
            {
                // GUI.color tints the white circle: levels already bought are blue, the rest grey.
                // It is reset to white right after the loop.
                GUI.color = p < u.level ? new Color(.16f, .65f, .90f) : new Color(.25f, .32f, .40f);
                GUI.DrawTexture(new Rect(dotX + p * (dotSize + 3f), 375, dotSize, dotSize), circleTex);
            }
            GUI.color = Color.white;
            if (u.level < priceCount)
                GUI.Label(new Rect(cardX + 10f, 410f, 180f, 45f), "Рост ускорится на 3 секунды", smallText);
            // u.prices[u.level] is only read when a level remains, so a maxed upgrade or a null
            // prices array shows the maximum caption.
            string caption = u.level >= priceCount ? "МАКСИМУМ" : "Купить " + u.prices[u.level] + " ₽";
            // The level check follows the click, so pressing the maxed button plays its sound and
            // does nothing else.
            if (SoundButton(new Rect(cardX + 12f, 465f, 176f, 42f), caption, button) && u.level < priceCount)
            {
                int price = Mathf.Max(0, u.prices[u.level]);
                if (Money >= price)
                {
                    Money -= price;
                    GameAudio.PlayEffect(GameAudio.Effect.Payment);
                    GameSessionStats.AddSpent(price);
                    u.level++;
                    TotalUpgradeLevels++;
                    // Only the first upgrade drives the lamp lights.
                    if (i == 0) UpdateLampLights(u.level);
                    statusMessage = "Улучшение куплено";
                }
                else
                {
                    statusMessage = "Недостаточно денег";
                }
            }
        }
        GUI.Label(new Rect(145, 530, 610, 30), statusMessage, smallText);
    }

    /// <summary>
    /// Sets each light to its baseline plus the per-level step times the level. For example, a
    /// baseline of 1, a step of 0.25 and level 3 give 1.75.
    /// </summary>
    void UpdateLampLights(int level)
    {
        for (int i = 0; i < lampLights.Length; i++)
            if (lampLights[i] != null)
                lampLights[i].intensity = initialLightIntensities[i] + Mathf.Max(0f, intensityPerLevel) * level;
    }

    /// <summary>
    /// Readings come from time-based sine waves, not from simulated state. Nitrogen is always the
    /// remainder, so the three gases sum to 100%.
    /// </summary>
    void DrawIndicators()
    {
        float t = Time.time;
        float oxygen = 20f + Mathf.Sin((t - gasResetTime) * .08f) * 1.5f;
        float carbon = .1f;
        float nitrogen = 100f - oxygen - carbon;
        float humidity = 60f + Mathf.Sin(t * .05f) * 5f;
        float temperature = 23f + Mathf.Sin(t * .04f) * 2f;
        float light = 100f;
        // During a blackout the values follow BlackoutProgress. At 1 that gives oxygen 12, carbon
        // dioxide 15.1, nitrogen 72.9, humidity 0 and light 0.
        if (NightHorrorManager.Instance != null && NightHorrorManager.Instance.PowerOff)
        {
            float blackout = NightHorrorManager.Instance.BlackoutProgress;
            oxygen = 20f - 8f * blackout;
            carbon = .1f + 15f * blackout;
            nitrogen = 100f - oxygen - carbon;
            humidity = 60f * (1f - blackout);
            temperature = -170f + Mathf.Sin(t * .35f) * 2f;
            light = 100f * (1f - blackout);
        }
        string[] names = { "Азот", "Кислород", "Углекислый газ", "Влажность", "Температура", "Свет" };
        string[] values = {
            nitrogen.ToString("F1") + " %",
            oxygen.ToString("F1") + " %",
            carbon.ToString("F1") + " %",
            humidity.ToString("F1") + " %",
            temperature.ToString("F1") + " °C",
            light.ToString("F0") + " %"
        };
        for (int i = 0; i < names.Length; i++)
        {
            float y = 200 + i * 43;
            GUI.Box(new Rect(145, y, 610, 38), GUIContent.none, row);
            GUI.Label(new Rect(155, y, 330, 38), names[i], text);
            GUI.Label(new Rect(580, y, 170, 38), values[i], text);
        }
        if (SoundButton(new Rect(305, 470, 290, 45), "Проветрить", button))
        {
            // Zeroing the sine argument sends oxygen back to 20% and restarts its wave.
            gasResetTime = Time.time;
            statusMessage = "Газы сбалансированы";
        }
        GUI.Label(new Rect(305, 515, 290, 28), "Сбалансировать газы", smallText);
        GUI.Label(new Rect(145, 550, 610, 25), statusMessage, smallText);
    }

    /// <summary>
    /// Prices every stack first and aborts with no changes if any crop has no matching seed or the
    /// total would overflow the balance. Only then does it credit money, record stats and sold
    /// counts, and empty the box.
    /// </summary>
    void SendHarvest()
    {
        if (harvestBox == null)
        {
            statusMessage = "Назначьте ящик урожая в настройках компьютера";
            return;
        }
        if (harvestBox.ItemCount == 0)
        {
            statusMessage = "Ящик пуст";
            return;
        }

        // Summed as long so many stacks cannot overflow during the addition. For example, 7 units
        // of a crop paying 50 add 350.
        long payout = 0L;
        foreach (KeyValuePair<string, int> stack in harvestBox.Contents)
        {
            Seed matchingSeed = null;
            foreach (Seed candidate in seeds)
            {
                if (candidate != null && string.Equals(candidate.name, stack.Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    matchingSeed = candidate;
                    break;
                }
            }
            if (matchingSeed == null)
            {
                statusMessage = "Нет цены для: " + stack.Key;
                return;
            }
            payout += (long)Mathf.Max(0, matchingSeed.harvestPayout) * stack.Value;
        }
        // Compared against the remaining headroom rather than computing Money + payout, which
        // could itself overflow int.
        if (payout > int.MaxValue - Money)
        {
            statusMessage = "Сумма превышает допустимый баланс";
            return;
        }
        Money += (int)payout;
        GameAudio.PlayEffect(GameAudio.Effect.Payment);
        GameSessionStats.AddEarned(payout);
        GameSessionStats.AddSold(harvestBox.ItemCount);
        foreach (KeyValuePair<string, int> stack in harvestBox.Contents)
        {
            // TryGetValue leaves currentCount at 0 for a crop not sold before; the sum saturates
            // at int.MaxValue.
            soldCounts.TryGetValue(stack.Key, out int currentCount);
            soldCounts[stack.Key] = (int)System.Math.Min(int.MaxValue, (long)currentCount + stack.Value);
        }
        // Runs before the outro check below, which depends on AllTasksCompleted.
        UpdateTasksCompleted();
        // Cleared only after Contents and ItemCount have been read for stats and sold counts.
        harvestBox.ClearContents();
        statusMessage = "Урожай отправлен! Получено " + payout + " ₽";
        if (AllTasksCompleted && !outroScheduled)
        {
            // If the scene cannot be loaded, outroScheduled stays false, so a later shipment tries
            // again.
            if (!Application.CanStreamedLevelBeLoaded(outroSceneName))
            {
                statusMessage = "Все задачи выполнены! Концовка пока не настроена.";
                Debug.LogError("Добавьте сцену «" + outroSceneName + "» в список сцен сборки.", this);
            }
            else
            {
                outroScheduled = true;
                GameSessionStats.Finish();
                StartCoroutine(BeginOutro());
            }
        }
    }
    /// <summary>
    /// The real-time wait ignores Time.timeScale. The static transition settings are set before
    /// SceneFade.Load so the load uses them.
    /// </summary>
    IEnumerator BeginOutro()
    {
        yield return new WaitForSecondsRealtime(Mathf.Max(0f, outroDelaySeconds));
        AnalogSceneTransition.Duration = Mathf.Max(0.1f, outroDistortionSeconds);
        AnalogSceneTransition.FadeInDuration = Mathf.Max(0.1f, outroFadeInSeconds);
        AnalogSceneTransition.Armed = true;
        SceneFade.Load(outroSceneName, outroFadeOutSeconds, outroFadeInSeconds);
    }

    /// <summary>
    /// Completed only when there are at least six seeds and each of the first six has a non-empty
    /// name and a sold count of at least max(1, taskRequired). For example, 5 sold against a target
    /// of 5 passes, and 4 fails.
    /// </summary>
    void UpdateTasksCompleted()
    {
        if (seeds == null || seeds.Length < 6)
        {
            AllTasksCompleted = false;
            return;
        }
        for (int i = 0; i < 6; i++)
        {
            if (seeds[i] == null || string.IsNullOrEmpty(seeds[i].name)
                || !soldCounts.TryGetValue(seeds[i].name, out int count)
                || count < Mathf.Max(1, seeds[i].taskRequired))
            {
                AllTasksCompleted = false;
                return;
            }
        }
        AllTasksCompleted = true;
    }

    /// <summary>
    /// Six fixed slots 105 apart. The shown count is capped at the target, so 8 sold of 5 reads
    /// 5/5.
    /// </summary>
    void DrawTasks()
    {
        GUI.Label(new Rect(140, 205, 620, 35), "Продано урожая", cardTitle);
        for (int i = 0; i < 6; i++)
        {
            float x = 135 + i * 105;
            GUI.Box(new Rect(x, 250, 96, 145), GUIContent.none, row);
            Seed seed = i < seeds.Length ? seeds[i] : null;
            if (seed != null)
            {
                Texture2D icon = seed.taskIcon != null ? seed.taskIcon : seed.icon;
                if (icon != null)
                    GUI.DrawTexture(new Rect(x + 13f, 260f, 70f, 70f), icon, ScaleMode.ScaleToFit, true);
                // Dictionary lookups throw on a null key, so a missing name is looked up as an
                // empty string instead.
                soldCounts.TryGetValue(seed.name ?? "", out int soldCount);
                GUI.Label(new Rect(x + 4f, 335f, 88f, 45f), Mathf.Min(soldCount, Mathf.Max(1, seed.taskRequired)) + "/" + Mathf.Max(1, seed.taskRequired), cardTitle);
            }
            else
            {
                // Slot shown when the seeds array has fewer than six entries.
                GUI.Label(new Rect(x + 4f, 335f, 88f, 45f), "0/5", cardTitle);
            }
        }

        if (AllTasksCompleted)
            GUI.Label(new Rect(145f, 405f, 610f, 30f), "Все задачи выполнены!", cardTitle);

        if (SoundButton(new Rect(145, 452, 285, 48), "Попросить средства", button))
            RequestFunds();
        if (SoundButton(new Rect(470, 452, 285, 48), "Связаться с кораблём", button))
            SendHarvest();
        GUI.Label(new Rect(145f, 505f, 285f, 35f), "Доступна только при нулевом балансе", smallText);
        GUI.Label(new Rect(470f, 505f, 285f, 35f), "Отправить урожай", smallText);

        GUI.Label(new Rect(140, 545, 620, 45), statusMessage, smallText);
    }

    /// <summary>
    /// Grants 30 only when the balance is below 30 and no other way to earn remains. The box,
    /// inventory, planted beds and active packages in the scene are checked in that order, and the
    /// first one that applies sets the message and stops.
    /// </summary>
    void RequestFunds()
    {
        if (Money >= 30)
        {
            statusMessage = "Средства доступны, когда на счету меньше 30 ₽";
            return;
        }
        if (harvestBox == null)
        {
            statusMessage = "Не назначен ящик урожая на компьютере";
            return;
        }
        if (harvestBox.ItemCount > 0)
        {
            statusMessage = "Сначала отправьте урожай из ящика";
            return;
        }
        PlayerInventory inventory = PlayerInventory.Instance;
        if (inventory == null)
        {
            statusMessage = "Не найден инвентарь игрока";
            return;
        }
        if (inventory.HasHarvest)
        {
            statusMessage = "У вас есть урожай, который можно продать";
            return;
        }
        if (inventory.HasSeeds)
        {
            statusMessage = "У вас есть семена — вы можете их посадить";
            return;
        }

        // Inactive beds are included, so a plant on a hidden bed still blocks the grant.
        PlantBed[] beds = FindObjectsByType<PlantBed>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (PlantBed bed in beds)
        {
            if (bed != null && bed.HasPlant)
            {
                statusMessage = "На грядке есть посаженные растения";
                return;
            }
        }

        // Only active packages count here, unlike the beds above.
        SeedPackage[] packages = FindObjectsByType<SeedPackage>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        foreach (SeedPackage package in packages)
        {
            // The first non-null package ends the check, and its IsHarvest flag picks the message.
            if (package == null) continue;
            statusMessage = package.IsHarvest
                ? "У вас есть урожай — вы можете его продать"
                : "У вас есть семена — вы можете их посадить";
            return;
        }

        Money += 30;
        GameSessionStats.AddAssistance(30L);
        statusMessage = "Получено 30 ₽";
    }

    /// <summary>
    /// Textures created at runtime are not freed with the component, so the ones kept in fields are
    /// destroyed here; the implicit bool skips any that are missing or already destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (darkTex) Destroy(darkTex);
        if (blueTex) Destroy(blueTex);
        if (selectedTex) Destroy(selectedTex);
        if (rowTex) Destroy(rowTex);
        if (redTex) Destroy(redTex);
        if (circleTex) Destroy(circleTex);
    }
}
