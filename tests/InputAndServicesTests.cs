/*
 * Drives the game's drag tools, touch layer, painting, store, locks and scene changes through
 * simulated pointer input and raised service callbacks, each test starting from the state GameTest
 * clears. The helpers build what several tests share: a stage canvas wired to the view manager,
 * named trigger colliders, a recorder for drag trigger messages, a configured dish lock and
 * multi-point strokes. A test builds its objects inside Player.Build, sends input, advances time
 * with Player.Run or RunUntil, and then checks positions, messages, prefs and logs. Clean runs
 * last, so an exception or error logged anywhere in the test fails it.
 */
using System.Collections.Generic;
using System.Reflection;
using Games;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The pointer on dragged tools and listeners (issue 6) and as touches on the touch layer, painting a surface (issue 7), and the platform's
/// purchase, video and interstitial services as the store, the locks and the scene changes use them (issue 8).
/// </summary>
public class InputAndServicesTests : GameTest
{
    // A serialized field of a game object, read as the inspector shows it.

    // The canvas under the view manager, with the hint finger's prefab (its images let the pointer through).
    static RectTransform Stage()
    {
        var canvas = Kit.Canvas();
        ViewManager.Instance.Init(canvas);
        // RegisterFinger makes every graphic of the finger ignore raycasts, so a hint finger shown
        // over a tool never takes the tap meant for the tool.
        Kit.RegisterFinger();
        return canvas;
    }

    /// <summary>
    /// Names the node, because the drag trigger messages report the name (a drop on the bowl is
    /// heard as "True trigger_Bowl"). The collider is w by h and centred on the parent's origin.
    /// </summary>
    static GameObject Trigger(string name, Transform parent, float w, float h)
    {
        var trigger = Kit.Node(name, parent, 0, 0, w, h);
        trigger.AddComponent<BoxCollider2D>().isTrigger = true;
        return trigger;
    }

    static List<string> HearTriggers()
    {
        var heard = new List<string>();
        // Each message is kept as its bool and the trigger name, for example "False trigger_Pan"
        // on an exit. The listener stays until GameTest's Messenger.Cleanup.
        Messenger.AddListener<bool, string>("UguiDragTriggers", (on, name) => heard.Add(on + " " + name));
        return heard;
    }

    // A dish's lock as the make views hold it: food content, bought in the mini store or watched for free once.
    static LockedObj DishLock(Transform parent)
    {
        // Wire gives the lock a child for each empty serialized field, so _lockedAnimation is read
        // below as a ready AlphaAnimation. The Button lets taps and clicks reach the lock.
        var locked = Kit.Wire(Kit.Node<LockedObj>("lockedObj", parent, 0, 300, 300, 300));
        locked.gameObject.AddComponent<Button>();
        Player.SetField(locked, "unlockType", LockModel.UnLockType.UnLockIap);
        Player.SetField(locked, "unlockContent", LockModel.UnlockContent.UnlockFood);
        Player.SetField(locked, "unlockTime", LockModel.UnLockTime.UnLockOnce);
        // The lock's id "corn" is what the unlock tests later find saved as the "corn0" pref.
        Player.SetField(locked, "lockedId", "corn");
        Player.SetField(locked, "autoLocked", true);
        var fade = Kit.Get<AlphaAnimation>(locked, "_lockedAnimation");
        // Fades from 1 to 0 over 0.3 s, so the 0.5 s and 1 s runs in the lock tests outlast the
        // fade.
        fade.alphaList = new List<float> { 1, 0 };
        fade.DurationTime = 0.3f;
        return locked;
    }

    // Presses at the first point, moves through the others in small steps a frame each, and releases.
    static void Stroke(params Vector2[] points)
    {
        Player.MouseDown(points[0]);
        Player.Frame();
        for (int i = 1; i < points.Length; i++)
        {
            for (int s = 1; s <= 8; s++)
            {
                // Splits each segment into eighths. From (0,0) to (80,0) the moves land at x 10,
                // 20, up to 80. With a single point the stroke is only a press and a release.
                Player.MouseMove(points[i - 1] + (points[i] - points[i - 1]) * (s / 8f));
                Player.Frame();
            }
        }
        Player.MouseUp();
        Player.Frame();
    }

    static void Clean()
    {
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    [Fact]
    public void TheBakingPowderSpoonSpringsBackWhenDroppedAsideAndPoursWhenDraggedOntoTheBowl()
    {
        CakeMakeStep1 step = null;
        UGUIDrag spoon = null;
        GameObject bowl = null;
        Player.Build(() =>
        {
            step = Kit.Wire(Kit.Node<CakeMakeStep1>("CakeMakeStep1", Stage(), 0, 0, 1920, 1080));
            spoon = Kit.Get<UGUIDrag>(step, "_spoonForBakingPowder");
            // Drags the spoon without a drag parent node; Wire leaves that field empty as well.
            spoon.dragingParentNode = null;
            spoon.gameObject.AddComponent<Button>();
            // Gives the spoon a DragTrigger so its overlaps are reported as "UguiDragTriggers"
            // messages.
            spoon.gameObject.AddComponent<DragTrigger>();
            Kit.Get<RectTransform>(step, "_milk").gameObject.AddComponent<Button>();
            var powder = Kit.Get<RectTransform>(step, "_spoonBakingPowder");
            // The powder is put under the spoon so it travels with it.
            powder.SetParent(spoon.transform, false);
            powder.gameObject.AddComponent<AlphaAnimation>().alphaList = new List<float> { 1, 0 };
            bowl = Trigger("trigger_Bowl", Kit.Get<RectTransform>(step, "_bowlParent"), 200, 200);
        });
        var heard = HearTriggers();
        Player.Frame();
        step.Begin();
        // The spoon's button is enabled only once the step's opening has played. Tapping it then
        // enables the drag itself within 2 s.
        Assert.True(Player.RunUntil(() => spoon.GetComponent<Button>().enabled, 5));
        Player.Tap(Kit.At(spoon));
        Assert.True(Player.RunUntil(() => spoon.enabled, 2));
        // The home point is taken after the drag is enabled. Both later drops are checked against
        // it.
        var rest = spoon.transform.localPosition;

        // Drops 500 px left and 300 px up, clear of the bowl. The spoon is away from home at
        // release and back within 0.5 s, and no trigger message is heard.
        Player.Drag(Kit.At(spoon), Kit.At(spoon) + new Vector2(-500, 300));
        Assert.NotEqual(rest, spoon.transform.localPosition);
        Player.Run(0.5f);
        Assert.Equal(rest, spoon.transform.localPosition);
        Assert.Empty(heard);

        // A drop on the bowl is heard as one entry, turns the drag off and slides the baking
        // powder in to x -550.
        Player.Drag(Kit.At(spoon), Kit.At(bowl));
        Assert.Equal(new[] { "True trigger_Bowl" }, heard);
        Assert.False(spoon.canDrag);
        Assert.True(Player.RunUntil(() => Kit.Get<RectTransform>(step, "_bakingPowder").localPosition.x == -550, 5));
        Assert.True(Kit.Get<RectTransform>(step, "_bowlBakingPowder").gameObject.activeSelf);
        Assert.Equal(rest, spoon.transform.localPosition);
        Clean();
    }

    [Fact]
    public void TappingACustomersHeadChoosesThemAndOpensThePhotoOnceTheCameraIsAllowed()
    {
        // The counts make four children and four head buttons. Wire names them _headButton0 to
        // _headButton3, and that name is what the model stores as the chosen customer.
        Kit.RegisterView<CharacterView>(null, ("_children", 4), ("_headButton", 4));
        Kit.RegisterView<TakePhotoWidget>();
        Player.Build(() => Stage());
        var view = ViewManager.Instance.OpenView<CharacterView>();
        var heads = Kit.Get<Button[]>(view, "_headButton");
        for (int i = 0; i < heads.Length; i++)
        {
            // Places the heads at x -600, -200, 200 and 600 so that no two overlap. heads[2] sits
            // at 200.
            heads[i].transform.localPosition = new Vector3(-600 + 400 * i, 300, 0);
        }
        Player.Frame();

        Player.Tap(Kit.At(heads[2]));
        Assert.Equal("_headButton2", Singleton<GameModel>.Instance.CurrentChooseNpc);
        Assert.True(WidgetManager.GetWidget<TakePhotoWidget>().gameObject.activeSelf);
        Clean();
    }

    [Fact]
    public void TurningCanDragOffMidDragLeavesTheToolWhereItIsAndTheReleaseStillEndsTheDrag()
    {
        UGUIDrag tool = null;
        // The tool sits at the canvas centre, which is screen point (960,540). A move to
        // (1060,540) puts it 100 px right, at local (100,0,0).
        Player.Build(() => tool = Kit.Node<UGUIDrag>("tool", Kit.Canvas()));
        // Turns off the return on release, so the final position can be read after the drag.
        tool.releaseAutoBack = false;
        int ended = 0;
        tool.OnEndDragAction += (d, e) => ended++;

        Player.MouseDown(Kit.At(tool));
        Player.Frame();
        Player.MouseMove(new Vector2(1060, 540));
        Player.Frame();
        Assert.True(tool.isDragging);
        // The move after canDrag goes false leaves the tool at 100 and ends isDragging. The
        // release still raises OnEndDragAction once.
        tool.canDrag = false;
        Player.MouseMove(new Vector2(1300, 700));
        Player.Frame();
        Assert.False(tool.isDragging);
        Assert.Equal(new Vector3(100, 0, 0), tool.transform.localPosition);
        Player.MouseUp();
        Player.Frame();
        Assert.Equal(1, ended);
    }

    [Fact]
    public void LeavingATriggerSendsTheExitOnceAndStayingInsideSendsTheEntryOnce()
    {
        UGUIDrag tool = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            // The tool starts at local x -600, which is screen x 360, left of the trigger.
            tool = Kit.Node<UGUIDrag>("tool", canvas, -600, 0);
            tool.gameObject.AddComponent<DragTrigger>();
            // The 200 by 200 trigger spans screen x 860 to 1060 and y 440 to 640.
            Trigger("trigger_Pan", canvas, 200, 200);
        });
        tool.releaseAutoBack = false;
        var heard = HearTriggers();

        // The stroke enters at (950,540), stays inside to (980,560), leaves toward (1700,540) and
        // ends outside at (1800,900). That yields exactly one entry and one exit.
        Stroke(Kit.At(tool), new Vector2(950, 540), new Vector2(980, 560), new Vector2(1700, 540), new Vector2(1800, 900));
        Assert.Equal(new[] { "True trigger_Pan", "False trigger_Pan" }, heard);
        Clean();
    }

    [Fact]
    public void OnTheTouchLayerOneFingerMovesByItsStepsAndTwoFingersZoomApartAndRotateTurning()
    {
        Player.Build(() => Kit.Node<GlobalTouch>("touch", Kit.Canvas(), 0, 0, 1920, 1080));
        var moves = new List<Vector2>();
        var zooms = new List<float>();
        var turns = new List<float>();
        GlobalTouch.OnMove = d => moves.Add(d);
        GlobalTouch.OnZoom = z => zooms.Add(z);
        GlobalTouch.OnRotate = r => turns.Add(r);

        // A drag of (300,-100) is expected to arrive as ten moves of (30,-10). Zero deltas from
        // frames without motion are dropped before counting.
        Player.Drag(new Vector2(500, 500), new Vector2(800, 400));
        moves.RemoveAll(d => d == Vector2.zero);
        Assert.Equal(10, moves.Count);
        Assert.All(moves, d => Assert.True(Vector2.Distance(d, new Vector2(30, -10)) < 0.01f, d.ToString()));

        Player.MouseDown(new Vector2(900, 540));
        Player.SecondFinger(new Vector2(1000, 540));
        Player.Frame();
        // 100 px further apart is a zoom of 1; a quarter turn of the second finger around the first is 90 * pi / 2.
        Player.MouseMove(new Vector2(850, 540));
        Player.SecondFinger(new Vector2(1050, 540));
        Player.Frame();
        Player.SecondFinger(new Vector2(850, 740));
        Player.Frame();
        Player.MouseUp();
        Player.SecondFinger(null);
        Player.Frame();

        // The spread grows from 100 px to 200 px, and the second finger turns a quarter around the
        // first. Each gesture is reported once.
        Assert.Equal(1f, Assert.Single(zooms), 3);
        Assert.Equal(90 * Mathf.PI / 2, Assert.Single(turns), 3);
        // The count of moves stays at ten, so the two-finger gesture adds no moves.
        Assert.Equal(10, moves.Count);
        // These callbacks are static and GameTest's Clear leaves them set, so they are cleared
        // here before later tests run.
        GlobalTouch.OnMove = null;
        GlobalTouch.OnZoom = GlobalTouch.OnRotate = null;
    }

    [Fact]
    public void BrushingMayonnaiseOutsideTheCobPaintsNothingAndCoveringItMovesOnToTheHerbs()
    {
        CornMakeStep5 step = null;
        UGUIDrag brush = null;
        PaintCompleteChecker checker = null;
        Player.Build(() =>
        {
            step = Kit.Wire(Kit.Node<CornMakeStep5>("CornMakeStep5", Stage(), 0, 0, 1920, 1080));
            brush = Kit.Get<UGUIDrag>(step, "_brush");
            brush.dragingParentNode = null;
            // Puts the brush 300 px right of centre, off the cob, so the first stroke starts
            // outside the paint area.
            brush.transform.localPosition = new Vector3(300, 0, 0);
            var area = (RectTransform)Kit.Get<RenderTexturePainter>(step, "_paintCanvas").transform;
            area.sizeDelta = new Vector2(400, 200);
            area.localPosition = new Vector3(0, -100, 0);
            // The checker on the 400 by 200 paint area reports the covered share as Progress.
            checker = area.gameObject.AddComponent<PaintCompleteChecker>();
        });
        var next = Kit.Get<Button>(step, "_nextButton");
        Player.Frame();
        step.Begin();
        // Waits for the mayonnaise bowl to slide in to x 17 before brushing.
        Assert.True(Player.RunUntil(() => Kit.Get<RectTransform>(step, "_bowlMeyo").localPosition.x == 17, 5));

        // The paint lands 140 px under the brush; the cob's area spans x 760..1160, y 340..540 on screen.
        var tip = new Vector2(0, 140);
        // The pointer runs at y 460, so the paint lands at y 320, below the area's lower bound of
        // 340. Progress stays 0.
        Stroke(Kit.At(brush), new Vector2(1145, 320) + tip, new Vector2(775, 320) + tip);
        Assert.Equal(0, checker.Progress);
        Player.Run(0.5f);

        var path = new List<Vector2> { Kit.At(brush) };
        for (int row = 0; row < 4; row++)
        {
            // The rows zigzag between x 775 and 1145 and paint at y 365, 415, 465 and 515. All
            // four rows fall inside the area's x 760 to 1160 and y 340 to 540.
            path.Add(new Vector2(row % 2 == 0 ? 1145 : 775, 365 + 50 * row) + tip);
            path.Add(new Vector2(row % 2 == 0 ? 775 : 1145, 365 + 50 * row) + tip);
        }
        Stroke(path.ToArray());
        Assert.True(checker.Progress >= 0.8f);
        // Covering the cob to 0.8 or more ends the brushing. The caraway bowl slides to x -9, the
        // brush and the next button hide, and the caraway drag turns on.
        Assert.True(Player.RunUntil(() => Kit.Get<RectTransform>(step, "_bowelCaraway").localPosition.x == -9, 3));
        Assert.False(brush.gameObject.activeSelf);
        Assert.False(next.gameObject.activeSelf);
        Assert.True(Kit.Get<UGUIDrag>(step, "_carawayDrag").enabled);
        Clean();
    }

    [Fact]
    public void TheStoresFoodPackStaysLockedWhileBillingAnswersUnpaidAndUnlocksWhenThePurchaseSucceeds()
    {
        Kit.RegisterView<StoreWidget>();
        LockedObj dish = null;
        Player.Build(() => dish = DishLock(Stage()));
        var heard = new List<LockModel.UnlockContent>();
        // Records each "UnlockByType" message, so the test can show that nothing unlocks until a
        // paid purchase.
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType", c => heard.Add(c));
        var store = WidgetManager.OpenWidget<StoreWidget>();
        Player.Frame();

        string food = AppConfigs.Iapid_food;
        Assert.True(Player.Click(Kit.Get<Button>(store, "_allFoodButton")));
        Player.Run(0.5f);
        // The billing answer is read from the log: the purchase of the food pack is reported as
        // not paid.
        Assert.Contains(Player.Logs, l => l.Contains("purchase " + food) && l.Contains("not paid"));
        Assert.False(Singleton<LockModel>.Instance.isFoodUnlocked);
        Assert.Empty(heard);
        Assert.True(dish.gameObject.activeSelf);

        // Raises the purchase result the store waits for. It unlocks food once, saves 1 under the
        // product id and hides the dish lock.
        PluginManager.Instance.RaisePurchaseSuccess(food);
        Assert.Equal(new[] { LockModel.UnlockContent.UnlockFood }, heard);
        Assert.Equal(1, PlayerPrefs.GetInt(food, 0));
        Assert.False(dish.gameObject.activeSelf);
        Clean();
    }

    [Fact]
    public void ALockedDishWatchedForFreeStaysLockedWithoutAVideoAndUnlocksAfterARewardedOne()
    {
        Kit.RegisterView<MiniStoreWidget>();
        // The SceneManger and RewardAds prefabs are registered because the free unlock loads them
        // through Resources.
        Kit.RegisterSceneManger();
        Player.RegisterPrefab("RewardAds", () => Kit.Node<RewardAds>("RewardAds").gameObject);
        LockedObj dish = null;
        Player.Build(() => dish = DishLock(Stage()));
        int started = 0;
        // Counts unlock callbacks, so the test can show a rewarded video starts the dish exactly
        // once.
        dish.SetUnLockCallBack(() => started++);
        Player.Frame();
        // Tapping the food lock opens the mini store. Its free button is looked up on the instance
        // that was opened.
        Player.Tap(Kit.At(dish));
        var mini = Object.FindObjectOfType<MiniStoreWidget>();
        var free = Kit.Get<Button>(mini, "_getForFreeButton");

        // With no rewarded video, the first try logs "no rewarded video", shows no popup and
        // leaves the lock and its "corn0" pref untouched.
        Assert.True(Player.Click(free));
        Player.Run(0.5f);
        Assert.Contains(Player.Logs, l => l.Contains("no rewarded video"));
        Assert.Null(Object.FindObjectOfType<RewardAds>());
        Assert.True(dish.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("corn0"));

        // The stand-in never plays a video: the reward is raised while the popup still waits for it.
        Assert.True(Player.Click(free));
        // A reward with the skipped flag false unlocks the dish, saves "corn0" as 1, runs the
        // callback once and closes both the mini store and the popup.
        PluginManager.Instance.RaiseAdsReward("unlock", 1, false);
        Player.Run(1);
        Assert.False(dish.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("corn0", 0));
        Assert.Equal(1, started);
        Assert.False(mini.gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<RewardAds>());
        Clean();
    }

    [Fact]
    public void AVideoLockWithNoVideoOrASkippedOneStaysLockedAndTappable()
    {
        Kit.RegisterSceneManger();
        Player.RegisterPrefab("RewardAds", () => Kit.Node<RewardAds>("RewardAds").gameObject);
        LockedObj dish = null;
        Player.Build(() => dish = DishLock(Stage()));
        // Changed after Build, so this lock asks for a video directly instead of opening the mini
        // store.
        Player.SetField(dish, "unlockType", LockModel.UnLockType.UnLockVideo);
        Player.Frame();
        var image = dish.GetComponent<Image>();

        Player.Tap(Kit.At(dish));
        Player.Run(0.5f);
        Assert.Contains(Player.Logs, l => l.Contains("no rewarded video"));
        Assert.Null(Object.FindObjectOfType<RewardAds>());
        // The lock's image still takes raycasts, so the dish can be tapped again after the failed
        // try.
        Assert.True(image.raycastTarget);

        // A skipped video, reported while the popup still waits for it.
        Assert.True(Player.Click(dish.GetComponent<Button>()));
        // With the skipped flag true, no reward is granted: the dish stays locked and no "corn0"
        // pref is written.
        PluginManager.Instance.RaiseAdsReward("unlock", 1, true);
        Assert.True(image.raycastTarget);
        Player.Run(0.5f);
        Assert.True(dish.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("corn0"));
        Clean();
    }

    [Fact]
    public void ASceneChangeTriesAnInterstitialAndWithNoneShowingMovesOnAndDropsTheMask()
    {
        Kit.RegisterSceneManger();
        Player.RegisterScene("launch", () => Kit.Node("launchRoot"));
        Player.RegisterScene("GameStart", () => Kit.Node("homeRoot"));
        Player.RegisterScene("NPC", () => Kit.Node("npcRoot"));
        // Sets the current scene by hand so the first change runs from launch to GameStart.
        SceneManger.Instance.currentScene = "launch";
        SceneManger.Instance.ChangeScene("GameStart");
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "GameStart", 2));
        // Raises the mask so the test can check that the next change lowers it.
        SceneManger.Instance.SetMaskStatus(true);

        // Changing through GameModel passes the module name along with the scene. The test expects
        // the interstitial to be asked for, the scene to load even though no ad shows, the Android
        // mask to drop and ModuleManager to hold the module.
        Singleton<GameModel>.Instance.ChangeScene("NPC", "food1.0_character");
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "NPC", 3));
        Assert.Contains(Player.Logs, l => l.Contains("ShowAd(2722)"));
        Assert.False(Kit.Get<GameObject>(SceneManger.Instance, "maskAndroid").activeSelf);
        Assert.Equal("food1.0_character", ModuleManager.Instance.Current);
        Clean();
    }
}
