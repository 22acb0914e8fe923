/*
 * Lets the player restore power by looking at this object and holding E for holdSeconds while
 * NightHorrorManager reports the power off. Update recomputes targeted and progress every frame,
 * and any break in looking, holding or game state resets progress to zero. OnGUI reads those
 * fields and draws a filling ring at screen centre. The ring texture is rebuilt only when the
 * quantised progress changes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PowerRepairStation : MonoBehaviour
{
    [SerializeField]
    [Min(0.1f)]
    private float holdSeconds = 5.0f;

    [SerializeField]
    [Min(0.1f)]
    private float interactionDistance = 3.0f;

    [SerializeField]
    private Camera playerCamera;
    /// <summary>
    /// Fraction of the hold completed, from 0 to 1.
    /// </summary>
    private float progress;
    private bool targeted;
    private Texture2D ringTexture;
    private Color32[] ringPixels;
    /// <summary>
    /// −1 cannot equal any real step, so the first UpdateRing always draws.
    /// </summary>
    private int lastProgressStep = -1;

    public string GetPrompt()
    {
        // Reports power as working when no manager exists.
        return NightHorrorManager.Instance != null && NightHorrorManager.Instance.PowerOff
            ? "Зажмите E — восстановить питание"
            : "Питание работает";
    }

    private void Start()
    {
        if (playerCamera == null)
        {
            playerCamera = Camera.main;
        }

        ringTexture = new Texture2D(128, 128, TextureFormat.RGBA32, false)
        {
            filterMode = FilterMode.Bilinear,
            wrapMode = TextureWrapMode.Clamp
        };
        ringPixels = new Color32[128 * 128];
    }

    private void Update()
    {
        targeted = false;

        if (playerCamera == null || NightHorrorManager.Instance == null || !NightHorrorManager.Instance.PowerOff ||
            ComputerMenu.IsOpen || SettingsMenu.IsOpen || Cursor.lockState != CursorLockMode.Locked)
        {
            progress = 0.0f;
            return;
        }

        RaycastHit hit;

        if (Physics.Raycast(
            playerCamera.transform.position,
            playerCamera.transform.forward,
            out hit,
            interactionDistance,
            Physics.DefaultRaycastLayers,
            QueryTriggerInteraction.Collide))
        {
            // Checking the parent lets hits on child colliders count; triggers are included by the
            // raycast.
            targeted = hit.collider.GetComponentInParent<PowerRepairStation>() == this;
        }

        bool eHeld = Keyboard.current != null && Keyboard.current.eKey.isPressed;

        if (!targeted || !eHeld)
        {
            progress = 0.0f;
            return;
        }

        // The Max guards against a tiny holdSeconds. With 5 seconds at 60 fps, each frame adds
        // 1/300, so about 300 frames are needed.
        progress += Time.deltaTime / Mathf.Max(0.1f, holdSeconds);

        if (progress >= 1.0f)
        {
            NightHorrorManager.Instance.RestorePower();
            progress = 0.0f;
        }
    }

    private void UpdateRing()
    {
        if (ringTexture == null)
        {
            return;
        }

        // Progress is quantised to 0–512 steps; 0.5 gives 256. The 16 384-pixel loop is skipped
        // while the step is unchanged.
        int step = Mathf.RoundToInt(Mathf.Clamp01(progress) * 512.0f);

        if (step == lastProgressStep)
        {
            return;
        }

        lastProgressStep = step;
        float amount = step / 512.0f;

        for (int y = 0; y < 128; y++)
        {
            for (int x = 0; x < 128; x++)
            {
                float dx = x + 0.5f - 64.0f;
                float dy = y + 0.5f - 64.0f;
                float radius = Mathf.Sqrt(dx * dx + dy * dy);
                // Opaque within 1.2 px of radius 51 and fading to zero 2.2 px away, which forms a
                // thin ring in the 128-px texture.
                float edge = Mathf.Clamp01(2.2f - Mathf.Abs(radius - 51.0f));
                // Atan2(dx, dy) measures from the +y axis and Repeat maps the angle to 0–1, so the
                // ring fills from the top sweeping toward the right.
                float angle = Mathf.Repeat(Mathf.Atan2(dx, dy) / (Mathf.PI * 2.0f), 1.0f);
                float reveal = angle <= amount ? edge : 0.0f;
                ringPixels[y * 128 + x] = new Color32(0x66, 0xD9, 0xFF, (byte)Mathf.RoundToInt(reveal * 245.0f));
            }
        }

        ringTexture.SetPixels32(ringPixels);
        ringTexture.Apply(false);
    }

    private void OnGUI()
    {
        // Drawing only on Repaint avoids rebuilding the texture for layout and input events.
        if (!targeted || progress <= 0.0f || Event.current.type != EventType.Repaint ||
            ComputerMenu.IsOpen || SettingsMenu.IsOpen)
        {
            return;
        }

        UpdateRing();

        if (ringTexture == null)
        {
            return;
        }

        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color;
        // An identity matrix keeps the 72-px ring independent of any scaling left by other OnGUI
        // code.
        GUI.matrix = Matrix4x4.identity;
        GUI.color = Color.white;
        float size = 72.0f;
        GUI.DrawTexture(new Rect((Screen.width - size) * 0.5f, (Screen.height - size) * 0.5f, size, size), ringTexture);
        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
    }

    private void OnDestroy()
    {
        if (ringTexture != null)
        {
            Destroy(ringTexture);
        }
    }
}
