using UnityEngine;

/// <summary>
/// Plays the game's short effects as 2D sounds through the one GameAudio object in the scene.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameAudio : MonoBehaviour
{
    public enum Effect
    {
        Button,
        DoorOpen,
        DoorClose,
        PickUpSeeds,
        Plant,
        Harvest,
        PutInBox,
        Payment,
        NoticeCreature
    }

    [Header("Звуки эффектов")]
    [Tooltip("Нажатие кнопки в меню")]
    [SerializeField] private AudioClip button;
    [Tooltip("Дверь шлюза открывается")]
    [SerializeField] private AudioClip doorOpen;
    [Tooltip("Дверь шлюза закрывается")]
    [SerializeField] private AudioClip doorClose;
    [Tooltip("Игрок взял пачку семян")]
    [SerializeField] private AudioClip pickUpSeeds;
    [Tooltip("Посадка семян на грядку")]
    [SerializeField] private AudioClip plant;
    [Tooltip("Сбор урожая")]
    [SerializeField] private AudioClip harvest;
    [Tooltip("Урожай положен в коробку")]
    [SerializeField] private AudioClip putInBox;
    [Tooltip("Оплата или получение денег")]
    [SerializeField] private AudioClip payment;
    [Tooltip("Игрок заметил существо в иллюминаторе")]
    [SerializeField] private AudioClip noticeCreature;

    private static GameAudio instance;
    private AudioSource source;

    private void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
        // 2D, so effects sound the same wherever the listener is.
        source.spatialBlend = 0f;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Without a GameAudio object or a clip for the effect nothing is played.
    /// </summary>
    public static void PlayEffect(Effect effect)
    {
        if (instance == null)
        {
            return;
        }

        AudioClip clip = instance.Clip(effect);

        if (clip != null)
        {
            // PlayOneShot lets effects overlap instead of cutting each other off.
            instance.source.PlayOneShot(clip);
        }
    }

    private AudioClip Clip(Effect effect)
    {
        switch (effect)
        {
            case Effect.Button: return button;
            case Effect.DoorOpen: return doorOpen;
            case Effect.DoorClose: return doorClose;
            case Effect.PickUpSeeds: return pickUpSeeds;
            case Effect.Plant: return plant;
            case Effect.Harvest: return harvest;
            case Effect.PutInBox: return putInBox;
            case Effect.Payment: return payment;
            case Effect.NoticeCreature: return noticeCreature;
            default: return null;
        }
    }
}
