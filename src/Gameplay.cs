/*
 * Drives a play session as a singleton that survives scene loads: Awake builds the background,
 * loads level 1 and subscribes to theme changes. LoadLevel either restores a saved session through
 * the XML serializer or reads a level file, creating a Level or TutorialLevel child. GameOver
 * chooses between offering a rewarded video for extra time and showing the result dialog, which
 * restarts the same level or returns to the start screen.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

using UnityEngine;

using Alpha;

public class Gameplay : UnityObject, ISerializable
{
    /// <summary>
    /// Last number passed to LoadLevel(int); the result dialog restarts with it.
    /// </summary>
    private int LevelNum = 0; 

    /// <summary>
    /// Static, so it counts qualifying game overs across restarts for as long as the app runs.
    /// </summary>
    private static int _adsCounter = 0;

    public Level CurLevel;

    private KMesh _background;

    private static Gameplay _instance;
    public static Gameplay Instance
    {
        get
        {
            // Lazily found in the scene and cached; stays null when no Gameplay component exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType<Gameplay>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        SoundManager.Instance.PlayMusic(Audio.GameplayTheme);

        _background = new GameObject("bkg").AddComponent<KMesh>();
        _background.Load(Help.TargetScreenSize, Help.GetBkgColor());
        _background.transform.parent = transform;
        _background.transform.position = Help.ScreenCenter + new Vector3(0.0f, 0.0f, 5.0f);

        transform.position = new Vector3();

        LoadLevel(1);

        GameData.Instance.ThemeChanged += ChangeTheme;

        // Cleared only after LoadLevel(1), because LoadLevel(reader) reads IsFirstSession to
        // decide whether a tutorial level is created.
        if (GameData.Instance.IsFirstSession)
        {
            GameData.Instance.IsFirstSession = false;
        }

        Help.ShowBanner();
    }

    public void OnStepMade(bool isSkip = false)
    {
        SceneController.Instance.TouchEnabled = false;
        CurLevel.OnStepMade(isSkip);
    }

    public void LoadLevel(int level)
    {
        LevelNum = level;

        // A saved session takes priority over the level file; Storage.Load is given this object
        // with the XML type, and Deserialize(XmlReader) below forwards to LoadLevel(reader).
        if (Storage.FileExists(SESSION_SAVE))
        {
            Storage.Load(this, SESSION_SAVE, Storage.DataType.XML, null, null);
        }
        else
        {
            // e.g. level 1 loads the text asset at Levels/level_1, whose bytes are parsed as XML.
            TextAsset levelXML_text = Resources.Load("Levels/level_" + level) as TextAsset;
            StreamReader levelSR = new StreamReader(new MemoryStream(levelXML_text.bytes));
            using (XmlReader reader = XmlReader.Create(levelSR))
            {
                LoadLevel(reader);
            }
        }

        SceneController.Instance.TouchEnabled = true;
        CurLevel.Field.Appear();
    }

    public void LoadLevel(XmlReader reader)
    {
        // "Level" tag
        bool isTutorial = false;
        reader.ReadToFollowing("Level");
        // Any attribute on Level requires isTutorial to be present as true or false text, because
        // bool.Parse gets the raw attribute value.
        if (reader.HasAttributes)
        {
            isTutorial = bool.Parse(reader.GetAttribute("isTutorial"));
        }

        if (CurLevel != null)
        {
            Destroy(CurLevel.gameObject);
        }

        // A tutorial level is built only for tutorial files during the first session; later
        // sessions play the same file as a normal Level.
        if (isTutorial && GameData.Instance.IsFirstSession)
        {
            CurLevel = new GameObject("TutorialLevel").AddComponent<TutorialLevel>();
        }
        else
        {
            CurLevel = new GameObject("Level").AddComponent<Level>();
        }

        CurLevel.transform.parent = transform;
        CurLevel.Position = Help.ScreenCenter + new Vector3(0.0f, 80.0f, 0.0f);
        CurLevel.Load(reader);
        CurLevel.Load();
    }

    public void GameOver(FailReason reason = FailReason.Other)
    {
        switch (reason)
        {
            case FailReason.TimeOut:
                // Extra time is offered once per level and only with a score above 2, e.g. score 3
                // qualifies while 2 goes straight to the fail path.
                if (!CurLevel.AdVideoWatched && CurLevel.Score > 2)
                {
                    SceneController.Instance.DialogsPool.ShowDialog(StepsOutDialog.CreateDialog((DialogResult res) =>
                        {
                            if (res == DialogResult.Positive)
                            {
                                CurLevel.AdVideoWatched = true;
                                // A positive answer adds SECONDS_PER_VIDEO seconds (20 as set in
                                // Help) to the running level.
                                CurLevel.OnTimeBought(Help.SECONDS_PER_VIDEO, true);
                            }
                            else
                            {
                                GameOver(FailReason.Other);
                            }
                        }));
                }
                else
                {
                    GameOver(FailReason.Other);
                }
                break;
            case FailReason.BackButton:
            case FailReason.Other:
                CurLevel.State = Level.GameState.Fail;

                // Captured before the dialog so the callback still sees this round's score after
                // LoadLevel replaces CurLevel.
                int curScore = CurLevel.Score;
                int best = GameData.Instance.BestScore;
                if (curScore > best)
                {
                    GameData.Instance.BestScore = curScore;
                }

                SceneController.Instance.DialogsPool.ShowDialog(ResultDialog.CreateDialog(curScore, GameData.Instance.BestScore, (DialogResult res) =>
                {
                    // Ads follow only scores of at least 5 when no rewarded video was used; the
                    // counter makes every fifth such game, e.g. the 5th and 10th, show the
                    // cross-promo interstitial instead.
                    if (curScore >= 5 && !CurLevel.AdVideoWatched)
                    {
                        if (++ _adsCounter % 5 == 0)
                        {
                            Help.ShowCrossPromoInterstitial();
                        }
                        else
                        {
                            Help.ShowInterstitial();
                        }
                    }

                    if (res == DialogResult.Cancel || res == DialogResult.Negative)
                    {
                        // This object survives scene loads, so the theme handler is removed before
                        // switching to the start screen.
                        GameData.Instance.ThemeChanged -= ChangeTheme;
                        SceneTranslatorManager.Instance.SwitchScene("StartScreen", new LinearSceneTranslator(LinearSceneTranslator.Type.Right));
                    }
                    else
                    {
                        LoadLevel(LevelNum);
                        Help.ShowBanner();
                    }
                }));
                break;
        }
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }

        set
        {
            base.Color = value;

            if (_background != null)
            {
                _background.Color = value;
            }

            if (CurLevel != null)
            {
                CurLevel.Color = value;
            }
        }
    }

    protected void ChangeTheme()
    {
        // Stopping running actions first keeps an unfinished transition from competing with the
        // new color tween.
        _background.StopAllActions();
        _background.RunAction(new ActionColorTo(Help.GetBkgColor(), Help.ThemeTransitionTime));

        if (CurLevel)
        {
            CurLevel.ChangeTheme();
        }
    }

    public void ShakeIt()
    {
        StartCoroutine(Shake());
    }

    private IEnumerator Shake()
    {
        float elapsed = 0.0f;
        float duration = 0.3f;
        float magnitude = 8.0f;

        Vector3 originalCamPos = Camera.main.transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // The damper stays 1 for the first 75% of the shake, then falls linearly to 0, e.g. at
            // 87.5% 4*0.875-3 is 0.5, so the offset is halved.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // Only x is randomized, in -1..1 scaled by 8 units; y stays 0, so the shake is
            // horizontal.
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = 0.0f;

            x *= magnitude * damper;

            Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }

    #region ISerializable implementation

    public const string SESSION_SAVE = "session";

    /// <summary>
    /// Only XML serialization is supported; the binary methods throw.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        throw new NotSupportedException();
    }

    public void Deserialize(BinaryReader reader)
    {
        throw new NotSupportedException();
    }

    public void Serialize(XmlWriter writer)
    {
        if (CurLevel != null)
        {
            CurLevel.Save(writer);
        }
    }

    public void Deserialize(XmlReader reader)
    {
        LoadLevel(reader);    
    }

    #endregion
}
