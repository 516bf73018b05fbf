using Alpha;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Аниматор переходов между сценами
/// </summary>
public class LinearSceneTranslator : SceneTranslator
{
    #region Public data

    /// <summary>
    /// Тип перехода между сценами
    /// </summary>
    public enum  Type
    { Left, Right}

    #endregion

    #region Private data

    /// <summary>
    /// Тип перехода между сценами
    /// </summary>
    private Type _type;

    #endregion

    #region Constructors

    /// <summary>
    /// Базовый конструктор класса
    /// </summary>
    /// <param name="type">Тип перехода между сценами</param>
    public LinearSceneTranslator(Type type)
    {
        _type = type;
    }

    #endregion

    #region Base implementation

    /// <summary>
    /// реализует анимацию перехода между сценами
    /// </summary>
    public override void AnimateTranslation()
    {
        // Left moves the scenes by minus one screen width; the new scene starts one width away on
        // the opposite side.
        var delta = _type == Type.Left ? -Help.TargetScreenSize.x : Help.TargetScreenSize.x;

        // Pre-offsets the new root by -delta so that, after both roots move by delta, it lands
        // exactly where the old one was.
        NewScene.transform.Translate(-delta, 0f, 0f);

        new ActionTransformTarget(OldScene.transform, true).RunAction(new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(delta, 0f, 0f), 0.5f)));
        // Only the new scene's tween ends with the base call, which finishes the transition once
        // both 0.5 s moves complete.
        new ActionTransformTarget(NewScene.transform, true).RunAction(
                        new ActionSequence(new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(delta, 0f, 0f), 0.5f)),
                                           new ActionCallFunc((IActionTarget _x) => base.AnimateTranslation())));
    }

    #endregion
}
