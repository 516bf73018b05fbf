/*
 * Modal that shows "Please wait..." with a spinner until SetDialogResult replaces the text with a
 * success or failure message. SetDialogResult also removes the spinner and reveals an Ok button.
 * Pressing Ok closes the dialog with the result stored as DefaultCloseAnswer. While the spinner
 * exists, the back button does nothing.
 */
using System;
using UnityEngine;

public class WaitingDialog : BaseAnimationDialog {
    private KMesh _bkg;
    private KText _text;
    private UIWaitingIndicator _indicator;
    private KSlicedButton _button;

    public static WaitingDialog Create(DialogHandler onClose = null)
    {
        WaitingDialog dialog = new GameObject("WaitingDialog").AddComponent<WaitingDialog>();
        dialog.Load();
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    public override void Load()
    {
        base.Load();
        // Nearly full screen width and a fixed 500 units tall; the child positions below are
        // relative to its centre.
        Size = new Vector2(Help.ScreenSize.x * 0.95f, 500f);
        
        _bkg = new GameObject("Back").AddComponent<KMesh>();
        _bkg.Layer = LAYER;
        _bkg.transform.parent = transform;
        _bkg.transform.localPosition = new Vector3(0f, 0f, -1f);
        _bkg.Load(Size, Color.white);

        _text = new GameObject("Test").AddComponent<KText>();
        _text.gameObject.layer = LAYER;
        _text.FontPath = "Fonts/Nunito-Bold";
        _text.FontSize = 35;
        _text.MaxWidth = Size.x * 0.9f;
        _text.SpacingY = 15;
        _text.Color = Color.black;
        _text.Text = "Please wait...";
        _text.Load();
        _text.transform.parent = _bkg.transform;
        _text.transform.localPosition = new Vector3(0f, 50f, -0.1f);

        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.transform.parent = _bkg.transform;
        _indicator.transform.localPosition = new Vector3(0f, -60f, -0.1f);
        _indicator.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicator.LayerId = LAYER;
        _indicator.Color = Color.black;

        _button = new GameObject("Ok").AddComponent<KSlicedButton>();
        _button.FontPath = "Fonts/Nunito-Regular";
        _button.FontSize = 30;
        _button.TextColor = Color.white;
        _button.Text = "Ok";
        _button.Load(new Vector2(250, 80), Palette.VioletUI);
        _button.transform.parent = _bkg.transform;
        // With a height of 500 this puts the button at y = -150, which is 100 units above the
        // bottom edge.
        _button.transform.localPosition = new Vector3(0, -Size.y*0.5f + 100f, -0.1f);
        _button.Layer = LAYER;
        // Hidden until a result is set, so the dialog cannot be closed with Ok while waiting.
        _button.gameObject.SetActive(false);
        _button.OnPressed += (sender, args) =>
        {
            InvokeClosing(DefaultCloseAnswer);
        };
    }

    public override Action OnBackButtonPressed
    {
        // Returning a null action while waiting blocks the back button; once the spinner is
        // removed, the base behaviour returns.
        get { return _indicator != null ? null : base.OnBackButtonPressed; }
    }

    public void SetDialogResult(DialogResult result)
    {
        // A null indicator means a result was already applied, so any later call is ignored.
        if (_indicator == null) return;

        DefaultCloseAnswer = result;

        if (result == DialogResult.Success)
        {
            _text.Text = "Purchase successful!\nNo more annoying ads!";
        }
        else
        {
            _text.Text = "Something goes wrong...\nTry again later.";
        }
        
        Destroy(_indicator.gameObject);
        _indicator = null;
        _button.gameObject.SetActive(true);
    }
}
