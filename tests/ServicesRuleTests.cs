/*
 * Runs inside the one booted game shared by the "game" collection, advancing time only through
 * Engine.Frame and touching through TouchDevice, so each test owns its frames. The tests build
 * their own objects, check positions, logs and printed screens, and then destroy what they made so
 * it does not show up in later screens. The purchase test resets the ads flag it changed because
 * the game is shared with other tests.
 */
using System;
using System.Collections.Generic;
using Alpha;
using TouchScript;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>
/// In-process rules of jobs 16 (the paid purchase), 25 (CarrouselMenu), 26 (KMeshButton) and the
/// Alpha actions (sequencing, easing ends).
/// </summary>
[Collection("game")]
public class ServicesRuleTests
{
    private readonly GameInProcess game;

    public ServicesRuleTests(GameInProcess game)
    {
        this.game = game;
    }

    /// <summary>
    /// Each Engine.Frame advances one frame of 1/30 s, per the timings checked below, so Frames(10)
    /// is a third of a second.
    /// </summary>
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The frame between press and release lets the press register first; the release is handled on
    /// the caller's next frame. Down must find the target, or the test fails here.
    /// </summary>
    private static void Tap(GameObject target)
    {
        Assert.True(TouchDevice.Down(target));
        Engine.Frame();
        TouchDevice.Up();
    }

    [Fact]
    public void PaidRemoveAdsTurnsAdsOffDropsTheButtonAndLowersTheBelt()
    {
        // The same id marks the product as owned in the store and is matched against the store's
        // log line after the purchase.
        string id = uxAssembly.Instance.IAP_RemoveAds.Id;
        uxLib.InAppPurchases.uxIapManager.Instance.MarkOwned(id);
        string inGame = game.Play("wait 1", "tap PlayButton", "wait 2", "show");
        // The shared game may start in the tutorial level, depending on the player data left
        // behind; its popup must be closed before the pause dialog can be reached.
        if (inGame.Contains("TutorialLevel ("))
        {
            // The tutorial's first popup closes on the back key.
            game.Play("back", "wait 1");
        }
        // The belt is at y 228 before the purchase and at 168 after it, which is 60 lower.
        Assert.Contains("figurePanel (320, 228, -10)", inGame);

        // Bought from the pause dialog: the banner goes and the belt moves down.
        string bought = game.Play("tap optionButton", "wait 1", "tap removeAds", "wait 1", "show");
        Assert.Contains("[store] purchase " + id + ": owned", bought);
        Assert.Contains("[ads] banner hidden", bought);
        Assert.Contains("Purchase successful!", bought);
        Assert.Contains("figurePanel (320, 168, -10)", bought);

        // Ok closes the pause dialog too; back on the start screen (pause, quit, then the result's
        // back) the remove-ads button is gone.
        string start = game.Play("tap Ok", "wait 1", "tap optionButton", "wait 1", "tap quitButton#2", "wait 1", "tap quitButton", "wait 2", "show");
        Assert.Contains("PlayButton", start);
        Assert.DoesNotContain("removeAdsBtn", start);
        Assert.DoesNotContain("[ads] shown", start);

        // Ads back on for the other tests of the shared game (GameData is internal to the game).
        var data = typeof(Gameplay).Assembly.GetType("GameData");
        data.GetProperty("AdsDisabled").SetValue(data.GetProperty("Instance").GetValue(null), false);
    }

    [Fact]
    public void CarrouselStepsOnTapsAndSnapsToTheNearestAfterAPan()
    {
        var menu = new GameObject("carrousel").AddComponent<CarrouselMenu>();
        menu.transform.position = new Vector3(320, 568, -30);
        var items = new KSprite[5];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new GameObject("item" + i).AddComponent<KSprite>();
            items[i].Load("Atlases/UI Data/UI", "logo");
        }
        menu.AddChilds(items);
        var changes = new List<string>();
        menu.SelectedChanged += (item, index) => changes.Add(item.name + " " + index);
        Engine.Frame();
        // Five children 100 apart around the first; the last one waits on the left.
        Assert.Equal(-100f, items[4].transform.localPosition.x);

        // Child 0 steps forward and child 1 steps back. From item1, two steps back go to item0 and
        // then wrap around to item4.
        GameObject right = menu.transform.GetChild(0).gameObject, left = menu.transform.GetChild(1).gameObject;
        Tap(right);
        Frames(10);
        Assert.Same(items[1], menu.Selected);
        Assert.Equal(0f, items[1].transform.localPosition.x, 3);
        Tap(left);
        Frames(10);
        Tap(left);
        Frames(10);
        Assert.Same(items[4], menu.Selected);
        Assert.Equal(0f, items[4].transform.localPosition.x, 3);
        Assert.Equal(new[] { "item1 1", "item0 0", "item4 4" }, changes);

        // A pan of 60 to the left, let go: it glides on and snaps back to the nearest child.
        Assert.True(TouchDevice.Down(menu.gameObject));
        // Six moves of 12 units, from x 319 to 259, make a 60-unit pan. The 60 frames afterwards
        // let the glide and the snap finish.
        for (int step = 0; step <= 5; step++)
        {
            TouchDevice.MoveTo(new Vector3(320 - 12 * step - 1, 568, 0));
            Engine.Frame();
        }
        TouchDevice.Up();
        Frames(60);
        Assert.Same(items[0], menu.Selected);
        Assert.Equal(0f, items[0].transform.localPosition.x, 3);
        Assert.Equal("item0 0", changes[changes.Count - 1]);

        // A snap whose last step would pass the centre lands on it; a time of 0 lands at once.
        menu.SnapTo(1, 0.25f);
        Frames(15);
        Assert.Equal(0f, items[1].transform.localPosition.x, 3);
        menu.SnapTo(3, 0f);
        Engine.Frame();
        Assert.Equal(0f, items[3].transform.localPosition.x, 3);

        UnityEngine.Object.Destroy(menu.gameObject);
        Engine.Frame();
    }

    [Fact]
    public void KMeshButtonIsColouredAndPlaysTheUiClick()
    {
        // SFX must be unmuted for the click to appear as playing audio in the printed screen.
        SoundManager.Instance.MuteSfx = false;
        var button = new GameObject("meshButton").AddComponent<KMeshButton>();
        button.Load(new Vector2(200, 80), new Color(1f, 0f, 0f));
        button.transform.position = new Vector3(320, 300, -30);
        int pressed = 0;
        button.OnPressed += (sender, e) => pressed++;
        Engine.Frame();
        Tap(button.gameObject);
        string screen = game.Play("show");
        Assert.Equal(1, pressed);
        Assert.Contains("meshButton (320, 300, -30) layer 0: mesh 200x80 color(1.00, 0.00, 0.00, 1.00)", screen);
        Assert.Contains("SoundManager (0, 0, 0) layer 0: audio ui_button playing", screen);

        UnityEngine.Object.Destroy(button.gameObject);
        Engine.Frame();
    }

    [Fact]
    public void ActionsRunInSequenceSideBySideAfterDelaysAndForever()
    {
        var target = new GameObject("actionTarget").AddComponent<KGUI>();
        var log = new List<string>();
        // The callbacks read frame when they run, so each log entry records the frame on which its
        // step finished.
        int frame = 0;
        var sequence = new ActionSequence(
            new ActionPositionTo(new Vector3(30, 0, 0), 0.1f),
            new ActionCallFunc(t => log.Add(frame + ": moved to " + t.Position.x)),
            new ActionDelay(0.1f),
            new ActionUnion(new ActionPositionTo(new Vector3(30, 60, 0), 0.2f), new ActionScaleTo(2f, 0.1f, Axes.All)),
            new ActionCallFunc(t => log.Add(frame + ": at " + t.Position.y + " scaled " + t.Scale.x)));
        int repeats = 0;
        // A delay of 0.1 s is 3 frames, so 30 frames give 10 calls. The repeat runs beside the
        // sequence on the same target.
        var repeat = new ActionRepeatForever(new ActionSequence(new ActionDelay(0.1f), new ActionCallFunc(t => repeats++)));
        target.RunAction(sequence);
        target.RunAction(repeat);
        for (frame = 1; frame <= 30; frame++)
        {
            Engine.Frame();
            // The sequence takes 0.1 + 0.1 + 0.2 = 0.4 s, which is 12 frames. It must not be done
            // a frame early, and it must stay done afterwards.
            Assert.Equal(frame >= 12, sequence.IsDone);
        }
        // 1/30 s frames: the move ends on frame 3, the delay on 6, the union with its longer move on 12.
        Assert.Equal(new[] { "3: moved to 30", "12: at 60 scaled 2" }, log);
        Assert.Equal(10, repeats);
        Assert.False(repeat.IsDone);

        // The repeat never finishes on its own; destroying its target is what stops it.
        UnityEngine.Object.Destroy(target.gameObject);
        Engine.Frame();
        Assert.True(repeat.IsStopped);
    }

    [Fact]
    public void EveryEaseLandsExactlyOnItsEndValue()
    {
        // Each factory wraps the same 0.5 s move, which is 15 frames. Exact equality at the end
        // checks that the last frame sets the end value rather than an eased value close to it.
        var eases = new Func<Alpha.Action, Alpha.Action>[]
        {
            a => new ActionEaseElasticOut(a, 0.3f), a => new ActionEaseExponentialIn(a), a => new ActionEaseExponentialOut(a),
            a => new ActionEaseExponentialInOut(a), a => new ActionEaseBackIn(a), a => new ActionEaseBackOut(a),
        };
        var to = new Vector3(123.5f, -56.25f, 8f);
        foreach (var ease in eases)
        {
            var target = new GameObject("eased").AddComponent<KGUI>();
            target.Position = new Vector3(10, 20, 0);
            var action = ease(new ActionPositionTo(to, 0.5f));
            target.RunAction(action);
            Frames(7);
            // After 7 of 15 frames the move must still be under way, so an ease that jumped
            // straight to the end would fail here.
            Assert.NotEqual(to.x, target.Position.x);
            Frames(8);
            Assert.True(action.IsDone, action.GetType().Name);
            Assert.Equal(to.x, target.Position.x);
            Assert.Equal(to.y, target.Position.y);
            Assert.Equal(to.z, target.Position.z);
            // Each target is destroyed inside the loop; the final frame then clears them all.
            UnityEngine.Object.Destroy(target.gameObject);
        }
        Engine.Frame();
    }
}
