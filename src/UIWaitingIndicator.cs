using UnityEngine;

/// <summary>
/// Busy spinner: the atlas's "spinner" sprite on this object, turning clockwise every frame
/// until the object is destroyed.
/// </summary>
public class UIWaitingIndicator : MonoBehaviour
{
    private const string ATLAS_PATH = "Atlases/UI Data/UI";
    private const string SPRITE_NAME = "spinner";

    /// <summary>
    /// Turning speed in degrees per second.
    /// </summary>
    private const float DEGREES_PER_SECOND = 360f;

    private tk2dSprite _sprite;

    /// <summary>
    /// Render layer of the spinner (the dialog camera draws layer 8).
    /// </summary>
    public int LayerId
    {
        get { return gameObject.layer; }
        set { gameObject.layer = value; }
    }

    /// <summary>
    /// Tint of the spinner sprite.
    /// </summary>
    public Color Color
    {
        get { return _sprite.color; }
        set { _sprite.color = value; }
    }

    /// <summary>
    /// The sprite is made inside AddComponent, so LayerId and Color can be set right after it.
    /// </summary>
    private void Awake()
    {
        var data = Resources.Load(ATLAS_PATH, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(data, SPRITE_NAME);
    }

    private void Update()
    {
        // A negative turn about z is clockwise on screen.
        transform.Rotate(new Vector3(0, 0, -DEGREES_PER_SECOND * Time.deltaTime));
    }
}
