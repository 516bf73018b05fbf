/*
 * Shows a pop-up with the next score to beat: an avatar, the score, the name and a badge that
 * flashes "Beat the record!". Awake builds the hierarchy at zero scale, so the widget starts
 * hidden. UpdateScore picks a target record, from Facebook leaders when logged in and bots
 * otherwise. UpdateWidget then shows the widget through Load once the gap is 10 points or less and
 * the target's picture is loaded. Passing the target plays confetti and a "Beated!" badge, hides
 * the widget, then picks the next target.
 */
using System;
using Alpha;
using Facebook.Unity;
using UnityEngine;

public class MotivationWidget : UnityObject
{
	private static int BORDER_WIDTH = 4;
		
	private KSlicedSprite _bakground;
	private SpriteRenderer _avatar;
	private KText _name;
	private KText _score;
	private KSprite _recordDie;
	private KText _recordText;

	private bool _isShown = false;
	private FBUserData _curRecord = null;

	protected void Awake()
	{
		_bakground = new GameObject("_background").AddComponent<KSlicedSprite>();
			_bakground.Load("Atlases/UI Data/UI", "Rect");
			// The background is the avatar size plus the border on each side in width. In height
			// it adds 30 for the score row and one border width.
			_bakground.Size = new Vector2(FacebookHelper.DEFAULT_AVATAR_SIZE.x + BORDER_WIDTH * 2,
				FacebookHelper.DEFAULT_AVATAR_SIZE.y + 30 + BORDER_WIDTH); 
		_bakground.transform.parent = this.transform;
		_bakground.Position = new Vector3(0, 0, 0);
		_bakground.Color = Palette.LightVioletUI;
		
		_avatar = new GameObject("Avatar").AddComponent<SpriteRenderer>();
		_avatar.transform.parent = _bakground.transform;
		// BORDER_WIDTH / 2 is integer division, giving 2, so the avatar sits at y = 13 from the
		// centre.
		_avatar.transform.localPosition = new Vector3(0, 15 - BORDER_WIDTH / 2, -0.1f);
		
		_score = new GameObject("Score").AddComponent<KText>();
		_score.transform.parent = _avatar.transform;
		_score.transform.localPosition = new Vector3(
			0, -FacebookHelper.DEFAULT_AVATAR_SIZE.y / 2 - BORDER_WIDTH - 7, 0);
		_score.FontPath = "Fonts/Nunito-Regular";
		_score.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_score.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_score.FontSize = 30;
		_score.Color = Color.black;
		_score.Load();
		
		_name = new GameObject("Name").AddComponent<KText>();
		_name.transform.parent = _avatar.transform;
		_name.transform.localPosition = new Vector3(0, -_bakground.Size.y / 2 - 30, 0);
		_name.FontPath = "Fonts/Nunito-Regular";
		_name.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_name.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_name.FontSize = 23;
		_name.Color = Help.GetThemeTextColor();
		_name.Load();
		
		_recordDie = new GameObject("recordDie").AddComponent<KSprite>();
		_recordDie.Load("Atlases/UI Data/UI", "record_die");
		_recordDie.transform.parent = this.transform;
		_recordDie.Position = new Vector3(_bakground.Size.x / 2 + _recordDie.Size.x / 2 + 5, 0, - 1.1f);
		// The badge starts with alpha 0 and only becomes visible through the opacity actions in
		// ShowBitDie.
		_recordDie.Color = new Color(Palette.MainColor.r, Palette.MainColor.g, Palette.MainColor.b, 0);
		
		_recordText = new GameObject("text").AddComponent<KText>();
		_recordText.transform.parent = _recordDie.transform;
		_recordText.transform.localPosition = new Vector3(5, 5, -0.1f);
		_recordText.FontPath = "Fonts/Nunito-Bold";
		_recordText.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_recordText.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_recordText.FontSize = 32;
		_recordText.Color = Palette.Transparent;
		_recordText.Text = "Beat the record!";
		_recordText.Load();

		// Zero scale hides the whole widget until Load scales it back up.
		Scale = new Vector3(0, 0, 0);
	}

	public void Load(FBUserData userData)
	{
		_curRecord = userData;

		Texture2D tex = userData.Picture;
		_avatar.sprite = Sprite.Create(tex, 
			new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		_score.Text = userData.Score.ToString();
		_name.Text = Help.TrimName(userData.Name);
		
		// Stopping actions first cancels a pending Hide, so a new target can appear while the old
		// one is shrinking.
		StopAllActions();
		RunAction(new ActionEaseBackOut(new ActionScaleTo(1, 0.5f, Alpha.Axes.All)));
		ShowBitDie();
		_isShown = true;
	}

	/// <summary>
	/// Each colour has alpha 1, so subtracting 1 from alpha leaves a transparent version. The
	/// sequence then fades it in over 0.5 s, holds it for 1.5 s and fades it out over 0.5 s, 2.6 s
	/// in all.
	/// </summary>
	private void ShowBitDie(bool win = false)
	{
		if (win)
		{
			_recordDie.Color = Palette.Green - new Color(0, 0, 0, 1f);
			_recordText.Color = Color.black - new Color(0, 0, 0, 1);
			_recordText.Text = "Beated!";
		}
		else
		{
			_recordDie.Color = Color.black - new Color(0, 0, 0, 1f);
			_recordText.Color = Color.white - new Color(0, 0, 0, 1);
			_recordText.Text = "Beat the record!";
		}
		
		_recordText.StopAllActions();
		_recordText.RunAction(new ActionSequence(
			new ActionDelay(0.1f),
			new ActionOpacityTo(1, 0.5f),
			new ActionDelay(1.5f),
			new ActionOpacityTo(0, 0.5f)
			));
		
		_recordDie.StopAllActions();
		_recordDie.RunAction(new ActionSequence(
			new ActionDelay(0.1f),
			new ActionOpacityTo(1, 0.5f),
			new ActionDelay(1.5f),
			new ActionOpacityTo(0, 0.5f)
		));
	}

	private void Hide(float delay = 0.1f)
	{
		RunAction(new ActionSequence(
			new ActionDelay(delay),
			new ActionEaseBackIn(new ActionScaleTo(0, 1, Alpha.Axes.All))
		));
		// The flag clears at once, not when the shrink ends, so UpdateWidget can schedule a new
		// Load during the animation.
		_isShown = false;
	}

	public void UpdateScore(int curScore)
	{
		float delay = 0.1f;

		// Below the personal best, the target is the player's own best: the Facebook user if set,
		// otherwise a bot for BestScore.
		if (curScore < GameData.Instance.BestScore)
		{
			_curRecord = FacebookHelper.User != null ? FacebookHelper.User : BotManager.Instance.GetUser(GameData.Instance.BestScore);
		}
		else if (_curRecord == null || curScore > _curRecord.Score)
		{
			// A non-null record here means the player has just passed it, not that this is the
			// first target.
			if (_curRecord != null)
			{
				const float fallingTime = 2f;
				var confetti = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Particles/Confetti")).GetComponent<ParticleSystem>();
				confetti.transform.position = new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y + 50, -2f);
				confetti.transform.localScale = new Vector3(Help.ScreenSize.x, 1f, 1f);
				ShowBitDie(true);
				Hide(1.5f);
				// The next target appears only after 2 s, once the "Beated!" badge has played and
				// the 1.5 s hide has begun.
				delay = fallingTime;
			}

			_curRecord = GetMinRecord(curScore);
		}
		
		UpdateWidget(delay);
	}

	private void UpdateWidget(float delay = 0.1f)
	{
		// The gap is measured against the current level's score. For example, a record of 120
		// shows at 112 (a gap of 8) but not at 105 (a gap of 15).
		if (!_isShown && _curRecord != null && _curRecord.Score - Gameplay.Instance.CurLevel.Score <= 10 &&
		    _curRecord.Picture != null)
		    {
				  RunAction(new ActionSequence(
				      new ActionDelay(delay),
				      new ActionCallFunc(delegate(IActionTarget _x) { Load(_curRecord); })
			    ));
			          
			    }
	}
	
	private FBUserData GetMinRecord(int curScore)
	{
		if (FB.IsLoggedIn && FacebookHelper.Leaders != null)
		{
			// Scans from the end of the leader list and returns the first entry scoring above
			// curScore that is not the player.
			for (var i = FacebookHelper.Leaders.Count - 1; i >= 0; i--)
			{
				if (FacebookHelper.Leaders[i].Score > curScore && FacebookHelper.Leaders[i].Id != FacebookHelper.User.Id)
				{
					var record = FacebookHelper.Leaders[i];
					if (record.Picture == null)
					{
						// If the picture is missing, the record is still returned. UpdateWidget
						// runs again once the picture arrives, since it will not show a record
						// without one.
						FacebookHelper.RequestUserPicture(delegate(Texture2D tex)
						{
							record.Picture = tex;
							UpdateWidget();
						}, record.Id);
					}

					return record;
				}
			}
		}
		else
		{
			// When not logged in, or no Facebook scores are loaded, the target comes from the bots.
			return BotManager.Instance.GetMinMax(curScore);
		}
        
		// Reached when logged in but no leader other than the player beats curScore, which leaves
		// no target to show.
		return null;
	}

	public void ChangeTheme()
	{
		// Returns early if Awake has not built the text yet.
		if (_name == null) return;

		_name.StopAllActions();
		_name.RunAction(new ActionColorTo(Help.GetThemeTextColor(), Help.ThemeTransitionTime));
	}

	/// <summary>
	/// After login, the widget hides, forgets the old target and recomputes from the level score,
	/// so Facebook leaders can replace bot targets.
	/// </summary>
	public void FBLoggedIn()
	{
		Hide(0.1f);
		_curRecord = null;
		UpdateScore(Gameplay.Instance.CurLevel.Score);
	}
}
