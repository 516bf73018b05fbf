using System.Collections.Generic;

/// <summary>
/// Routes the device back key to the screen or dialog on top. Catchers form a stack: the newest
/// one handles the key, and freeing it hands the key back to the one below.
/// </summary>
public class BackButtonHelper
{
    private static BackButtonHelper _instance;

    /// <summary>
    /// The one helper, made on first use.
    /// </summary>
    public static BackButtonHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BackButtonHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Registered catchers, the newest last.
    /// </summary>
    private readonly List<IBackCatcher> _catchers = new List<IBackCatcher>();

    private BackButtonHelper()
    {
    }

    /// <summary>
    /// Puts the catcher on top. A catcher that is already registered moves to the top instead
    /// of being added twice (DialogsPool adds a dialog again when it comes back from hiding).
    /// </summary>
    public void Add(IBackCatcher catcher)
    {
        if (catcher == null)
        {
            return;
        }

        _catchers.Remove(catcher);
        _catchers.Add(catcher);
    }

    /// <summary>
    /// Removes the catcher wherever it stands in the stack; an unknown catcher is ignored.
    /// </summary>
    public void Free(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
    }

    /// <summary>
    /// Handles one press of the back key: the newest catcher's action is called when it is not
    /// null. Catchers whose Unity object has been destroyed are dropped first.
    /// </summary>
    public void HandleBackButton()
    {
        _catchers.RemoveAll(IsDestroyed);

        if (_catchers.Count == 0)
        {
            return;
        }

        // The action is taken before it is called, so it may add or free catchers freely.
        System.Action action = _catchers[_catchers.Count - 1].OnBackButtonPressed;
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// True for a catcher that is a Unity object destroyed since it was added.
    /// </summary>
    private static bool IsDestroyed(IBackCatcher catcher)
    {
        UnityEngine.Object unityObject = catcher as UnityEngine.Object;
        // Unity's == reports a destroyed object as null while the reference itself is still set.
        return !ReferenceEquals(unityObject, null) && unityObject == null;
    }
}
