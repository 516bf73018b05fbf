using Alpha;
using UnityEngine;
using UnityEngine.SceneManagement;
using uxLib.Assemblies;

/// <summary>
/// The game's start. The scenes hold no saved objects, so this builds them in code: once, before the
/// first scene loads, the "SceneController" object that lives through every scene; then, for each
/// loaded scene, its one root "SceneRoot" with the scene's controller on it.
/// </summary>
public static class GameStart
{
    /// <summary>
    /// Name of the controller object. Help finds its tk2dCamera by this name.
    /// </summary>
    private const string CONTROLLER_NAME = "SceneController";

    /// <summary>
    /// Name of each scene's root object. SceneTranslatorManager finds the roots by this name.
    /// </summary>
    private const string ROOT_NAME = "SceneRoot";

    private const string START_SCREEN_SCENE = "StartScreen";
    private const string GAMEPLAY_SCENE = "Gameplay";

    /// <summary>
    /// Design resolution of the portrait screen, in pixels (= world units).
    /// </summary>
    private const int SCREEN_WIDTH = 640;
    private const int SCREEN_HEIGHT = 1136;

    /// <summary>
    /// Sets up the services and the controller object, then waits for scenes to load. The order
    /// matters: uxAssembly comes first, and the tk2dCamera is configured before SceneController is
    /// added, because SceneController wakes inside AddComponent and loads the saved data, and
    /// Help's static fields read the camera once, when Help is first touched.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Initialize()
    {
        uxAssemblyBase.Instance = new uxAssembly();

        GameObject controller = new GameObject(CONTROLLER_NAME);
        // The main camera sits behind the scene; z of -10 keeps every layer in front of it.
        controller.tag = "MainCamera";
        controller.transform.position = new Vector3(0f, 0f, -10f);
        controller.AddComponent<Camera>();

        tk2dCamera camera = controller.AddComponent<tk2dCamera>();
        camera.nativeResolutionWidth = SCREEN_WIDTH;
        camera.nativeResolutionHeight = SCREEN_HEIGHT;
        camera.ScreenExtents = new Rect(0f, 0f, SCREEN_WIDTH, SCREEN_HEIGHT);

        controller.AddComponent<SceneController>();
        Object.DontDestroyOnLoad(controller);

        // Buttons without a click of their own play this one when released.
        KButton.ClickDefaultSfx = Resources.Load<AudioClip>(Audio.UIButtonSfx);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Fills a freshly loaded scene with its root. While sceneLoaded is raised, new root objects go
    /// into that scene, so the controller's Awake builds the scene's content there.
    /// </summary>
    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        switch (scene.name)
        {
            case START_SCREEN_SCENE:
                new GameObject(ROOT_NAME).AddComponent<StartScreen>();
                break;
            case GAMEPLAY_SCENE:
                new GameObject(ROOT_NAME).AddComponent<Gameplay>();
                break;
            default:
                Debug.LogError("GameStart: no content for scene \"" + scene.name + "\"");
                break;
        }
    }
}
