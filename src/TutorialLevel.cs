/*
 * Runs a scripted tutorial on top of a normal level. Load(XmlReader) lets the base read the level,
 * then turns the remaining XML elements into a queue of actions; Load adds 10 seconds and starts
 * the script with NextAction. Lock and unlock steps call NextAction themselves, while other steps
 * wait for the player. A popup advances from its dialog callback, a hand pointer from a tap or a
 * figure placement, and a WaitForStep from OnStepMade once the move count matches. When the queue
 * is empty every lock is released.
 */
using UnityEngine;
using System.Collections;
using Alpha;
using System.Xml;
using TouchScript.Gestures;
using System;
using System.Collections.Generic;

/// <summary>
/// Управляет туториал-уровнем. Должен уметь создавать руку, подсказывающую действия игроку, окна с текстом, локать панель игрока,
/// а также задавать порядок совершения игроком действий
/// </summary>
internal class TutorialLevel : Level
{
    private Queue<System.Action> _actionQueue;

    private HandPointer _handPointer;

    private static Color[] TutorColors = new[] {
        Palette.TutorBlue,
        Palette.TutorGreen,
        Palette.TutorViolet,
        Palette.TutorPink
    };

    private static int CurColorInd = 0;

    /// <summary>
    /// Colors cycle in a fixed order through a static index shared by all instances: the first call
    /// gives blue, the fourth pink and the fifth blue again.
    /// </summary>
    public static Color GetTutorColor()
    {
        if (CurColorInd >= TutorColors.Length)
            CurColorInd = 0;
        return TutorColors[CurColorInd++];
    }


    /// <summary>
    /// The move count that releases the next action. -1 never matches, since the count starts at 0
    /// and only grows.
    /// </summary>
    int _expectedStep = -1;


    public TutorialLevel()
    {

    }

    public override void Load(XmlReader reader)
    {
        // The queue is created first because the Lock and Unlock parsers below enqueue into it.
        _actionQueue = new Queue<System.Action>();

        base.Load(reader);
        // Reading resumes where the base stopped, at the Tutorial element, and continues to the
        // end of the document.
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.Name)
                {
                    case "Lock":
                        Lock(reader);
                        break;
                    case "Popup":

                        // Attributes are read into locals at parse time, so each queued delegate
                        // keeps its own values.
                        string title = reader.GetAttribute("title");
                        string text = reader.GetAttribute("text");
                        _actionQueue.Enqueue(delegate
                        {
                            SceneController.Instance.DialogsPool.ShowDialog(
                                TutorialDialog.CreateDialog(GetTutorColor(), title, text,
                                                  delegate
                                                  {
                                                      NextAction();
                                                  }));
                        });
                        break;
                    case "Handpointer":
                        string start = reader.GetAttribute("start");
                        string end = reader.GetAttribute("end");
                        _actionQueue.Enqueue(delegate
                                                 {
                                                     CreateHandpointer(start, end);
                                                 });
                        break;
                    case "Unlock":
                        Unlock(reader);
                        break;
                    case "PredefinedStack":
                        // Predefined stacks are read at once, not queued.
                        FigureStack.ReadPredefinedStack(reader);
                        break;
                    case "WaitForStep":
                        // WaitForStep only records the awaited count. The script halts until
                        // OnStepMade sees it, so step="2" resumes after the second move.
                        int step = int.Parse(reader.GetAttribute("step"));
                        _actionQueue.Enqueue(delegate
                                                 {
                                                     _expectedStep = step;
                                                 });
                        break;
                }
            }
        }
    }

    public override void Load()
    {
        // The extra 10 seconds are added before base.Load so the limit label is built with them.
        MaxSeconds += 10;
        base.Load();
        NextAction();
    }


    public override void OnStepMade(bool isSkip)
    {
        // The base runs first so _steps already includes this move when compared.
        base.OnStepMade(isSkip);
        if (_expectedStep == _steps)
        {
            NextAction();
        }

    }


    protected void NextAction()
    {
        // The pointer from the previous action is destroyed so pointers from finished steps do not
        // stay.
        if (_handPointer != null)
        {
            Destroy(_handPointer.gameObject);
        }
        // An empty queue ends the script by unlocking moves, rotation and the field.
        if (_actionQueue.Count == 0)
        {
            UnlockAll();
            return;
        }
        System.Action action = _actionQueue.Dequeue();
        action();
    }

    protected void UnlockAll()
    {
        FigureStack.LockFiguresMove(false);
        FigureStack.LockFiguresRotate(false);
        Field.Lock(false);
    }

    protected void CreateHandpointer(string strtKey, string endKey)
    {
        Vector3 start;
        Vector3 end;

        // Equal keys mean a tap: the pointer gets an end point 30 units above the target, and the
        // script advances on the target's tap. When the target has no TapGesture, the level's own
        // gesture is used instead. Different keys mean a swipe between the two positions.
        if (strtKey == endKey)
        {
            var target = GetPointerTarget(strtKey);
            var tapGesture = target.GetComponent<TapGesture>();
            if (tapGesture == null)
            {
                tapGesture = gameObject.GetComponent<TapGesture>();

            }
            tapGesture.Tapped += Target_Tapped;
            // Positions are converted into the level's local space because the pointer is parented
            // to the level.
            start = transform.InverseTransformPoint(target.transform.position);
            end = start + new Vector3(0, 30, 0);
            _handPointer = HandPointer.CreatePointer(start, end);
            _handPointer.transform.position = start;
            _handPointer.transform.parent = transform;

            _handPointer.RunTap(0.8f, 0.9f, 0.1f);
        }
        else
        {
            start = GetHandPointPosition(strtKey);
            end = GetHandPointPosition(endKey);
            _handPointer = HandPointer.CreatePointer(start, end);
            _handPointer.transform.position = start;
            _handPointer.transform.parent = transform;
            _handPointer.RunSwipe(0.8f, 0.9f, 0.1f);
        }

    }

    void Target_Tapped(object sender, EventArgs e)
    {
        // After advancing, the handler is taken off the TapGesture found on the gesture's
        // SendMessageTarget.
        NextAction();
        var target = (sender as TapGesture).SendMessageTarget;
        if (target)
        {
            var tapGesture = target.GetComponent<TapGesture>();
            if (tapGesture != null)
            {
                tapGesture.Tapped -= Target_Tapped;
            }
        }


    }

    protected GameObject GetPointerTarget(string key)
    {
        // Keys have the forms Figure_<index>, Field_<row>_<col> and Skip, so Field_3_5 selects the
        // cell at row 3, column 5. Any other prefix returns null.
        var parts = key.Split('_');
        switch (parts[0])
        {
            case "Figure":
                int figInd = int.Parse(parts[1]);
                var figure = FigureStack.GetFigure(figInd);
                // Placing this figure also advances the script. A handler left by an earlier pointer
                // at the figure is taken off first, so a placement advances it once.
                figure.Placed -= new System.Action(NextAction);
                figure.Placed += new System.Action(NextAction);

                return FigureStack.GetFigure(figInd).gameObject;
            case "Field":
                int row = int.Parse(parts[1]);
                int col = int.Parse(parts[2]);
                var cell = Field[row, col];
                return cell.gameObject;
            case "Skip":
                return Gameplay.Instance.CurLevel.FigureStack.SkipButton.gameObject;
        }
        return null;
    }

    protected Vector3 GetHandPointPosition(string key)
    {
        // Takes the same keys as GetPointerTarget except Skip, which falls through to
        // Vector3.zero. Figure keys also hook the figure's Placed event in the same way.
        var parts = key.Split('_');
        switch (parts[0])
        {
            case "Figure":
                int figInd = int.Parse(parts[1]);
                var figure = FigureStack.GetFigure(figInd);
                figure.Placed -= new System.Action(NextAction);
                figure.Placed += new System.Action(NextAction);

                return FigureStack.GetFigurePosition(figInd);
            case "Field":
                int row = int.Parse(parts[1]);
                int col = int.Parse(parts[2]);
                var cell = Field[row, col];
                return this.transform.InverseTransformPoint(cell.transform.position);
        }
        return Vector3.zero;
    }

    protected void Lock(XmlReader reader)
    {
        // Rotate, move and Skip locks are queued and continue straight on. A Field lock is applied
        // at once while parsing, and other targets are ignored.
        var target = reader.GetAttribute("target");
        if (target == "Figure_Rotate")
        {
            _actionQueue.Enqueue(delegate
                                     {
                                         FigureStack.LockFiguresRotate(true);
                                         NextAction();
                                     });
            return;
        }

        if (target == "Figure_Move")
        {
            _actionQueue.Enqueue(delegate
            {
                FigureStack.LockFiguresMove(true);
                NextAction();
            });
            return;
        }
        if (target == "Skip")
        {
            _actionQueue.Enqueue(delegate
            {
                Gameplay.Instance.CurLevel.FigureStack.LockSkipButton(true);
                NextAction();
            });
            return;
        }
        if (target == "Field")
        {
            Field.Lock(true);
        }
    }

    protected void Unlock(XmlReader reader)
    {
        var target = reader.GetAttribute("target");
        if (target == "Field")
        {
            // An attribute besides target selects one item: target="Field" row="2" col="3" unlocks
            // only that cell, while a bare target="Field" unlocks the whole field.
            if (reader.AttributeCount > 1)
            {
                int row = int.Parse(reader.GetAttribute("row"));
                int col = int.Parse(reader.GetAttribute("col"));
                _actionQueue.Enqueue(delegate
                                         {
                                             Field.Unlock(row, col);
                                             NextAction();
                                         });
            }
            else
            {
                _actionQueue.Enqueue(delegate
                                         {
                                             Field.Lock(false);
                                             NextAction();
                                         });
            }
        }
        else if (target == "Figure_Move")
        {
            // Likewise an extra ind attribute unlocks moving only for the figure at that index.
            if (reader.AttributeCount > 1)
            {
                int ind = int.Parse(reader.GetAttribute("ind"));
                _actionQueue.Enqueue(delegate
                                         {
                                             FigureStack.LockFiguresMove(false, ind);
                                             NextAction();
                                         });
            }
            else
            {
                _actionQueue.Enqueue(delegate
                                         {
                                             FigureStack.LockFiguresMove(false);
                                             NextAction();
                                         });
            }
        }
        else if (target == "Figure_Rotate")
        {
            if (reader.AttributeCount > 1)
            {
                int ind = int.Parse(reader.GetAttribute("ind"));
                _actionQueue.Enqueue(delegate
                                         {
                                             FigureStack.LockFiguresRotate(false, ind);
                                             NextAction();
                                         });
            }
            else
            {
                _actionQueue.Enqueue(delegate
                                         {
                                             FigureStack.LockFiguresRotate(false);
                                             NextAction();
                                         });
            }
        }
        else if (target == "Skip")
        {
            _actionQueue.Enqueue(delegate
            {
                Gameplay.Instance.CurLevel.FigureStack.LockSkipButton(false);
                NextAction();
            });
            return;
        }
    }

}
