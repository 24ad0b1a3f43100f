/*
 * Checks game rules through the GameTest harness: each test builds objects inside Player.Build,
 * moves time with Player.Frame or Player.Run, then asserts on active state, positions, sprites or
 * audio sources. The lock tests share the LockModel singleton and PlayerPrefs, whose keys join the
 * menu prefix, the lock id and the item index; RulesLock builds the overlay they check. The widget
 * and view tests first register prefab setups with Kit.RegisterView or Player.RegisterPrefab.
 * Every test ends with Clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules the jobs rest on: content locks (J17), the widget stack and views (J3), sprites loaded from
/// StreamingAssets, audio channels, frame animations and the list animations' loops.
/// </summary>
public class RulesTests : GameTest
{
    // A lock overlay as the menus and make views hold it, not yet keyed (isLocked(index) keys it as the menus do).
    static LockedObj RulesLock(Transform parent, string id, LockModel.UnlockContent content, LockModel.UnLockTime time)
    {
        var locked = Kit.Wire(Kit.Node<LockedObj>("lock_" + id, parent));
        locked.gameObject.AddComponent<Button>();
        // Every lock built here uses the video unlock type, matching the UnLockVideo saves the
        // keyed and timed tests make.
        Player.SetField(locked, "unlockType", LockModel.UnLockType.UnLockVideo);
        Player.SetField(locked, "unlockContent", content);
        Player.SetField(locked, "unlockTime", time);
        // The id is the middle of the save key: with LockedID "CookieMakeView_Step3", id "pen" and
        // index 2 the key is "CookieMakeView_Step3pen2".
        Player.SetField(locked, "lockedId", id);
        return locked;
    }

    /// <summary>
    /// Fails the test if any line Player captured from the log starts with "Exception", so errors
    /// logged inside engine callbacks still count.
    /// </summary>
    static void Clean()
    {
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AnEvenItemIsLockedUnderItsMenusKeyUntilSavedThereAndAnOddOrUnkeyedOneNever()
    {
        var locks = new List<LockedObj>();
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            for (int i = 0; i < 5; i++)
            {
                // Four locks share the id "pen", so only their index and the menu prefix tell them
                // apart; the fifth gets an empty id.
                locks.Add(RulesLock(canvas, i == 4 ? "" : "pen", LockModel.UnlockContent.UnlockDecoration, LockModel.UnLockTime.UnLockOnce));
            }
        });
        Player.Frame();
        var model = Singleton<LockModel>.Instance;
        // The prefix is set after the build; isLocked combines it with the lock's id and the index
        // it is given.
        model.LockedID = "CookieMakeView_Step3";
        // Index 1 is odd, so the test expects its overlay hidden with nothing saved, while even
        // index 2 stays shown.
        locks[0].isLocked(1);
        locks[1].isLocked(2);
        Assert.False(locks[0].gameObject.activeSelf);
        Assert.True(locks[1].gameObject.activeSelf);

        // A video watched for item 2 of this menu saves under prefix + id + index; the menu opened again reads it.
        model.SaveToolUnlock(LockModel.UnLockType.UnLockVideo, LockModel.UnLockTime.UnLockOnce, "CookieMakeView_Step3pen2");
        // Same key as the save above, so this overlay hides.
        locks[2].isLocked(2);
        Assert.False(locks[2].gameObject.activeSelf);
        // Under this prefix the key becomes "CakeMakeView_Step15_pen2", which was never saved, so
        // the overlay stays shown.
        model.LockedID = "CakeMakeView_Step15_";
        locks[3].isLocked(2);
        Assert.True(locks[3].gameObject.activeSelf);

        // A lock with no id (never keyed) is open.
        locks[4].SetLockStatus();
        // SetLockStatus with no isLocked call first: the empty-id lock is expected to hide.
        Assert.False(locks[4].gameObject.activeSelf);
        Clean();
    }

    [Fact]
    public void ATimedUnlockHoldsFor1440MinutesFromItsStampThenLocksAgain()
    {
        LockedObj locked = null;
        Player.Build(() => locked = RulesLock(Kit.Canvas(), "taco", LockModel.UnlockContent.UnlockFood, LockModel.UnLockTime.UnLockInTime));
        Player.Frame();
        // Index 0 keys this lock as "taco0"; nothing is saved yet, so it shows.
        locked.isLocked(0);
        Assert.True(locked.gameObject.activeSelf);

        Singleton<LockModel>.Instance.SaveToolUnlock(LockModel.UnLockType.UnLockVideo, LockModel.UnLockTime.UnLockInTime, "taco0");
        locked.SetLockStatus();
        Assert.False(locked.gameObject.activeSelf);

        // Saved 1438 minutes ago (as SaveToolUnlock stamps it): still open; 1441 minutes ago: locked.
        int now = (int)((DateTime.Now.Ticks * 1e-7) / 60);
        // The stamp is in whole minutes: ticks times 1e-7 gives seconds, divided by 60 and
        // truncated. 1438 minutes back lies inside the 1440-minute window.
        PlayerPrefs.SetInt("taco0", now - 1438);
        locked.SetLockStatus();
        Assert.False(locked.gameObject.activeSelf);
        // 1441 minutes back is past the window, so the lock shows again; the exact 1440 boundary
        // is left unchecked.
        PlayerPrefs.SetInt("taco0", now - 1441);
        locked.SetLockStatus();
        Assert.True(locked.gameObject.activeSelf);
        Clean();
    }

    /// <summary>
    /// Expected results per pack: "decoration" opens only the decoration lock, "all" opens both,
    /// "ads" opens neither.
    /// </summary>
    [Theory]
    [InlineData("decoration", true, false)]
    [InlineData("all", false, false)]
    [InlineData("ads", true, true)]
    public void ABoughtPackOpensTheLocksOfItsContentNowAndAfterARestart(string pack, bool foodLocked, bool decorationLocked)
    {
        LockedObj food = null, decoration = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            Kit.Node<Purchases>("purchases", canvas);
            food = RulesLock(canvas, "dish", LockModel.UnlockContent.UnlockFood, LockModel.UnLockTime.UnLockOnce);
            decoration = RulesLock(canvas, "sprinkle", LockModel.UnlockContent.UnlockDecoration, LockModel.UnLockTime.UnLockOnce);
        });
        Player.Frame();
        food.isLocked(0);
        decoration.isLocked(0);
        string id = pack == "decoration" ? AppConfigs.Iapid_decoration : pack == "all" ? AppConfigs.Iapid_unlockall : AppConfigs.Iapid_ads;

        // Raised as the store plugin would report it; the overlays are expected to change in the
        // same call, with no frame in between.
        PluginManager.Instance.RaisePurchaseSuccess(id);
        Assert.Equal(foodLocked, food.gameObject.activeSelf);
        Assert.Equal(decorationLocked, decoration.gameObject.activeSelf);

        // A fresh LockModel that runs Init has only saved state to go on, so it stands in for a
        // restart; it is asked with the IAP type and the keys id plus index 0.
        var restarted = new LockModel();
        restarted.Init();
        var iap = LockModel.UnLockType.UnLockIap;
        Assert.Equal(foodLocked, restarted.Islocked(LockModel.UnlockContent.UnlockFood, iap, LockModel.UnLockTime.UnLockOnce, "dish0"));
        Assert.Equal(decorationLocked, restarted.Islocked(LockModel.UnlockContent.UnlockDecoration, iap, LockModel.UnLockTime.UnLockOnce, "sprinkle0"));
        Clean();
    }

    [Fact]
    public void TheStoreOpenedOverTheMiniStoreClosesItAndClosingTheStoreBringsItBack()
    {
        Kit.RegisterView<MiniStoreWidget>(w =>
        {
            // Scale-in on open and destroy on close, so a closed mini store turns Unity-null.
            w.widgetAnimation = WidgetAnimation.Scale;
            w.widgetCloseMode = WidgetCloseMode.DestroyGameObject;
        });
        Kit.RegisterView<StoreWidget>(w =>
        {
            w.widgetAnimation = WidgetAnimation.Position;
            // The store slides from y -1080 to 0 in 0.3 s, so its position shows how far it has
            // opened.
            var slide = w.gameObject.AddComponent<PositionAnimation>();
            slide.isAutoPlay = true;
            slide.DurationTime = 0.3f;
            slide.positionList = new List<Vector3> { new Vector3(0, -1080, 0), Vector3.zero };
        });
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            ViewManager.Instance.CurrentView = Kit.Node<BaseView>("CornMakeView", canvas, 0, 0, 1920, 1080);
        });
        // As a locked dish opens it: a widget below would be kept.
        var mini = WidgetManager.OpenWidget<MiniStoreWidget>(null, false);
        // 0.5 s is more than the scale animation needs, so the mini store is at full size.
        Player.Run(0.5f);
        Assert.Equal(Vector3.one, mini.transform.localScale);

        Assert.True(Player.Click(Kit.Get<Button>(mini, "_shopButton")));
        var store = WidgetManager.GetWidget<StoreWidget>();
        Player.Frame();
        // One frame after the click the store is still near its start of -1080.
        Assert.True(store.transform.localPosition.y < -500);
        Player.Run(1);
        // Opening the store destroyed the mini store, and the slide has ended at zero.
        Assert.False(mini);
        Assert.Equal(Vector3.zero, store.transform.localPosition);

        // Back from the store: it hides (the default mode) and a mini store is loaded again.
        Assert.True(Player.Click(store.btnClose));
        Player.Run(1);
        // The store is hidden rather than destroyed, yet a new mini store was loaded in its place.
        Assert.True(store);
        Assert.False(store.gameObject.activeSelf);
        mini = Object.FindObjectOfType<MiniStoreWidget>();
        Assert.Equal(Vector3.one, mini.transform.localScale);
        Assert.Equal("MiniStoreWidget", WidgetManager.currentWidgetName);

        // Closed by name as a view does on an unlock, though the hidden store's name is part of its name.
        WidgetManager.CloseWidget("MiniStoreWidget");
        // The name lookup must pick the mini store, not the hidden store, and leave no current
        // widget name.
        Player.Run(1);
        Assert.False(mini);
        Assert.Null(WidgetManager.currentWidgetName);
        Clean();
    }

    [Fact]
    public void ANewPageReplacesTheOldOneWithItsWidgetsAndGoingBackReturnsToIt()
    {
        foreach (var page in new[] { "PageA", "PageB" })
        {
            // Views load from "UIPrefab/Views/" plus their name, so each page is registered under
            // that path.
            Player.RegisterPrefab("UIPrefab/Views/" + page, () => Kit.Node<BaseView>(page, null, 0, 0, 1920, 1080).gameObject);
        }
        Kit.RegisterView<MiniStoreWidget>();
        Player.Build(() => ViewManager.Instance.Init(Kit.Canvas()));
        var first = ViewManager.Instance.OpenView("PageA");
        var widget = WidgetManager.OpenWidget<MiniStoreWidget>();
        Player.Frame();

        var second = ViewManager.Instance.OpenView("PageB");
        Player.Frame();
        // Opening PageB destroyed PageA and the widget opened over it.
        Assert.False(first);
        Assert.False(widget);
        // Opening the current page again returns the same instance instead of building a new one.
        Assert.Same(second, ViewManager.Instance.OpenView("PageB"));

        ViewManager.Instance.OpenLastView();
        Player.Frame();
        // Going back destroys PageB and rebuilds PageA from its prefab, so "back" is a new, active
        // object.
        Assert.False(second);
        var back = ViewManager.Instance.CurrentView;
        Assert.Equal("PageA", back.name);
        Assert.True(back.gameObject.activeInHierarchy);
        // With no page before PageA, a further OpenLastView leaves the current view as it is.
        ViewManager.Instance.OpenLastView();
        Assert.Same(back, ViewManager.Instance.CurrentView);
        Clean();
    }

    [Fact]
    public void ASpriteLoadsFromStreamingAssetsOnALaterFrameWithTheFilesSizeAndAMissingOneStillReportsIn()
    {
        // A real 37×21 PNG is written under StreamingAssets, so the url below is relative to that
        // folder.
        var file = Path.Combine(Application.streamingAssetsPath, "rules", "plate.png");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, new Texture2D(37, 21).EncodeToPNG());
        DynamicAsset plate = null, gone = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            plate = Kit.Node<DynamicAsset>("plate", canvas);
            gone = Kit.Node<DynamicAsset>("gone", canvas);
        });
        int platesIn = 0, goneIn = 0;
        plate.onInited.AddListener(() => platesIn++);
        gone.onInited.AddListener(() => goneIn++);
        plate.url = "rules/plate.png";
        gone.url = "rules/none.png";
        plate.LoadSprite();
        gone.LoadSprite();
        // Nothing is applied in the call itself: the sprite and onInited wait for a later frame.
        Assert.Null(plate.GetComponent<Image>().sprite);
        Assert.Equal(0, platesIn);

        Player.Frame();
        var sprite = plate.GetComponent<Image>().sprite;
        Assert.Equal(new Vector2(37, 21), new Vector2(sprite.texture.width, sprite.texture.height));
        Assert.Equal(37, sprite.rect.width);
        Assert.Equal(1, platesIn);
        // The missing file still gets a sprite and still raises onInited once, so waiting code is
        // not stuck.
        Assert.NotNull(gone.GetComponent<Image>().sprite);
        Assert.Equal(1, goneIn);
        // Extra time raises no second onInited.
        Player.Run(0.5f);
        Assert.Equal(1, platesIn);
        Clean();
    }

    [Fact]
    public void AMusicChannelLoopsByItsPathUntilStoppedAndTheBackgroundTrackIsSwitched()
    {
        var audio = AudioManager.Instance;
        audio.PlayMusic(SoundConfig.Sound_PouringSauce);
        audio.PlayMusic(SoundConfig.Sound_WaterDrop);
        Player.Run(2.5f);
        // Each path has its own AudioSource, so two paths give two distinct channels.
        var sauce = audio.GetMusicByPath(SoundConfig.Sound_PouringSauce);
        var drop = audio.GetMusicByPath(SoundConfig.Sound_WaterDrop);
        Assert.NotSame(sauce, drop);
        Assert.True(sauce.isPlaying);
        Assert.True(drop.isPlaying);

        // Stopping by path stops that channel only.
        audio.StopMusicByPath(SoundConfig.Sound_PouringSauce);
        Assert.False(sauce.isPlaying);
        Assert.True(drop.isPlaying);

        audio.PlayBgMusic(SoundConfig.BGMusic_Home);
        audio.PlayBgMusic(SoundConfig.BGMusic_Upbeat);
        Player.Run(2.5f);
        var playing = new List<string>();
        // Every other playing source on the manager is collected; after two background calls only
        // Upbeat may remain, so Home was stopped.
        foreach (var source in audio.GetComponents<AudioSource>())
        {
            if (source.isPlaying && source != drop)
            {
                playing.Add(source.clip.name);
            }
        }
        Assert.Equal(new[] { SoundConfig.BGMusic_Upbeat }, playing);
        Clean();
    }

    [Fact]
    public void AFramePlayThatDoesNotLoopCallsItsEndOnceOnTheLastFrameAndAgainWhenReArmed()
    {
        FrameAnimation egg = null;
        Player.Build(() =>
        {
            egg = Kit.Node<FrameAnimation>("egg", Kit.Canvas());
            egg.gameObject.AddComponent<DynamicAsset>();
            egg.SpriteUrl = new List<string> { "egg0.png", "egg1.png", "egg2.png" };
            egg.FPS = 10;
        });
        int ends = 0;
        egg.onPlayEndCall = () => ends++;
        egg.Play();
        // Three frames at 10 FPS take 0.3 s, so at 0.15 s the play is still running.
        Player.Run(0.15f);
        Assert.Equal(0, ends);
        Player.Run(2);
        Assert.Equal(1, ends);
        Assert.False(egg.IsPlaying);
        // The last url set is the third frame's.
        Assert.Equal("egg2.png", egg.GetComponent<DynamicAsset>().url);

        // The next egg sets its end again before playing, as the egg steps do.
        egg.Play();
        // Without a new assignment no end is called, so the callback is used up once it fires.
        Player.Run(2);
        Assert.Equal(1, ends);
        egg.onPlayEndCall = () => ends++;
        egg.Play();
        Player.Run(2);
        Assert.Equal(2, ends);
        Clean();
    }

    [Fact]
    public void ALoopedPingPongOverThreeKeysPlaysEverySegmentBothWaysForwardAndReversed()
    {
        AlphaAnimation glow = null;
        Player.Build(() =>
        {
            glow = Kit.Node<AlphaAnimation>("glow", Kit.Canvas());
            glow.alphaList = new List<float> { 0, 0.5f, 1 };
            glow.isLoop = glow.isPingPong = true;
        });
        foreach (bool reverse in new[] { false, true })
        {
            // PlayReverse starts from alpha 1 and Play from 0, so both directions are checked.
            if (reverse) glow.PlayReverse(); else glow.Play();
            var group = glow.GetComponent<CanvasGroup>();
            var seen = new List<float> { group.alpha };
            for (int i = 0; i < 50; i++)
            {
                Player.Frame();
                seen.Add(group.alpha);
            }
            // 0.1 of a segment a frame: no frame moves the alpha more than 0.05.
            for (int i = 1; i < seen.Count; i++)
            {
                // Each segment spans 0.5 of alpha, and 0.1 of a segment is 0.05 a frame; the 0.051
                // bound allows float rounding.
                Assert.True(Mathf.Abs(seen[i] - seen[i - 1]) < 0.051f, $"frame {i}: {seen[i - 1]} -> {seen[i]}");
            }
            float first = reverse ? 1 : 0;
            // At 0.05 a frame the far end comes after 20 frames and the start again after 40,
            // inside the 50 recorded, so the start value must reappear after the turn.
            int turn = seen.IndexOf(1 - first);
            Assert.True(turn > 0);
            Assert.Contains(first, seen.GetRange(turn, seen.Count - turn));
        }
        Clean();
    }
}
