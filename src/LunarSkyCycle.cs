/*
 * Drives a day and night cycle seen from a fixed observation point. Update advances a phase in [0,
 * 1) by frame time divided by the cycle length. UpdateSky turns that phase into a sun direction,
 * which places the sun model, aims the directional light and sets light intensity, ambient colour
 * and skybox exposure. The Earth model sits at a fixed altitude and drifts along the horizon with
 * elapsed cycles. Start must pass its checks before anything moves, and OnDestroy gives the scene
 * back its original skybox.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LunarSkyCycle : MonoBehaviour
{
    [Header("Объекты на небе")]
    [Tooltip("Модель Солнца без источника Light внутри")]
    [SerializeField] private Transform sunModel;
    [Tooltip("Модель Земли")]
    [SerializeField] private Transform earthModel;
    [Tooltip("Directional Light, который освещает сцену как Солнце")]
    [SerializeField] private Light sunlight;
    [Tooltip("Неподвижная точка на поверхности; её ось Y направлена вверх")]
    [SerializeField] private Transform observationPoint;

    [Header("Лунные сутки")]
    [Tooltip("Длительность одного полного цикла день + ночь в игровых секундах")]
    [SerializeField, Min(1f)] private float cycleSeconds = 1200f;
    [Tooltip("0 — восход, 0.25 — полдень, 0.5 — закат, 0.75 — полночь")]
    [SerializeField, Range(0f, 1f)] private float startingPhase = 0.25f;

    [Tooltip("Видимое расстояние до моделей; не реальный масштаб")]
    [SerializeField, Min(1f)] private float sunDistance = 300f;
    [SerializeField, Min(1f)] private float earthDistance = 250f;
    [Tooltip("Максимальная высота Солнца над горизонтом в градусах")]
    [SerializeField, Range(1f, 89f)] private float maxSunAltitude = 35f;
    [Tooltip("Высота Земли над горизонтом в градусах")]
    [SerializeField, Range(-10f, 89f)] private float earthAltitude = 25f;
    [Tooltip("Направление Земли вдоль горизонта в градусах")]
    [SerializeField] private float earthAngle = 60f;
    [Tooltip("Угловое движение Земли за один цикл, в градусах. 0 — неподвижна на небе")]
    [SerializeField] private float earthDegreesPerCycle = 10f;

    [Header("Освещение")]
    [SerializeField, Min(0f)] private float dayIntensity = 1f;
    [Tooltip("Плавный переход света у горизонта: высота в градусах")]
    [SerializeField, Range(0.1f, 30f)] private float twilightDegrees = 8f;
    [Tooltip("Менять ли глобальный Ambient Light. Выключите, если используете свою систему освещения.")]
    [SerializeField] private bool controlAmbient = true;
    [SerializeField] private Color dayAmbient = new Color(0.32f, 0.34f, 0.38f);
    [SerializeField] private Color nightAmbient = new Color(0.025f, 0.03f, 0.05f);

    [Header("Яркость неба")]
    [Tooltip("Менять Exposure материала Skybox вместе со временем суток")]
    [SerializeField] private bool controlSkyboxExposure = true;
    [SerializeField, Min(0f)] private float daySkyExposure = 1f;
    [SerializeField, Min(0f)] private float nightSkyExposure = 0.02f;

    public bool IsNight { get; private set; }
    public float Phase => phase;

    private Material originalSkybox;
    private Material runtimeSkybox;
    private float phase;
    /// <summary>
    /// This count is not wrapped like phase, so the Earth's drift keeps accumulating across cycles.
    /// </summary>
    private double elapsedCycles;
    private Renderer[] sunRenderers;
    /// <summary>
    /// Records whether each sun renderer was enabled at Start; a renderer that began disabled stays
    /// hidden even by day.
    /// </summary>
    private bool[] initialRendererStates;

    private void Start()
    {
        if (observationPoint == null || sunModel == null || sunlight == null)
        {
            Debug.LogError("LunarSkyCycle: назначьте Observation Point, Sun Model и Sunlight.", this);
            enabled = false;
            return;
        }

        if (controlSkyboxExposure)
        {
            originalSkybox = RenderSettings.skybox;
            if (originalSkybox != null && originalSkybox.HasProperty("_Exposure"))
            {
                // Exposure is written to a copy so the shared skybox material asset is not changed
                // at run time.
                runtimeSkybox = new Material(originalSkybox);
                RenderSettings.skybox = runtimeSkybox;
            }
            else
            {
                Debug.LogWarning(
                    "Skybox не назначен или в его шейдере нет параметра Exposure. Подойдёт Skybox/Procedural или Skybox/Panoramic.",
                    this);
            }
        }

        phase = Mathf.Repeat(startingPhase, 1f);
        sunRenderers = sunModel.GetComponentsInChildren<Renderer>(true);
        initialRendererStates = new bool[sunRenderers.Length];
        for (int i = 0; i < sunRenderers.Length; i++)
        {
            initialRendererStates[i] = sunRenderers[i].enabled;
        }

        UpdateSky();
    }

    private void Update()
    {
        // Example: with cycleSeconds at 1200 and 60 frames per second, each frame adds about
        // 0.0000139 of a cycle.
        float delta = Time.deltaTime / Mathf.Max(1f, cycleSeconds);
        phase = Mathf.Repeat(phase + delta, 1f);
        elapsedCycles += delta;
        UpdateSky();
    }

    private void UpdateSky()
    {
        Vector3 up = observationPoint.up.normalized;
        Vector3 horizonForward = Vector3.ProjectOnPlane(observationPoint.forward, up).normalized;
        // When the forward axis points almost straight up or down, its projection collapses, so
        // the code falls back to a vector built from up and right.
        if (horizonForward.sqrMagnitude < 0.001f)
        {
            horizonForward = Vector3.Cross(up, observationPoint.right).normalized;
        }

        float angle = phase * Mathf.PI * 2f;
        Vector3 westAtSunrise = Vector3.Cross(up, horizonForward).normalized;
        // Worked phases: 0 puts the sun on the horizon along horizonForward, and 0.25 raises it to
        // maxSunAltitude along westAtSunrise. At 0.5 it returns to the horizon opposite where it
        // rose, and at 0.75 it sinks to minus maxSunAltitude.
        float altitude = Mathf.Sin(angle) * Mathf.Clamp(maxSunAltitude, 1f, 89f) * Mathf.Deg2Rad;
        Vector3 sunDirection = (
            (horizonForward * Mathf.Cos(angle) + westAtSunrise * Mathf.Sin(angle)) * Mathf.Cos(altitude)
            + up * Mathf.Sin(altitude)).normalized;

        Vector3 observerPosition = observationPoint.position;
        sunModel.position = observerPosition + sunDirection * Mathf.Max(1f, sunDistance);
        // At exactly zero height the sun counts as night, so the sunrise and sunset phases report
        // IsNight as true.
        IsNight = Vector3.Dot(sunDirection, up) <= 0f;
        for (int i = 0; i < sunRenderers.Length; i++)
        {
            if (sunRenderers[i] != null)
            {
                sunRenderers[i].enabled = initialRendererStates[i] && !IsNight;
            }
        }

        // Directional Light светит вдоль своей оси вперёд, поэтому он должен смотреть в направление света.
        sunlight.transform.rotation = Quaternion.LookRotation(-sunDirection, observationPoint.right);

        float twilight = Mathf.Sin(Mathf.Max(0.1f, twilightDegrees) * Mathf.Deg2Rad);
        // Daylight rises from 0 at the horizon to 1 once the sun's height reaches twilightDegrees.
        // Example: with the sun at 4 degrees and twilightDegrees at 8, sin 4 divided by sin 8 is
        // about 0.50, and SmoothStep keeps it at 0.50.
        float daylight = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(Vector3.Dot(sunDirection, up) / twilight));

        if (runtimeSkybox != null)
        {
            runtimeSkybox.SetFloat("_Exposure", Mathf.Lerp(
                Mathf.Max(0f, nightSkyExposure),
                Mathf.Max(0f, daySkyExposure),
                daylight));
        }

        sunlight.intensity = Mathf.Max(0f, dayIntensity) * daylight;
        // Below the horizon daylight is 0, so the light is switched off rather than left on at
        // zero intensity.
        sunlight.enabled = daylight > 0.0001f;

        if (controlAmbient)
        {
            // Flat mode makes ambientLight the single ambient colour for the scene.
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.Lerp(nightAmbient, dayAmbient, daylight);
        }

        if (earthModel != null)
        {
            // Example: with earthAngle at 60 and 10 degrees per cycle, the Earth sits at 90
            // degrees after three elapsed cycles; its altitude never changes.
            float earthRadians = (earthAngle + (float)(elapsedCycles * earthDegreesPerCycle)) * Mathf.Deg2Rad;
            float earthAltitudeRadians = earthAltitude * Mathf.Deg2Rad;
            Vector3 earthDirection = (
                (horizonForward * Mathf.Cos(earthRadians) + westAtSunrise * Mathf.Sin(earthRadians))
                * Mathf.Cos(earthAltitudeRadians)
                + up * Mathf.Sin(earthAltitudeRadians)).normalized;
            earthModel.position = observerPosition + earthDirection * Mathf.Max(1f, earthDistance);
        }
    }

    private void OnDestroy()
    {
        if (runtimeSkybox != null)
        {
            // The original is restored only if no other code has replaced the copy since Start.
            if (RenderSettings.skybox == runtimeSkybox)
            {
                RenderSettings.skybox = originalSkybox;
            }
            Destroy(runtimeSkybox);
        }
    }
}
