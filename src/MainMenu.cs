/*
 * Handles the main menu buttons: starting the game scene, opening a support link and quitting. It
 * also keeps the cursor free while the menu's own scene is the active one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [Header("Название игровой сцены")]
    [Tooltip("Должно точно совпадать с названием сцены в Unity. Сцену нужно добавить в список сцен сборки.")]
    public string gameSceneName = "Game";

    [Header("Ссылка на поддержку")]
    [Tooltip("Вставьте сюда свою ссылку целиком, начиная с https:// или http://")]
    public string supportUrl = "";

    private Scene menuScene;

    private void Awake()
    {
        // Cursor release acts only while this scene is active, so the game scene's cursor is left
        // alone if this object is still alive there.
        menuScene = gameObject.scene;
        ReleaseCursorInMenu();
    }

    private void LateUpdate()
    {
        // Runs every frame to undo any cursor lock set by other scripts while the menu scene is
        // active.
        ReleaseCursorInMenu();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            ReleaseCursorInMenu();
        }
    }

    private void ReleaseCursorInMenu()
    {
        if (!SceneManager.GetActiveScene().Equals(menuScene))
        {
            return;
        }

        if (Cursor.lockState != CursorLockMode.None)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        if (!Cursor.visible)
        {
            Cursor.visible = true;
        }
    }

    public void StartGame()
    {
        string sceneName = gameSceneName == null ? "" : gameSceneName.Trim();
        if (sceneName.Length == 0)
        {
            Debug.LogError("MainMenu: поле Game Scene Name пустое. Впишите название игровой сцены в Inspector.", this);
            return;
        }
        // CanStreamedLevelBeLoaded returns false for a scene missing from the build's scene list,
        // so a wrong name is logged instead of failing inside LoadScene.
        if (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            Debug.LogError(
                "MainMenu: сцену '" + sceneName + "' нельзя загрузить. " +
                "Проверьте название и добавьте сцену в список сцен сборки (Build Settings или Build Profiles → Scene List).",
                this);
            return;
        }

        SceneManager.LoadScene(sceneName);
    }

    public void SupportGame()
    {
        string url = supportUrl == null ? "" : supportUrl.Trim();
        // Only the http and https schemes pass, so an empty, relative or mailto value is logged
        // and nothing opens.
        if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uri)
            || (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps))
        {
            Debug.LogError("MainMenu: в поле Support Url укажите свою ссылку целиком, начиная с https:// или http://.", this);
            return;
        }

        Application.OpenURL(uri.AbsoluteUri);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
