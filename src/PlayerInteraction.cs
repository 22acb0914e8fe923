/*
 * Each frame, casts a ray from the player's camera to find the interactable object in front of the
 * player, and runs the first one's action when E is pressed. OnGUI draws a crosshair and a prompt
 * text for the same target. Update sets the target fields and OnGUI reads them, so the prompt
 * always matches the last ray. Both do nothing while the computer, settings or tutorial screen is
 * open.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInteraction : MonoBehaviour
{
    [SerializeField] private Camera playerCamera;
    [SerializeField] private float distance = 3f;
    [SerializeField, Min(8)] private int promptFontSize = 20;
    [Header("Шрифт подсказок")]
    [SerializeField] private Font promptFont;

    private PlantBed bed;
    private ComputerMenu computer;
    private SeedPackage package;
    private HarvestBox harvestBox;
    private AirlockDoor door;
    private PowerRepairStation repairStation;
    private GUIStyle labelStyle;
    private void Awake()
    {
        // Makes sure a PlayerInventory exists on the player, since pickups, planting and
        // harvesting go through PlayerInventory.Instance.
        if (GetComponent<PlayerInventory>() == null)
            gameObject.AddComponent<PlayerInventory>();
    }
    private void Start()
    {
        if (playerCamera == null)
            playerCamera = Camera.main;
        if (playerCamera == null)
        {
            Debug.LogError("Назначьте камеру в PlayerInteraction.", this);
            // Disabling the component stops Update and OnGUI, which would otherwise fail without a
            // camera.
            enabled = false;
        }
    }
    private void Update()
    {
        // Targets are cleared every frame, so nothing stays selected after the player looks away
        // or a menu opens.
        bed = null;
        computer = null;
        package = null;
        harvestBox = null;
        door = null;
        repairStation = null;
        if (ComputerMenu.IsOpen || SettingsMenu.IsOpen || LunarTutorial.IsOpen)
            return;
        // Trigger colliders are hit too. Components are looked up on the hit collider and its
        // parents, so one hit can fill several fields.
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out RaycastHit hit, distance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
        {
            repairStation = hit.collider.GetComponentInParent<PowerRepairStation>();
            door = hit.collider.GetComponentInParent<AirlockDoor>();
            harvestBox = hit.collider.GetComponentInParent<HarvestBox>();
            package = hit.collider.GetComponentInParent<SeedPackage>();
            computer = hit.collider.GetComponentInParent<ComputerMenu>();
            bed = hit.collider.GetComponentInParent<PlantBed>();
        }
        bool pressed = false;
        if (Keyboard.current != null)
            pressed = Keyboard.current.eKey.wasPressedThisFrame;
        // E only works while the cursor is locked, and a targeted repair station blocks all of
        // these actions. When several targets are found, the first in this chain wins.
        if (pressed && Cursor.lockState == CursorLockMode.Locked && repairStation == null)
        {
            if (door != null)
                door.Interact();
            else if (harvestBox != null)
                harvestBox.Interact();
            else if (package != null && PlayerInventory.Instance != null)
                PlayerInventory.Instance.TryPickup(package);
            else if (computer != null)
                computer.Open();
            else if (bed != null)
                bed.Interact();
        }
    }
    private void OnGUI()
    {
        if (ComputerMenu.IsOpen || SettingsMenu.IsOpen || LunarTutorial.IsOpen)
            return;
        Color oldColor = GUI.color, oldContentColor = GUI.contentColor; Matrix4x4 oldMatrix = GUI.matrix;
        GUI.color = Color.white; GUI.contentColor = Color.white; GUI.matrix = Matrix4x4.identity;
        // Font size is scaled against 1920x1080 and never drops below 8: at 1280x720 the scale is
        // 0.667, so 20 becomes 13.
        labelStyle = new GUIStyle(GUI.skin.label)
        { alignment = TextAnchor.MiddleCenter, fontSize = Mathf.Max(8, Mathf.RoundToInt(promptFontSize * Mathf.Min(Screen.width / 1920f, Screen.height / 1080f))), fontStyle = FontStyle.Normal, wordWrap = true };
        if (promptFont != null) labelStyle.font = promptFont;
        labelStyle.normal.textColor = Color.white;
        labelStyle.hover.textColor = Color.white;
        labelStyle.active.textColor = Color.white;
        labelStyle.focused.textColor = Color.white;
        labelStyle.onNormal.textColor = Color.white;
        labelStyle.onHover.textColor = Color.white;
        labelStyle.onActive.textColor = Color.white;
        labelStyle.onFocused.textColor = Color.white;
        // The crosshair turns into "E" only when a repair station is targeted while power is off.
        bool needsPower = repairStation != null && NightHorrorManager.Instance != null && NightHorrorManager.Instance.PowerOff;
        float scale = Mathf.Min(Screen.width / 1920f, Screen.height / 1080f);
        GUI.Label(new Rect(Screen.width / 2f - 20 * scale, Screen.height / 2f - 20 * scale, 40 * scale, 40 * scale), needsPower ? "E" : "+", labelStyle);
        string prompt = "";
        // A repair station's prompt comes first, unlike the E handling, which ignores repair
        // stations.
        if (repairStation != null) prompt = repairStation.GetPrompt();
        else if (door != null) prompt = door.GetPrompt();
        else if (harvestBox != null) prompt = harvestBox.GetPrompt(); else if (package != null) prompt = $"E — взять: {package.ItemName}";
        else if (computer != null) prompt = "E — компьютер";
        else if (bed != null) prompt = bed.GetPrompt();
        if (!string.IsNullOrEmpty(prompt))
            GUI.Label(new Rect(Screen.width / 2f - 300 * scale, Screen.height / 2f + 25 * scale, 600 * scale, 80 * scale), prompt, labelStyle);
        // GUI state saved at the start is restored so other OnGUI code draws unaffected.
        GUI.matrix = oldMatrix; GUI.color = oldColor; GUI.contentColor = oldContentColor;
    }
}
