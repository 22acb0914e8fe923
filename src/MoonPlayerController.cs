/*
 * Drives a first-person character through a CharacterController. Each frame it reads keyboard and
 * mouse, turns the body and tilts the camera, then moves the body at walking speed under a low
 * constant gravity, with an optional jump. Head bob starts from outside through OnFootstep, which
 * sets up a short sine-shaped camera offset that UpdateHeadBob eases toward. While any of three
 * menus reports open, input is skipped and the camera eases back to its rest position. If Start
 * finds no camera, the component disables itself.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CharacterController))]
public class MoonPlayerController : MonoBehaviour
{
    [SerializeField] private Transform cameraTransform;
    [SerializeField] private float walkSpeed = 3.0f;
    [SerializeField] private float mouseSensitivity = 0.12f;
    /// <summary>
    /// Negative means downward; -1.62 m/s² matches lunar surface gravity.
    /// </summary>
    [SerializeField] private float gravity = -1.62f;
    [SerializeField] private float jumpHeight = 1.2f;

    [Header("Покачивание камеры при ходьбе")]
    [SerializeField] private bool enableHeadBob = true;
    [SerializeField, Min(0f)] private float bobVerticalAmount = 0.015f;
    [SerializeField, Min(0f)] private float bobHorizontalAmount = 0.008f;
    [SerializeField, Min(0.1f)] private float bobSmoothing = 20f;
    [SerializeField, Min(0.05f)] private float stepBobDuration = 0.30f;

    private CharacterController controller;
    private float verticalSpeed;
    private float pitch;
    private Vector3 initialCameraPosition;
    private bool cameraInitialized;
    private float stepBobElapsed;
    private bool stepBobActive;
    private int stepSide = 1;

    public float MouseSensitivity
    {
        get => mouseSensitivity;
        // Values outside 0.001 to 1.5 are clamped, so sensitivity can never be zero or negative.
        set => mouseSensitivity = Mathf.Clamp(value, 0.001f, 1.5f);
    }

    private void Start()
    {
        controller = GetComponent<CharacterController>();

        if (cameraTransform == null && Camera.main != null)
        {
            cameraTransform = Camera.main.transform;
        }

        if (cameraTransform == null)
        {
            Debug.LogError("Назначьте камеру игрока в MoonPlayerController.", this);
            enabled = false;
            return;
        }

        // This is the rest position that every bob offset is added to.
        initialCameraPosition = cameraTransform.localPosition;
        cameraInitialized = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update()
    {
        if (ComputerMenu.IsOpen || SettingsMenu.IsOpen || LunarTutorial.IsOpen)
        {
            // 1 - exp(-k·dt) gives easing that does not depend on frame rate: with k = 20 and dt =
            // 0.016, each frame moves about 27% of the remaining distance.
            cameraTransform.localPosition = Vector3.Lerp(
                cameraTransform.localPosition,
                initialCameraPosition,
                1f - Mathf.Exp(-bobSmoothing * Time.deltaTime));
            stepBobActive = false;
            return;
        }

        Vector2 keyboardMove = Vector2.zero;
        Vector2 mouseDelta = Vector2.zero;
        bool jumpPressed = false;
        bool mousePressed = false;

        if (Keyboard.current != null)
        {
            var keyboard = Keyboard.current;
            keyboardMove = new Vector2(
                (keyboard.dKey.isPressed ? 1f : 0f) - (keyboard.aKey.isPressed ? 1f : 0f),
                (keyboard.wKey.isPressed ? 1f : 0f) - (keyboard.sKey.isPressed ? 1f : 0f)
            );
            jumpPressed = keyboard.spaceKey.wasPressedThisFrame;
        }

        if (Mouse.current != null)
        {
            mouseDelta = Mouse.current.delta.ReadValue();
            mousePressed = Mouse.current.leftButton.wasPressedThisFrame;
        }

        if (mousePressed && Cursor.lockState != CursorLockMode.Locked)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        if (Cursor.lockState == CursorLockMode.Locked)
        {
            transform.Rotate(Vector3.up * (mouseDelta.x * mouseSensitivity));
            // Pitch is subtracted because moving the mouse up gives a positive y, while looking up
            // needs a negative X rotation. The ±85° limit stops the view from flipping over
            // vertical.
            pitch = Mathf.Clamp(pitch - mouseDelta.y * mouseSensitivity, -85f, 85f);
            cameraTransform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        }

        // Pressing W and D gives (1,0,1), which has length 1.41; clamping it to 1 keeps diagonal
        // movement from being faster.
        Vector3 move = Vector3.ClampMagnitude(new Vector3(keyboardMove.x, 0f, keyboardMove.y), 1f);
        Vector3 velocity = transform.TransformDirection(move) * walkSpeed;

        if (controller.isGrounded && verticalSpeed < 0f)
        {
            // Resets the fall speed on landing to a small downward push instead of letting it keep
            // growing.
            verticalSpeed = -0.5f;
        }

        if (jumpPressed && controller.isGrounded)
        {
            // Uses v = √(2·h·|g|): with 1.2 and -1.62 this gives √3.888 ≈ 1.97 m/s.
            verticalSpeed = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }

        verticalSpeed += gravity * Time.deltaTime;
        // Move expects a displacement, so velocity is scaled by deltaTime.
        controller.Move((velocity + Vector3.up * verticalSpeed) * Time.deltaTime);

        UpdateHeadBob();
    }

    public void OnFootstep()
    {
        // Calls made before Start has stored the rest position are ignored.
        if (!enableHeadBob || !cameraInitialized)
        {
            return;
        }

        // Flipping the sign makes successive steps sway to alternate sides.
        stepSide = -stepSide;
        stepBobElapsed = 0f;
        stepBobActive = true;
    }

    private void UpdateHeadBob()
    {
        Vector3 targetPosition = initialCameraPosition;

        if (enableHeadBob && stepBobActive && controller.isGrounded)
        {
            stepBobElapsed += Time.deltaTime;
            float duration = Mathf.Max(0.05f, stepBobDuration);
            float normalized = Mathf.Clamp01(stepBobElapsed / duration);
            // The sine goes 0→1→0 over the step: at 0.15 s of a 0.30 s step the camera sits 0.015
            // lower and 0.008 to the side.
            float curve = Mathf.Sin(normalized * Mathf.PI);

            Vector3 bobOffset = new Vector3(
                stepSide * curve * bobHorizontalAmount,
                -curve * bobVerticalAmount,
                0f);
            targetPosition += bobOffset;

            if (normalized >= 1f)
            {
                stepBobActive = false;
            }
        }
        else
        {
            // Leaving the ground cancels the rest of the step, and the camera then eases back to
            // rest.
            stepBobActive = false;
        }

        cameraTransform.localPosition = Vector3.Lerp(
            cameraTransform.localPosition,
            targetPosition,
            1f - Mathf.Exp(-Mathf.Max(0.1f, bobSmoothing) * Time.deltaTime));
    }

    private void OnDisable()
    {
        if (cameraInitialized && cameraTransform != null)
        {
            // If Start disabled the component, cameraInitialized is false and this reset is
            // skipped.
            cameraTransform.localPosition = initialCameraPosition;
        }
    }
}
