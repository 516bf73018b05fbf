/*
 * Shows how much of a limit is left as a number beside an icon, turns the number into a blinking
 * warning when three or fewer remain, and flashes a +N or -N note for changes. Load sets the limit
 * and builds the children, so it must run before the counting methods. AddStep and AddMaxSteps
 * change the count and refresh the text through UpdateCounter, which also updates the blink.
 */
using System;
using UnityEngine;
using Alpha;

/// <summary>
/// Панель шагов на игровой сцене
/// </summary>
internal class StepLabel : UnityObject
{
    private int _maxSteps;
    private int _steps;

    private KText _stepLabel;
    private KSprite _icon;
    private KText _addStepLabel;
    private Alpha.Action _blinkingAction;

    public int CurStep
    {
        get { return _steps; }
    }


    public void Load(int maxStepsCount)
    {
        _maxSteps = maxStepsCount;

        _icon = new GameObject("icon").AddComponent<KSprite>();
        _icon.Load("Atlases/UI Data/UI", "step_icon");
        _icon.transform.parent = transform;
        _icon.transform.position = new Vector3(4, 0, 0);

        _stepLabel = new GameObject("label").AddComponent<KText>();
        _stepLabel.FontPath = "Fonts/Nunito-Bold";
        _stepLabel.FontSize = 40;
        // The label shows the remainder, limit minus used, not the used count.
        _stepLabel.Text = (_maxSteps - _steps).ToString();
        _stepLabel.SpacingY = 30;
        _stepLabel.Color = Help.GetThemeTextColor();
        _stepLabel.Load();
        _stepLabel.transform.parent = _icon.transform;
        _stepLabel.Position = new Vector3(
                       _icon.Size.x / 2f + _stepLabel.Size.x / 2f + 12f, 3f, -1f);
        Blink();


        _addStepLabel = new GameObject("addStepLabel").AddComponent<KText>();
        _addStepLabel.FontPath = "Fonts/Nunito-Bold";
        _addStepLabel.FontSize = 40;
        _addStepLabel.Load();
        _addStepLabel.Color = Palette.Transparent;
        _addStepLabel.transform.parent = transform;
        // The change note starts transparent and sits to the right of the whole panel.
        _addStepLabel.Position = new Vector3(Size.x + _addStepLabel.Size.x, 3f, -1f);
    }

    public void ChangeTheme()
    {
        _stepLabel.StopAllActions();
        // StopAllActions also kills any blink, so the reference is cleared to let Blink start it
        // again after the color tween ends.
        _blinkingAction = null;
        _stepLabel.RunAction(new ActionSequence
                                     (
                                             new ActionColorTo(Help.GetThemeTextColor(),
                                                               Help.ThemeTransitionTime),
                                             new ActionCallFunc(delegate
                                             {
                                                 Blink();
                                             })
                                     ));
    }


    public void UpdateCounter()
    {
        int delta = _maxSteps - _steps;
        // An overrun shows as zero: a limit of 10 with 12 used displays 0.
        if (delta < 0) delta = 0;
        _stepLabel.Text = delta.ToString();
        _stepLabel.Position = new Vector3(
                      _icon.Size.x / 2f + _stepLabel.Size.x / 2f + 12f, 3f, -1f);
        Blink();
    }

    private void Blink()
    {
        int delta = _maxSteps - _steps;
        // With a limit of 20 and 17 used, 3 remain and the blink starts once; the stored action
        // keeps later calls from stacking a second one. Raising the limit by 5 leaves 8, which
        // stops the blink and restores the theme color.
        if (delta <= 3)
        {
            if (_blinkingAction != null) return;
            _blinkingAction = new ActionRepeatForever(
                        new ActionSequence(
                                new ActionEaseExponentialOut(new ActionColorTo(Help.GetThemeTextColor(), 0.7f)),
                                new ActionDelay(0.3f),
                                new ActionEaseExponentialIn(new ActionColorTo(Palette.PinkUI, 0.5f)),
                                new ActionDelay(0.1f)));
            _stepLabel.RunAction(_blinkingAction);
        }
        else if (_blinkingAction != null)
        {
            _stepLabel.StopAction(_blinkingAction);
            _blinkingAction = null;
            _stepLabel.Color = Help.GetThemeTextColor();
        }
    }

    public bool IsExpired()
    {
        // A limit of zero counts as expired from the start.
        return _steps >= _maxSteps;
    }

    public void AddStep(int val = 1)
    {
        // A negative value lowers the used count and so gives units back.
        _steps += val;
        UpdateCounter();
    }

    public void AddMaxSteps(int val)
    {
        _maxSteps += val;
        AddStepAnimation(val);
        UpdateCounter();
    }

    public override Vector2 Size
    {
        get
        {
            // Before Load creates the icon, the base size is returned.
            return _icon ? _icon.Size + _stepLabel.Size : base.Size;
        }
        set { base.Size = value; }
    }

    public void AddStepAnimation(int val)
    {
        if (_addStepLabel != null)
        {
            // Positive values get a plus sign and turn green. Zero and negative values keep their
            // own text and turn pink, so -3 shows as "-3".
            _addStepLabel.Text = val > 0 ? "+" + val : val.ToString();
            Color color = val > 0 ? Palette.GreenUI : Palette.PinkUI;
            // An earlier +N still fading is stopped, so its fade does not hide this one.
            _addStepLabel.StopAllActions();
            _addStepLabel.RunAction(new ActionSequence(
                                            new ActionColorTo(color, 0.1f),
                                            new ActionDelay(1f),
                                            new ActionColorTo(Palette.Transparent, 0.3f)
                                    ));
        }
    }
}
