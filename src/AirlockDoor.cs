/*
 * Swings one door of a two-door airlock between closed and open, easing it a little each frame,
 * and holds back an opening request while the linked door is open, opening or still closing.
 * GetPrompt and Interact use the same checks, so the prompt matches what interacting does.
 */
using UnityEngine;

public class AirlockDoor : MonoBehaviour
{
    [Tooltip("Поворот вокруг местной оси Y. Отрицательное значение открывает в другую сторону.")]
    [SerializeField] private float openAngle = 90f;
    [SerializeField, Min(0.05f)] private float transitionSeconds = 1f;
    [Tooltip("Вторая дверь шлюза")]
    [SerializeField] private AirlockDoor otherDoor;

    private Quaternion closedRotation;
    private float openAmount;
    private bool wantsOpen;

    /// <summary>
    /// A door that is still closing counts as blocking until it is nearly shut.
    /// </summary>
    private bool IsBlockingOther => wantsOpen || openAmount > 0.001f;

    private void Awake()
    {
        closedRotation = transform.localRotation;
    }

    private void Update()
    {
        // Each frame moves a share of the full swing: with transitionSeconds 1 at 60 fps that is
        // about 0.0167, so the door reaches 1 after one second.
        openAmount = Mathf.MoveTowards(
            openAmount,
            wantsOpen ? 1f : 0f,
            Time.deltaTime / Mathf.Max(0.05f, transitionSeconds));
        transform.localRotation = closedRotation * Quaternion.Euler(0f, openAngle * openAmount, 0f);
    }

    public string GetPrompt()
    {
        if (otherDoor == null || otherDoor == this)
            return "Назначьте вторую дверь шлюза";

        if (!wantsOpen && otherDoor.IsBlockingOther)
            return "Сначала закройте вторую дверь";

        return wantsOpen ? "E — закрыть дверь" : "E — открыть дверь";
    }

    public void Interact()
    {
        if (otherDoor == null || otherDoor == this)
        {
            Debug.LogWarning("Назначьте другую дверь в Other Door.", this);
            return;
        }

        // Only opening waits on the other door, so closing always goes ahead.
        if (!wantsOpen && otherDoor.IsBlockingOther)
            return;

        wantsOpen = !wantsOpen;
        GameAudio.PlayEffect(wantsOpen ? GameAudio.Effect.DoorOpen : GameAudio.Effect.DoorClose);
    }
}
