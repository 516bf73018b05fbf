/*
 * Facebook login/logout button. Pressing it while logged out starts login and then loads user data
 * and scores; while logged in it asks for confirmation before logging out. A child check mark is
 * shown only while logged in and follows the login state every frame.
 */
using System;
using Facebook.Unity;
using UnityEngine;

public class FBButton : KSlicedIconButton {
    private KSprite _checkMark;

    public void Load(Vector2 size) {
        Load(size, Palette.Facebook, "Atlases/UI Data/UI", "fb_button");
        OnPressed += OnFbButtonPressed;

        _checkMark = new GameObject("checkMark").AddComponent<KSprite>();
        _checkMark.Load("Atlases/UI Data/UI", "checkMark");
        _checkMark.transform.parent = transform;
        // Placed at the button's right edge, slightly in front of it along z.
        _checkMark.Position = new Vector3(Size.x / 2, 0, -0.1f);

        if (!FB.IsLoggedIn)
            _checkMark.Color = Palette.Transparent;
    }

    protected void OnFbButtonPressed(object sender, EventArgs eventArgs) {
        if (FB.IsLoggedIn) {
            Alpha.SceneController.Instance.DialogsPool.ShowDialogImmediate(
                FBLogoutDialog.CreateDialog(
                    res => {
                        if (res == DialogResult.Success)
                            FacebookHelper.Logout();
                    }));
        } else {
            FacebookHelper.Login(res => {
                if (FB.IsLoggedIn) {
                    FacebookHelper.RequestUserData();
                    FacebookHelper.RequestScores(() => {
                        // The level is told only if gameplay and a current level still exist when
                        // the scores arrive.
                        if (Gameplay.Instance != null && Gameplay.Instance.CurLevel != null)
							Gameplay.Instance.CurLevel.FBLoggedIn();
                    });
                }
            });
        }
    }

    public void Update() {
        // The color is compared first so that it is assigned only when the login state changes.
        if (FB.IsLoggedIn && _checkMark.Color != Color.white) {
            _checkMark.Color = Color.white;
        } else if (!FB.IsLoggedIn && _checkMark.Color != Palette.Transparent) {
            _checkMark.Color = Palette.Transparent;
        }
    }

    public override int Layer {
        get { return base.Layer; }
        set {
            base.Layer = value;
            // Keeps the check mark on the button's layer; Load must have created the check mark
            // before this runs.
            _checkMark.Layer = value;
        }
    }
}
