using Alpha;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Класс, который управляет переходами между сценами игры
/// </summary>
public class SceneTranslatorManager : MonoBehaviour
{
	#region Private data

	/// <summary>
	/// Точка, для объединения cсены
	/// </summary>
	private const string ROOT_NAME = "SceneRoot";

	/// <summary>
	/// Ссылка на экземпляр единственного класса SceneTranslatorManager
	/// </summary>
	private static SceneTranslatorManager _instance = null;

	/// <summary>
	/// Аниматор переходов между сценами
	/// </summary>
	private SceneTranslator _translator;

	/// <summary>
	/// Флаг пропуска апдейта, пока не загрузиться предыдущий анимация
	/// </summary>
	private bool _animationInProgress;

	/// <summary>
	/// Флаг пропуска апдейта, пока не завершиться переход к новой сцене
	/// </summary>
	private bool _transitionInProgress;

	#endregion

	#region Public properties

	/// <summary>
	/// Ссылка на экземпляр единственного класса SceneTranslatorManager
	/// </summary>
	public static SceneTranslatorManager Instance
	{
		get
		{
			if (_instance != null)
            {
                return _instance;
            }

            // Created lazily on the SceneController object, so the manager lives as long as that
            // controller.
            _instance = SceneController.Instance.gameObject.AddComponent<SceneTranslatorManager>();
            
            return _instance;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Переход на сцену с заданным именем
	/// </summary>
	/// <param name="name">имя сцены</param>
    /// <param name="translator">анимация перехода между сценами</param>
    public virtual void SwitchScene(string name, SceneTranslator translator)
	{
        _translator = translator;
		// Each scene is expected to have one root named SceneRoot; this captures the old root
		// before the new scene is loaded next to it.
		_translator.OldScene = GameObject.Find(ROOT_NAME);
        _translator.OldSceneScene = SceneManager.GetActiveScene();
        _translator.NewSceneName = name;
        // Loaded additively, so both roots exist at once during the animation.
        _translator.SceneLoading = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        _transitionInProgress = true;
	}

    /// <summary>
    /// Анимация перехода между сценами
    /// </summary>
    private void TranslateScenes()
    {
        SceneController.Instance.TouchEnabled = false;

        // Finds the new root as the SceneRoot that is not the old one; with more than two such
        // roots the last one found wins.
        foreach (var tr in FindObjectsOfType<Transform>())
        {
            if (tr.name == ROOT_NAME && tr.gameObject != _translator.OldScene)
            {
                _translator.NewScene = tr.gameObject;
            }
        }

        // Touch stays disabled until Update sees OperationCompete.
        _translator.AnimateTranslation();
    }

	#endregion

	#region MonoBehaviour methods

    /// <summary>
    /// Апдейт машины переходов между сценами
    /// </summary>
    private void Update()
	{
		// With no translator, both progress flags are reset here, one frame after completion.
		if (_translator == null)
		{
			_animationInProgress = false;
			_transitionInProgress = false;
			return;
		}

        if (_translator.OperationCompete)
        {
            SceneController.Instance.TouchEnabled = true;

            var newScene = SceneManager.GetSceneByName(_translator.NewSceneName);

            // Merging moves the new scene's objects into the old scene, which stays the active
            // scene.
            SceneManager.MergeScenes(_translator.OldSceneScene, newScene);

            _translator = null;
        }
        else if (_translator.SceneLoading != null)
        {
            // _animationInProgress keeps the animation from starting again on later frames while
            // the load stays done.
            if (_translator.SceneLoading.isDone && !_animationInProgress)
            {
                _animationInProgress = true;
                TranslateScenes();
            }
        }
	}

	#endregion

	#region Property implementation

    /// <summary>
    /// Выполняется ли сейчас операция перехода между сценами ?
    /// </summary>
    public bool TransitionInProgress
    {
        get
        {
            return _transitionInProgress;
        }
    }

    /// <summary>
    /// Выполняется ли сейчас операция проигрывания анимации?
    /// </summary>
    public bool AnimationInProgress
    {
        get
        {
            return _animationInProgress;
        }
    }

    #endregion
}
