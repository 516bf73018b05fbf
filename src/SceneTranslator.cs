using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Базовый класс аниматора переходов между сценами
/// </summary>
public class SceneTranslator
{
    #region Public data

    /// <summary>
    /// Операция асинхронной загрузки новой сцены
    /// </summary>
    public AsyncOperation SceneLoading;

    /// <summary>
    /// Ссылка на объект, представляющий старую сцену
    /// </summary>
    public GameObject OldScene;

    /// <summary>
    /// Ссылка на объект, представляющий старую сцену
    /// </summary>
    public Scene OldSceneScene;

    /// <summary>
    /// название новой сцены
    /// </summary>
    public string NewSceneName;

    /// <summary>
    /// Ссылка на объект, представляющий новую сцену
    /// </summary>
    public GameObject NewScene;

    /// <summary>
    /// Переход заершен ?
    /// </summary>
    public bool OperationCompete;

    #endregion

    #region virtual functions

    /// <summary>
    /// реализует анимацию перехода между сценами
    /// </summary>
    public virtual void AnimateTranslation()
    {
        // Completing the transition destroys the old root and marks the operation done;
        // SceneTranslatorManager.Update then merges the scenes.
        Object.Destroy(OldScene);
        SceneLoading = null;
        OperationCompete = true;
    }

    #endregion
}
