/*
 * Runs one game level. Awake builds the field, figure panel, hexagon counter and motivation
 * widget, Load(XmlReader) and Save move the level state to and from XML, and Load builds the top
 * panel with the limit label and buttons. Each move enters through OnStepMade, which starts the
 * clock on the first move, lets the field and hexagon counter react, and ends the game when the
 * board is full or the limit runs out. Load(XmlReader) has to come before Load, which reads
 * MaxSeconds and the score and creates the label that UpdateTimer, OnStepMade, OnTimeBought and
 * ChangeTheme use.
 */
using System.Xml;
using UnityEngine;
using System.Collections;
using Alpha;


public class Level : UnityObject, IBackCatcher
{
    public FigurePanel FigureStack;
    public Field Field;
    /// <summary>
    /// Seconds left: UpdateTimer lowers it, OnTimeBought raises it, and a non-zero value at Load
    /// marks a time level.
    /// </summary>
    public int MaxSeconds;
    private bool _isTimeLevel = false;

    public enum GameState
    {
        Game,
        Win,
        Fail
    }

    public bool AdVideoWatched;

    public GameState State;

    public int Score
    {
        get { return _hexagonManager.Score; }
    }

    private StepLabel _limitLabel;

    private KSpriteButton _optionButton;
     
    private KSpriteButton _helpButton;

    private HexagonManager _hexagonManager;

    private MotivationWidget _motivateWidget;

    protected int _steps;

    private Coroutine _timer;



    protected void Awake()
    {
        if (Field == null)
        {
            Field = new GameObject("Field").AddComponent<Field>();
            Field.transform.parent = transform;
            Field.Position = new Vector3(0, 0, -1f);
        }
        if (FigureStack == null)
        {
            FigureStack = new GameObject("figurePanel").AddComponent<FigurePanel>();
            FigureStack.transform.parent = transform;
            FigureStack.Position = new Vector3(0, -450f, -10f);
            // The panel is lifted when an ad banner appears. The handler unsubscribes itself, and
            // OnDestroy removes it again in case no banner came.
            uxLib.Ads.uxAppodeal.Instance.BannerShown += LiftFigurePanel;
            FigureStack.Size = new Vector2(Help.ScreenSize.x, 125);
        }
        _hexagonManager = new GameObject("hexManager").AddComponent<HexagonManager>();
        _hexagonManager.transform.parent = transform;
        _hexagonManager.Position = new Vector3(
                -Help.TargetScreenSize.x / 2f + _hexagonManager.Size.x / 2f + 10f,
                Help.TargetScreenSize.y / 2f - _hexagonManager.Size.y * 1.5f, -1.1f);

        _motivateWidget = new GameObject("motivate").AddComponent<MotivationWidget>();
        _motivateWidget.transform.parent = transform;
        _motivateWidget.Position = new Vector3(-Help.TargetScreenSize.x / 2f + 65, Help.TargetScreenSize.y / 2f - 260, -1.1f);
        BackButtonHelper.Instance.Add(this);
    }

    private void LiftFigurePanel()
    {
        FigureStack.Position = new Vector3(0, -420, -10);
        uxLib.Ads.uxAppodeal.Instance.BannerShown -= LiftFigurePanel;
    }

    public void PutDownFigurePanel()
    {
        FigureStack.Position = new Vector3(0, -480, -10);
    }

    public virtual void Load(XmlReader reader)
    {
        // Reading first moves onto the first node and stops at EOF or at a Tutorial element,
        // leaving the reader there for TutorialLevel to continue.
        reader.Read();
        while (!reader.EOF && reader.Name != "Tutorial")
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == "MaxSeconds")
                {
                    // ReadElementContentAsInt consumes the whole element and leaves the reader on
                    // the next node, so this branch needs no extra Read.
                    MaxSeconds = reader.ReadElementContentAsInt();

                }
                else if (reader.Name == "SecondsPerHex")
                {
                    // The per-hexagon and per-skip values are stored as shared settings in Help,
                    // not on the level.
                    Help.SECONDS_PER_HEX = reader.ReadElementContentAsInt();
                }
                else if (reader.Name == "SecondsPerSkip")
                {
                    Help.SECONDS_PER_SKIP = reader.ReadElementContentAsInt();
                }
                else if (reader.Name == "Score")
                {
                    _hexagonManager.Score = reader.ReadElementContentAsInt();
                }
                else if (reader.Name == "AdVideoWatched")
                {
                    AdVideoWatched = reader.ReadElementContentAsBoolean();
                }
                else if (reader.Name == "FigureStack")
                {
                    // The panel and field read their own subtrees, and the Read after each moves
                    // one node past where they leave the reader.
                    FigureStack.Load(reader);
                    reader.Read();
                }
                else if (reader.Name == "Field")
                {
                    Field.Load(reader, this);
                    reader.Read();
                }
                else
                {
                    // Unrecognised elements are entered node by node, so their child elements are
                    // also matched against the names above.
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
            }
        }
    }

    public virtual void Save(XmlWriter writer)
    {
        writer.WriteStartDocument();
        writer.WriteStartElement("Level");

        writer.WriteStartElement("MaxSeconds");
        writer.WriteValue(MaxSeconds);
        writer.WriteEndElement();

        writer.WriteStartElement("SecondsPerHex");
        writer.WriteValue(Help.SECONDS_PER_HEX);
        writer.WriteEndElement();

        writer.WriteStartElement("SecondsPerSkip");
        writer.WriteValue(Help.SECONDS_PER_SKIP);
        writer.WriteEndElement();

        writer.WriteStartElement("Score");
        writer.WriteValue(Score);
        writer.WriteEndElement();

        writer.WriteStartElement("AdVideoWatched");
        writer.WriteValue(AdVideoWatched);
        writer.WriteEndElement();

        FigureStack.Save(writer);
        Field.Save(writer);

        writer.WriteEndElement();
        writer.WriteEndDocument();
    }


    public virtual void Load()
    {
        FigureStack.Load();
        LoadUpperPanel();
        Help.IsPaused = false;
        // A non-zero MaxSeconds makes this a time level, so moves stop counting against the limit
        // label.
        if (MaxSeconds != 0)
        {
            _isTimeLevel = true;
            
        }
        // When MaxSeconds is zero or less here, the label's used count already reaches its maximum
        // and the level ends at once with TimeOut.
        if (_limitLabel.IsExpired())
        {
            Gameplay.Instance.GameOver(FailReason.TimeOut);
        }

    }

    protected IEnumerator Timer()
    {
        // Ticks once a second while time remains. Paused seconds are skipped but the loop keeps
        // waiting, and it ends once MaxSeconds reaches zero.
        while (MaxSeconds > 0)
        {
            yield return new WaitForSeconds(1f);
            if (Help.IsPaused) continue;
            UpdateTimer(1);
        }
    }

    protected void UpdateTimer(int val)
    {
        // The label counts used units up while MaxSeconds counts down, so both give the same
        // remainder: loaded with 60, ten ticks leave MaxSeconds at 50 and the label showing 50. A
        // negative value gives time back to both.
        _limitLabel.AddStep(val);
        MaxSeconds -= val;
        // The State check keeps a level that already won or failed from being ended again.
        if (MaxSeconds <= 0 && State == GameState.Game)
        {
            Gameplay.Instance.GameOver(FailReason.TimeOut);
        }
    }

    protected void LoadUpperPanel()
    {
        _limitLabel = new GameObject("stepLabel").AddComponent<StepLabel>();
        _limitLabel.Load(MaxSeconds);
        _limitLabel.transform.parent = transform;
        _limitLabel.Position = new Vector3(
                0, _hexagonManager.Position.y, -1);

        _optionButton = new GameObject("optionButton").AddComponent<KSpriteButton>();
        _optionButton.NormalSpritePath = "gameplay_option_btn";
        _optionButton.CollectionPath = "Atlases/UI Data/UI";
        _optionButton.Load();
        _optionButton.transform.parent = transform;
        _optionButton.Position = new Vector3(Help.TargetScreenSize.x / 2f - 45f, _hexagonManager.Position.y, -13.1f);
        _optionButton.OnPressed += delegate
        {
            SceneController.Instance.DialogsPool.ShowDialog(
            OptionDialog.CreateDialog(false, delegate(DialogResult res)
            {
                // Choosing the negative option stops the clock before ending the game with
                // BackButton.
                if (res == DialogResult.Negative)
                {
                    if (_timer != null)
                    {
                        StopCoroutine(_timer);
                    }
                    Gameplay.Instance.GameOver(FailReason.BackButton);
                }
            }));
        };

        _helpButton = new GameObject("helpButton").AddComponent<KSpriteButton>();
        _helpButton.NormalSpritePath = "question_mark";
        _helpButton.CollectionPath = "Atlases/UI Data/UI";
        _helpButton.Load();
        _helpButton.transform.parent = transform;
        _helpButton.Position = new Vector3(_optionButton.Position.x, _optionButton.Position.y - _helpButton.Size.y - 60, -13.1f);
        _helpButton.OnPressed += delegate
        {
            SceneController.Instance.DialogsPool.ShowDialog(HelpDialog.CreateDialog());
        };

        _motivateWidget.UpdateScore(_hexagonManager.Score);
    }




    public virtual void OnStepMade(bool isSkip)
    {
        // The clock starts with the first move, so time does not run before the player acts.
        if (_steps == 0)
        {
            _timer = StartCoroutine(Timer());
        }
        _steps++;
        Field.OnStepMade();
        // Hexagons are removed before the free-cell test below, so a move that completes a hexagon
        // can clear space instead of ending the game.
        _hexagonManager.Check();

        SceneController.Instance.TouchEnabled = true;
        if (!Field.HasFreeCells())
        {
            Gameplay.Instance.GameOver(FailReason.Other);
        }
        if (isSkip)
        {
            FigureStack.CrumbleFigures(1);
        }
        FigureStack.OnStepMade();

        if (!_isTimeLevel)
        {
            _limitLabel.AddStep(1);
            if (_limitLabel.IsExpired() && State == GameState.Game)
            {
                Gameplay.Instance.GameOver(FailReason.TimeOut);
            }
        }
        else
        {
            if (isSkip)
            {
                // On a time level a skip calls UpdateTimer with a negative value. With
                // SECONDS_PER_SKIP of 5, MaxSeconds and the label both gain 5, and the panel shows
                // +5.
                UpdateTimer(-Help.SECONDS_PER_SKIP);
                _limitLabel.AddStepAnimation(Help.SECONDS_PER_SKIP);
            }
        }
    }


    public void OnTimeBought(int secondsCount, bool startTimer = false)
    {
        MaxSeconds += secondsCount;
        _limitLabel.AddMaxSteps(secondsCount);
        // Buying time puts the level back into the Game state, and startTimer begins a new Timer
        // coroutine.
        State = GameState.Game;
        if (startTimer)
        {
            _timer = StartCoroutine(Timer());
        }
    }

    public void ChangeTheme()
    {
        _limitLabel.ChangeTheme();
        _hexagonManager.ChangeTheme();
        Field.ChangeTheme();
        FigureStack.ChangeTheme();
        _motivateWidget.ChangeTheme();
    }

    protected override void OnDestroy()
    {
        BackButtonHelper.Instance.Free(this);
        uxLib.Ads.uxAppodeal.Instance.BannerShown -= LiftFigurePanel;
        base.OnDestroy();
    }

    public System.Action OnBackButtonPressed
    {
        get
        {
            // The device back button presses the option button, so it opens the same dialog.
            // LoadUpperPanel must have run first.
            return _optionButton.InvokePress;
        }
    }

    public void ColorBlinedSwitched()
    {
        bool hatchesEnabled = GameData.Instance.ColorBlindEnabled;
        Field.ColorBlinedSwitched(hatchesEnabled);
        FigureStack.ColorBlinedSwitched(hatchesEnabled);
    }


    public void OnScoreChanged()
    {
        _motivateWidget.UpdateScore(_hexagonManager.Score);
    }

    public void FBLoggedIn()
    {
        _motivateWidget.FBLoggedIn();
    }
}
