/*
 * Holds up to two carried items for the player and draws the money readout and the slot bar with
 * IMGUI. A picked-up world package is hidden and kept by reference in a slot, so dropping it shows
 * the same object again in front of the player. Items added through TryAddHarvest have no world
 * object, so Drop refuses them and only ConsumeSelected removes them. Other scripts reach the
 * inventory through the static Instance, query the selected slot and remove it with
 * ConsumeSelected. Update reads the 1, 2 and Q keys only while no menu is open and the cursor is
 * locked.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInventory : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last inventory to awaken wins; OnDestroy clears it only if it still
    /// points to this one.
    /// </summary>
    public static PlayerInventory Instance { get; private set; }

    [SerializeField]
    private Camera playerCamera;

    [SerializeField]
    private Texture2D moneyIcon;

    [SerializeField]
    private Font uiFont;

    /// <summary>
    /// Horizontal distance in front of the player where a dropped package is placed before it is
    /// snapped to the ground.
    /// </summary>
    [SerializeField]
    private float dropDistance = 1.5f;

    /// <summary>
    /// Lift above the ground hit point, so the dropped package sits slightly above the surface.
    /// </summary>
    [SerializeField]
    private float dropHeight = 0.15f;

    /// <summary>
    /// One slot entry; worldPackage stays null for harvest added by TryAddHarvest, which has no
    /// scene object.
    /// </summary>
    private class Item
    {
        public string name;
        public Texture2D icon;
        public bool isHarvest;
        public SeedPackage worldPackage;
    }

    /// <summary>
    /// Fixed at two slots, and a null entry means the slot is empty. The 1/2 keys and the hint text
    /// assume exactly two.
    /// </summary>
    private readonly Item[] slots = new Item[2];
    /// <summary>
    /// Index into slots, only ever 0 or 1; it may point at an empty slot.
    /// </summary>
    private int selected;
    /// <summary>
    /// Time.time until which message is shown; FreeSlot and Drop set it two seconds ahead.
    /// </summary>
    private float messageUntil;
    private string message;

    private GUIStyle label;
    private GUIStyle slotStyle;
    private GUIStyle moneyStyle;
    private GUIStyle hint;
    /// <summary>
    /// Built lazily by InitStyles on the first OnGUI and destroyed in OnDestroy.
    /// </summary>
    private Texture2D blue, dark, lightBlue;
    private Texture2D slotBlue, slotDark, slotSelected;
    private Texture2D moneyBlue, moneyDark;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Falls back to the main camera; if both are null, Drop does nothing.
        if (playerCamera == null)
        {
            playerCamera = Camera.main;
        }
    }

    private void OnDestroy()
    {
        // Cleared only when this is still the registered instance, so destroying an older copy
        // does not unset a newer one.
        if (Instance == this)
        {
            Instance = null;
        }

        if (blue != null) Destroy(blue);
        if (dark != null) Destroy(dark);
        if (lightBlue != null) Destroy(lightBlue);
        if (slotBlue != null) Destroy(slotBlue);
        if (slotDark != null) Destroy(slotDark);
        if (slotSelected != null) Destroy(slotSelected);
        if (moneyBlue != null) Destroy(moneyBlue);
        if (moneyDark != null) Destroy(moneyDark);
    }

    /// <summary>
    /// True when any slot holds a non-harvest item, and false for an empty inventory.
    /// </summary>
    public bool HasSeeds
    {
        get
        {
            foreach (Item item in slots)
            {
                if (item != null && !item.isHarvest)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool HasHarvest
    {
        get
        {
            foreach (Item item in slots)
            {
                if (item != null && item.isHarvest)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Null when the selected slot is empty or holds harvest that has no world object.
    /// </summary>
    public SeedPackage SelectedPackage
    {
        get { return slots[selected] == null ? null : slots[selected].worldPackage; }
    }

    public string SelectedItemName
    {
        get { return slots[selected] == null ? null : slots[selected].name; }
    }

    public bool SelectedIsHarvest
    {
        get { return slots[selected] != null && slots[selected].isHarvest; }
    }

    // Полностью убирает выбранный предмет.
    public void ConsumeSelected()
    {
        // Empties the selected slot and destroys its hidden world object if there is one; an empty
        // slot is a no-op.
        Item item = slots[selected];

        if (item == null)
        {
            return;
        }

        slots[selected] = null;

        if (item.worldPackage != null)
        {
            Destroy(item.worldPackage.gameObject);
        }
    }

    /// <summary>
    /// Returns the lowest empty index. When both slots are full it also posts a two-second
    /// "inventory full" message and returns -1, so callers don't have to report it themselves.
    /// </summary>
    private int FreeSlot()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                return i;
            }
        }

        message = "Инвентарь заполнен";
        messageUntil = Time.time + 2.0f;
        return -1;
    }

    /// <summary>
    /// The package must not be null because it is dereferenced. Selection moves to the new slot,
    /// and the pickup sound plays only for seeds.
    /// </summary>
    public bool TryPickup(SeedPackage package)
    {
        int index = FreeSlot();

        if (index < 0)
        {
            return false;
        }

        FloatingSeed floating = package.GetComponent<FloatingSeed>();

        if (floating != null)
        {
            // A disabled component stays disabled after SetActive(true), so the floating behaviour
            // remains off once Drop shows the package again.
            floating.enabled = false;
        }

        // Name, icon and harvest flag are copied at pickup; worldPackage keeps the hidden object
        // for Drop and ConsumeSelected.
        slots[index] = new Item
        {
            name = package.ItemName,
            icon = package.Icon,
            isHarvest = package.IsHarvest,
            worldPackage = package
        };

        selected = index;
        package.gameObject.SetActive(false);

        if (!package.IsHarvest)
        {
            GameAudio.PlayEffect(GameAudio.Effect.PickUpSeeds);
        }

        return true;
    }

    // Добавляет урожай в свободный слот.
    public bool TryAddHarvest(string name, Texture2D icon)
    {
        // Uses the same full-inventory handling as TryPickup, but creates an entry with no world
        // object.
        int index = FreeSlot();

        if (index < 0)
        {
            return false;
        }

        slots[index] = new Item { name = name, icon = icon, isHarvest = true };
        selected = index;
        return true;
    }

    private void Update()
    {
        // Inventory keys are ignored while a menu is open or the cursor is free, so typing in
        // menus cannot switch or drop items.
        if (ComputerMenu.IsOpen || SettingsMenu.IsOpen || Cursor.lockState != CursorLockMode.Locked)
        {
            return;
        }

        bool key1 = false;
        bool key2 = false;
        bool drop = false;

        if (Keyboard.current != null)
        {
            key1 = Keyboard.current.digit1Key.wasPressedThisFrame;
            key2 = Keyboard.current.digit2Key.wasPressedThisFrame;
            drop = Keyboard.current.qKey.wasPressedThisFrame;
        }

        // If 1 and 2 are pressed in the same frame, the later check wins and slot 1 is selected;
        // an empty slot can be selected.
        if (key1)
        {
            selected = 0;
        }

        if (key2)
        {
            selected = 1;
        }

        if (drop)
        {
            Drop();
        }
    }

    private void Drop()
    {
        Item item = slots[selected];

        // Empty slot or no camera: nothing happens.
        if (item == null || playerCamera == null)
        {
            return;
        }

        // Урожай без предмета в мире выбросить наружу нельзя.
        if (item.worldPackage == null)
        {
            message = "Урожай можно положить в коробку";
            messageUntil = Time.time + 2.0f;
            return;
        }

        // Camera forward is flattened onto the horizontal plane so the drop point doesn't depend
        // on looking up or down.
        Vector3 direction = Vector3.ProjectOnPlane(playerCamera.transform.forward, Vector3.up)
            .normalized;

        // When looking straight up or down the flattened vector is near zero and normalizes to
        // zero, so the player's own forward is used.
        if (direction.sqrMagnitude < 0.01f)
        {
            direction = transform.forward;
        }

        // With the default 1.5, the point lies 1.5 units ahead of the player's pivot.
        Vector3 point = transform.position + direction * dropDistance;

        RaycastHit hit;

        // The ray starts 3 units above the point and reaches 8 units down, so it finds ground from
        // 3 above to 5 below and ignores triggers. On a miss the unsnapped point is kept.
        if (Physics.Raycast(
            point + Vector3.up * 3.0f,
            Vector3.down,
            out hit,
            8.0f,
            Physics.DefaultRaycastLayers,
            QueryTriggerInteraction.Ignore))
        {
            point = hit.point;
        }

        item.worldPackage.transform.position = point + Vector3.up * dropHeight;
        item.worldPackage.gameObject.SetActive(true);

        // The slot is cleared, but the package now lives in the scene again, so it can be picked
        // up once more.
        slots[selected] = null;
    }

    /// <summary>
    /// 1×1 texture filled with one colour; the caller owns it and must destroy it.
    /// </summary>
    private Texture2D Solid(Color color)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// For each pixel centre, the nearest point of an inner rectangle inset by radius is found. The
    /// distance to it is zero inside that rectangle and grows toward the corners. Alpha is scaled
    /// by clamp01(radius + 0.5 − distance), which gives a one-pixel soft edge. Example with 96×96
    /// and radius 21: pixel (0,0) clamps to (21,21), distance ≈ 29, alpha 0; pixel (48,0) clamps to
    /// (48.5,21), distance 20.5, alpha 1.
    /// </summary>
    internal static Texture2D Rounded(
        int width,
        int height,
        float radius,
        Color color)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                float cx = Mathf.Clamp(x + 0.5f, radius, width - radius);
                float cy = Mathf.Clamp(y + 0.5f, radius, height - radius);
                float distance = Vector2.Distance(
                    new Vector2(x + 0.5f, y + 0.5f),
                    new Vector2(cx, cy));

                Color pixel = color;
                pixel.a *= Mathf.Clamp01(radius + 0.5f - distance);
                texture.SetPixel(x, y, pixel);
            }
        }

        texture.Apply();
        return texture;
    }

    /// <summary>
    /// label doubles as the "already built" flag. The method is called from OnGUI because GUI.skin
    /// can only be read there.
    /// </summary>
    private void InitStyles()
    {
        if (label != null)
        {
            return;
        }

        blue = Solid(new Color(0.2f, 0.55f, 0.78f));
        dark = Solid(new Color(0.08f, 0.15f, 0.23f));
        lightBlue = Solid(new Color(0.35f, 0.85f, 1.0f));
        slotDark = Rounded(96, 96, 21.0f, new Color(0.04f, 0.08f, 0.14f));
        slotBlue = Rounded(96, 96, 19.0f, new Color(0.22f, 0.64f, 0.87f));
        slotSelected = Rounded(96, 96, 23.0f, new Color(0.42f, 0.88f, 1.0f));
        moneyDark = Rounded(192, 60, 18.0f, new Color(0.04f, 0.08f, 0.14f));
        moneyBlue = Rounded(192, 60, 16.0f, new Color(0.2f, 0.55f, 0.78f));

        label = new GUIStyle(GUI.skin.label)
        {
            fontSize = 15,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            wordWrap = true
        };
        label.normal.textColor = Color.white;
        label.hover.textColor = Color.white;

        if (uiFont != null)
        {
            label.font = uiFont;
        }

        // Derived styles copy label, so they inherit its font, boldness and white text.
        hint = new GUIStyle(label) { fontSize = 16 };
        slotStyle = new GUIStyle(label) { fontSize = 14 };
        moneyStyle = new GUIStyle(label)
        {
            fontSize = 23,
            alignment = TextAnchor.MiddleLeft
        };
    }

    private void OnGUI()
    {
        InitStyles();
        // Lays the HUD out on a virtual 900×650 canvas, scaled uniformly and centred. At
        // 1920×1080, scale = min(2.133, 1.662) ≈ 1.662, so the canvas is about 1495 px wide and
        // offset about 212 px from the left.
        float scale = Mathf.Min(Screen.width / 900.0f, Screen.height / 650.0f);
        Matrix4x4 oldMatrix = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(
            new Vector3((Screen.width - 900.0f * scale) / 2.0f, (Screen.height - 650.0f * scale) / 2.0f, 0.0f),
            Quaternion.identity,
            Vector3.one * scale);
        // Real screen edges in canvas units, negative when letterboxed, so the money sits in the
        // screen corner rather than the canvas corner. In the 1920×1080 case, screenLeft ≈
        // −212/1.662 ≈ −128.
        float screenLeft = -(Screen.width - 900.0f * scale) / (2.0f * scale);
        float screenTop = -(Screen.height - 650.0f * scale) / (2.0f * scale);
        if (moneyIcon != null)
        {
            GUI.DrawTexture(new Rect(screenLeft + 8.0f, screenTop + 8.0f, 42.0f, 42.0f), moneyIcon, ScaleMode.ScaleToFit, true);
        }
        else
        {
            // Without an icon, a banknote is drawn from three tinted rectangles; GUI.color is
            // reset afterwards so later drawing is not tinted.
            GUI.color = new Color(0.08f, 0.38f, 0.18f);
            GUI.DrawTexture(new Rect(screenLeft + 8.0f, screenTop + 19.0f, 39.0f, 25.0f), Texture2D.whiteTexture);
            GUI.color = new Color(0.34f, 0.82f, 0.35f);
            GUI.DrawTexture(new Rect(screenLeft + 11.0f, screenTop + 16.0f, 36.0f, 23.0f), Texture2D.whiteTexture);
            GUI.color = new Color(0.86f, 0.96f, 0.58f);
            GUI.DrawTexture(new Rect(screenLeft + 25.0f, screenTop + 16.0f, 7.0f, 23.0f), Texture2D.whiteTexture);
            GUI.color = Color.white;
        }
        GUI.Label(new Rect(screenLeft + 59.0f, screenTop + 4.0f, 120.0f, 50.0f), ComputerMenu.Money + " ₽", moneyStyle);

        // The money stays visible over menus, but the slots are hidden; the matrix must still be
        // restored before returning.
        if (ComputerMenu.IsOpen || SettingsMenu.IsOpen)
        {
            GUI.matrix = oldMatrix;
            return;
        }

        // Only filled slots are drawn, so they are counted first to centre the row.
        int count = 0;

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                count++;
            }
        }

        int place = 0;

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                continue;
            }

            // Row width is count·96 plus 10 per gap. With two items, width 202 gives x = 349 and
            // 455; with one item, x = 402.
            float x = 450.0f - (count * 96 + (count - 1) * 10) / 2.0f + place * 106;
            place++;

            if (i == selected)
            {
                // The selection highlight is 4 px larger on each side and drawn first, so it shows
                // as a frame behind the slot.
                RoundedUI.Draw(new Rect(x - 4.0f, 516.0f, 104.0f, 104.0f), new Color(0.42f, 0.88f, 1.0f));
            }

            RoundedUI.Draw(new Rect(x, 520.0f, 96.0f, 96.0f), new Color(0.04f, 0.08f, 0.14f));
            RoundedUI.Draw(new Rect(x + 4.0f, 524.0f, 88.0f, 88.0f), new Color(0.22f, 0.64f, 0.87f));

            if (slots[i].icon != null)
            {
                GUI.DrawTexture(new Rect(x + 22.0f, 529.0f, 52.0f, 48.0f), slots[i].icon, ScaleMode.ScaleToFit, true);
            }

            GUI.Label(new Rect(x + 4.0f, 577.0f, 88.0f, 30.0f), slots[i].name, slotStyle);
            // Shows the slot's key number (i + 1), not its position in the row.
            GUI.Label(new Rect(x + 3.0f, 521.0f, 22.0f, 22.0f), (i + 1).ToString(), label);
        }

        if (count > 0)
        {
            GUI.Label(new Rect(240.0f, 615.0f, 420.0f, 30.0f), "1 / 2 — выбрать предмет     Q — выкинуть", hint);
        }

        if (Time.time < messageUntil)
        {
            GUI.Label(new Rect(250.0f, 480.0f, 400.0f, 35.0f), message, hint);
        }

        // Restores the caller's matrix so other OnGUI code is not scaled.
        GUI.matrix = oldMatrix;
    }
}
