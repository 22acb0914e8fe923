/*
 * Runs random night events around a player in a habitat module. At each nightfall it rolls the
 * inspector chances to schedule a sound, a power outage and a window creature, and, if the player
 * is outdoors, a chase, each at a random time. Update compares the sky's night flag and the
 * player's inside state with the previous frame to detect transitions, fires due timers and
 * advances the chase. An outage lasts until RestorePower is called, and once its limit elapses
 * every plant bed is killed. Start needs all scene references assigned, or the component disables
 * itself.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

/// <summary>
/// Случайные ночные события. Коллайдер Inside Zone только ограничивает область проверки:
/// происходит ли событие, решает вероятность из инспектора.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class NightHorrorManager : MonoBehaviour
{
    [Header("Проверка погони")]
    [Tooltip("Временно показывает ночь, положение игрока и ожидание погони")]
    [SerializeField] private bool showChaseDebug;

    [Header("Случайные события за ночь")]
    [Range(0f, 1f)][SerializeField] private float soundChance = 0.35f;
    [Range(0f, 1f)][SerializeField] private float outageChance = 0.25f;
    [Range(0f, 1f)][SerializeField] private float windowChance = 0.25f;
    /// <summary>
    /// Minimum and maximum seconds after nightfall; RandomDelay sorts the two values and floors
    /// them at zero, so their order and sign in the inspector do not matter.
    /// </summary>
    [SerializeField] private Vector2 eventDelaySeconds = new Vector2(10f, 40f);
    [SerializeField] private AudioClip[] nightSounds = new AudioClip[0];

    [Header("Сцена")]
    [SerializeField] private LunarSkyCycle sky;
    [SerializeField] private Transform player;
    [SerializeField] private Camera playerCamera;
    [Tooltip("Box Collider, охватывающий внутренность модуля; включите Is Trigger")]
    [SerializeField] private Collider insideZone;
    [Tooltip("Дополнительная зона безопасности в шлюзе")]
    [SerializeField] private Collider airlockSafeZone;

    [Header("Авария")]
    [SerializeField] private Light[] poweredLights = new Light[0];
    [SerializeField] [Min(1f)] private float blackoutLimitSeconds = 90f;

    [Header("Существо в иллюминаторе")]
    [Tooltip("Четыре заранее размещённые модели у иллюминаторов")]
    [FormerlySerializedAs("windowImages")][SerializeField] private GameObject[] windowCreatures = new GameObject[4];
    [Tooltip("Стекло иллюминаторов: эти коллайдеры не блокируют видимость")]
    [SerializeField] private Collider[] windowGlass = new Collider[0];
    [SerializeField] private LayerMask sightObstacles = ~0;
    [Tooltip("Если включить, стены могут блокировать взгляд через иллюминатор")]
    [SerializeField] private bool checkWindowOcclusion;

    [Header("Погоня на улице")]
    [Range(0f, 1f)][SerializeField] private float chaseChance = 0.3f;
    /// <summary>
    /// Delay counted from nightfall, or from the moment the player steps outside at night.
    /// </summary>
    [SerializeField] private Vector2 chaseDelaySeconds = new Vector2(8f, 20f);
    [Tooltip("Четыре копии модели, заранее расставленные на улице")]
    [SerializeField] private GameObject[] chaseModels = new GameObject[4];
    [Tooltip("Используются только если своя модель не назначена")]
    [SerializeField] private Transform[] chaseSpawnPoints = new Transform[0];
    [Tooltip("Необязательная одиночная модель из предыдущей версии, используется если список пуст")]
    [SerializeField] private GameObject chaseModel;
    [SerializeField] [Min(0.1f)] private float chaseSpeed = 2.5f;
    [Tooltip("Максимальное расстояние до NavMesh от места появления")]
    [SerializeField] [Min(0.1f)] private float navMeshSearchRadius = 3f;
    [SerializeField] [Min(0.1f)] private float creatureRadius = 0.35f;
    [SerializeField] [Min(0.5f)] private float creatureHeight = 2f;
    [SerializeField] [Min(0.1f)] private float catchDistance = 1.3f;
    /// <summary>
    /// Distance at which the threat intensity starts rising above zero; see UpdateChase.
    /// </summary>
    [SerializeField] [Min(1f)] private float interferenceDistance = 15f;
    [SerializeField] private AudioClip screamSound;

    /// <summary>
    /// Enabled state of each powered light at the moment the outage began, by the same index as
    /// poweredLights.
    /// </summary>
    private bool[] previousLightStates;
    private bool wasNight, wasInside, nightInitialized, expired;
    private float blackoutStarted;
    private GameObject visibleWindowCreature, chaseCreature;
    private float windowShownAt;
    private Vector3 chaseStartPosition;
    private Quaternion chaseStartRotation;
    /// <summary>
    /// Scene poses of chaseModels recorded in Start, by the same index, including slots for null
    /// entries.
    /// </summary>
    private Vector3[] chasePositions = new Vector3[0];
    private Quaternion[] chaseRotations = new Quaternion[0];
    private bool usingPlacedChaseModel;
    /// <summary>
    /// A value of -1 means nothing is scheduled; otherwise the Time.time at which the event fires.
    /// </summary>
    private float soundAt = -1f, outageAt = -1f, windowAt = -1f, chaseAt = -1f;
    private AudioSource audioSource;
    private NavMeshAgent chaseAgent;
    private float nextPathUpdate;
    private string chaseDiagnostic = "Ожидание ночи";
    public static NightHorrorManager Instance { get; private set; }
    public bool PowerOff { get; private set; }
    public bool ChaseActive => chaseCreature != null;
    public bool IsNight => sky != null && sky.isActiveAndEnabled && sky.IsNight;
    public bool PlayerInside => player != null && insideZone != null && insideZone.enabled && Inside();

    /// <summary>
    /// Fraction of the outage limit already elapsed, clamped to 0..1; for example, 45 s into a 90 s
    /// limit gives 0.5. The limit is floored at 1 s, so the division never divides by zero.
    /// </summary>
    public float BlackoutProgress => PowerOff
        ? Mathf.Clamp01((Time.time - blackoutStarted) / Mathf.Max(1f, blackoutLimitSeconds))
        : 0f;

    private void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
        // A spatial blend of 0 plays every clip from this source as 2D, at the same volume
        // wherever the listener is.
        audioSource.spatialBlend = 0f;
    }
    private void Start()
    {
        // Update reads these references without null checks, so the component turns itself off
        // when any of them is missing.
        if (sky == null || player == null || playerCamera == null || insideZone == null)
        { Debug.LogError("NightHorrorManager: назначьте Lunar Sky, Player, Player Camera и Inside Zone.", this); enabled = false; return; }
        if (!insideZone.enabled)
            Debug.LogWarning("Inside Zone выключен: включите Collider зоны модуля.", this);
        foreach (var c in windowCreatures) if (c != null) c.SetActive(false);
        // The arrays match chaseModels in length, so indices still line up when some slots are
        // null; StopChase puts placed models back at these poses.
        chasePositions = new Vector3[chaseModels.Length];
        chaseRotations = new Quaternion[chaseModels.Length];
        for (int i = 0; i < chaseModels.Length; i++)
        {
            if (chaseModels[i] == null) continue;
            chasePositions[i] = chaseModels[i].transform.position;
            chaseRotations[i] = chaseModels[i].transform.rotation;
            chaseModels[i].SetActive(false);
        }
        if (chaseModel != null) chaseModel.SetActive(false);
        // Seeds the previous inside state, so the first Update does not mistake the starting
        // position for a door exit and roll a chase.
        wasInside = Inside();
    }

    /// <summary>
    /// Sorts the range endpoints and floors both at zero; for example, (40, 10) gives a delay
    /// between 10 and 40, and (-5, 3) gives one between 0 and 3.
    /// </summary>
    private float RandomDelay(Vector2 range) => Random.Range(Mathf.Max(0f, Mathf.Min(range.x, range.y)), Mathf.Max(0f, Mathf.Max(range.x, range.y)));
    /// <summary>
    /// Returns an absolute Time.time, or -1 when the roll fails; a chance of 0.35 succeeds whenever
    /// Random.value is below 0.35.
    /// </summary>
    private float Schedule(float chance, Vector2 range) => Random.value < Mathf.Clamp01(chance) ? Time.time + RandomDelay(range) : -1f;

    /// <summary>
    /// Tests a point 0.9 units above the player's pivot, which counts as inside if it lies in
    /// either the module zone or the airlock zone.
    /// </summary>
    private bool Inside()
    { Vector3 p = player.position + Vector3.up * .9f; return InZone(insideZone, p) || InZone(airlockSafeZone, p); }
    /// <summary>
    /// ClosestPoint returns the point itself when that point lies inside the collider, so a
    /// near-zero distance means inside; disabled or inactive zones count as outside.
    /// </summary>
    private static bool InZone(Collider zone, Vector3 point)
    { return zone != null && zone.enabled && zone.gameObject.activeInHierarchy && (zone.ClosestPoint(point) - point).sqrMagnitude < .00001f; }

    private void Update()
    {
        bool night = sky.IsNight;
        // Runs on the first night frame after daytime, and also when the game starts at night,
        // because wasNight starts out false.
        if (night && (!nightInitialized || !wasNight))
        {
            soundAt = Schedule(soundChance, eventDelaySeconds);
            outageAt = Schedule(outageChance, eventDelaySeconds);
            windowAt = Schedule(windowChance, eventDelaySeconds);
            // Погоня только на улице.
            if (!Inside())
            {
                chaseAt = Schedule(chaseChance, chaseDelaySeconds);
                chaseDiagnostic = chaseAt >= 0 ? "Погоня запланирована" : "Случайное событие не выпало";
            }
            nightInitialized = true;
        }
        // At daybreak every pending timer is cancelled and any window creature is hidden; an
        // ongoing outage and a running chase are left alone.
        if (!night && wasNight)
        { soundAt = outageAt = windowAt = chaseAt = -1f; RemoveWindowCreature(); }
        wasNight = night;

        if (night)
        {
            // Each timer is reset before its event fires, so it fires at most once per roll.
            if (soundAt >= 0f && Time.time >= soundAt) { soundAt = -1f; PlayRandomSound(); }
            if (outageAt >= 0f && Time.time >= outageAt) { outageAt = -1f; StartBlackout(); }
            if (windowAt >= 0f && Time.time >= windowAt) { windowAt = -1f; ShowWindowCreature(); }
            CheckWindowLook();
        }

        // The expired flag limits the plant kill to once per outage; StartBlackout clears it
        // again.
        if (PowerOff && !expired && BlackoutProgress >= 1f)
        {
            expired = true;
            // The search includes inactive objects, so beds on disabled objects are killed as
            // well.
            foreach (var bed in Object.FindObjectsByType<PlantBed>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (bed != null) bed.KillPlant();
        }
        // Stepping outside at night rolls the chase again, and stepping back in cancels it and
        // ends any chase, so each outdoor trip gets its own roll.
        bool inside = Inside();
        if (!inside && wasInside && night)
        { chaseAt = Schedule(chaseChance, chaseDelaySeconds); chaseDiagnostic = chaseAt >= 0 ? "Погоня запланирована" : "Случайное событие не выпало"; }
        if (inside && !wasInside) { chaseAt = -1f; StopChase(); }
        wasInside = inside;

        if (night && !inside && chaseAt >= 0f && Time.time >= chaseAt)
        {
            chaseAt = -1f;
            StartChase();
        }
        // This runs in daytime too, so a chase that began at night goes on after dawn until the
        // player is caught or gets inside.
        UpdateChase(inside);
    }

    private void PlayRandomSound()
    {
        // Picks uniformly among the non-null clips: it counts them, draws an index, then walks the
        // array counting pick down to zero; for example, [A, null, B] gives a count of 2, and pick
        // 1 selects B.
        int count = 0; foreach (var c in nightSounds) if (c != null) count++;
        if (count == 0) return;
        int pick = Random.Range(0, count);
        foreach (var c in nightSounds)
            if (c != null && pick-- == 0) { audioSource.PlayOneShot(c); return; }
    }

    public void StartBlackout()
    {
        // Ignored while the power is already off, so the start time and the saved light states are
        // not overwritten. Each light's state is saved before it is switched off, so lights that
        // were already off stay off after a restore.
        if (PowerOff) return; PowerOff = true; expired = false; blackoutStarted = Time.time;
        previousLightStates = new bool[poweredLights.Length];
        for (int i = 0; i < poweredLights.Length; i++)
            if (poweredLights[i] != null) { previousLightStates[i] = poweredLights[i].enabled; poweredLights[i].enabled = false; }
    }

    public void RestorePower()
    {
        // Only indices recorded at the outage are restored; lights added to the array since then
        // keep their current state.
        if (!PowerOff) return; PowerOff = false;
        for (int i = 0; i < poweredLights.Length; i++)
            if (poweredLights[i] != null && i < previousLightStates.Length)
                poweredLights[i].enabled = previousLightStates[i];
    }

    private void ShowWindowCreature()
    {
        // Uses the same count-then-walk uniform pick as PlayRandomSound.
        int count = 0; foreach (var creature in windowCreatures) if (creature != null) count++;
        if (count == 0) { Debug.LogWarning("Назначьте модели существ в Window Creatures.", this); return; }
        int pick = Random.Range(0, count);
        GameObject selected = null;
        foreach (var creature in windowCreatures)
            if (creature != null && pick-- == 0) { selected = creature; break; }
        // Hides any creature still showing first, so at most one window creature is visible at a
        // time.
        RemoveWindowCreature(); visibleWindowCreature = selected; visibleWindowCreature.SetActive(true);
        windowShownAt = Time.time;
    }

    private void CheckWindowLook()
    {
        // The creature counts as seen only after it has been up for 0.5 s and the centre of its
        // combined renderer bounds lies on screen in front of the camera.
        if (visibleWindowCreature == null || Time.time - windowShownAt < 0.5f) return;
        var renderers = visibleWindowCreature.GetComponentsInChildren<Renderer>();
        Vector3 targetPoint = visibleWindowCreature.transform.position;
        if (renderers.Length > 0)
        {
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++) bounds.Encapsulate(renderers[i].bounds);
            targetPoint = bounds.center;
        }
        Vector3 viewport = playerCamera.WorldToViewportPoint(targetPoint);
        // A z value of 0 or less means the point is behind the camera; x or y outside 0..1 means
        // it is off screen.
        if (viewport.z <= 0f || viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f) return;
        Vector3 direction = targetPoint - playerCamera.transform.position;
        if (direction.sqrMagnitude < .0001f) { CreatureNoticed(); return; }
        if (checkWindowOcclusion)
        {
            // Any hit that is not listed window glass, part of the player or part of the creature
            // blocks the view; trigger colliders are ignored, and hit order does not matter
            // because any blocker ends the check.
            foreach (var hit in Physics.RaycastAll(playerCamera.transform.position, direction.normalized, direction.magnitude, sightObstacles, QueryTriggerInteraction.Ignore))
            {
                bool glass = false;
                foreach (var zone in windowGlass) if (zone == hit.collider) { glass = true; break; }
                if (glass || hit.collider.transform.IsChildOf(player) || hit.collider.transform.IsChildOf(visibleWindowCreature.transform)) continue;
                return; // путь блокируют стены или предметы
            }
        }
        CreatureNoticed();
    }
    private void CreatureNoticed()
    {
        // Hiding the creature right after the effect means each appearance is noticed only once.
        GameAudio.PlayEffect(GameAudio.Effect.NoticeCreature);
        RemoveWindowCreature();
    }
    private void RemoveWindowCreature()
    { if (visibleWindowCreature != null) visibleWindowCreature.SetActive(false); visibleWindowCreature = null; }

    private void StartChase()
    {
        // Picks the chaser in priority order: a random placed model from chaseModels, otherwise
        // the single chaseModel, otherwise a procedural creature. If navigation cannot start, the
        // chase is torn down at once.
        if (chaseCreature != null) return;
        int availableModels = 0;
        foreach (var model in chaseModels) if (model != null) availableModels++;
        if (availableModels > 0)
        {
            int pick = Random.Range(0, availableModels);
            for (int i = 0; i < chaseModels.Length; i++)
            {
                if (chaseModels[i] == null || pick-- != 0) continue;
                chaseCreature = chaseModels[i];
                // Uses the pose recorded in Start rather than the model's current transform.
                chaseStartPosition = chasePositions[i];
                chaseStartRotation = chaseRotations[i];
                break;
            }
            usingPlacedChaseModel = true;
            chaseCreature.transform.position = chaseStartPosition;
            chaseCreature.transform.rotation = chaseStartRotation;
            chaseCreature.SetActive(true);
            if (StartNavigation())
            { chaseDiagnostic = "Погоня началась"; Debug.Log("Началась погоня за игроком.", this); }
            else StopChase();
            return;
        }
        if (chaseModel != null)
        {
            chaseCreature = chaseModel;
            chaseStartPosition = chaseModel.transform.position;
            chaseStartRotation = chaseModel.transform.rotation;
            // Marked as placed, so StopChase hides this model and returns it to the pose captured
            // here instead of destroying it.
            usingPlacedChaseModel = true;
            chaseCreature.SetActive(true);
            if (StartNavigation())
            { chaseDiagnostic = "Погоня началась"; Debug.Log("Началась погоня за игроком.", this); }
            else StopChase();
            return;
        }

        usingPlacedChaseModel = false;
        int available = 0;
        foreach (var point in chaseSpawnPoints) if (point != null) available++;
        Vector3 origin;
        if (available > 0)
        {
            int pick = Random.Range(0, available); Transform selected = null;
            foreach (var point in chaseSpawnPoints) if (point != null && pick-- == 0) { selected = point; break; }
            origin = selected.position;
        }
        else
        {
            // Without spawn points, the creature starts on the horizontal line from the module
            // centre through the player, 15 units past the player; for example, a player at
            // (5,0,0) with the centre at the origin gives (20,0,0). If the player stands at the
            // centre, it falls back to behind the camera, then to world forward.
            Vector3 away = player.position - insideZone.bounds.center;
            away.y = 0f;
            if (away.sqrMagnitude < .001f) away = -playerCamera.transform.forward;
            away.y = 0f; if (away.sqrMagnitude < .001f) away = Vector3.forward;
            origin = player.position + away.normalized * 15f;
            // Drops the origin onto any ground beneath it by casting down from 30 units above,
            // over a distance of 100 units.
            if (Physics.Raycast(origin + Vector3.up * 30f, Vector3.down, out var ground, 100f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                origin = ground.point;
        }
        // usingPlacedChaseModel is false here, so StopChase destroys this creature rather than
        // hiding it.
        chaseCreature = ProceduralCreature.Create("Существо в погоне");
        chaseCreature.transform.position = origin;
        if (StartNavigation())
        { chaseDiagnostic = "Погоня началась"; Debug.Log("Началась погоня за игроком.", this); }
        else StopChase();
    }

    private bool StartNavigation()
    {
        // Snaps the creature to the nearest NavMesh point within the search radius; on failure, it
        // records a diagnostic and returns false so the caller stops the chase.
        if (!NavMesh.SamplePosition(chaseCreature.transform.position, out var hit, Mathf.Max(.1f, navMeshSearchRadius), NavMesh.AllAreas))
        { chaseDiagnostic = "Нет NavMesh рядом с моделью"; Debug.LogError("Погоня: рядом с моделью нет NavMesh. Запеките навигацию и поставьте модель на поверхность.", this); return false; }
        chaseAgent = chaseCreature.GetComponent<NavMeshAgent>();
        // An existing agent is disabled while the transform is moved and enabled again afterwards,
        // so the agent starts from the sampled position.
        if (chaseAgent != null) chaseAgent.enabled = false;
        chaseCreature.transform.position = hit.position;
        if (chaseAgent == null) chaseAgent = chaseCreature.AddComponent<NavMeshAgent>();
        chaseAgent.radius = Mathf.Max(.1f, creatureRadius);
        chaseAgent.height = Mathf.Max(.5f, creatureHeight);
        chaseAgent.speed = Mathf.Max(.1f, chaseSpeed);
        // The stopping distance is 70% of the catch distance, so the agent halts inside catch
        // range; with a catch distance of 1.3 it stops at 0.91.
        chaseAgent.stoppingDistance = Mathf.Max(.1f, catchDistance * .7f);
        chaseAgent.enabled = true;
        if (!chaseAgent.isOnNavMesh)
        { chaseDiagnostic = "Агент не на NavMesh"; Debug.LogError("Погоня: не удалось разместить существо на NavMesh. Проверьте поверхность и тип агента.", this); return false; }
        // Zero makes the first UpdateChase set a destination at once.
        nextPathUpdate = 0f; return true;
    }

    private bool ClearPathToPlayer()
    {
        // Casts between points one unit above the creature and one unit above the player; any hit
        // on a collider belonging to neither counts as blocked, so a catch needs line of sight.
        Vector3 from = chaseCreature.transform.position + Vector3.up; Vector3 to = player.position + Vector3.up;
        Vector3 offset = to - from;
        if (offset.sqrMagnitude < .0001f) return true;
        foreach (var hit in Physics.RaycastAll(from, offset.normalized, offset.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            if (!hit.collider.transform.IsChildOf(chaseCreature.transform) && !hit.collider.transform.IsChildOf(player)) return false;
        return true;
    }

    private void UpdateChase(bool inside)
    {
        // With no chase running, the overlay's threat intensity is held at zero.
        if (chaseCreature == null)
        { RecordingOverlay.ThreatIntensity = 0f; return; }
        if (inside) { StopChase(); return; }
        if (chaseAgent == null || !chaseAgent.enabled || !chaseAgent.isOnNavMesh)
        { StopChase(); return; }
        float distance = Vector3.Distance(chaseCreature.transform.position, player.position);
        // On a catch the scream plays and the chase ends; chaseAt was already cleared, so no new
        // chase starts until the timer is rolled again.
        if (distance <= catchDistance && ClearPathToPlayer())
        {
            if (screamSound != null) audioSource.PlayOneShot(screamSound);
            StopChase(); return;
        }
        if (Time.time >= nextPathUpdate)
        {
            // Repaths every 0.25 s to the NavMesh point nearest the player, searching at least 2
            // units.
            nextPathUpdate = Time.time + .25f;
            if (NavMesh.SamplePosition(player.position, out var hit, Mathf.Max(2f, navMeshSearchRadius), NavMesh.AllAreas))
                chaseAgent.SetDestination(hit.position);
        }
        // Threat rises linearly from 0 at interferenceDistance to 1 at catchDistance; with 1.3 and
        // 15, a distance of 8.15 gives 0.5, and anything beyond 15 gives 0.
        RecordingOverlay.ThreatIntensity = 1f - Mathf.Clamp01((distance - catchDistance) / Mathf.Max(.1f, interferenceDistance - catchDistance));
    }
    private void StopChase()
    {
        // The agent is disabled before its creature is hidden or destroyed, and both references
        // are cleared, so ChaseActive reads false afterwards.
        if (chaseAgent != null) { chaseAgent.enabled = false; chaseAgent = null; }
        if (chaseCreature != null)
        {
            if (usingPlacedChaseModel)
            {
                chaseCreature.SetActive(false);
                chaseCreature.transform.position = chaseStartPosition;
                chaseCreature.transform.rotation = chaseStartRotation;
            }
            else Destroy(chaseCreature);
        }
        chaseCreature = null;
        usingPlacedChaseModel = false;
        RecordingOverlay.ThreatIntensity = 0f;
    }

    /// <summary>
    /// Debug panel in the lower left that shows day or night, which zone holds the player's probe
    /// point, the chase chance, the number of assigned models, the time left before the chase and
    /// the last diagnostic.
    /// </summary>
    private void OnGUI()
    {
        if (!showChaseDebug || sky == null || player == null || insideZone == null) return;
        string chase = chaseCreature != null ? "погоня активна" : chaseAt >= 0f ? $"ожидание: {Mathf.Max(0f, chaseAt - Time.time):F1} с" : "погоня не назначена";
        int availableChaseModels = 0; foreach (var model in chaseModels) if (model != null) availableChaseModels++;
        Vector3 playerProbe = player.position + Vector3.up * .9f;
        Rect box = new Rect(15, Screen.height - 200, 500, 185);
        GUI.Box(box, "ПРОВЕРКА ПОГОНИ\n" + (sky.IsNight ? "Ночь" : "День") + " | Игрок: " + (Inside() ? "внутри" : "снаружи") +
            "\nМодуль: " + (InZone(insideZone, playerProbe) ? "ДА" : "нет") + " | Шлюз: " + (InZone(airlockSafeZone, playerProbe) ? "ДА" : "нет") +
            "\nШанс: " + Mathf.RoundToInt(chaseChance * 100f) + "% | Моделей: " + availableChaseModels + "\n" + chase + "\n" + chaseDiagnostic);
    }

    /// <summary>
    /// Clears the static Instance only while it still points here, and resets the threat intensity
    /// so no overlay effect outlives the manager.
    /// </summary>
    private void OnDestroy()
    { if (Instance == this) Instance = null; RecordingOverlay.ThreatIntensity = 0f; }
}
