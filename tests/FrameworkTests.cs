/*
 * Exercises the framework pieces the game's classes run on: scale and position animations,
 * SceneManger changes and preloads, disabled buttons, DOTween KillAll inside a completion,
 * ViewManager's delayed open, FingerView click and move, SetTimeout timers and Messenger dispatch.
 * Each test builds objects with Player.Build, advances game time with Player.Run, Frame or
 * RunUntil, then asserts the resulting state.
 */
using System.Collections.Generic;
using DG.Tweening;
using Games;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The engine loop, tweens, timers and events as the game's own classes run on them.
/// </summary>
public class FrameworkTests : GameTest
{
    [Fact]
    public void ScaleAnimationPlaysToItsLastSizeAndCallsOnFinishOnce()
    {
        ScaleAnimation anim = null;
        Player.Build(() =>
        {
            anim = Kit.Node<ScaleAnimation>("logo", Kit.Canvas());
            anim.scaleList = new List<Vector3> { Vector3.one, new Vector3(2, 2, 2) };
            anim.DurationTime = 0.5f;
        });
        int finished = 0;
        // After the first finish, the extra half second checks that OnFinish does not fire again
        // and that the scale stays at the list's last entry.
        anim.OnFinish = () => finished++;
        anim.Play();

        Assert.True(Player.RunUntil(() => finished > 0, 5));
        Player.Run(0.5f);
        Assert.Equal(1, finished);
        Assert.Equal(new Vector3(2, 2, 2), anim.transform.localScale);
    }

    [Fact]
    public void SceneMangerChangesToARegisteredSceneAndDropsTheOldOne()
    {
        Kit.RegisterSceneManger();
        GameObject first = null;
        Player.RegisterScene("NPC", () => Kit.Node("npcRoot"));
        Player.Build(() => first = Kit.Node("launchRoot"));
        SceneManger.Instance.currentScene = "launch";

        SceneManger.Instance.ChangeScene("NPC");
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "NPC", 2));

        Assert.Equal("launch", SceneManger.Instance.lastScene);
        // Assert.False on a Unity object passes once it is destroyed: the launch root goes away,
        // while the SceneManger object survives the change.
        Assert.False(first);
        Assert.NotNull(Kit.Find("npcRoot"));
        Assert.NotNull(Kit.Find("SceneManger"));
    }

    [Fact]
    public void APreloadedSceneWaitsForChangeSceneAndItsCallbackRunsOnce()
    {
        Kit.RegisterSceneManger();
        Player.RegisterScene("FoodChoose", () => Kit.Node("menu"));
        int ready = 0;
        SceneManger.Instance.currentScene = "NPC";
        // LoadScene only preloads. The callback runs within a second, but the active scene
        // switches only on ChangeScene, and the callback does not run a second time.
        SceneManger.Instance.LoadScene("FoodChoose", () => ready++);

        Player.Run(1);
        Assert.Equal(1, ready);
        Assert.NotEqual("FoodChoose", SceneManager.GetActiveScene().name);

        SceneManger.Instance.ChangeScene("FoodChoose");
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "FoodChoose", 2));
        Assert.Equal(1, ready);
    }

    [Fact]
    public void ADisabledButtonIgnoresTheClick()
    {
        Button button = null;
        Player.Build(() => button = Kit.Node<Button>("play", Kit.Canvas()));
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);

        button.enabled = false;
        // While disabled, Click reports false and the tap is ignored; only the tap after
        // re-enabling counts, so clicks is 1.
        Assert.False(Player.Click(button));
        Player.Tap(Kit.At(button));
        button.enabled = true;
        Player.Tap(Kit.At(button));

        Assert.Equal(1, clicks);
    }

    [Fact]
    public void PositionAnimationWithTweensFollowsItsPathThenFinishes()
    {
        PositionAnimation anim = null;
        Player.Build(() =>
        {
            anim = Kit.Node<PositionAnimation>("bowl", Kit.Canvas());
            anim.usDoTween = true;
            anim.DurationTime = 1;
            anim.positionList = new List<Vector3> { new Vector3(0, -800, 0), new Vector3(0, -200, 0), new Vector3(300, 0, 0) };
        });
        bool finished = false;
        anim.OnFinish = () => finished = true;
        anim.Play();

        // The three points are covered within DurationTime: the animation is unfinished at 0.5 s
        // and done by 1.1 s, ending on the last point.
        Player.Run(0.5f);
        Assert.False(finished);
        Player.Run(0.6f);
        Assert.True(finished);
        Assert.Equal(new Vector3(300, 0, 0), anim.transform.localPosition);
    }

    [Fact]
    public void PositionAnimationInWorldSpacePlacesItsPointsInTheWorldOnStartPlayAndReverse()
    {
        PositionAnimation anim = null;
        var start = new Vector3(960, 540, 0);
        var end = new Vector3(1160, 640, 0);
        Player.Build(() =>
        {
            // The parent table is offset by (100,50), so the world-space points must still land
            // exactly, ignoring that offset.
            anim = Kit.Node<PositionAnimation>("bowl", Kit.Node("table", Kit.Canvas(), 100, 50).transform);
            anim.space = Space.World;
            anim.isAutoPlay = true;
            anim.DelayTime = 0.5f;
            anim.positionList = new List<Vector3> { start, end };
        });
        bool finished = false;
        anim.OnFinish = () => finished = true;

        // After one frame the object already sits at the first point, before the 0.5 s delay has
        // passed.
        Player.Frame();
        Assert.Equal(start, anim.transform.position);
        Assert.True(Player.RunUntil(() => finished, 5));
        Assert.Equal(end, anim.transform.position);
        finished = false;
        anim.PlayReverse();
        Assert.True(Player.RunUntil(() => finished, 5));
        Assert.Equal(start, anim.transform.position);
    }

    [Fact]
    public void ParticleHelpStartsOnAnObjectWithoutAParticleSystem()
    {
        Player.Build(() => Kit.Node<ParticleHelp>("sparkle", Kit.Canvas()));
        Player.Frame();
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TweensStartedAfterKillAllInsideOnCompleteStillRunButDestroyedTargetsAreDropped()
    {
        Transform tool = null, other = null, gone = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            tool = Kit.Node("tool", canvas).transform;
            other = Kit.Node("other", canvas).transform;
            gone = Kit.Node("gone", canvas).transform;
        });
        bool otherDone = false, goneDone = false, nextDone = false;
        other.DOLocalMove(new Vector3(0, 500, 0), 2).OnComplete(() => otherDone = true);
        gone.DOLocalMove(new Vector3(0, 500, 0), 0.5f).OnComplete(() => goneDone = true);
        tool.DOLocalMove(new Vector3(100, 0, 0), 0.3f).OnComplete(() =>
        {
            // KillAll(false) kills the other tween without completing it, so its callback never
            // runs. The tween started next still plays, reaching 200 by about 0.6 s.
            DOTween.KillAll(false);
            tool.DOLocalMove(new Vector3(200, 0, 0), 0.3f).OnComplete(() => nextDone = true);
        });
        // The destroyed target's tween must be dropped without running its OnComplete.
        Object.Destroy(gone.gameObject);

        Player.Run(2.5f);
        Assert.True(nextDone);
        Assert.Equal(new Vector3(200, 0, 0), tool.localPosition);
        Assert.False(otherDone);
        Assert.False(goneDone);
    }

    [Fact]
    public void AViewOpenedWithAWaitOpensAfterItThroughTheTimer()
    {
        Kit.RegisterView<LoginView>();
        Player.Build(() => ViewManager.Instance.Init(Kit.Canvas()));

        // With a one-second wait, the view is still absent at 0.9 s and present at 1.1 s.
        ViewManager.Instance.OpenView<LoginView>(1f);
        Player.Run(0.9f);
        Assert.Null(ViewManager.Instance.GetView<LoginView>());
        Player.Run(0.2f);
        Assert.NotNull(ViewManager.Instance.GetView<LoginView>());
    }

    [Fact]
    public void AFingerClickMovesTheFingerToThePointerAndLeavesItsCanvasInPlace()
    {
        Kit.RegisterFinger();
        RectTransform scene = null;
        Player.Build(() =>
        {
            scene = (RectTransform)Kit.Node<Canvas>("SceneCanvas", Kit.Canvas(), 0, 0, 1920, 1080).transform;
            ViewManager.Instance.Init(scene);
        });
        int clicked = 0;
        Player.MouseMove(new Vector2(1160, 640));
        Player.Frame();

        FingerView.Instance.Click(() => clicked++);
        // The finger jumps to the pointer at (1160,640), while the scene canvas stays at its
        // origin.
        Assert.Equal(Vector3.zero, scene.localPosition);
        Assert.Equal(new Vector3(1160, 640, 0), FingerView.Instance.transform.position);
        Player.Run(0.6f);
        Assert.Equal(1, clicked);
    }

    [Fact]
    public void AFingerMoveHiddenAndShownAgainMidPassPlaysOnlyItsOwnPasses()
    {
        Kit.RegisterFinger();
        Player.Build(() => ViewManager.Instance.Init(Kit.Canvas()));
        var finger = FingerView.Instance;
        Vector3 start = new Vector3(1200, 300, 0), end = new Vector3(700, 300, 0);
        finger.ShowFingerMove(start, end, 2, 1);
        Player.Run(0.5f);
        finger.Hide();
        // The restarted move must run on its own timing: it is still visible 1.5 s after the
        // restart and hidden by 2.1 s, with no leftover effect from the hidden first move.
        finger.ShowFingerMove(start, end, 2, 1);

        Player.Run(1.5f);
        Assert.True(finger.gameObject.activeSelf);
        Player.Run(0.6f);
        Assert.False(finger.gameObject.activeSelf);
    }

    [Fact]
    public void ARepeatingTimerRunsUntilRemovedAndATimerMayRemoveItself()
    {
        int ticks = 0, once = 0;
        CallBack tick = () => ticks++;
        CallBack self = null;
        self = () =>
        {
            once++;
            SetTimeout.remove(self);
        };
        // The repeating tick fires at 0.5, 1.0 and 1.5 s, giving 3 ticks in 1.6 s. The
        // self-removing timer fires once at 0.2 s and is gone afterwards.
        SetTimeout.add(0.5f, tick, false);
        SetTimeout.add(0.2f, self, false);

        Player.Run(1.6f);
        Assert.Equal(3, ticks);
        Assert.True(SetTimeout.contains(tick));
        SetTimeout.remove(tick);
        Player.Run(1);
        Assert.Equal(3, ticks);
        Assert.Equal(1, once);
        Assert.False(SetTimeout.contains(self));
    }

    [Fact]
    public void AListenerMayRemoveItselfDuringADispatchWithoutSkippingTheOthers()
    {
        var heard = new List<string>();
        CallBack<int> first = null;
        first = step =>
        {
            heard.Add("first " + step);
            Messenger.RemoveListener<int>("GameFinishStep", first);
        };
        Messenger.AddListener<int>("GameFinishStep", first);
        Messenger.AddListener<int>("GameFinishStep", step => heard.Add("second " + step));

        // The first listener removes itself during dispatch 0, yet the second listener still hears
        // 0. Only the second hears 1, and an event with no listeners adds nothing.
        Messenger.DispatchEvent("GameFinishStep", 0);
        Messenger.DispatchEvent("GameFinishStep", 1);
        Messenger.DispatchEvent("NobodyListens", 2);

        Assert.Equal(new[] { "first 0", "second 0", "second 1" }, heard);
    }
}
