using UnityEngine;
using Alpha;

/// <summary>
/// Базовый класс для объектов сцены
/// </summary>
public class UnityObject : MonoBehaviour, IActionTarget
{
    /// <summary>
    /// Caches base.transform so repeated access skips the engine lookup.
    /// </summary>
    private Transform _transform;
    /// <summary>
    /// Ссылка на трансформацию объекта
    /// </summary>
    new public Transform transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = base.transform;
            }
            return _transform;
        }
    }

    /// <summary>
    /// Флаг, локального типа перемещения объекта
    /// </summary>
    private bool _local = true;

    /// <summary>
    /// Размер объекта
    /// </summary>
    [SerializeField]
    protected Vector2 _size;

    /// <summary>
    /// Цвет объекта
    /// </summary>
    [SerializeField]
    protected Color _color = Color.white;

    /// <summary>
    /// Масштаб объекта
    /// </summary>
    public virtual Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    /// <summary>
    /// Размер объекта
    /// </summary>
    public virtual Vector2 Size
    {
        get { return _size; }
        set { _size = value; }
    }

    /// <summary>
    /// Положение объекты
    /// </summary>
    public virtual Vector3 Position
    {
        // The getter and setter both follow _local, so switching ActionsLocalMode changes the
        // frame for both reads and writes.
        get { return _local ? transform.localPosition : transform.position; }
        set
        {
            if (_local)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    /// <summary>
    /// Угол вращения объекта
    /// </summary>
    public virtual Vector3 Rotation
    {
        get { return _local ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles; }
        set
        {
            if (_local)
            {
                transform.localRotation = Quaternion.Euler(value);
            }
            else
            {
                transform.rotation = Quaternion.Euler(value);
            }
        }
    }

    /// <summary>
    /// Цвет объекта
    /// </summary>
    public virtual Color Color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>
    /// Видемость объекта
    /// </summary>
    public virtual bool Visible
    {
        get { return transform.gameObject.activeSelf; }
        set { transform.gameObject.SetActive(value); }
    }

    /// <summary>
    /// Локальный тип трансформации
    /// </summary>
    public virtual bool ActionsLocalMode
    {
        get { return _local; }
        set { _local = value; }
    }

    /// <summary>
    /// Запускает выполнение действия
    /// </summary>
    /// <param name="action">Действие</param>
    public virtual void RunAction(Action action)
    {
        // Actions are neither added nor removed during shutdown, when SceneController may already
        // be gone.
        if (!SceneController.IsShuttingDown)
        {
            SceneController.Instance.ActionManager.AddAction(this, action);
        }
    }

    /// <summary>
    /// Прерывает выполнение указанного действия
    /// </summary>
    /// <param name="action">Действие</param>
    public void StopAction(Action action)
    {
        if (!SceneController.IsShuttingDown)
        {
            SceneController.Instance.ActionManager.RemoveAction(this, action);
        }
    }

    /// <summary>
    /// Прерывает выполнения действия с указанным тегом
    /// </summary>
    /// <param name="tag">Тег действия</param>
    public void StopAction(int tag)
    {
        if (!SceneController.IsShuttingDown)
        {
            SceneController.Instance.ActionManager.RemoveAction(this, tag);
        }
    }

    /// <summary>
    /// Прерывает выполнения всех действий, применимых к объекту
    /// </summary>
    public void StopAllActions()
    {
        if (!SceneController.IsShuttingDown)
        {
            SceneController.Instance.ActionManager.RemoveTarget(this);
        }
    }

    /// <summary>
    /// Деструктор объекта
    /// </summary>
    protected virtual void OnDestroy()
    {
        // Removes any running actions so the action manager does not keep driving a destroyed
        // object.
        StopAllActions();
    }
}
