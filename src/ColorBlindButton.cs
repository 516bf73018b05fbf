/*
 * Adds a check mark that shows and flips the game-wide colour-blind setting. Load builds the
 * button and its check mark. Each press toggles the setting, tells the current level and repaints
 * the mark.
 */
using System;
using Alpha;
using UnityEngine;

internal class ColorBlindButton : KSlicedButton
{
    private KSprite _checkMark;

    public void Load(Vector2 size)
    {
        FontPath = "Fonts/Nunito-Regular";
        FontSize = 35;
        TextColor = Color.white;
        Text = "Color blind";
        Load(size, Palette.DarkBlueUI);

        OnPressed += ButtonPressed;
        _checkMark = new GameObject("checkMark").AddComponent<KSprite>();
        _checkMark.Load("Atlases/UI Data/UI", "checkMark");
        _checkMark.transform.parent = transform;
        // The mark sits on the button's right edge, which is half the width from the centred
        // origin. A z of -0.1 puts it in front of the button.
        _checkMark.Position = new Vector3(Size.x/2, 0f, -0.1f);
        // The mark is hidden by making it transparent rather than removing it, so a press only has
        // to swap its colour.
        if (!GameData.Instance.ColorBlindEnabled)
            _checkMark.Color = Palette.Transparent;
    }

    private void ButtonPressed(object sender, EventArgs e)
    {
        GameData.Instance.ColorBlindEnabled = !GameData.Instance.ColorBlindEnabled;
        // There may be no gameplay or level running, for example in a menu. In that case only the
        // stored setting changes.
        if (Gameplay.Instance != null && Gameplay.Instance.CurLevel != null)
            Gameplay.Instance.CurLevel.ColorBlinedSwitched();
        _checkMark.Color = GameData.Instance.ColorBlindEnabled ? Color.white : Palette.Transparent;
    }

    public override int Layer
    {
        get { return base.Layer; }
        // Load must run before this setter, because _checkMark is created there.
        set
        {
            base.Layer = value;
            _checkMark.Layer = value;
        }
    }
}
