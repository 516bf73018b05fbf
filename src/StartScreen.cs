/*
 * Builds the start menu in Awake: background, bouncing logo, three icon buttons, play and Facebook
 * buttons, an optional remove-ads button, a settings button and, when a best score exists, a score
 * icon and label. Positions are chained, so the play button, Facebook button and remove-ads button
 * each take their place from an element created before them. Leaderboard, theme and back-button
 * hooks are registered in Awake; OnDestroy undoes the leaderboard and back-button ones, while the
 * theme handler is removed in PlayPressed just before switching to the Gameplay scene. A static
 * flag keeps later loads of this scene from starting the cross-promo again.
 */
using UnityEngine;
using System;
using Alpha;
using uxLib.GameCenter;
using uxLib;
using System.Collections;

/// <summary>
/// Класс-контролер StartScreen сцены
/// </summary>
public class StartScreen : UnityObject, IBackCatcher
{
    #region Private data

    /// <summary>
    /// Ссылка на спрайт заднего фона
    /// </summary>
    private KSlicedSprite _background;

    /// <summary>
    /// Ссылка на спрайт логотипа игры
    /// </summary>
    private KSprite _logo;

    /// <summary>
    /// Ссылка на кнопку старта игры
    /// </summary>
    private KSlicedIconButton _playButton;

    /// <summary>
    /// Ссылка на кнопку Facebook
    /// </summary>
    private FBButton _fbButton;

    /// <summary>
    /// Ссылка на кнопку показа лидерборда
    /// </summary>
    private KSpriteButton _leaderBoarbBtn;

    /// <summary>
    /// Ссылка на кнопку оценки игры
    /// </summary>
    private KSpriteButton _rateBtn;

    /// <summary>
    /// Ссылка на кнопку смену темы UI
    /// </summary>
    private KSpriteButton _themeBtn;

    /// <summary>
    /// Ссылка на кнопку отключения рекламы
    /// </summary>
    private KSlicedButton _removeAdsBtn;

    /// <summary>
    /// Лейбл для количества очков
    /// </summary>
    private KText _hexLabel;

    /// <summary>
    /// Ссылка на значек количества очков
    /// </summary>
    private KSprite _hexIcon;

    /// <summary>
    /// Величина смещения по вертикали элементов UI
    /// </summary>
    private float delta;

    /// <summary>
    /// Показ вышедшей игры перекрестной рекламы ?
    /// </summary>
    private static bool _showCrossPromo = true;

    /// <summary>
    /// Сопрограмма для показа перекрестной рекламы
    /// </summary>
    private Coroutine _bootupCrossPromo;

    #endregion

    #region MonoBehaviour functions

    /// <summary>
    /// Функция инициализации сцены
    /// </summary>
    private void Awake()
    {
        SoundManager.Instance.PlayMusic(@"Audio/Music/color6_menu_theme");

        // Vertical step used twice: the gap from the rate button down to the play button, and the
        // best-score icon's distance below the top of the target screen.
        delta = 150f;

        _background = new GameObject(@"bkg").AddComponent<KSlicedSprite>();
        _background.transform.parent = transform;
        _background.transform.position = Help.ScreenCenter + new Vector3(0f, 0f, 5f);
        _background.Load(@"Atlases/UI Data/UI", @"Rect");
        _background.Size = Help.TargetScreenSize;
        _background.Color = Help.GetBkgColor();

        _logo = new GameObject(@"Logo").AddComponent<KSprite>();
        _logo.Load(@"Atlases/UI Data/UI", @"logo");
        _logo.transform.parent = transform;
        _logo.transform.position = Help.ScreenCenter + new Vector3(0f, 180f, -10f);
        _logo.RunAction(Help.BounceAction(0f, 1f, 1f));

        // Must run before the play button is placed, because its position is read from _rateBtn:
        // the rate button is at ScreenCenter.y + 20, so the play button lands at ScreenCenter.y +
        // 20 - 150 = ScreenCenter.y - 130.
        CreateMenu();

        _playButton = new GameObject("PlayButton").AddComponent<KSlicedIconButton>();
        _playButton.Load(new Vector2(Help.TargetScreenSize.x / 1.5f, 150f), Palette.PinkUI, @"Atlases/UI Data/UI", @"play_icon");
        _playButton.transform.parent = transform;
        _playButton.Position = new Vector3(_rateBtn.Position.x, _rateBtn.Position.y - delta, -10f);
        _playButton.OnPressed += PlayPressed;

        _fbButton = new GameObject("_fbButton").AddComponent<FBButton>();
        _fbButton.Load(new Vector2(Help.TargetScreenSize.x / 1.5f, 90f));
        _fbButton.transform.parent = transform;
        // Sits 142 below the play button, at ScreenCenter.y - 272, sharing its x.
        _fbButton.Position = new Vector3(_playButton.Position.x, _playButton.Position.y - 142, -10f);

        // Needs both _rateBtn and _fbButton to exist, since its x comes from the rate button and
        // its y is 130 below the Facebook button (ScreenCenter.y - 402).
        CreateRemoveAddBtn();

        var settingsBtn = new GameObject("Settings").AddComponent<KSpriteButton>();
        settingsBtn.CollectionPath = @"Atlases/UI Data/UI";
        settingsBtn.NormalSpritePath = @"settings_icon";
        settingsBtn.transform.parent = transform;
        settingsBtn.Load();
        // Inset by one button size from the top-right corner of the target screen, so the icon
        // stays fully on screen whatever its size.
        settingsBtn.Position = new Vector3(Help.TargetScreenMax.x - settingsBtn.Size.x, Help.TargetScreenMax.y - settingsBtn.Size.y, -10f);
        settingsBtn.OnPressed += (sender, e) =>
                                     {
                                         var dialog = OptionDialog.CreateDialog(true);
                                         dialog.OnCloseHandler += res =>
                                                                      {
                                                                          // Only an Ok result removes the ads button; the null
                                                                          // check covers the case where CreateRemoveAddBtn
                                                                          // returned early because ads were already disabled.
                                                                          if (res == DialogResult.Ok)
                                                                          {
                                                                              if (_removeAdsBtn != null)
                                                                              {
                                                                                  Destroy(_removeAdsBtn.gameObject);
                                                                              }
                                                                          }
                                                                      };
                                         Alpha.SceneController.Instance.DialogsPool.ShowDialog(dialog);
                                     };

        // Creates nothing while the best score is 0; OnLeaderboardChanged retries creation later.
        CreateBestScoreLabel();

        uxGameCenter.Instance.LeaderboardChanged += OnLeaderboardChanged;

        GameData.Instance.ThemeChanged += ChangeTheme;

        BackButtonHelper.Instance.Add(this);

        Help.ShowBanner();

        // The cross-promo runs only if this run has not yet shown or left the screen, this is not
        // the first session and ads are still enabled.
        if (_showCrossPromo && !GameData.Instance.IsFirstSession && !GameData.Instance.AdsDisabled)
        {
            _bootupCrossPromo = StartCoroutine(ShowBootupCrossPromo());
        }
    }

    /// <summary>
    /// Обработка обновления лидерборда
    /// </summary>
    /// <param name="leaderboard">данные обновленного лидерборда</param>
    private void OnLeaderboardChanged(uxLeaderboard leaderboard)
    {
        // A null label means the score was 0 when the screen was built, so creation is retried;
        // otherwise only the text is refreshed, from GameData rather than from the leaderboard
        // argument.
        if (_hexLabel == null)
        {
            CreateBestScoreLabel();
        }
        else
        {
            _hexLabel.Text = GameData.Instance.BestScore.ToString();
        }
    }

    /// <summary>
    /// Создает основные кнопки меню
    /// </summary>
    private void CreateMenu()
    {
        _leaderBoarbBtn = new GameObject("leaderBtn").AddComponent<KSpriteButton>();
        _leaderBoarbBtn.CollectionPath = @"Atlases/UI Data/UI";
        _leaderBoarbBtn.NormalSpritePath = @"leader_icon";
        _leaderBoarbBtn.Load();
        _leaderBoarbBtn.transform.parent = transform;
        // The three icon buttons form a row 20 above centre: leaderboard a quarter screen width
        // left, rate at centre, theme a quarter width right.
        _leaderBoarbBtn.Position = Help.ScreenCenter + new Vector3(-Help.TargetScreenSize.x / 4, 20f, -10f);

        _leaderBoarbBtn.OnPressed += (sender, e) => uxGameCenter.Instance.ShowLeaderboards();
        
        _rateBtn = new GameObject("leaderBtn").AddComponent<KSpriteButton>();
        _rateBtn.CollectionPath = @"Atlases/UI Data/UI";
        _rateBtn.NormalSpritePath = @"rate_icon";
        _rateBtn.Load();
        _rateBtn.transform.parent = transform;
        _rateBtn.Position = Help.ScreenCenter + new Vector3(0f, 20f, -10f);

        _rateBtn.OnPressed += (sender, e) =>
                              Alpha.SceneController.Instance.DialogsPool.ShowDialog(RateDialog.CreateDialog());

        _themeBtn = new GameObject("themeBtn").AddComponent<KSpriteButton>();
        _themeBtn.CollectionPath = @"Atlases/UI Data/UI";
        _themeBtn.NormalSpritePath = Help.GetThemeSpriteName();
        _themeBtn.Load();
        _themeBtn.transform.parent = transform;
        _themeBtn.Position = Help.ScreenCenter + new Vector3(Help.TargetScreenSize.x / 4, 20f, -10f);

        // This handler changes no visuals itself; the background, label and icon colours are
        // updated only in ChangeTheme.
        _themeBtn.OnPressed += (sender, e) => GameData.Instance.IsDarkTheme = !GameData.Instance.IsDarkTheme;
    }

    /// <summary>
    /// Создает кнопку отключения рекламы
    /// </summary>
    private void CreateRemoveAddBtn()
    {
        // With ads disabled _removeAdsBtn stays null, which the settings dialog handler relies on.
        if (GameData.Instance.AdsDisabled)
        {
            return;
        }

        _removeAdsBtn = new GameObject("removeAdsBtn").AddComponent<KSlicedButton>();
        _removeAdsBtn.FontPath = @"Fonts/Nunito-Regular";
        _removeAdsBtn.FontSize = 35;
        _removeAdsBtn.TextColor = Color.white;
        _removeAdsBtn.Text = "Remove ads";
        // Full target-screen width and 120 tall, so it spans the screen under the Facebook button.
        _removeAdsBtn.Load(new Vector2(Help.TargetScreenSize.x, 120f), new Color(0f, 0.7568f, 0f));
        _removeAdsBtn.transform.parent = transform;
        _removeAdsBtn.Position = new Vector3(_rateBtn.Position.x, _fbButton.Position.y - 130f, -10f);
        // Moves the label 10 units lower on z than the button body, the same direction every
        // element here uses to sit over the background at z 5.
        _removeAdsBtn.Label.transform.Translate(0f, 0f, -10f);

        _removeAdsBtn.OnPressed += (sender, e) =>
                                       {
                                           Help.RemoveAdsBtnPressed(res =>
                                                                        {
                                                                            // A false result leaves the button in place so the
                                                                            // purchase can be tried again.
                                                                            if (res)
                                                                            {
                                                                                Destroy(_removeAdsBtn.gameObject);
                                                                            }
                                                                        });
                                       };
    }

    /// <summary>
    /// меняет цвет UI графики 
    /// </summary>
    private void ChangeTheme()
    {
        _themeBtn.NormalSpritePath = Help.GetThemeSpriteName();
        // Stops any colour tween still running from an earlier toggle, so the old and new tweens
        // no longer run on the background together.
        _background.StopAllActions();
        _background.RunAction(new ActionColorTo(Help.GetBkgColor(), Help.ThemeTransitionTime));

        // Unity's bool conversion is false for a missing or destroyed label; icon and label are
        // always created together, so checking the label is enough to use _hexIcon.
        if (_hexLabel)
        {
            _hexLabel.StopAllActions();
            _hexLabel.RunAction(new ActionColorTo(Help.GetThemeTextColor(), Help.ThemeTransitionTime));
            _hexIcon.StopAllActions();
            _hexIcon.RunAction(new ActionColorTo(Help.GetThemeTextColor(), Help.ThemeTransitionTime));
        }
    }

    /// <summary>
    /// Создает лейбл для лучшего количества очков
    /// </summary>
    private void CreateBestScoreLabel()
    {
        int bestScore = GameData.Instance.BestScore;
        // A zero score leaves _hexIcon and _hexLabel null.
        if (bestScore != 0)
        {
            _hexIcon = new GameObject("hexIcon").AddComponent<KSprite>();
            _hexIcon.Load("Atlases/UI Data/UI", "colored_hex_icon");
            _hexIcon.transform.parent = transform;
            // The icon sits delta (150) below the top of the target screen.
            _hexIcon.Position = new Vector3(Help.ScreenCenter.x, Help.TargetScreenSize.y - delta, -1f);
            _hexIcon.Color = Help.GetThemeTextColor();

            _hexLabel = new GameObject("hexLabel").AddComponent<KText>();
            _hexLabel.FontPath = "Fonts/Nunito-Light";
            _hexLabel.FontSize = 55;
            _hexLabel.Text = bestScore.ToString();
            _hexLabel.SpacingY = 40;
            _hexLabel.Color = Help.GetThemeTextColor();
            _hexLabel.Load();
            _hexLabel.transform.parent = transform;
            // Placed one icon height below the icon and 15 further down on z, in front of it.
            _hexLabel.Position = _hexIcon.Position + new Vector3(0f, -_hexIcon.Size.y, -15);
        }
    }

    /// <summary>
    /// Обработка нажатия кнопки старта игровой сцены
    /// </summary>
    /// <param name="sender">объект, отправивший событие</param>
    /// <param name="e">данные события</param>
    private void PlayPressed(object sender, EventArgs e)
    {
        // The only place this handler is removed, done before the switch so later theme changes no
        // longer reach this screen's sprites.
        GameData.Instance.ThemeChanged -= ChangeTheme;

        // With Type.Left the translator's delta is minus the screen width: the new scene is first
        // shifted one width to the right, then both scenes slide one width left over 0.5 s,
        // leaving the new scene where it was loaded.
        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
    }

    /// <summary>
    /// Функция деинициализации сцены
    /// </summary>
    protected override void OnDestroy()
    {
        uxGameCenter.Instance.LeaderboardChanged -= OnLeaderboardChanged;

        BackButtonHelper.Instance.Free(this);

        // Cleared here as well as in the coroutine, so a later StartScreen skips the cross-promo
        // even when this one left before the two-second wait ended.
        _showCrossPromo = false;

        if (_bootupCrossPromo != null)
        {
            // Cancels a coroutine still inside its wait, so the interstitial is not shown after
            // leaving this screen.
            StopCoroutine(_bootupCrossPromo);
        }

        // The base call stops all actions on this object, such as running colour tweens.
        base.OnDestroy();
    }

    #endregion

    #region IBackCatcher implemented

    /// <summary>
    /// Выход из приложения
    /// </summary>
    public System.Action OnBackButtonPressed
    {
        // Hands out Application.Quit itself, so the back button on this screen quits the app.
        get { return Application.Quit; }
    }

    #endregion

    /// <summary>
    /// Показывает межстраничную перекрестную рекламу
    /// </summary>
    private IEnumerator ShowBootupCrossPromo()
    {
        // Loading starts first and the two-second wait gives it time before showing; the flag is
        // cleared only after the wait, since a cancel during the wait is covered by OnDestroy.
        Help.LoadCrossPromoInterstitial();

        yield return new WaitForSeconds(2.0f);
        _showCrossPromo = false;

        Help.ShowCrossPromoInterstitial();
    }
}
