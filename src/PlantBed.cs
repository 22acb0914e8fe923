/*
 * Runs one garden bed that grows at most one plant at a time through three visual stages, using a
 * type picked by matching the selected seed package's name. Start caches each stage's growth
 * transforms and their scales and hides every stage. Interact plants, harvests or clears the bed.
 * Update advances the timer and UpdateVisual swaps and scales the stages. Growth pauses while
 * power is off, and KillPlant runs once the blackout finishes, so a dead plant must be cleared
 * before anything new can be planted.
 */
using UnityEngine;

public class PlantBed : MonoBehaviour
{
    [System.Serializable]
    public class PlantType
    {
        [Tooltip("Точное название семян в компьютере")]
        public string seedName;

        [Min(1f)] public float growthSeconds = 30f;
        [Tooltip("Первая стадия роста")] public GameObject plantObject;
        [Tooltip("Вторая стадия роста")] public GameObject stage2;
        [Tooltip("Третья стадия роста")] public GameObject stage3;
        [Tooltip("Начальный размер второй стадии относительно её полного размера"), Range(0.01f, 1f)] public float stage2StartScale = 0.7f;
        [Tooltip("Начальный размер третьей стадии относительно её полного размера"), Range(0.01f, 1f)] public float stage3StartScale = 0.7f;
        [Tooltip("Включите, если растения в лунках — отдельные дочерние объекты")] public bool growChildrenSeparately = true;
        [Tooltip("Иконка урожая в инвентаре")] public Texture2D harvestIcon;
        [Tooltip("Модель гибели: пока не используется")] public GameObject deadModel;

        [System.NonSerialized] public Vector3[] originalScales;
        [System.NonSerialized] public Transform[][] growthParts;
        [System.NonSerialized] public Vector3[][] partScales;
    }

    /// <summary>
    /// The inspector can replace these defaults; FindPlant compares seedName with the inventory
    /// item name, ignoring case.
    /// </summary>
    [SerializeField] private PlantType[] plants = 
    {
        new PlantType { seedName = "Томат", growthSeconds = 30f },
        new PlantType { seedName = "Нут", growthSeconds = 45f },
        new PlantType { seedName = "Резуховидка", growthSeconds = 60f },
        new PlantType { seedName = "Картофель", growthSeconds = 75f },
        new PlantType { seedName = "Хлопок", growthSeconds = 85f },
        new PlantType { seedName = "Чай", growthSeconds = 90f }
    };
    private PlantType activePlant;
    private bool dead;
    private float elapsed;
    /// <summary>
    /// -1 means no stage is shown yet, so the next UpdateVisual always activates the right stage
    /// object.
    /// </summary>
    private int currentStage = -1;
    public bool HasPlant => activePlant != null;
    /// <summary>
    /// Each upgrade level cuts 3 seconds, with a floor of 1 second: growthSeconds 30 with 4 levels
    /// gives 30 - 12 = 18 seconds.
    /// </summary>
    private float Duration => activePlant == null ? 1f : Mathf.Max(1f, activePlant.growthSeconds - ComputerMenu.TotalUpgradeLevels * 3f);

    /// <summary>
    /// Index 0 and 1 pick the first two stages; any other index gives stage3.
    /// </summary>
    private GameObject Stage(PlantType p, int i) => i == 0 ? p.plantObject : i == 1 ? p.stage2 : p.stage3;
    private void Start()
    {
        activePlant = null;
        dead = false;
        foreach (PlantType p in plants)
        {
            if (p == null)
                continue;
            p.originalScales = new Vector3[3];
            p.growthParts = new Transform[3][];
            p.partScales = new Vector3[3][];
            for (int i = 0; i < 3; i++)
            {
                GameObject o = Stage(p, i);
                if (o == null)
                    continue;
                p.originalScales[i] = o.transform.localScale;
                Transform root = o.transform;
                // Each child is scaled separately only when the option is on and the root has
                // children; otherwise the root itself is the single part.
                int count = p.growChildrenSeparately && root.childCount > 0
                    ? root.childCount
                    : 1;

                p.growthParts[i] = new Transform[count];
                p.partScales[i] = new Vector3[count];

                for (int part = 0; part < count; part++)
                {
                    Transform partTransform = p.growChildrenSeparately && root.childCount > 0
                        ? root.GetChild(part)
                        : root;

                    p.growthParts[i][part] = partTransform;
                    p.partScales[i][part] = partTransform.localScale;
                }
                // Stage objects start hidden and are shown one at a time by UpdateVisual.
                o.SetActive(false);
            }
            if (p.deadModel != null)
                p.deadModel.SetActive(false);
        }
    }
    private void Update()
    {
        if (activePlant == null || dead)
            return;

        // While power is off the timer freezes; the plant dies only once the blackout is complete.
        if (NightHorrorManager.Instance != null && NightHorrorManager.Instance.PowerOff)
        {
            if (NightHorrorManager.Instance.BlackoutProgress >= 1f)
                KillPlant();
            return;
        }

        // Clamping to Duration lets the checks elapsed >= Duration in GetPrompt and Interact mark
        // the plant as ripe.
        elapsed = Mathf.Min(elapsed + Time.deltaTime, Duration);
        UpdateVisual();
    }
    private void UpdateVisual()
    {
        float p = Mathf.Clamp01(elapsed / Duration);
        // Progress is split into thirds. With Duration 18 and elapsed 9, p = 0.5, so p * 3 = 1.5
        // and the stage is 1. At p = 1 the floor gives 3, which is capped to 2.
        int stage = Mathf.Min(2, Mathf.FloorToInt(p * 3f));
        if (stage != currentStage)
        {
            // Objects are switched only when the stage changes, so exactly one stage is active.
            for (int i = 0; i < 3; i++)
            {
                GameObject o = Stage(activePlant, i);
                if (o != null)
                    o.SetActive(i == stage);
            }
            currentStage = stage;
        }

        if (Stage(activePlant, stage) == null)
            return;

        // This is progress within the current third. In the example above it is 1.5 - 1 = 0.5,
        // which with stage2StartScale 0.7 gives a factor of Lerp(0.7, 1, 0.5) = 0.85. The first
        // stage grows from 0.1.
        float local = Mathf.Clamp01(p * 3f - stage);
        float start =
            stage == 1
            ? activePlant.stage2StartScale
            : stage == 2
                ? activePlant.stage3StartScale
                : 0.1f;

        float scaleFactor = Mathf.Lerp(start, 1f, local);

        for (int i = 0; i < activePlant.growthParts[stage].Length; i++)
        {
            Transform part = activePlant.growthParts[stage][i];

            if (part == null)
                continue;

            // Scales multiply the cached scales from Start rather than the current scale, so
            // values never compound between frames.
            part.localScale = activePlant.partScales[stage][i] * scaleFactor;
        }
    }
    public void KillPlant()
    {
        if (activePlant == null || dead)
            return;

        dead = true;
        Debug.Log($"Погибло посаженное растение: {activePlant.seedName}", this);

        // Every stage is hidden and its parts are put back to their cached scales, leaving the
        // shared stage objects at full size.
        for (int i = 0; i < 3; i++)
        {
            GameObject stage = Stage(activePlant, i);
            if (stage == null)
                continue;

            stage.SetActive(false);

            // growthParts[i] exists here because Start fills it for every stage whose object is
            // set.
            for (int part = 0; part < activePlant.growthParts[i].Length; part++)
            {
                if (activePlant.growthParts[i][part] != null)
                    activePlant.growthParts[i][part].localScale = activePlant.partScales[i][part];
            }
        }

        if (activePlant.deadModel != null)
            activePlant.deadModel.SetActive(true);
    }
    private PlantType FindPlant(string seedName)
    {
        foreach (PlantType p in plants)
            if (p != null && string.Equals(p.seedName, seedName, System.StringComparison.OrdinalIgnoreCase))
                return p;
        return null;
    }
    private bool IsReady(PlantType plant) => plant != null && plant.plantObject != null && plant.stage2 != null && plant.stage3 != null;
    /// <summary>
    /// Returns the text shown under the crosshair: clear, harvest, a growth percentage, a planting
    /// hint, or an empty string when nothing applies.
    /// </summary>
    public string GetPrompt()
    {
        if (activePlant != null)
        {
            if (dead)
                return "E — убрать погибшее растение";
            if (elapsed >= Duration)
                return "E — собрать урожай";
            // Rounded down, so elapsed 9 of 18 reads 50%.
            return $"Растёт: {Mathf.FloorToInt(elapsed / Duration * 100f)}%";
        }
        SeedPackage package = PlayerInventory.Instance != null ? PlayerInventory.Instance.SelectedPackage : null;
        // Harvested items cannot be planted, so they give no prompt.
        if (package == null || package.IsHarvest)
            return "";
        PlantType candidate = FindPlant(package.ItemName);
        // A seed whose type lacks any of the three stage objects shows a setup hint instead of the
        // planting prompt.
        return IsReady(candidate) ? $"E — посадить: {package.ItemName}" : $"Назначьте 3 стадии роста: {package.ItemName}";
    }
    public void Interact()
    {
        if (activePlant != null)
        {
            // Clearing a dead plant hides the dead model and makes the bed empty again.
            if (dead)
            {
                if (activePlant.deadModel != null)
                    activePlant.deadModel.SetActive(false);

                activePlant = null;
                dead = false;
                currentStage = -1;
                return;
            }
            if (elapsed >= Duration)
            {
                PlayerInventory inventory = PlayerInventory.Instance;
                if (inventory == null)
                {
                    Debug.LogWarning("Добавьте PlayerInventory игроку.", this);
                    return;
                }
                // If the inventory refuses the harvest, the plant stays ripe and can be collected
                // later.
                if (!inventory.TryAddHarvest(activePlant.seedName, activePlant.harvestIcon))
                    return;
                GameSessionStats.AddHarvested();

                GameAudio.PlayEffect(GameAudio.Effect.Harvest);
                // Same reset as in KillPlant, so the stage objects are hidden and at full scale
                // for the next planting.
                for (int i = 0; i < 3; i++)
                {
                    GameObject stage = Stage(activePlant, i);
                    if (stage == null)
                        continue;
                    stage.SetActive(false);
                    for (int part = 0; part < activePlant.growthParts[i].Length; part++)
                    {
                        if (activePlant.growthParts[i][part] != null)
                            activePlant.growthParts[i][part].localScale = activePlant.partScales[i][part];
                    }
                }
                activePlant = null;
                currentStage = -1;
                Debug.Log("Урожай собран в инвентарь.");
            }
            return;
        }
        PlayerInventory playerInventory = PlayerInventory.Instance;
        if (playerInventory == null || playerInventory.SelectedPackage == null || playerInventory.SelectedPackage.IsHarvest)
            return;
        PlantType plant = FindPlant(playerInventory.SelectedPackage.ItemName);
        // Planting silently does nothing for unknown seeds or types missing a stage.
        if (!IsReady(plant))
            return;
        activePlant = plant;
        elapsed = 0f;
        // Resetting the stage before UpdateVisual makes the first stage appear at once at 0.1 of
        // its size.
        currentStage = -1;
        UpdateVisual();
        playerInventory.ConsumeSelected();
        GameSessionStats.AddPlanted();

        GameAudio.PlayEffect(GameAudio.Effect.Plant);
    }
}
