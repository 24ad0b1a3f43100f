using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The cake recipe (J7, J8): CakeMakeScene opening CakeMakeView, its lock, its steps and its home button.
/// </summary>
public class CakeTests : GameTest
{
    /// <summary>
    /// Step one takes milk and salt taps, a tap on the spoon and, 0.6 s later, a drag of the spoon
    /// onto the bowl's trigger. Finishing sends GameFinishStep with 0; a frame later step two is
    /// shown, CurrentStep is 1 and PlayGameTimes is 1.
    /// </summary>
    [Fact]
    public void TheSceneBeginsStepOneWhichTapsAndTheSpoonDragFinishThenStepTwoBegins()
    {
        var steps = CakeKit.Scene(false);
        var step1 = steps[0];
        Assert.True(step1.gameObject.activeSelf);
        Assert.False(steps[1].gameObject.activeSelf);
        int finished = -1;
        Messenger.AddListener<int>("GameFinishStep", s => finished = s);
        Player.Run(3.2f);

        Player.Tap(Kit.At(Kit.Get<RectTransform>(step1, "_milk")));
        Player.Tap(Kit.At(Kit.Get<Button>(step1, "_salt")));
        var spoon = Kit.Get<UGUIDrag>(step1, "_spoonForBakingPowder");
        Player.Tap(Kit.At(spoon));
        Player.Run(0.6f);
        Player.Drag(Kit.At(spoon), Kit.At(Kit.Find("trigger_Bowl")));

        // RunUntil is given at most 8 s of frames, and its false result fails the test.
        Assert.True(Player.RunUntil(() => finished == 0, 8));
        // The switch to step two is checked only after one more frame, not in the same call that
        // saw the finish message.
        Player.Frame();
        Assert.False(step1.gameObject.activeSelf);
        Assert.True(steps[1].gameObject.activeSelf);
        Assert.Equal(1, Singleton<GameModel>.Instance.CurrentStep);
        Assert.Equal(1, Singleton<GameModel>.Instance.PlayGameTimes);
        // The extra 1.5 s lets step two run its first frames, so an exception thrown as it starts
        // still fails the test.
        Player.Run(1.5f);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// With Game set to Cake, taking the photo on the tenth step (index 9) must open EatWidget
    /// within 2 s, show its first game button, store a Picture in GameModel and hide the step.
    /// </summary>
    [Fact]
    public void TheLastStepsPhotoFinishesTheCakeAndTheViewOpensEatWidget()
    {
        Singleton<GameModel>.Instance.Game = GameType.Cake;
        var steps = CakeKit.Scene(false);

        steps[9].GetComponent<TakePhotoSetting>().TakePhoto();
        Assert.True(Player.RunUntil(() => WidgetManager.GetWidget<EatWidget>() != null, 2));

        var eat = WidgetManager.GetWidget<EatWidget>();
        Assert.True(eat.gameObject.activeSelf);
        Assert.True(Kit.Get<List<Button>>(eat, "_games")[0].gameObject.activeSelf);
        Assert.NotNull(Singleton<GameModel>.Instance.Picture);
        Assert.False(steps[9].gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Runs once on a camera-mode canvas and once on a plain one. Steps 0 to 8 are finished by
    /// sending their finish messages directly, so only the tenth step sees input. The item keyed
    /// "1" from WidgetKit.Items(13) is tapped first to choose the decoration.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnEitherCanvasTapsOnTheCakePlaceTheChosenDecorationAndNextsPhotoOpensEatWidget(bool camera)
    {
        Singleton<GameModel>.Instance.Game = GameType.Cake;
        WidgetKit.Dec();
        var steps = CakeKit.Scene(false, camera);
        for (int i = 0; i < 9; i++)
        {
            steps[i].SendFinishMessage();
        }
        var step = steps[9];
        Player.Tap(Kit.At(WidgetKit.Items(13)["1"]));

        // The step bounds taps by the area's own rect, in the area's local space, whatever the canvas's world units.
        var area = Kit.Get<RectTransform>(step, "_clickArea");
        foreach (var offset in new[] { new Vector2(-200, 80), new Vector2(150, -60) })
        {
            // The area is 800x500 with a centred pivot, so it spans x from -400 to 400 and y from
            // -250 to 250 about Kit.At(area). Both offsets, (-200, 80) and (150, -60), fall
            // inside.
            Player.Tap(Kit.At(area) + offset);
            Player.Run(0.2f);
        }
        // Each tap adds one child. The second child must sit within half a unit of (150, -60), the
        // second tap's offset, and name dec1 in its DynamicAsset url.
        Assert.Equal(2, area.childCount);
        Assert.True(Vector2.Distance(new Vector2(150, -60), area.GetChild(1).localPosition) < 0.5f);
        Assert.Equal("DALNEREL/UI/cake/6/dec1.png", area.GetChild(1).GetComponent<DynamicAsset>().url);

        // A placed decoration dragged with CakeMakeDressDrag follows the pointer inside the area.
        var placed = area.GetChild(1).gameObject;
        // The placed decoration is made a raycast target here so the drag below can hit it.
        placed.GetComponent<Image>().raycastTarget = true;
        Player.Build(() => Player.SetField(placed.AddComponent<CakeMakeDressDrag>(), "_clickArea", area));
        Player.Frame();
        Player.Drag(Kit.At(area) + new Vector2(150, -60), Kit.At(area) + new Vector2(100, 50));
        // Dragging from (150, -60) to (100, 50) must leave the decoration's anchoredPosition at
        // (100, 50): it follows the pointer in the area's own units.
        Assert.True(Vector2.Distance(new Vector2(100, 50), ((RectTransform)placed.transform).anchoredPosition) < 0.5f);
        Player.Tap(Kit.At(Kit.Get<Button>(step, "nextButton")));

        Assert.True(Player.RunUntil(() => WidgetManager.GetWidget<EatWidget>() != null, 3));
        Assert.NotNull(Singleton<GameModel>.Instance.Picture);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// A locked scene opens MiniStoreWidget and leaves step one hidden. A click on the all-food
    /// button alone does not start the step. Only the purchase-success event for
    /// AppConfigs.Iapid_food does: it unlocks food but not everything, and the store is gone or
    /// hidden.
    /// </summary>
    [Fact]
    public void ALockedCakeOpensTheMiniStoreAndStartsOnlyWhenBuyingAllFoodUnlocksIt()
    {
        var steps = CakeKit.Scene(true);
        var store = WidgetManager.GetWidget<MiniStoreWidget>();
        Assert.True(store.gameObject.activeSelf);

        Player.Click(Kit.Get<Button>(store, "_allFoodButton"));
        Player.Run(1);
        Assert.False(steps[0].gameObject.activeSelf);

        PluginManager.Instance.RaisePurchaseSuccess(AppConfigs.Iapid_food);
        Player.Run(1);
        Assert.True(steps[0].gameObject.activeSelf);
        // The store may have been destroyed, so its Unity truth value is tested before activeSelf
        // is read.
        Assert.False(store && store.gameObject.activeSelf);
        Assert.True(Singleton<LockModel>.Instance.isFoodUnlocked);
        Assert.False(Singleton<LockModel>.Instance.isAllUnlocked);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// The home button opens TipsWidget with its StartOver child shown. Yes must change the scene
    /// to FoodChoose within 3 s, set the module to food1.0_select and put CurrentStep back to 0.
    /// </summary>
    [Fact]
    public void TheHomeButtonAsksToStartOverAndOnYesChangesToFoodChoose()
    {
        CakeKit.Scene(false);
        // FoodChoose is registered as a scene built from one "menu" node.
        // SceneManager.LoadSceneAsync logs an error and never loads a name that is not registered.
        Player.RegisterScene("FoodChoose", () => Kit.Node("menu"));
        Player.Run(0.5f);

        Player.Click(Kit.Get<Button>(ViewManager.Instance.GetView<CakeMakeView>(), "_homeButton"));
        var tips = WidgetManager.GetWidget<TipsWidget>();
        Assert.True(Kit.Get<Transform>(tips, "_tips").Find("StartOver").gameObject.activeSelf);
        Player.Click(Kit.Get<Button>(tips, "_yesButton"));

        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "FoodChoose", 3));
        Assert.Equal("food1.0_select", ModuleManager.Instance.Current);
        Assert.Equal(0, Singleton<GameModel>.Instance.CurrentStep);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Stirring is the pointer held on the blender and moved 20 px to and fro each frame. After 5 s
    /// Progress lies between 0.12 and 0.16. Three seconds without moves leave it unchanged, and
    /// after 24 s more it lies between 0.8 and 0.9. Six more seconds and MouseUp bring Progress
    /// back to 0, and the step finishes as number 3.
    /// </summary>
    [Fact]
    public void StirringFillsTheBarOnlyWhileTheBlenderMovesInTheMixAndFinishesStepFour()
    {
        var step = CakeKit.MixStep();
        int finished = -1;
        Messenger.AddListener<int>("GameFinishStep", s => finished = s);
        Player.Run(1.2f);
        var blender = Kit.Get<UGUIDrag>(step, "_blenderHand");
        // The blender is first dragged onto the bowl trigger. After 0.6 s, Kit.At(blender) is
        // where the tool now stands, and the pointer is pressed there.
        Player.Drag(Kit.At(blender), Kit.At(Kit.Get<GameObject>(step, "_triggerBowl")));
        Player.Run(0.6f);
        var model = Singleton<GameModel>.Instance;

        Vector2 at = Kit.At(blender);
        // The press and one frame come before Stir, so the press is handled before the first move.
        Player.MouseDown(at);
        Player.Frame();
        CakeKit.Stir(at, 5);
        float stirred = model.Progress;
        Assert.InRange(stirred, 0.12f, 0.16f);
        Player.Run(3);
        Assert.Equal(stirred, model.Progress);
        CakeKit.Stir(at, 24);
        Assert.InRange(model.Progress, 0.8f, 0.9f);
        CakeKit.Stir(at, 6);
        Player.MouseUp();

        Assert.Equal(0, model.Progress);
        Assert.True(Player.RunUntil(() => finished == 3, 4));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Either tool is held for 0.05 s, let go, then pressed again. Five seconds later Progress must
    /// lie in the same 0.12 to 0.16 band as a single fresh run, and GameFinishStep must arrive
    /// once, with 3.
    /// </summary>
    [Theory]
    [InlineData("_shellBreaking")]
    [InlineData("_blenderHand")]
    public void AToolLetGoAndTakenBackAtOnceStirsInOneRunAndFinishesStepFourOnce(string tool)
    {
        var step = CakeKit.MixStep();
        var finished = new List<int>();
        Messenger.AddListener<int>("GameFinishStep", s => finished.Add(s));
        Player.Run(1.2f);
        var drag = Kit.Get<UGUIDrag>(step, tool);
        Player.Drag(Kit.At(drag), Kit.At(Kit.Get<GameObject>(step, "_triggerBowl")));
        Player.Run(0.6f);

        // Let go within the stirring run's first 0.1 s, then stirred again: that run is stopped before the next starts.
        Vector2 at = Kit.At(drag);
        Player.MouseDown(at);
        Player.Frame();
        // At 60 frames a second, 0.05 s is three frames (Stir loops while i < 3), inside the run's
        // first 0.1 s.
        CakeKit.Stir(at, 0.05f);
        Player.MouseUp();
        Player.Frame();
        Player.MouseDown(at);
        Player.Frame();
        CakeKit.Stir(at, 5);
        Assert.InRange(Singleton<GameModel>.Instance.Progress, 0.12f, 0.16f);
        CakeKit.Stir(at, 30);
        Player.MouseUp();
        Player.Run(4);
        // The message numbers are collected in a list, so a second finish with 3 would fail the
        // comparison.
        Assert.Equal(new List<int> { 3 }, finished);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Step seven (number 6) has the cover, time and temperature buttons at y -420, 300 apart, and
    /// only they take the pointer. The cover shows _coverButtonView, and the light comes on only
    /// after both dials have been tapped.
    /// </summary>
    [Fact]
    public void TheOvenBakesTwentySecondsOnceBothDialsAreTurnedAndTurnsThemBack()
    {
        var step = CakeKit.Step<CakeMakeStep7>(6, s =>
        {
            // The cover view gets a zero-to-one ScaleAnimation and the light starts off, so each
            // change is visible to the asserts.
            Kit.Get<GameObject>(s, "_coverButtonView").AddComponent<ScaleAnimation>().scaleList = new List<Vector3> { Vector3.zero, Vector3.one };
            Kit.Get<GameObject>(s, "_light").SetActive(false);
            Kit.Get<Button>(s, "_coverButton").transform.localPosition = new Vector3(0, -420, 0);
            Kit.Get<Button>(s, "_timeButton").transform.localPosition = new Vector3(-300, -420, 0);
            Kit.Get<Button>(s, "_temperatureButton").transform.localPosition = new Vector3(300, -420, 0);
        }, "_coverButton", "_timeButton", "_temperatureButton");
        int finished = -1;
        Messenger.AddListener<int>("GameFinishStep", s => finished = s);
        Player.Run(5.5f);
        var light = Kit.Get<GameObject>(step, "_light");
        var dial = Kit.Get<RectTransform>(step, "_timeShow");

        Player.Tap(Kit.At(Kit.Get<Button>(step, "_coverButton")));
        Assert.True(Kit.Get<GameObject>(step, "_coverButtonView").activeSelf);
        Player.Tap(Kit.At(Kit.Get<Button>(step, "_timeButton")));
        Player.Run(1.5f);
        Assert.False(light.activeSelf);
        Player.Tap(Kit.At(Kit.Get<Button>(step, "_temperatureButton")));
        Assert.True(Player.RunUntil(() => light.activeSelf, 2));
        // The bake is timed from the frame the light came on. Ten seconds in, the time dial's z
        // angle is between 265 and 275. The light goes off between 20 and 20.5 s after start.
        float start = Player.Time;

        Player.Run(10);
        Assert.InRange(dial.localEulerAngles.z, 265f, 275f);
        Assert.True(Player.RunUntil(() => !light.activeSelf, 12));
        Assert.InRange(Player.Time - start, 20f, 20.5f);
        // The step has not finished when the light goes off; GameFinishStep with 6 follows within
        // 4 s more.
        Assert.Equal(-1, finished);
        Assert.True(Player.RunUntil(() => finished == 6, 4));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Step eight (number 7): the first cake is dragged into its trigger, the cream spoon is
    /// tapped, and the held spoon is moved across the first layer.
    /// </summary>
    [Fact]
    public void ALayerIsCreamedOnlyOnceEightyPercentIsPaintedThenTheNextMouldComes()
    {
        var step = CakeKit.Step<CakeMakeStep8>(7, CakeKit.CreamSetUp);
        var cake = Kit.Get<List<UGUIDrag>>(step, "_dragCakes")[0];
        var layer = Kit.Get<List<RenderTexturePainter>>(step, "_paintCanvas")[0];
        var done = Kit.Get<List<DynamicAsset>>(step, "_paintFinishs")[0];
        var spoon = Kit.Get<UGUIDrag>(step, "_spoonForCream");
        Player.Run(1.2f);
        Player.Drag(Kit.At(cake), Kit.At(Kit.Get<List<GameObject>>(step, "_triggers")[0]));
        Player.Run(1.2f);
        Player.Tap(Kit.At(spoon));
        Player.Run(1.5f);

        // The layer is 300 wide with a centred pivot, so -135 is 15 units in from its left edge.
        // The last sweep ends at +135, 15 in from the right edge. The first 18 moves give between
        // 30 % and 79 % painted.
        Vector2 left = Kit.At(layer) + new Vector2(-135, 0);
        Player.MouseDown(Kit.At(spoon));
        Player.Frame();
        CakeKit.Move(Kit.At(spoon), left, 10);
        CakeKit.Move(left, left + new Vector2(80, 0), 8);
        float painted = Singleton<GameModel>.Instance.Progress;
        Assert.InRange(painted, 0.3f, 0.79f);
        Assert.False(done.gameObject.activeSelf);
        CakeKit.Move(left + new Vector2(80, 0), left + new Vector2(270, 0), 12);
        Player.MouseUp();
        Player.Frame();

        // At 80 % or more, the finished layer is shown and the paint layer's node is hidden. After
        // 1.6 s the second mould stands at (195, 250).
        Assert.True(Singleton<GameModel>.Instance.Progress >= 0.8f);
        Assert.True(done.gameObject.activeSelf);
        Assert.False(layer.transform.parent.gameObject.activeSelf);
        Player.Run(1.6f);
        Assert.Equal(new Vector3(195, 250, 0), Kit.Get<List<RectTransform>>(step, "_moulds")[1].localPosition);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }
}

/// <summary>
/// Builds the cake scene, its view prefab with the ten steps, and the widgets the recipe opens.
/// </summary>
static class CakeKit
{
    /// <summary>
    /// Scale keyframes of one and 1.1 in x and y, used for the ScaleAnimations added to step
    /// objects.
    /// </summary>
    public static List<Vector3> Pulse()
    {
        return new List<Vector3> { Vector3.one, new Vector3(1.1f, 1.1f, 1) };
    }

    /// <summary>The CakeMake scene (on a camera-mode canvas if asked) with `start` on, run to its first frame; the view's steps.</summary>
    public static List<BaseStep> Scene(bool locked, bool camera = false)
    {
        // The scene manager, widgets and view prefab are registered before the build, because the
        // CakeMakeScene added with start set opens CakeMakeView by the frame run below.
        Kit.RegisterSceneManger();
        Widgets();
        Kit.RegisterView<CakeMakeView>(v => View(v, locked), ("_steps", 0));
        Player.Build(() => Player.SetField((camera ? Kit.CameraCanvas() : Kit.Canvas()).gameObject.AddComponent<CakeMakeScene>(), "start", true));
        Player.Frame();
        return Kit.Get<List<BaseStep>>(ViewManager.Instance.GetView<CakeMakeView>(), "_steps");
    }

    /// <summary>One step alone under the canvas (hidden, as in the view), then begun as the view begins it.</summary>
    public static T Step<T>(int number, Action<T> setUp, params string[] live) where T : BaseStep
    {
        Widgets();
        T step = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            // The step fills a 1920x1080 node on a fresh canvas that ViewManager is initialised
            // with.
            step = Kit.Wire(Kit.Node<T>(typeof(T).Name, canvas, 0, 0, 1920, 1080));
            step.StepNumber = number;
            // setUp runs before Prepare, so objects it adds are prepared too. The FrameAnimation
            // that MixStep adds to _shellBreaking gets its DynamicAsset check and its frames this
            // way.
            setUp(step);
            Prepare(step, live);
        });
        // step is assigned inside the Build callback and is read only after Build has returned.
        step.Begin();
        return step;
    }

    /// <summary>Step 4 begun: both tools take the pointer and drag with a DragTrigger, the bowl and mix triggers overlap.</summary>
    public static CakeMakeStep4 MixStep()
    {
        return Step<CakeMakeStep4>(3, s =>
        {
            Kit.Get<RectTransform>(s, "_materials").gameObject.AddComponent<ScaleAnimation>().scaleList = Pulse();
            Kit.Get<DynamicAsset>(s, "_mixture").gameObject.AddComponent<ScaleAnimation>().scaleList = Pulse();
            foreach (var tool in new[] { "_shellBreaking", "_blenderHand" })
            {
                var drag = Kit.Get<UGUIDrag>(s, tool);
                drag.gameObject.AddComponent<DragTrigger>();
                drag.gameObject.AddComponent<DynamicAsset>();
            }
            // Only _shellBreaking gets a FrameAnimation, and it is the one name passed as live, so
            // it is the only Graphic that takes raycasts.
            Kit.Get<UGUIDrag>(s, "_shellBreaking").gameObject.AddComponent<FrameAnimation>();
            // The bowl and mix triggers get the same 300x200 rect at (100, -60), so a tool dropped
            // on the bowl is inside the mix trigger too.
            Trigger(Kit.Get<GameObject>(s, "_triggerBowl"), "trigger_bowl", 100, -60, 300, 200);
            Trigger(Kit.Get<GameObject>(s, "_triggerMix"), "trigger_mix", 100, -60, 300, 200);
        }, "_shellBreaking");
    }

    /// <summary>A trigger collider named as the step's code expects, placed in its step.</summary>
    public static void Trigger(GameObject go, string name, float x, float y, float w, float h)
    {
        go.name = name;
        go.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    /// <summary>Holds the pointer and moves it 20 px to and fro each frame for that long.</summary>
    public static void Stir(Vector2 at, float seconds)
    {
        // At 60 frames a second, 5 s gives 300 frames, alternately +20 and -20 px from at, so the
        // pointer jumps 40 px each frame. A fraction of a frame counts as a whole one: 1.01 s
        // gives 61 frames.
        for (int i = 0; i < seconds * 60; i++)
        {
            Player.MouseMove(at + new Vector2(i % 2 == 0 ? 20 : -20, 0));
            Player.Frame();
        }
    }

    /// <summary>Moves the held pointer in steps, a frame each.</summary>
    public static void Move(Vector2 from, Vector2 to, int steps)
    {
        // Starts at i = 1, so the first frame is already one step away from `from` and the last
        // lands exactly on `to`. With 10 steps from A to B, the first move is A + (B - A) * 0.1.
        for (int i = 1; i <= steps; i++)
        {
            Player.MouseMove(from + (to - from) * ((float)i / steps));
            Player.Frame();
        }
    }

    /// <summary>
    /// FrameAnimations get their DynamicAsset and frames; drags keep no drag parent (Wire made one); only the named
    /// objects take the pointer.
    /// </summary>
    static void Prepare(Component root, params string[] live)
    {
        foreach (var d in root.GetComponentsInChildren<UGUIDrag>(true))
        {
            if (d.dragingParentNode)
            {
                // DestroyImmediate removes the drag parent within this call, before the step runs
                // a frame.
                UnityEngine.Object.DestroyImmediate(d.dragingParentNode.gameObject);
            }
            d.dragingParentNode = null;
        }
        foreach (var f in root.GetComponentsInChildren<FrameAnimation>(true))
        {
            if (!f.GetComponent<DynamicAsset>())
            {
                f.gameObject.AddComponent<DynamicAsset>();
            }
            // Every FrameAnimation gets the same two frame names, replacing any it had.
            f.SpriteUrl = new List<string> { "f1.png", "f2.png" };
        }
        foreach (var g in root.GetComponentsInChildren<Graphic>(true))
        {
            // A Graphic takes raycasts only when its object's name is in live. With no names, as
            // for ProgressWidget, every Graphic under root is turned off.
            g.raycastTarget = Array.IndexOf(live, g.name) >= 0;
        }
    }

    static void Widgets()
    {
        Kit.RegisterFinger();
        Kit.RegisterView<ProgressWidget>(w => Prepare(w));
        Kit.RegisterView<MiniStoreWidget>();
        // TipsWidget gets a StartOver node under _tips; the home-button test looks it up by name.
        Kit.RegisterView<TipsWidget>(w => Kit.Node("StartOver", Kit.Get<Transform>(w, "_tips")));
        Kit.RegisterView<EatWidget>(w => Kit.Get<List<Button>>(w, "_games")[0].name = "Cake");
    }

    static void View(CakeMakeView view, bool locked)
    {
        view.start = true;
        Kit.Get<LockedObj>(view, "_locked").gameObject.AddComponent<Button>();
        // _locked gets a Button either way. Only a locked run fills in its four lock fields.
        if (locked)
        {
            var lockedObj = Kit.Get<LockedObj>(view, "_locked");
            Player.SetField(lockedObj, "unlockContent", LockModel.UnlockContent.UnlockFood);
            Player.SetField(lockedObj, "unlockType", LockModel.UnLockType.UnLockIap);
            Player.SetField(lockedObj, "unlockTime", LockModel.UnLockTime.UnLockOnce);
            Player.SetField(lockedObj, "lockedId", "CakeMake");
        }
        var steps = new List<BaseStep>();
        var types = new[] { typeof(CakeMakeStep1), typeof(CakeMakeStep2), typeof(CakeMakeStep3), typeof(CakeMakeStep4), typeof(CakeMakeStep5),
            typeof(CakeMakeStep6), typeof(CakeMakeStep7), typeof(CakeMakeStep8), typeof(CakeMakeStep9), typeof(CakeMakeStep10) };
        // The ten steps are full-screen nodes added in order, so each StepNumber, taken from
        // steps.Count before the add, equals its index, 0 to 9.
        foreach (var type in types)
        {
            var go = Kit.Node(type.Name, view.transform, 0, 0, 1920, 1080);
            go.AddComponent<Image>();
            if (type == typeof(CakeMakeStep10))
            {
                Kit.Wire(go.AddComponent<TakePhotoSetting>());
            }
            var step = (BaseStep)go.AddComponent(type);
            Kit.Wire(step);
            step.StepNumber = steps.Count;
            steps.Add(step);
        }
        // Step 1: milk and salt are tapped; the spoon is tapped, then dragged onto the bowl's trigger.
        var step1 = steps[0];
        Kit.Get<RectTransform>(step1, "_milk").gameObject.AddComponent<Button>();
        var spoon = Kit.Get<UGUIDrag>(step1, "_spoonForBakingPowder");
        spoon.gameObject.AddComponent<Button>();
        spoon.gameObject.AddComponent<DragTrigger>();
        var powder = Kit.Get<RectTransform>(step1, "_spoonBakingPowder");
        // worldPositionStays false keeps the powder's local position, rotation and scale, now
        // relative to the spoon, so it moves with the spoon.
        powder.SetParent(spoon.transform, false);
        powder.gameObject.AddComponent<AlphaAnimation>().alphaList = new List<float> { 1, 0 };
        // The bowl trigger is a new node under _bowlParent named trigger_Bowl; the first test
        // finds it with Kit.Find.
        Trigger(Kit.Node("bowl", Kit.Get<RectTransform>(step1, "_bowlParent")), "trigger_Bowl", 0, 0, 300, 200);
        Kit.Get<RectTransform>(steps[1], "_butterParent").gameObject.AddComponent<Button>();
        // Step 10: the click area on the cake (a Button) takes the taps; Next sits at the side.
        var area = Kit.Get<RectTransform>(steps[9], "_clickArea");
        area.gameObject.AddComponent<Button>();
        // The click area spans x from -400 to 400 and y from -300 to 200 in its step. Next, at
        // (700, 300), lies outside it, so taps on the area never reach Next.
        area.localPosition = new Vector3(0, -50, 0);
        area.sizeDelta = new Vector2(800, 500);
        var next = Kit.Get<Button>(steps[9], "nextButton");
        next.transform.localPosition = new Vector3(700, 300, 0);
        foreach (var step in steps)
        {
            // Every step is prepared with only _milk and _salt live, then hidden. The first test
            // checks that step one is shown again once the scene starts.
            Prepare(step, "_milk", "_salt");
            step.gameObject.SetActive(false);
        }
        // Runs after the loop that turned these two off, so the click area and Next take the
        // pointer.
        area.GetComponent<Image>().raycastTarget = next.GetComponent<Image>().raycastTarget = true;
        Player.SetField(view, "_steps", steps);
    }

    /// <summary>Step 8: moulds carry the cake layers, stand slots and triggers match, each layer paints under its own trigger.</summary>
    public static void CreamSetUp(CakeMakeStep8 s)
    {
        var stand = Kit.Get<RectTransform>(s, "_cakeStand");
        var spoon = Kit.Get<UGUIDrag>(s, "_spoonForCream");
        spoon.gameObject.AddComponent<Button>();
        spoon.gameObject.AddComponent<DragTrigger>();
        Kit.Get<RectTransform>(s, "_spoonCream").SetParent(spoon.transform, false);
        // One 128x128 pen texture is shared by all four painters.
        var pen = new Texture2D(128, 128);
        for (int i = 0; i < 3; i++)
        {
            // For layer i, y = -80 + 70i gives -80, -10 and 60. The stand cake and its paint layer
            // sit at that height on the stand, and the trigger at y - 49, 25 to the left.
            float y = -80 + 70 * i;
            var cake = Kit.Get<List<UGUIDrag>>(s, "_dragCakes")[i];
            cake.transform.SetParent(Kit.Get<List<RectTransform>>(s, "_moulds")[i], false);
            cake.gameObject.AddComponent<DragTrigger>();
            Kit.Get<List<RectTransform>>(s, "_standCakes")[i].SetParent(stand, false);
            Kit.Get<List<RectTransform>>(s, "_standCakes")[i].localPosition = new Vector3(0, y, 0);
            Trigger(Kit.Get<List<GameObject>>(s, "_triggers")[i], "trigger_" + i, -25, -49 + y, 300, 100);
            Layer(Kit.Get<List<RenderTexturePainter>>(s, "_paintCanvas")[i], stand, y, pen);
            // Finished layers start hidden; the cream test expects the first one shown once 80 %
            // is painted.
            Kit.Get<List<DynamicAsset>>(s, "_paintFinishs")[i].gameObject.SetActive(false);
        }
        // _cakePaintCanvas gets its own layer at the stand's centre, y 0.
        Layer(Kit.Get<RenderTexturePainter>(s, "_cakePaintCanvas"), stand, 0, pen);
    }

    static void Layer(RenderTexturePainter painter, RectTransform stand, float y, Texture2D pen)
    {
        // Each painter sits at the centre of a new 300x100 trigger node on the stand, the same
        // size as the painter, with a PaintCompleteChecker. The node starts inactive, and the
        // cream test checks it is hidden again once its layer is done.
        var layer = Kit.Node("layer", stand, 0, y, 300, 100);
        layer.AddComponent<BoxCollider2D>().isTrigger = true;
        painter.transform.SetParent(layer.transform, false);
        painter.transform.localPosition = Vector3.zero;
        ((RectTransform)painter.transform).sizeDelta = new Vector2(300, 100);
        painter.gameObject.AddComponent<PaintCompleteChecker>();
        painter.penTex = pen;
        layer.SetActive(false);
    }
}
