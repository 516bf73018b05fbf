/*
 * Is the base for HUD elements, holding a sorting order, a layer and a loaded flag. Start calls
 * Load if nothing loaded the element earlier. Subclasses override Load to build their parts and
 * then call base.Load to set the flag. NativePosition places the object using the tk2d camera's
 * native resolution.
 */
using System;
using Alpha;
using UnityEngine;
using Action = System.Action;

public class KGUI : UnityObject
{
    private int _sortingOrder;
    
    public bool IsLocked = false;
    
    /// <summary>
    /// Serialized so that objects restored by Unity with this flag already set skip the automatic
    /// Load in Start.
    /// </summary>
    [SerializeField]
    protected bool _isLoaded = false;

    protected Action _onDestroy;
    
    public virtual int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    public virtual int Layer
    {
        get { return gameObject.layer; }
        set { gameObject.layer = value; }
    }

    public virtual void Load()
    {
        _isLoaded = true;
    }

    protected virtual void Start()
    {
        if (!_isLoaded)
        {
            Load();
        }
    }
    
    /// <summary>
    /// Each axis is read in one of three ways. A value above 1 is absolute, a negative value counts
    /// back from the far edge, and 0 to 1 is a fraction. With a 1080-wide native screen, 200 gives
    /// 200, -100 gives 980 and 0.5 gives 540. A value of exactly 1 gives 1080.
    /// </summary>
    public void NativePosition(float x, float y, float z = 0)
    {
        float _x;
        float _y;
        int nativeX = SceneController.Instance.tk2dCamera.nativeResolutionWidth;
        int nativeY = SceneController.Instance.tk2dCamera.nativeResolutionHeight; 
        
        if (x > 1) {_x = x; }
        else if (x < 0) {_x = nativeX + x;}
        else { _x = nativeX * x;}
        
        if(y > 1) {_y = y;}
        else if (y < 0) {_y = nativeY + y;}
        else { _y = nativeY * y;}
        gameObject.transform.position = new Vector3(_x, _y, z);
    }
    
    public void NativePosition(Vector3 v)
    {
        NativePosition(v.x, v.y, v.z);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Subclasses assign _onDestroy to run extra cleanup when the object is destroyed.
        if (_onDestroy != null)
            _onDestroy();
    }

    public virtual void Close(Action callBack)
    {
    }
}
