/*
 * Plays the rice recipe step by step, through the same taps and drags a player would give.
 * OpenRice registers the prefabs that RiceKit dresses, sets the game to rice and builds a canvas
 * with RiceMakeScene, which opens RiceView. It then reads the fourteen steps from the view.
 * Play(i) drives step i and waits for GameModel.CurrentStep to reach i + 1. Each step becomes
 * active only after the one before it finishes, so a test plays every earlier step in order before
 * it examines a later one.
 */
using System.Collections.Generic;
using System.Reflection;
using Particle2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rice skillet recipe: RiceMakeScene opens RiceView, whose fourteen steps are played by their own input.
/// </summary>
public class RiceTests : GameTest
{
    /// <summary>
    /// The view's step list, indexed from 0. OpenRice fills it, so it is null until OpenRice has
    /// run.
    /// </summary>
    List<BaseStep> steps;

    int Current => Singleton<GameModel>.Instance.CurrentStep;

    [Fact]
    public void StepOneIsPlayedBySaltAndOilAndStepTwoBegins()
    {
        OpenRice();
        var finished = new List<int>();
        // Subscribed before any play, so the list holds every finished step index in order.
        Messenger.AddListener<int>("GameFinishStep", step => finished.Add(step));
        Assert.True(steps[0].gameObject.activeSelf);

        Play(0);

        Assert.Equal(new[] { 0 }, finished);
        Assert.False(steps[0].gameObject.activeSelf);
        Assert.True(steps[1].gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void StepThreeFinishesOnlyOnceTheSpatulaHasFriedInThePanToFullProgress()
    {
        OpenRice();
        Play(0);
        Play(1);
        var spatula = Kit.Get<UGUIDrag>(steps[2], "_spatula");
        // Waits 2 s before pressing, the same wait Play gives step index 2.
        Player.Run(2);
        Player.MouseDown(Kit.At(spatula));
        Player.Frame();
        // Kit.Get turns the step's CircleCollider2D field into its transform, so the point aimed
        // at is the collider's centre.
        Player.MouseMove(Kit.At(Kit.Get<Transform>(steps[2], "_trigger")));
        Player.Run(5);
        float early = Singleton<GameModel>.Instance.Progress;
        Assert.InRange(early, 0.2f, 0.99f);
        // The progress bar's fill mirrors the model's progress while the step is still running.
        Assert.Equal(early, Kit.Get<Image>(WidgetManager.GetWidget<ProgressWidget>(), "_bar").fillAmount);
        Assert.Equal(2, Current);

        // Full progress alone does not advance the step. The next step follows some time later
        // while the spatula is still held.
        Assert.True(Player.RunUntil(() => Singleton<GameModel>.Instance.Progress >= 1, 30));
        Assert.Equal(2, Current);
        Assert.True(Player.RunUntil(() => Current == 3, 30));
        Player.MouseUp();
        Player.Frame();
        Assert.True(steps[3].gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheWholeRecipeRunsAndStepTenSimmersUnderTheLidThenEatWidgetOpens()
    {
        OpenRice();
        for (int i = 0; i < 9; i++)
        {
            Play(i);
        }
        // Play has no case for index 9, so the lid is dragged onto trigger_Pan here.
        var lid = Kit.Get<UGUIDrag>(steps[9], "_dragCover");
        Player.Run(1);
        Player.Drag(Kit.At(lid), Kit.At(steps[9].transform.Find("trigger_Pan")));
        float covered = Player.Time;
        Player.Run(8);
        Assert.Equal(9, Current);
        Assert.InRange(Singleton<GameModel>.Instance.Progress, 0.3f, 0.8f);
        Assert.True(Player.RunUntil(() => Current == 10, 20));
        // The step began simmering when the lid was covered. It needs more than 15 s from then
        // before step 10 begins.
        Assert.True(Player.Time - covered > 15);
        for (int i = 10; i < 14; i++)
        {
            Play(i);
        }

        var eat = WidgetManager.GetWidget<EatWidget>();
        Assert.NotNull(eat);
        Assert.True(eat.gameObject.activeInHierarchy);
        Assert.NotNull(Singleton<GameModel>.Instance.Picture);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheChiliBottleTakesNoTapWhileItSlidesIn()
    {
        OpenRice();
        for (int i = 0; i < 5; i++)
        {
            Play(i);
        }
        Player.Frame();
        var chili = Kit.Get<Button>(steps[5], "_chiliButton");
        // The click is refused while the bottle slides in. Play(5) then waits for the button to
        // enable before tapping it.
        Assert.False(Player.Click(chili));
        Play(5);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheSoupIsStirredByOneLoopWhenTheSpatulaLeavesAndComesBackAtOnce()
    {
        OpenRice();
        var finished = new List<int>();
        Messenger.AddListener<int>("GameFinishStep", step => finished.Add(step));
        for (int i = 0; i < 8; i++)
        {
            Play(i);
        }
        var s = steps[8];
        var spatula = Kit.Get<UGUIDrag>(s, "_spatula");
        Tap(s, "_soupButton");
        // RiceKit leaves step index 8's spatula out of raycasts, so the spatula can be pressed
        // only after the soup tap turns its raycasts on.
        Assert.True(Player.RunUntil(() => spatula.GetComponent<Image>().raycastTarget, 20));
        var home = Kit.At(spatula);
        var pan = Kit.At(s.transform.Find("trigger_Pan"));
        Player.MouseDown(home);
        Player.Frame();
        Player.MouseMove(pan);
        Player.Frame();
        // Leaves the pan and comes back at once. The stirring must still finish as a single step.
        Player.MouseMove(home);
        Player.Frame();
        Player.MouseMove(pan);
        // Timing starts from the last entry, and the step needs more than 5 s from there.
        float entered = Player.Time;
        Assert.True(Player.RunUntil(() => Current == 9, 20));
        Assert.True(Player.Time - entered > 5);
        Player.Run(1);
        // The finish message for step 8 arrives only once, even with the extra second run
        // afterwards.
        Assert.Single(finished, 8);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ThePhotoButtonTakesATapAgainWhenTheLastStepIsInitialisedAgain()
    {
        OpenRice();
        steps[13].Begin();
        Player.Frame();
        var next = Kit.Get<Button>(steps[13], "_nextButton");
        Assert.True(Player.Click(next));
        // The second click is refused. Calling Init again makes the button take a click again.
        Assert.False(Player.Click(next));
        steps[13].Init();
        Assert.True(Player.Click(next));
    }

    // Loads the rice scene as the game does: RiceMakeScene (start on) on the canvas opens RiceView.
    void OpenRice()
    {
        Kit.RegisterSceneManger();
        RiceKit.Register();
        Singleton<GameModel>.Instance.Game = GameType.Rice;
        // Sets "start" on the scene component inside Build, before the frame that follows.
        Player.Build(() => Player.SetField(Kit.Canvas().gameObject.AddComponent<RiceMakeScene>(), "start", true));
        Player.Frame();
        steps = Kit.Get<List<BaseStep>>(ViewManager.Instance.GetView<RiceView>(), "_steps");
    }

    // Plays step i by its own taps and drags until the next step begins (the last: until EatWidget opens).
    void Play(int i)
    {
        var s = steps[i];
        switch (i)
        {
            // Each case gives the input its step waits for. Cases 4, 5 and 10 tap the same button
            // twice.
            case 0: Tap(s, "_salt"); Tap(s, "_oil"); break;
            case 1: Tap(s, "_beef"); Tap(s, "_onion"); break;
            case 2: Player.Run(2); Hold(s, "_spatula", s.transform.Find("_trigger"), i); break;
            case 3: Tap(s, "_riceButton"); break;
            case 4: Tap(s, "_tomatoButton"); Tap(s, "_tomatoButton"); break;
            case 5: Tap(s, "_chiliButton"); Tap(s, "_chiliButton"); break;
            case 6: Player.Run(1); Tap(s, "_cornButton"); break;
            case 7: Tap(s, "_fennel"); Tap(s, "_chili"); break;
            case 8:
                Tap(s, "_soupButton");
                Assert.True(Player.RunUntil(() => Kit.Get<UGUIDrag>(s, "_spatula").GetComponent<Image>().raycastTarget, 20));
                Hold(s, "_spatula", s.transform.Find("trigger_Pan"), i);
                break;
            case 10: Tap(s, "_grinderButton"); Tap(s, "_grinderButton"); break;
            case 11: Tap(s, "_corianderButton"); break;
            // The step takes three scoops from the spatula into _pan. Before each scoop the test
            // waits for the spatula drag to enable again.
            case 12:
                var spatula = Kit.Get<UGUIDrag>(s, "_spatula");
                for (int scoop = 0; scoop < 3; scoop++)
                {
                    Player.Run(0.1f);
                    Assert.True(Player.RunUntil(() => spatula.enabled, 20));
                    Player.Drag(Kit.At(spatula), Kit.At(Kit.Get<Transform>(s, "_pan")));
                }
                break;
            case 13:
                Tap(s, "_nextButton");
                Assert.True(Player.RunUntil(() => WidgetManager.GetWidget<EatWidget>() != null, 5));
                // Returns at once because there is no step after index 13. The recipe ends when
                // EatWidget opens.
                return;
        }
        // Waits up to 60 s for the model to advance, then checks that the next step's object is
        // active.
        Assert.True(Player.RunUntil(() => Current == i + 1, 60), "step " + (i + 1) + " did not finish");
        Assert.True(steps[i + 1].gameObject.activeSelf);
    }

    static void Tap(BaseStep s, string field)
    {
        var button = Kit.Get<Transform>(s, field).GetComponent<Button>();
        // Lets a frame or two pass before the wait. The click's result is not checked here; the
        // caller's wait for the next step catches a refused tap.
        Player.Run(0.1f);
        Assert.True(Player.RunUntil(() => button.enabled && button.gameObject.activeInHierarchy, 20), field + " never enabled");
        Player.Click(button);
    }

    // Drags the tool into the pan and holds it there until the step is over.
    void Hold(BaseStep s, string tool, Transform pan, int i)
    {
        // The pointer stays down over the pan until the step advances. This matches the hold that
        // steps 2 and 8 need.
        Player.MouseDown(Kit.At(Kit.Get<Transform>(s, tool)));
        Player.Frame();
        Player.MouseMove(Kit.At(pan));
        Assert.True(Player.RunUntil(() => Current == i + 1, 60), "step " + (i + 1) + " did not finish");
        Player.MouseUp();
        Player.Frame();
    }
}

/// <summary>
/// The rice view, widget and finger prefabs as the game's Resources hold them, with what the rice steps read.
/// </summary>
static class RiceKit
{
    public static void Register()
    {
        Kit.RegisterView<RiceView>(v =>
        {
            // Passing ("_steps", 0) to RegisterView makes Wire create an empty list. The fourteen
            // steps below are then built by hand and set in its place.
            v.start = true;
            v.GetComponent<Image>().raycastTarget = false;
            Kit.Get<LockedObj>(v, "_locked").gameObject.AddComponent<Button>();
            var list = new List<BaseStep>();
            for (int i = 0; i < 14; i++)
            {
                // Each step's type is found by name, RiceMakeStep1 to RiceMakeStep14, and it gets
                // StepNumber i.
                var s = (BaseStep)Kit.Node("step" + (i + 1), v.transform, 0, 0, 1920, 1080).AddComponent(typeof(RiceMakeStep1).Assembly.GetType("RiceMakeStep" + (i + 1)));
                s.StepNumber = i;
                if (i == 13)
                {
                    // Set before Kit.Wire(s), so Wire finds _takePhoto already filled and leaves
                    // it as it is.
                    Player.SetField(s, "_takePhoto", Kit.Wire(s.gameObject.AddComponent<TakePhotoSetting>()));
                }
                Kit.Wire(s);
                Dress(s, i);
                // Every step starts inactive. The view activates each one in turn.
                s.gameObject.SetActive(false);
                list.Add(s);
            }
            Player.SetField(v, "_steps", list);
        }, ("_steps", 0));
        Kit.RegisterView<ProgressWidget>(w => Quiet(w.transform));
        Kit.RegisterView<EatWidget>(w =>
        {
            // The first game button is named "Rice" and given a painter with a coverage checker.
            var dish = Kit.Get<List<Button>>(w, "_games")[0];
            dish.name = "Rice";
            Kit.Node<RenderTexturePainter>("painter", dish.transform).gameObject.AddComponent<PaintCompleteChecker>();
            Quiet(w.transform);
        });
        Kit.RegisterFinger();
    }

    // What the steps read beyond plain children: animations, buttons, sprites, drag triggers and the pan's trigger.
    static void Dress(BaseStep s, int i)
    {
        foreach (var name in new[] { "_materials", "_materialsState", "_panState", "_finishState" })
        {
            // Add returns null when the step has no such field, and ?. then skips it, so this one
            // loop serves all fourteen steps.
            Add<ScaleAnimation>(s, name)?.scaleList.AddRange(new[] { Vector3.one, Vector3.one * 1.05f });
        }
        Add<AlphaAnimation>(s, "_panButter")?.alphaList.AddRange(new[] { 0f, 1f });
        foreach (var name in new[] { "_beef", "_onion", "_fennel", "_chili" })
        {
            Add<Button>(s, name);
        }
        Add<DynamicAsset>(s, "_tomatoButton");
        Add<DynamicAsset>(s, "_chiliButton");
        Add<ImageFillAnimation>(s, "_onion");
        Frames(s.transform);
        foreach (var fill in s.GetComponentsInChildren<ImageFillAnimation>(true))
        {
            fill.fillValue = new List<float> { 0, 1 };
        }
        Quiet(s.transform);
        // Runs after Quiet has cleared all raycasts, so only the buttons take taps again.
        foreach (var b in s.GetComponentsInChildren<Button>(true))
        {
            b.GetComponent<Image>().raycastTarget = true;
        }
        foreach (var drag in s.GetComponentsInChildren<UGUIDrag>(true))
        {
            Kit.Node("mask", drag.transform);
            drag.gameObject.AddComponent<DragTrigger>();
            // Each dragged tool gets a mask child and a DragTrigger. Only step index 8's tool
            // starts out of raycasts, because the step turns it on later.
            drag.GetComponent<Image>().raycastTarget = i != 8;
        }
        switch (i)
        {
            case 0:
                Kit.Node("plate", Kit.Get<Transform>(s, "_desk"));
                Kit.Get<GameObject>(s, "_saltEffect").AddComponent<Particle2DSystem>();
                break;
            case 1:
                Kit.Get<Transform>(s, "_onion").SetParent(Kit.Get<Transform>(s, "_oninPlate"), false);
                break;
            case 2:
                Kit.Get<Transform>(s, "_panState").SetParent(Kit.Node("pan", s.transform).transform, false);
                // The pan trigger of step index 2 gets a radius of 120, so a pointer held at its
                // centre stays inside.
                Kit.Get<CircleCollider2D>(s, "_trigger").isTrigger = true;
                Kit.Get<CircleCollider2D>(s, "_trigger").radius = 120;
                break;
            case 8:
            case 9:
                // Steps 8 and 9 get a "trigger_Pan" node, which their tests look up by name.
                Kit.Node<BoxCollider2D>("trigger_Pan", s.transform).isTrigger = true;
                break;
            case 12:
                Kit.Get<Transform>(s, "_pan").gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
                Kit.Node("plate", Kit.Get<Transform>(s, "_desk"));
                break;
        }
    }

    static T Add<T>(BaseStep s, string field) where T : Component
    {
        var t = Kit.Get<Transform>(s, field);
        // Reuses a component of that type if one is already there, so dressing twice never adds a
        // duplicate.
        return t == null ? null : t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
    }

    static void Frames(Transform root)
    {
        foreach (var frames in root.GetComponentsInChildren<FrameAnimation>(true))
        {
            if (frames.GetComponent<DynamicAsset>() == null)
            {
                frames.gameObject.AddComponent<DynamicAsset>();
            }
            // Every frame animation gets two sprite names and a DynamicAsset, if it had none.
            frames.SpriteUrl = new List<string> { "frame1.png", "frame2.png" };
        }
    }

    // Only buttons and dragged tools take the pointer; overlays (the finger, the bars) and pictures don't.
    static void Quiet(Transform root)
    {
        // Clears the raycast target of every graphic, inactive ones included.
        foreach (var g in root.GetComponentsInChildren<Graphic>(true))
        {
            g.raycastTarget = false;
        }
    }
}
