/*
 * Builds a coloured rectangle button. On each OnPressed it also plays a fixed UI sound, in
 * addition to the release click that KButton plays.
 */
using UnityEngine;
using System;

public class KMeshButton : KButton
{
    protected RectMesh _mesh;

    public void Load(Vector2 size, Color color)
    {
        _mesh = gameObject.AddComponent<RectMesh>();
		// The mesh is built before base.Load, so it exists before the collider and gestures are
		// added.
		_mesh.SortingOrder = SortingOrder;
        _mesh.Build(size, color);
        base.Load();

        OnPressed += delegate(System.Object sender, System.EventArgs e)
        {
            SoundManager.Instance.PlaySfx("Audio/Sfx/ui_button", false);
        };
    }

    public override Color Color
    {
        get { return base.Color; }
        set { base.Color = value; }
    }
}
