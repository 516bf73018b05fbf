/*
 * Builds the game's dialogs and their small widgets out of K* sprite and text components. Each
 * dialog has a static CreateDialog that adds the component to a new GameObject, fills a panel with
 * children, then subscribes the optional onClose. Buttons report a DialogResult through
 * OnCloseHandler. In most layouts one control of a pair is a panel child and its partner only
 * shares its parent, so the partner is placed by hand after panel.Sort. ResultDialog also pushes
 * the score to the leaderboard and builds a four-tile ranking from Facebook leaders padded with
 * bots.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// A leaderboard tile: a colored sliced rectangle with an avatar, a score and a trimmed name, all
/// built by Load. ResultDialog places four of them side by side.
/// </summary>
internal class FBFriendIcon : KSlicedSprite
{
    private SpriteRenderer _avatar;
    private KText _name;
    private KText _score;

    public void Load(Texture2D avatar, int score, string name, Color color, Vector2 size)
    {
        Load("Atlases/UI Data/UI", "Rect");
        Color = color;
        Size = size;
        // A null avatar becomes a blank texture of the default avatar size, so Sprite.Create and
        // the avatar.height offset below always have a texture to use.
        if (avatar == null)
        {
            avatar = new Texture2D((int)FacebookHelper.DEFAULT_AVATAR_SIZE.x, (int)FacebookHelper.DEFAULT_AVATAR_SIZE.y);
        }

        _avatar = new GameObject("Avatar").AddComponent<SpriteRenderer>();
        _avatar.transform.parent = transform;
        _avatar.transform.localPosition = new Vector3(0, 17, -1);
        // The sprite covers the whole texture and has a centered pivot, so the avatar is centered
        // on its local position.
        _avatar.sprite = UnityEngine.Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));

        _score = new GameObject("Score").AddComponent<KText>();
        _score.transform.parent = transform;
        // The score sits below the avatar by half the texture height plus 30, using integer
        // division. With a 100-pixel-high texture the y is 17 - 50 - 30 = -63.
        _score.transform.localPosition = _avatar.transform.localPosition + new Vector3(0, -avatar.height / 2 - 30, 0);
        _score.FontPath = "Fonts/Nunito-Regular";
        _score.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _score.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _score.FontSize = 38;
        _score.Color = Color.black;
        _score.Text = score.ToString();
        _score.Load();

        _name = new GameObject("Name").AddComponent<KText>();
        _name.transform.parent = transform;
        // The name goes 15 units below the tile's bottom edge, outside the colored rectangle,
        // because the tile is centered and size.y / 2 is its half height.
        _name.transform.localPosition = new Vector3(0, -size.y / 2 - 15, 0);
        _name.FontPath = "Fonts/Nunito-Regular";
        _name.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _name.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _name.FontSize = 23;
        _name.Color = Color.black;
        _name.Text = Help.TrimName(name);
        _name.Load();
    }

    public override int Layer
    {
        get
        {
            return base.Layer;
        }

        // The setter passes the layer down to the three children made in Load, so Load must run
        // before Layer is assigned or these field accesses hit null.
        set
        {
            base.Layer = value;
            _avatar.gameObject.layer = value;
            _score.Layer = value;
            _name.Layer = value;
        }
    }

    /// <summary>
    /// Marks the leading tile. The crown is raised by half the tile height plus half its own
    /// height, so it sits on the top edge, and the score turns white. This needs Load first for
    /// _score and Size. The crown copies the current Layer, and later Layer changes do not reach
    /// it.
    /// </summary>
    public void LayCrown()
    {
        KSprite crown = new GameObject("crown").AddComponent<KSprite>();
        crown.Load("Atlases/UI Data/UI", "crown");
        crown.transform.parent = transform;
        crown.Layer = this.Layer;
        crown.Position = new Vector3(0, Size.y / 2 + crown.Size.y / 2, -.1f);
        _score.Color = Color.white;
    }
}
/// <summary>
/// A confirmation dialog with one Disconnect button. Pressing it reports DialogResult.Positive, and
/// any disconnect work is up to whoever subscribes to onClose.
/// </summary>
internal class FBLogoutDialog : BaseDialog
{
    /// <summary>
    /// Every dialog here is built in this order: add the component to a fresh GameObject, Preload,
    /// Load the content, then subscribe onClose. A null onClose simply adds no subscriber.
    /// </summary>
    public static FBLogoutDialog CreateDialog(DialogHandler onClose = null)
    {
        FBLogoutDialog dialog = new GameObject().AddComponent<FBLogoutDialog>();
        dialog.Preload();
        dialog.Load();
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    public override void Load()
    {
        KText text = new GameObject("text").AddComponent<KText>();
        text.FontPath = "Fonts/Nunito-Light";
        text.Color = Color.black;
        text.FontSize = 30;
        text.SpacingY = 10;
        text.Text = "Are you sure you want to disconnect your Facebook?";
        // The text wraps 25 units inside each side of the dialog width.
        text.MaxWidth = DIALOG_WIDTH - 50;
        text.Load();
        this.panel.AddChild(text);

        KSlicedButton button = new GameObject("rateBtn").AddComponent<KSlicedButton>();
        button.FontPath = "Fonts/Nunito-Regular";
        button.FontSize = 35;
        button.TextColor = Color.white;
        button.Text = "Disconnect";
        button.Load(BUTTON_SIZE, Palette.PinkUI);
        button.OnPressed += delegate (object sender, EventArgs e)
        {
            OnCloseHandler(DialogResult.Positive);
        }
        ;
        this.panel.AddChild(button);
        // Offset and Sort run on the finished panel contents, and base.Load comes last with the
        // background color and title.
        this.panel.Offset = 60;
        this.panel.Sort();
        base.Load(Color.white, "Facebook");
    }
}
/// <summary>
/// A guide dialog that stacks a text line, an illustration sprite and a second text line in the
/// panel, in that order.
/// </summary>
public class HelpDialog : BaseDialog
{
    private KText _upperText;
    private KText _lowerText;
    private KSprite _icon;

    public static HelpDialog CreateDialog(DialogHandler onClose = null)
    {
        HelpDialog dialog = new GameObject().AddComponent<HelpDialog>();
        dialog.Preload();
        dialog.Load();
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    public override void Load()
    {
        _upperText = new GameObject("text").AddComponent<KText>();
        _upperText.FontPath = "Fonts/Nunito-Light";
        _upperText.Color = Color.black;
        _upperText.FontSize = 30;
        _upperText.SpacingY = 10;
        _upperText.Text = "Compose hexagones of the same-colored tiles.";
        // Both lines wrap at 80% of the target screen width, not the dialog width.
        _upperText.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        _upperText.Load();
        this.panel.AddChild(_upperText);

        _icon = new GameObject("icon").AddComponent<KSprite>();
        _icon.Load("Atlases/UI Data/UI", "help_guide");
        this.panel.AddChild(_icon);

        _lowerText = new GameObject("text").AddComponent<KText>();
        _lowerText.FontPath = "Fonts/Nunito-Light";
        _lowerText.Color = Color.black;
        _lowerText.FontSize = 30;
        _lowerText.SpacingY = 10;
        _lowerText.Text = "Tap to rotate the tiles on the belt.";
        _lowerText.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        _lowerText.Load();
        this.panel.AddChild(_lowerText);

        this.panel.Offset = 80;
        this.panel.Sort();
        // Assigned before base.Load, which is the final step, so the base load sees the larger
        // margin.
        this.VerticalMargin = 150;
        base.Load(Color.white, "Guide");
    }
}
/// <summary>
/// Builds either the pause or the settings variant. Both share the sound, music and theme row, and
/// they show the purchase buttons only while ads are still enabled. Only the pause variant adds the
/// Facebook, quit and play buttons.
/// </summary>
public class OptionDialog : BaseDialog
{
    private KSpriteButton _themeButton;
    private CheckButton _musicButton;
    private CheckButton _soundButton;
    private KSlicedButton _removeAdsBtn;
    private KSlicedButton _restorePurchaseBtn;
    private ColorBlindButton _colorBlindButton;

    /// <summary>
    /// When settings is true this builds the settings variant, otherwise the pause variant. Offset
    /// is set before either loader runs. Each loader ends by calling the Load(Color, string)
    /// override instead of Load().
    /// </summary>
    public static OptionDialog CreateDialog(bool settings = false, DialogHandler onClose = null)
    {
        OptionDialog dialog = new GameObject().AddComponent<OptionDialog>();
        dialog.Preload();
        dialog.panel.Offset = 30;
        if (settings)
        {
            dialog.LoadSettings();
        }
        else
        {
            dialog.LoadPause();
        }
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    protected void LoadSettings()
    {
        this.LoadSoundButtons();
        if (!GameData.Instance.AdsDisabled)
        {
            this.LoadRemoveAdsBtns();
        }
        // Settings gives the color-blind button the full BUTTON_SIZE, while pause uses a height of
        // 80.
        _colorBlindButton = new GameObject("quitButton").AddComponent<ColorBlindButton>();
        _colorBlindButton.Load(BUTTON_SIZE);
        this.panel.AddChild(_colorBlindButton);
        this.panel.Sort();
        // The restore button exists only when ads were not disabled. After Sort it is nudged 10
        // units down, as in the pause variant.
        if (_restorePurchaseBtn != null)
        {
            _restorePurchaseBtn.transform.Translate(0, -10, 0);
        }
        this.Load(Color.white, "Settings");
    }

    /// <summary>
    /// Places the theme and music buttons 150 units right and left of the sound button, at its
    /// height. This relies on LoadSoundButtons having run first, which both loaders do. Those two
    /// buttons are never passed to AddChild, so their x comes only from here.
    /// </summary>
    protected override void Load(Color bgColor, string title)
    {
        _themeButton.transform.localPosition = new UnityEngine.Vector3(150, _soundButton.transform.localPosition.y, 0);
        _musicButton.transform.localPosition = new UnityEngine.Vector3(-150, _soundButton.transform.localPosition.y, 0);
        base.Load(bgColor, title);
    }

    protected void LoadPause()
    {
        this.LoadSoundButtons();
        if (!GameData.Instance.AdsDisabled)
        {
            this.LoadRemoveAdsBtns();
        }

        // Only the pause variant has the Facebook button.
        FBButton fbButton = new GameObject("FBButton").AddComponent<FBButton>();
        fbButton.Load(new Vector2(BUTTON_SIZE.x, 80));
        this.panel.AddChild(fbButton);

        _colorBlindButton = new GameObject("quitButton").AddComponent<ColorBlindButton>();
        _colorBlindButton.Load(new Vector2(BUTTON_SIZE.x, 80));
        this.panel.AddChild(_colorBlindButton);

        KSlicedIconButton quitButton = new GameObject("quitButton").AddComponent<KSlicedIconButton>();
        quitButton.Load(SMALL_BUTTON_SIZE, Palette.BlueUI, "Atlases/UI Data/UI", "quit_icon");
        quitButton.OnPressed += delegate (object sender, EventArgs e)
        {
            OnCloseHandler(DialogResult.Negative);
        }
        ;
        this.panel.AddChild(quitButton);

        KSlicedIconButton playButton = new GameObject("playButton").AddComponent<KSlicedIconButton>();
        playButton.Load(SMALL_BUTTON_SIZE, Palette.GreenUI, "Atlases/UI Data/UI", "play_icon");
        // Play shares quit's parent but is not passed to AddChild, so Sort positions only quit and
        // play is placed by hand after it.
        playButton.transform.parent = quitButton.transform.parent;
        playButton.Layer = quitButton.Layer;
        playButton.OnPressed += delegate (object sender, EventArgs e)
        {
            OnCloseHandler(DialogResult.Positive);
        }
        ;

        this.panel.Sort();
        // After Sort, quit moves left by half of play's width plus 10, and play goes to half of
        // quit's width plus 10 at quit's height. If quit was sorted to x 0 and both are 120 wide,
        // the centers land at -70 and 70 with a 20-unit gap.
        quitButton.transform.Translate(-playButton.Size.x * 0.5f - 10, 0, 0);
        playButton.transform.localPosition = new Vector3(quitButton.Size.x * 0.5f + 10, quitButton.transform.localPosition.y, 0);
        if (_restorePurchaseBtn != null)
        {
            _restorePurchaseBtn.transform.Translate(0, -10, 0);
        }
        this.Load(Color.white, "Pause");
    }

    /// <summary>
    /// Builds three icon buttons: sound as a panel child, and theme and music as siblings sharing
    /// its parent and layer. Each check state starts as the inverse of the matching SoundManager
    /// mute flag.
    /// </summary>
    protected void LoadSoundButtons()
    {
        _soundButton = new GameObject("SfxButton").AddComponent<CheckButton>();
        _soundButton.NormalSpritePath = "sound_icon";
        _soundButton.CollectionPath = "Atlases/UI Data/UI";
        _soundButton.Load();
        _soundButton.IsChecked = !SoundManager.Instance.MuteSfx;
        _soundButton.OnPressed += delegate (object sender, EventArgs e)
        {
            // Toggle first, then write the mute flag from the new state, so muted always equals
            // not checked.
            _soundButton.Toggle();
            SoundManager.Instance.MuteSfx = !_soundButton.IsChecked;
        }
        ;
        this.panel.AddChild(_soundButton);
        _themeButton = new GameObject("leaderBtn").AddComponent<KSpriteButton>();
        _themeButton.CollectionPath = "Atlases/UI Data/UI";
        _themeButton.NormalSpritePath = Help.GetThemeSpriteName();
        _themeButton.Load();
        _themeButton.Layer = _soundButton.Layer;
        _themeButton.transform.parent = _soundButton.transform.parent;
        _themeButton.OnPressed += delegate (object sender, EventArgs e)
        {
            // Flips the stored theme flag, then asks Help for the sprite name that matches the new
            // value.
            GameData.Instance.IsDarkTheme = !GameData.Instance.IsDarkTheme;
            _themeButton.NormalSpritePath = Help.GetThemeSpriteName();
        }
        ;
        _musicButton = new GameObject("SfxButton").AddComponent<CheckButton>();
        _musicButton.NormalSpritePath = "music_icon";
        _musicButton.CollectionPath = "Atlases/UI Data/UI";
        _musicButton.Load();
        _musicButton.Layer = _soundButton.Layer;
        _musicButton.transform.parent = _soundButton.transform.parent;
        _musicButton.IsChecked = !SoundManager.Instance.MuteMusic;
        _musicButton.OnPressed += delegate (object sender, EventArgs e)
        {
            _musicButton.Toggle();
            SoundManager.Instance.MuteMusic = !_musicButton.IsChecked;
        }
        ;
    }

    /// <summary>
    /// Adds the restore and remove-ads buttons in that order. Each passes Help a callback: true
    /// closes the dialog as Positive, and false leaves it open.
    /// </summary>
    protected void LoadRemoveAdsBtns()
    {
        _restorePurchaseBtn = new GameObject("restorePurchase").AddComponent<KSlicedButton>();
        _restorePurchaseBtn.FontPath = "Fonts/Nunito-Regular";
        _restorePurchaseBtn.FontSize = 35;
        _restorePurchaseBtn.TextColor = Color.white;
        _restorePurchaseBtn.Text = "Restore purchase";
        _restorePurchaseBtn.Load(BUTTON_SIZE, Palette.BlueUI);
        _restorePurchaseBtn.OnPressed += delegate (object sender, EventArgs e)
        {
            Help.RestorePurchaseBtnPressed(new Action<bool>((res) =>
            {
                if (res)
                {
                    this.OnCloseHandler(DialogResult.Positive);
                }
            }));
        }
        ;
        this.panel.AddChild(_restorePurchaseBtn);

        _removeAdsBtn = new GameObject("removeAds").AddComponent<KSlicedButton>();
        _removeAdsBtn.FontPath = "Fonts/Nunito-Regular";
        _removeAdsBtn.FontSize = 35;
        _removeAdsBtn.TextColor = Color.white;
        _removeAdsBtn.Text = "Remove ads";
        _removeAdsBtn.Load(BUTTON_SIZE, Palette.PinkUI);
        _removeAdsBtn.OnPressed += delegate (object sender, EventArgs e)
        {
            Help.RemoveAdsBtnPressed(new Action<bool>((res) =>
            {
                if (res)
                {
                    this.OnCloseHandler(DialogResult.Positive);
                }
            }));
        }
        ;
        this.panel.AddChild(_removeAdsBtn);
    }
}
/// <summary>
/// A sprite button that shows its checked flag through alpha: opaque white when checked, white at
/// half alpha when not.
/// </summary>
public class CheckButton : KSpriteButton
{
    /// <summary>
    /// Starts as true, but Color changes only when the property setter runs, so the look matches
    /// the flag only after IsChecked is assigned, as OptionDialog does after Load.
    /// </summary>
    private bool _isChecked = true;

    public bool IsChecked
    {
        get
        {
            return this._isChecked;
        }

        set
        {
            this._isChecked = value;
            if (value)
            {
                this.Color = Color.white;
            }
            else
            {
                this.Color = new Color(1, 1, 1, .5f);
            }
        }
    }

    public void Toggle()
    {
        // Goes through the property so the color follows the flag.
        IsChecked = !IsChecked;
    }
}
/// <summary>
/// A rating prompt with text, a row of five stars and a button. The button opens the
/// rate-and-review URL from uxAssembly and closes as Positive.
/// </summary>
internal class RateDialog : BaseDialog
{
    private KText _text;

    public static RateDialog CreateDialog(DialogHandler onClose = null)
    {
        RateDialog dialog = new GameObject().AddComponent<RateDialog>();
        dialog.Preload();
        dialog.Load();
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    public override void Load()
    {
        this._text = new GameObject("text").AddComponent<KText>();
        this._text.FontPath = "Fonts/Nunito-Light";
        this._text.Color = Color.black;
        this._text.FontSize = 30;
        this._text.SpacingY = 10;
        this._text.Text = "Rate this game and we’ll be able to come up with more updates soon!";
        this._text.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        this._text.Load();
        this.panel.AddChild(this._text);
        this.CreateStars();
        KSlicedButton button = new GameObject("rateBtn").AddComponent<KSlicedButton>();
        button.FontPath = "Fonts/Nunito-Regular";
        button.FontSize = 35;
        button.TextColor = Color.white;
        button.Text = "Rate the game";
        button.Load(BUTTON_SIZE, Palette.VioletUI);
        button.OnPressed += delegate (object sender, EventArgs e)
        {
            Application.OpenURL(uxAssembly.Instance.GetRateAndReviewUrl());
            OnCloseHandler(DialogResult.Positive);
        }
        ;
        this.panel.AddChild(button);
        this.panel.Sort();
        base.Load(Color.white, "Rate");
    }

    /// <summary>
    /// Only the first star is a panel child. The other four are parented to it, so the whole row
    /// moves with it when the panel sorts.
    /// </summary>
    protected void CreateStars()
    {
        KSprite mainStar = null;
        for (int i = 0; i < 5; i++)
        {
            KSprite star = new GameObject("star" + i).AddComponent<KSprite>();
            star.Load("Atlases/UI Data/UI", "star_icon");
            if (i == 0)
            {
                mainStar = star;
                this.panel.AddChild(mainStar);
            }
            else
            {
                star.transform.parent = mainStar.transform;
                // Offsets alternate around the first star using integer division. For i = 1, 2, 3,
                // 4, (i + 1) / 2 gives 1, 1, 2, 2 and the signs go -, +, -, +, so x is -50, 50,
                // -100, 100.
                star.transform.localPosition = new UnityEngine.Vector3((i + 1) / 2 * (i % 2 == 0 ? 1 : -1) * 50, 0, 0);
                star.Layer = mainStar.Layer;
            }
        }
    }
}
/// <summary>
/// The game-over screen: a four-tile ranking, Score and Best blocks side by side, back and play
/// buttons, and a Facebook button in the top corner.
/// </summary>
public class ResultDialog : BaseDialog
{
    public static ResultDialog CreateDialog(int score, int bestScore, DialogHandler onClose = null)
    {
        ResultDialog dialog = new GameObject().AddComponent<ResultDialog>();
        dialog.Preload();
        dialog.Load(score, bestScore);
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        // Runs after the dialog is built, on every creation: it sends the score to the Hexagons
        // leaderboard, synchronizes the game center and deletes the stored "session" entry.
        uxLib.GameCenter.uxGameCenter.Instance.Leaderboards.SetScore(uxAssembly.Instance.LeaderboardID_Hexagons, score);
        uxLib.GameCenter.uxGameCenter.Instance.Synchronize();
        Storage.Delete("session");
        return dialog;
    }

    public void Load(int score, int bestScore)
    {
        this.panel.AddChild(this.CreateFBLeaderboard());
        // The medal shows on the score block when score >= bestScore, so a tie earns it too.
        KSlicedSprite scorePanel = this.LoadResultBlock("Score", score, Palette.YellowUI, new Color(.98f, .356f, .305f), score >= bestScore);
        this.panel.AddChild(scorePanel);
        KSlicedSprite bestPanel = this.LoadResultBlock("Best", bestScore, Palette.OrangeUI, Color.white);

        // Best is parented to Score and not added to the panel, so only Score takes part in Sort.
        bestPanel.transform.parent = scorePanel.transform;
        bestPanel.Layer = scorePanel.Layer;

        KSlicedIconButton backButton = new GameObject("quitButton").AddComponent<KSlicedIconButton>();
        backButton.Load(SMALL_BUTTON_SIZE + new Vector2(0, 10), Palette.BlueUI, "Atlases/UI Data/UI", "quit_icon");
        backButton.OnPressed += delegate (object sender, EventArgs e)
        {
            OnCloseHandler(DialogResult.Negative);
        }
        ;
        this.panel.AddChild(backButton);

        KSlicedIconButton playButton = new GameObject("playButton").AddComponent<KSlicedIconButton>();
        playButton.Load(SMALL_BUTTON_SIZE + new Vector2(0, 10), Palette.GreenUI, "Atlases/UI Data/UI", "play_icon");
        playButton.transform.parent = backButton.transform.parent;
        playButton.Layer = backButton.Layer;
        playButton.OnPressed += delegate (object sender, EventArgs e)
        {
            OnCloseHandler(DialogResult.Positive);
        }
        ;
        this.panel.Offset = 50;
        this.panel.Sort();
        // After Sort, Score shifts left by half of Best's width, and Best sits one Score width to
        // its right in Score's local space. With both DIALOG_WIDTH / 2 = 300 wide, the centers end
        // at -150 and +150 around Score's sorted x.
        scorePanel.transform.Translate(-bestPanel.Size.x * 0.5f, 0, 0);
        bestPanel.transform.localPosition = new Vector3(scorePanel.Size.x, 0, 0);
        // The same pairing as the pause dialog, with 14 units on each side of the center, giving a
        // 28-unit gap.
        backButton.transform.Translate(-playButton.Size.x * 0.5f - 14, 0, 0);
        playButton.transform.localPosition = new Vector3(backButton.Size.x * 0.5f + 14, backButton.transform.localPosition.y, 0);
        base.Load(Color.white, "Result");
        // Created after base.Load and parented to bkg, so it stays out of the panel layout. Its
        // width matches one ranking tile, its top edge meets bkg's top edge, and its center is 87
        // units in from the left edge.
        FBButton fbButton = new GameObject("fbButton").AddComponent<FBButton>();
        fbButton.Load(new Vector2((DIALOG_WIDTH - 50) / 4, 75));
        fbButton.transform.parent = this.bkg.transform;
        fbButton.Layer = LAYER;
        fbButton.Position = new Vector3(-bkg.Size.x / 2 + 87, bkg.Size.y / 2 - fbButton.Size.y / 2, -0.1f);
    }

    /// <summary>
    /// Builds a DIALOG_WIDTH / 2 by 200 colored block, everything on LAYER. The title is near the
    /// top, the icon sits 7 above center and the number is near the bottom. The optional medal is
    /// centered on the left edge, a quarter of its height below the top, so it overhangs the
    /// corner.
    /// </summary>
    private KSlicedSprite LoadResultBlock(string title, int result, Color color, Color titleColor, bool withMedal = false)
    {
        KSlicedSprite block = new GameObject("block_" + title).AddComponent<KSlicedSprite>();
        block.Color = color;
        block.Load("Atlases/UI Data/UI", "Rect");
        block.Size = new Vector2(DIALOG_WIDTH / 2, 200);
        KText titleLabel = new GameObject("title").AddComponent<KText>();
        titleLabel.FontPath = "Fonts/Nunito-Regular";
        titleLabel.FontSize = 35;
        titleLabel.Color = titleColor;
        titleLabel.Text = title;
        titleLabel.Load();
        titleLabel.transform.parent = block.transform;
        // The title's center sits its own height minus 7 below the block's top edge.
        titleLabel.Position = new Vector3(0, block.Size.y / 2 - titleLabel.Size.y + 7, -12);
        titleLabel.Layer = LAYER;
        KSprite scoreIcon = new GameObject("icon").AddComponent<KSprite>();
        scoreIcon.Load("Atlases/UI Data/UI", "score_icon");
        scoreIcon.transform.parent = block.transform;
        scoreIcon.Position = new Vector3(0, 7, -1);
        scoreIcon.Layer = LAYER;
        scoreIcon.Color = titleColor;
        KText scoreLabel = new GameObject("score").AddComponent<KText>();
        scoreLabel.FontPath = "Fonts/Nunito-Regular";
        scoreLabel.FontSize = 50;
        scoreLabel.Color = titleColor;
        scoreLabel.Text = result.ToString();
        scoreLabel.Load();
        scoreLabel.transform.parent = block.transform;
        // The number's bottom edge sits 20 units above the block's bottom edge, with the same x as
        // the icon.
        scoreLabel.Position = new Vector3(scoreIcon.Position.x, scoreLabel.Size.y / 2 - block.Size.y / 2 + 20, -12);
        scoreLabel.Layer = LAYER;
        if (withMedal)
        {
            KSprite medalIcon = new GameObject("medal").AddComponent<KSprite>();
            medalIcon.Load("Atlases/UI Data/UI", "medal_icon");
            medalIcon.transform.parent = block.transform;
            medalIcon.Position = new Vector3(-block.Size.x / 2, block.Size.y / 2 - medalIcon.Size.y / 4, -1);
            medalIcon.Layer = LAYER;
        }
        return block;
    }

    /// <summary>
    /// Returns a panel of four FBFriendIcons. Before building them, if the Facebook user's stored
    /// score is below the local best, it is raised to that best and submitted.
    /// </summary>
    private KGUI CreateFBLeaderboard()
    {
        int bestScore = GameData.Instance.BestScore;
        if (FacebookHelper.User != null && FacebookHelper.User.Score < bestScore)
        {
            FacebookHelper.User.Score = bestScore;
            FacebookHelper.SubmitScores(-1, null);
        }
        KGUI backPanel = new GameObject("leaderboard").AddComponent<KGUI>();
        backPanel.Size = new Vector2(DIALOG_WIDTH - 50, 230);
        backPanel.Layer = LAYER;
        Vector2 iconSize = new Vector2(backPanel.Size.x / 4, 170);
        List<FBUserData> data = new List<FBUserData>();
        // Without Facebook leaders, the list is the player's own entry from BotManager plus three
        // bot leaders, four in all. With leaders, all of them are used, topped up with bots while
        // there are fewer than four. Extra leaders stay in the list, but only the first four after
        // sorting are drawn.
        if (FacebookHelper.Leaders == null)
        {
            data.Add(BotManager.Instance.GetUser(bestScore));
            data.AddRange(BotManager.Instance.GetLiders(3));
        }
        else
        {
            data.AddRange(FacebookHelper.Leaders);
            if (data.Count < 4)
            {
                data.AddRange(BotManager.Instance.GetLiders(4 - data.Count));
            }
        }
        // Entries are ordered by FBUserData's own comparison. The first one gets the orange tile
        // and the crown.
        data.Sort();

        Color[] colors = {Palette.OrangeUI, Palette.LightGreenUI,
                          Palette.LightBlueUI, Palette.LightVioletUI };
        // Tile centers run from -1.5 to +1.5 tile widths in steps of one. For a backPanel 400
        // wide, the 100-wide tiles center at -150, -50, 50 and 150, filling the panel.
        float currentHor = -3 * iconSize.x / 2;
        for (int i = 0; i < 4; i++)
        {
            FBFriendIcon userIcon = new GameObject("userIcon").AddComponent<FBFriendIcon>();
            // Entries with no picture get a blank texture of the default avatar size.
            Texture2D userAvatar = data[i].Picture == null ?
                new Texture2D((int)FacebookHelper.DEFAULT_AVATAR_SIZE.x, (int)FacebookHelper.DEFAULT_AVATAR_SIZE.y) : data[i].Picture;
            userIcon.Load(userAvatar, data[i].Score, data[i].Name, colors[i], iconSize);
            userIcon.transform.parent = backPanel.transform;
            userIcon.Layer = LAYER;
            userIcon.Position = new Vector3(currentHor, -5, -0.1f);
            if (i == 0)
            {
                userIcon.LayCrown();
            }
            currentHor += iconSize.x;
        }
        return backPanel;
    }
}
/// <summary>
/// An out-of-time offer: a large "+" count with an icon, a line of text, and a video offer button.
/// An Accepted offer closes as Positive, and any other result closes as Negative.
/// </summary>
internal class StepsOutDialog : BaseDialog
{
    public static StepsOutDialog CreateDialog(DialogHandler onClose = null)
    {
        StepsOutDialog dialog = new GameObject().AddComponent<StepsOutDialog>();
        dialog.Preload();
        dialog.Load();
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    public override void Load()
    {
        this.panel.Offset = -10;
        this.panel.ZOffset = 0.1f;
        KText stepCount = new GameObject("stepCount").AddComponent<KText>();
        stepCount.FontPath = "Fonts/Nunito-Bold";
        stepCount.Color = Palette.GreenUI;
        stepCount.FontSize = 100;
        stepCount.Text = "+" + Help.SECONDS_PER_VIDEO;
        stepCount.SpacingX = -10;
        stepCount.Load();
        this.panel.AddChild(stepCount);

        KText text = new GameObject("text").AddComponent<KText>();
        text.FontPath = "Fonts/Nunito-Light";
        text.Color = Color.black;
        text.FontSize = 35;
        text.Text = "Watch short video and get extra time!";
        text.MaxWidth = Help.TargetScreenSize.x * 0.7f;
        text.Load();
        text.Layer = LAYER;
        text.Position = new Vector3(0, 0, -1);
        this.panel.AddChild(text);

        KSprite stepIcon = new GameObject("stepIcon").AddComponent<KSprite>();
        stepIcon.Load("Atlases/UI Data/UI", "step_icon");
        stepIcon.transform.parent = stepCount.transform;
        stepIcon.Layer = LAYER;
        // The icon is a child of the count text, placed at the text width / 1.2 to the right and a
        // quarter of its own height down, so it moves with the -60 shift applied later.
        stepIcon.transform.localPosition = new Vector3(stepCount.Size.x / 1.2f, -stepIcon.Size.y / 4, -1);

        VideoOfferButton playButton = VideoOfferButton.Create(BUTTON_SIZE);
        playButton.OfferResult += delegate (object sender, GameOfferResultCode result)
        {
            if (result == GameOfferResultCode.Accepted)
            {
                OnCloseHandler(DialogResult.Positive);
            }
            else
            {
                OnCloseHandler(DialogResult.Negative);
            }
        }
        ;
        this.panel.AddChild(playButton);
        this.panel.Offset = 50;
        this.panel.Sort();
        stepCount.transform.Translate(-60, 0, 0); // adjust to glyph position
        base.Load(Color.white, "Times out");
        // After base.Load, the whole panel is moved 0.5 units along z, separately from the
        // background.
        this.panel.transform.Translate(0, 0, -0.5f);
    }
}
/// <summary>
/// A full-width banner with a title, body text and a tap hint, where a tap closes it as Positive.
/// Unlike the other dialogs, it has no Preload call and no panel.
/// </summary>
internal class TutorialDialog : BaseAnimationDialog
{
    protected KMesh _bkg;
    private KText _title;
    private KText _text;

    public static TutorialDialog CreateDialog(Color _bgColor, string title, string text, DialogHandler onClose = null)
    {
        TutorialDialog dialog = new GameObject("TutorialDialog").AddComponent<TutorialDialog>();
        // Set before Load so the base dialog uses a transparent shadow.
        dialog._shadowColor = Palette.Transparent;
        dialog.Load(_bgColor, title, text);
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

    protected void Load(Color _bgColor, string title, string text)
    {
        _bkg = new GameObject("_bkg").AddComponent<KMesh>();
        // The banner is the full target width and target height / 4.5 tall. With a 1920 target
        // height that is about 426.7 units.
        _bkg.Load(new Vector2(Help.TargetScreenSize.x, Help.TargetScreenSize.y / 4.5f), _bgColor);
        _bkg.transform.parent = this.transform;
        _bkg.Position = new Vector3(0, 0, -11);
        _bkg.Layer = LAYER;
        BoxCollider2D collider = _bkg.gameObject.AddComponent<BoxCollider2D>();
        // The collider is as large as the whole target screen and centered on the banner, so taps
        // well outside the strip also close the dialog.
        collider.size = Help.TargetScreenSize;
        _bkg.gameObject.AddComponent<TouchScript.Gestures.TapGesture>().Tapped += TutorialDialog_Tapped;

        this._title = new GameObject("text").AddComponent<KText>();
        this._title.FontPath = "Fonts/Nunito-Regular";
        this._title.FontSize = 40;
        this._title.Text = title;
        this._title.Color = Color.white;
        this._title.MaxWidth = _bkg.Size.x - 20;
        this._title.SpacingY = 30;
        this._title.Load();
        this._title.transform.parent = _bkg.transform;
        // The title center sits a quarter of the banner height plus a third of the title's own
        // height above the banner center.
        this._title.Position = new Vector3(0, _bkg.Size.y / 4 + _title.Size.y / 3, -.1f);
        this._title.Layer = LAYER;
        this._title.SortingOrder = 1;

        this._text = new GameObject("text").AddComponent<KText>();
        this._text.FontPath = "Fonts/Nunito-Regular";
        this._text.FontSize = 30;
        this._text.Text = text;
        this._text.Color = Color.white;
        this._text.MaxWidth = _bkg.Size.x - 20;
        this._text.SpacingY = 10;
        this._text.Load();
        this._text.transform.parent = this._bkg.transform;
        this._text.Position = new Vector3(0, 0, -.1f);
        this._text.Layer = LAYER;
        this._text.SortingOrder = 1;

        KText _tapText = new GameObject("_tapText").AddComponent<KText>();
        _tapText.FontPath = "Fonts/Nunito-Light";
        _tapText.FontSize = 30;
        _tapText.Text = "(tap to continue)";
        _tapText.Color = Color.white;
        _tapText.MaxWidth = _bkg.Size.x - 20;
        _tapText.SpacingY = 10;
        _tapText.Load();
        _tapText.transform.parent = this._bkg.transform;
        // The hint's center is one hint height above the banner bottom, leaving half a height of
        // space below it.
        _tapText.Position = new Vector3(0, -_bkg.Size.y / 2 + _tapText.Size.y, -.1f);
        _tapText.Layer = LAYER;
        _tapText.SortingOrder = 1;
    }

    /// <summary>
    /// Every tap closes with Positive. The handler stays subscribed, so repeated taps close
    /// repeatedly.
    /// </summary>
    private void TutorialDialog_Tapped(object sender, EventArgs e)
    {
        Debug.Log("Tapped");
        this.OnCloseHandler(DialogResult.Positive);
    }
}
