/*
 * Plays one click sound for every UI Button under this object. Awake builds a 2D AudioSource on a
 * child object, OnEnable subscribes PlayClick to each button found, and OnDisable unsubscribes
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonSounds : MonoBehaviour
{
    [Tooltip("Звуковой файл нажатия кнопки, импортированный в Assets.")]
    public AudioClip clickSound;
    [Range(0f, 1f)] public float clickVolume = 0.7f;

    private AudioSource clickSource;
    private Button[] buttons;

    private void Awake()
    {
        GameObject soundsObject = new GameObject("Звук кнопок меню");
        soundsObject.transform.SetParent(transform, false);
        clickSource = soundsObject.AddComponent<AudioSource>();
        clickSource.playOnAwake = false;
        clickSource.loop = false;
        clickSource.spatialBlend = 0f;
    }

    private void OnEnable()
    {
        // The search includes inactive buttons, so buttons switched on later also click; the list
        // is rebuilt on each enable.
        buttons = GetComponentsInChildren<Button>(true);
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                button.onClick.AddListener(PlayClick);
            }
        }

        if (buttons.Length == 0)
        {
            Debug.LogWarning(
                "MenuButtonSounds: в этом объекте и его дочерних объектах не найдены кнопки UI Button. Добавьте скрипт на Canvas с кнопками.",
                this);
        }
    }

    private void OnDisable()
    {
        if (buttons == null)
        {
            return;
        }
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                button.onClick.RemoveListener(PlayClick);
            }
        }
        // The list is cleared so that a button found again on the next enable is not subscribed
        // twice.
        buttons = null;
    }

    private void PlayClick()
    {
        if (clickSource != null && clickSound != null)
        {
            // PlayOneShot lets quick clicks overlap instead of cutting each other off.
            clickSource.PlayOneShot(clickSound, Mathf.Clamp01(clickVolume));
        }
    }
}
