using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the screen to black, loads a scene and fades back in. Lives across the load and
/// destroys itself when done. Runs on unscaled time, so a time scale of zero does not stop it.
/// </summary>
public class SceneFade : MonoBehaviour
{
    private float alpha;

    public static void Load(string sceneName, float fadeOutSeconds, float fadeInSeconds)
    {
        GameObject fadeObject = new GameObject("Затемнение сцены");
        DontDestroyOnLoad(fadeObject);
        SceneFade fade = fadeObject.AddComponent<SceneFade>();
        fade.StartCoroutine(fade.Run(sceneName, fadeOutSeconds, fadeInSeconds));
    }

    private IEnumerator Run(string sceneName, float fadeOutSeconds, float fadeInSeconds)
    {
        // The floors keep a zero or negative time from dividing by zero.
        float duration = Mathf.Max(0.01f, fadeOutSeconds);
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = t / duration;
            yield return null;
        }
        alpha = 1f;

        SceneManager.LoadScene(sceneName);
        // One frame for the load, so its long frame time does not skip most of the fade-in.
        yield return null;

        duration = Mathf.Max(0.01f, fadeInSeconds);
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = 1f - t / duration;
            yield return null;
        }

        Destroy(gameObject);
    }

    private void OnGUI()
    {
        // The lowest depth draws the black on top of every other screen.
        GUI.depth = -1000;
        if (alpha <= 0f)
        {
            return;
        }

        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color;
        GUI.matrix = Matrix4x4.identity;
        GUI.color = new Color(0f, 0f, 0f, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        GUI.matrix = oldMatrix;
        GUI.color = oldColor;
    }
}
