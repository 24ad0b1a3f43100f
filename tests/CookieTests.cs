/*
 * Drives the cookie-making view through its ten steps in a built test scene by simulating clicks,
 * taps, drags and frames, then checks step activation, the game model and that no exception was
 * logged. OpenScene registers the view and the three widgets with setup callbacks. BuildSteps
 * creates and wires one node per step type, and Prepare adjusts drag tools, animations, locks and
 * pointer targets before the scene component is built and the step list is read back from the
 * view. Most tests skip ahead with Finish, which ends the step before the one under test, so that
 * step is already active when interaction begins.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The cookie recipe: the cookie scene opens CookieMakeView, which runs CookieMakeStep1-10 and then the eat screen.
/// </summary>
public class CookieTests : GameTest
{
    /// <summary>
    /// The order sets each step's StepNumber in BuildSteps, and the tests address steps by this
    /// zero-based index, so _steps[n] is step n+1.
    /// </summary>
    static readonly Type[] StepTypes =
    {
        typeof(CookieMakeStep1), typeof(CookieMakeStep2), typeof(CookieMakeStep3), typeof(CookieMakeStep4), typeof(CookieMakeStep5),
        typeof(CookieMakeStep6), typeof(CookieMakeStep7), typeof(CookieMakeStep8), typeof(CookieMakeStep9), typeof(CookieMakeStep10)
    };

    /// <summary>
    /// Filled from the view at the end of OpenScene and null before it, so every test calls
    /// OpenScene first.
    /// </summary>
    List<BaseStep> _steps;

    [Fact]
    public void StepOneIsPlayedWithItsToolsAndStepTwoBegins()
    {
        // Unlike the other tests, no Finish call comes before working on _steps[0].
        OpenScene(true);
        var step = _steps[0];
        int finished = -1;
        // Holds the step number sent with "GameFinishStep"; -1 means nothing has arrived yet, and
        // the final wait looks for 0, the first step's index.
        Messenger.AddListener<int>("GameFinishStep", n => finished = n);

        var flourSpoon = Kit.Get<UGUIDrag>(step, "_spoonForFlour");
        // RunUntil reports false if the spoon's button is still disabled when the limit of 5 runs
        // out, which fails the test instead of clicking a dead button.
        Assert.True(Player.RunUntil(() => flourSpoon.GetComponent<Button>().enabled, 5));
        Player.Click(flourSpoon.GetComponent<Button>());
        Player.Run(0.6f);
        // The target is the trigger node that BuildSteps placed inside the sifter.
        Player.Drag(Kit.At(flourSpoon), Kit.At(Kit.Find("trigger_griddle")));
        // The field _griddle holds the sifter, whose button is clicked once it becomes enabled
        // after the flour arrives.
        var sifter = Kit.Get<RectTransform>(step, "_griddle").GetComponent<Button>();
        Assert.True(Player.RunUntil(() => sifter.enabled, 3));
        Player.Click(sifter);

        var powderSpoon = Kit.Get<UGUIDrag>(step, "_spoonForBakingPowder");
        Assert.True(Player.RunUntil(() => powderSpoon.GetComponent<Button>().enabled, 5));
        Player.Click(powderSpoon.GetComponent<Button>());
        Player.Run(0.6f);
        Player.Drag(Kit.At(powderSpoon), Kit.At(Kit.Find("trigger_BakingPowder")));

        var blender = Kit.Get<UGUIDrag>(step, "_blenderHand");
        Assert.True(Player.RunUntil(() => blender.canDrag, 5));
        // In, out and in again within the stir's 0.2 s start wait: one stir loop, so the mixing sound plays while it stirs.
        Vector2 bowl = Kit.At(Kit.Find("trigger_Bowl"));
        int quiet = 0;
        // The via points go into the bowl and then 400 to the right, out of it; the stir loop then
        // returns to the bowl. The callback keeps the stir going while the blender can still be
        // dragged, and it adds one to quiet for each frame in which the mixing sound is not
        // playing.
        Stir(blender, bowl, () =>
        {
            quiet += AudioManager.Instance.GetMusicByPath(SoundConfig.Sound_LiquidMixing)?.isPlaying == true ? 0 : 1;
            return blender.canDrag;
        }, bowl, bowl + new Vector2(400, 0));
        // Up to 3 silent frames are accepted, so the sound has to play through almost the whole
        // stir.
        Assert.InRange(quiet, 0, 3);
        Assert.True(Player.RunUntil(() => finished == 0, 5));

        // Finishing step one hides it, shows step two and moves CurrentStep to 1.
        Assert.False(step.gameObject.activeSelf);
        Assert.True(_steps[1].gameObject.activeSelf);
        Assert.Equal(1, Singleton<GameModel>.Instance.CurrentStep);
        var milk = Kit.Get<RectTransform>(_steps[1], "_milk").GetComponent<Button>();
        Assert.True(Player.RunUntil(() => milk.enabled, 5));
        NoExceptions();
    }

    [Fact]
    public void TheFlavourPickedInStepThreeIsStoredAndPouredBeforeStepFour()
    {
        OpenScene(false);
        // Ends the second step so the third, where the flavour is picked from the DecWidget,
        // begins.
        Finish(1);

        // "5" is the child name FindDeep looks for in the DecWidget; the next assertion shows that
        // it selects Vanilla.
        PickFlavour("5");
        Assert.Equal(CookieChooseMaterials.Vanilla, Singleton<GameModel>.Instance.ChooseFood);
        var vanilla = Kit.Get<Button>(_steps[2], "_vanilla");
        Assert.True(Player.RunUntil(() => vanilla.enabled, 3));
        Player.Click(vanilla);

        // Clicking the vanilla spoon pours it, after which step four is active and CurrentStep is
        // 3.
        Assert.True(Player.RunUntil(() => _steps[3].gameObject.activeSelf, 5));
        Assert.Equal(3, Singleton<GameModel>.Instance.CurrentStep);
        NoExceptions();
    }

    [Fact]
    public void TheHandBlenderMayBeChosenInStepFourAndStirsTheDoughToStepFive()
    {
        // Step three is skipped here, so the flavour is handed to the view directly.
        OpenScene(false, CookieChooseMaterials.Vanilla);
        Finish(2);
        var blender = Kit.Get<UGUIDrag>(_steps[3], "_blenderHand");
        Assert.True(Player.RunUntil(() => blender.canDrag, 3));

        Player.Drag(Kit.At(blender), Kit.At(Kit.Find("trigger_bowl")));   // picks it: it drops into the bowl
        // Gives the blender time to settle in the bowl before the second drag.
        Player.Run(1);
        // The next drag confirms and stirs; in, out and in again within the mix's 0.1 s start wait, one mix loop runs, so
        // the mixing sound plays while it stirs.
        Vector2 mix = Kit.At(T(_steps[3], "_triggerMix"));
        int quiet = 0;
        // The via points enter the mix trigger 20 to the right of its centre and leave it 400 to
        // the right, and the loop brings the blender back. Stirring continues while the blender
        // component stays enabled.
        Stir(blender, mix, () =>
        {
            quiet += AudioManager.Instance.GetMusicByPath(SoundConfig.Sound_LiquidMixing)?.isPlaying == true ? 0 : 1;
            return blender.enabled;
        }, mix + new Vector2(20, 0), mix + new Vector2(400, 0));
        Assert.InRange(quiet, 0, 3);

        Assert.True(Player.RunUntil(() => _steps[4].gameObject.activeSelf, 5));
        NoExceptions();
    }

    [Fact]
    public void ASecondCookieMayTakeTheFlavourOfTheFirst()
    {
        OpenScene(false);
        // Set before step three starts, so that step begins with a flavour already chosen.
        Singleton<GameModel>.Instance.ChooseFood = CookieChooseMaterials.Vanilla;   // left by the first cookie
        Finish(1);

        PickFlavour("5");
        var vanilla = Kit.Get<Button>(_steps[2], "_vanilla");
        Assert.True(Player.RunUntil(() => vanilla.enabled, 3));
        Assert.True(vanilla.gameObject.activeSelf);
    }

    [Fact]
    public void TheCutterPickedInStepSixSetsTheFormAndNextBeginsStepSeven()
    {
        OpenScene(false);
        Finish(4);

        var heart = Kit.Get<Button>(_steps[5], "_heart");
        Assert.True(Player.RunUntil(() => heart.enabled, 3));
        // The heart is tapped at its screen point, and the form is checked right after the tap.
        Player.Tap(Kit.At(heart));
        Assert.Equal(CookieChooseForm.heart, Singleton<GameModel>.Instance.ChooseForm);
        // Click returns a bool that is asserted here, so the test fails if Click reports false.
        Assert.True(Player.Click(Kit.Get<Button>(_steps[5], "_nextButton")));

        Assert.True(Player.RunUntil(() => _steps[6].gameObject.activeSelf, 3));
        NoExceptions();
    }

    [Fact]
    public void AFrostingPenDraggedOverTheCookieAndReleasedEndsItsPaint()
    {
        OpenScene(false, CookieChooseMaterials.Vanilla, CookieChooseForm.heart);
        var step = _steps[8];
        Finish(7);
        // Prepare turned off raycastTarget on images that have neither a button nor a drag tool,
        // so this waits, up to 8, for the step to switch the drag image on itself.
        Assert.True(Player.RunUntil(() => Kit.Get<Image>(step, "_dragImage").raycastTarget, 8));

        // The pen under test is the grid child named "11".
        var pen = Kit.Get<RectTransform>(step, "grid").Find("11").GetComponent<CookieMakeFrostingPen>();
        Player.Click(Kit.Get<DynamicAsset>(pen, "_clickItem").GetComponent<Button>());
        Player.Run(1);
        // Index 1 is the second painter; the checks at the end look at the second finish image to
        // match.
        var painter = Kit.Get<List<RenderTexturePainter>>(step, "_paints")[1];
        Vector2 centre = Kit.At(painter);
        Player.MouseDown(Kit.At(pen._dragItem));
        Player.Frame();
        // Four rows 40 apart run from y -60 to +60, each with 15 points from x -70 to +70 in steps
        // of 10 and alternating direction, for 60 moves. The path therefore reaches past the ±64
        // edges of the 128x128 painter set in BuildSteps.
        for (int row = 0; row < 4; row++)
        {
            for (float x = -70; x <= 70; x += 10)
            {
                Player.MouseMove(centre + new Vector2(row % 2 == 0 ? x : -x, row * 40 - 60));
                Player.Frame();
            }
        }
        Player.MouseUp();
        Player.Run(1);

        // The painted share has to reach at least 0.85 for the paint to count as finished.
        Assert.True(Singleton<GameModel>.Instance.Progress >= 0.85f);
        Assert.False(painter.gameObject.activeSelf);
        Assert.True(Kit.Get<List<DynamicAsset>>(step, "_paintFinishs")[1].gameObject.activeSelf);
        Assert.True(Kit.Get<Button>(step, "_nextButton").gameObject.activeSelf);
        Assert.True(Kit.Get<DynamicAsset>(pen, "_clickItem").gameObject.activeSelf);
        Assert.False(Kit.Get<bool>(step, "frostingPenDrag"));   // the pen sent home ended its drag for the step
        NoExceptions();
    }

    [Fact]
    public void AfterTheLastStepTheEatScreenOpensWithTheCookiePhoto()
    {
        OpenScene(false, CookieChooseMaterials.Vanilla, CookieChooseForm.heart);
        Singleton<GameModel>.Instance.Game = GameType.Cookie;   // as the menu left it
        // Ending step nine starts step ten, whose next button BuildSteps left hidden.
        Finish(8);

        var next = Kit.Get<Button>(_steps[9], "_nextButton");
        Assert.True(Player.RunUntil(() => next.gameObject.activeSelf, 3));
        Player.Click(next);

        Assert.True(Player.RunUntil(() => WidgetManager.GetWidget<EatWidget>() != null, 3));
        Assert.True(WidgetManager.GetWidget<EatWidget>().gameObject.activeSelf);
        // The photo comes from the TakePhotoSetting that BuildSteps added only to step ten.
        Assert.NotNull(Singleton<GameModel>.Instance.Picture);
        NoExceptions();
    }

    // Step index reports done, as its last action does; the view begins the next step (its Start comes a frame later).
    void Finish(int index)
    {
        _steps[index].SendFinishMessage();
        // One frame is enough for the view to switch steps before the caller continues.
        Player.Frame();
    }

    // Holds the tool from where it is (through the points via) onto the point and keeps it moving there while stirring() holds.
    static void Stir(UGUIDrag tool, Vector2 at, Func<bool> stirring, params Vector2[] via)
    {
        Player.MouseDown(Kit.At(tool));
        Player.Frame();
        foreach (var point in via)
        {
            Player.MouseMove(point);
            Player.Frame();
        }
        // Each frame moves the tool 15 to the left or right of the point in turn. The cap of 2000
        // frames ends the stir even if stirring() never turns false.
        for (int i = 0; stirring() && i < 2000; i++)
        {
            Player.MouseMove(at + new Vector2(i % 2 == 0 ? -15 : 15, 0));
            Player.Frame();
        }
        Player.MouseUp();
    }

    void PickFlavour(string index)
    {
        Transform item = null;
        // The widget may not exist yet; FindDeep then returns null and RunUntil keeps waiting. The
        // lambda stores the match in item for the click that follows.
        Assert.True(Player.RunUntil(() => (item = FindDeep(WidgetManager.GetWidget<DecWidget>(), index)) != null, 3));
        Assert.True(Player.Click(item.GetComponent<Button>()));
    }

    static Transform FindDeep(Component root, string name)
    {
        if (root == null) return null;
        // Without the include-inactive flag, inactive children are skipped. The root itself is
        // checked too, and the first match in hierarchy order wins.
        foreach (var t in root.GetComponentsInChildren<Transform>())
        {
            if (t.name == name) return t;
        }
        return null;
    }

    static void NoExceptions()
    {
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    // The cookie scene with its view prefab (start: the view's flag; with it off, food and form are the inspector's
    // picks) and the prefabs the steps load.
    void OpenScene(bool start, CookieChooseMaterials food = CookieChooseMaterials.None, CookieChooseForm form = CookieChooseForm.None)
    {
        Kit.RegisterSceneManger();
        Kit.RegisterView<CookieMakeView>(v =>
        {
            v.start = start;
            v.ChooseFood = food;
            v.ChooseForm = form;
            // Places these near the top corners of the 1920x1080 step area, away from the centre
            // where tools are dragged.
            T(v, "_homeButton").localPosition = new Vector3(-900, 480);
            T(v, "_locked").localPosition = new Vector3(900, 480);
            Player.SetField(v, "_steps", BuildSteps(v));
            // Runs after the steps are attached, so their drag tools, images and locks are
            // prepared as well.
            Prepare(v);
        }, ("_steps", 0));
        Widget<ProgressWidget>();
        Widget<DecWidget>(w =>
        {
            var item = Kit.Get<DecFoodItem>(w, "_itemTemplate");
            item.transform.SetParent(T(w, "_content"), false);
            Need<Button>(item);
        });
        Widget<EatWidget>(w =>
        {
            var dish = Kit.Get<List<Button>>(w, "_games")[0];
            dish.name = "Cookie";
            // Gives the first game button the name "Cookie" and a "dish" painter with a completion
            // checker under it.
            Need<PaintCompleteChecker>(Kit.Node<RenderTexturePainter>("dish", dish.transform));
        }, ("_games", 1));
        Kit.RegisterFinger();
        // The scene component is added to the canvas with its start field set, and the frame that
        // follows lets it open the view.
        Player.Build(() => Player.SetField(Kit.Canvas().gameObject.AddComponent<CookieMakeScene>(), "start", true));
        Player.Frame();
        // Reads back the list that BuildSteps placed in the view's field.
        _steps = Kit.Get<List<BaseStep>>(ViewManager.Instance.GetView<CookieMakeView>(), "_steps");
    }

    static List<BaseStep> BuildSteps(CookieMakeView view)
    {
        var steps = new List<BaseStep>();
        for (int i = 0; i < StepTypes.Length; i++)
        {
            // Each step is a full-size 1920x1080 node under the view, named after its type.
            var step = (BaseStep)Kit.Node(StepTypes[i].Name, view.transform, 0, 0, 1920, 1080).AddComponent(StepTypes[i]);
            if (step is CookieMakeStep10)
            {
                // Only step ten gets a TakePhotoSetting, which it needs to capture the picture.
                Player.SetField(step, "_takePhoto", Kit.Wire(step.gameObject.AddComponent<TakePhotoSetting>()));
            }
            // Every step gets five-element lists for paints, finished paints and forms, including
            // steps that never use them.
            Kit.Wire(step, ("_paints", 5), ("_paintFinishs", 5), ("_forms", 5));
            // StepNumber matches the list index, and that number is what the finish message
            // reports.
            step.StepNumber = i;
            steps.Add(step);
        }

        // Step 1: the bowl holds its contents and the stir trigger; flour and powder sit in their spoons.
        var s1 = steps[0];
        var bowl = T(s1, "_bowlMaterials");
        bowl.SetParent(T(s1, "_bowel"), false);
        foreach (var name in new[] { "_mix", "_bowelFlour", "_bowlBakingPowder", "_bowlTrigger" })
        {
            T(s1, name).SetParent(bowl, false);
        }
        Need<ScaleAnimation>(bowl);
        // Renamed so Kit.Find("trigger_Bowl") in the first test finds it, then made a trigger 120
        // square.
        T(s1, "_bowlTrigger").name = "trigger_Bowl";
        Trigger(T(s1, "_bowlTrigger"), 120);
        // A new trigger node of size 60, placed 100 below the bowl's centre.
        Trigger(Kit.Node("trigger_BakingPowder", bowl, 0, -100).transform, 60);
        var sifter = T(s1, "_griddle");
        Need<Button>(sifter);
        Need<PositionAnimation>(sifter);
        Trigger(Kit.Node("trigger_griddle", sifter).transform, 40);
        T(s1, "_sifterlFlour").SetParent(sifter, false);
        T(s1, "_spoonFlour").SetParent(T(s1, "_spoonForFlour"), false);
        T(s1, "_spoonBakingPowder").SetParent(T(s1, "_spoonForBakingPowder"), false);
        foreach (var name in new[] { "_sifterlFlour", "_spoonFlour", "_spoonBakingPowder" })
        {
            Need<AlphaAnimation>(T(s1, name));
        }
        foreach (var name in new[] { "_spoonForFlour", "_spoonForBakingPowder" })
        {
            Need<Button>(T(s1, name));
        }
        var fill = Kit.Get<ImageFillAnimation>(s1, "_bowelFlour");
        // The fill plays by itself from 0 to 1, but it starts hidden until the step shows it.
        fill.isAutoPlay = true;
        fill.fillValue = new List<float> { 0, 1 };
        fill.gameObject.SetActive(false);

        // Step 4: a tool dropped on the bowl trigger sits in the bowl, where the mix trigger comes on once it is chosen.
        var s4 = steps[3];
        // Renamed for Kit.Find in the step-four test; note the lowercase "b", unlike step one's
        // "trigger_Bowl".
        T(s4, "_triggerBowl").name = "trigger_bowl";
        T(s4, "_triggerMix").name = "trigger_mix";
        // Trigger returns the collider, so its transform can be repositioned on the same line.
        Trigger(T(s4, "_triggerBowl"), 80).transform.localPosition = new Vector3(0, -60);
        Trigger(T(s4, "_triggerMix"), 120).transform.localPosition = new Vector3(15, -67);
        Need<ScaleAnimation>(T(s4, "_materials"));
        Need<ScaleAnimation>(T(s4, "_mixture"));

        Need<Button>(T(steps[1], "_milk"));
        Need<Button>(T(steps[1], "_butterParent"));
        Need<Button>(T(steps[2], "_spoonForGreentea"));

        // Step 9: the pen tray (parent and grid two levels under it), painters with checkers, the pen template.
        var s9 = steps[8];
        var row = Kit.Node("row", Kit.Node("tray", s9.transform).transform).transform;
        T(s9, "parent").SetParent(row, false);
        T(s9, "grid").SetParent(row, false);
        foreach (var painter in Kit.Get<List<RenderTexturePainter>>(s9, "_paints"))
        {
            Need<PaintCompleteChecker>(painter);
            ((RectTransform)painter.transform).sizeDelta = new Vector2(128, 128);
            painter.gameObject.SetActive(false);
        }
        var pen = Kit.Get<CookieMakeFrostingPen>(s9, "_frostingPenItem");
        Need<UGUIDrag>(pen._dragItem);
        Need<Button>(T(pen, "_clickItem"));
        // The template is hidden; the step makes the pens under grid from it.
        pen.gameObject.SetActive(false);
        Need<Particle2DSystem>(T(s9, "_decEffect"));

        // Hidden so that step ten has to show them itself; the last test waits for the next button
        // to appear.
        T(steps[9], "_nextButton").gameObject.SetActive(false);
        T(steps[9], "_cookieBg").gameObject.SetActive(false);
        // Every step starts inactive, so only the steps the view activates run.
        foreach (var step in steps)
        {
            step.gameObject.SetActive(false);
        }
        return steps;
    }

    static void Widget<W>(Action<W> setUp = null, params (string, int)[] counts) where W : BaseWidget
    {
        Kit.RegisterView<W>(w =>
        {
            // The caller's setup runs first, so Prepare also covers the nodes it adds.
            setUp?.Invoke(w);
            Prepare(w);
        }, counts);
    }

    // As the prefabs hold them: drag tools carry a DragTrigger, their sprite and a small collider, frame animations
    // have frames, locks are buttons, and only buttons and drag tools take the pointer.
    static void Prepare(Component root)
    {
        foreach (var drag in root.GetComponentsInChildren<UGUIDrag>(true))
        {
            drag.dragingParentNode = null;
            Need<DragTrigger>(drag);
            Need<DynamicAsset>(drag);
            // If a collider is already present it is reused and only resized to 30x30.
            Need<BoxCollider2D>(drag).size = new Vector2(30, 30);
        }
        foreach (var anim in root.GetComponentsInChildren<FrameAnimation>(true))
        {
            Need<DynamicAsset>(anim);
            anim.SpriteUrl = new List<string> { "frame1.png", "frame2.png" };
        }
        foreach (var locked in root.GetComponentsInChildren<LockedObj>(true))
        {
            // Locks get their buttons before the image loop below, so their images take the
            // pointer.
            Need<Button>(locked);
        }
        foreach (var image in root.GetComponentsInChildren<Image>(true))
        {
            image.raycastTarget = image.GetComponent<Button>() != null || image.GetComponent<UGUIDrag>() != null;
        }
    }

    static BoxCollider2D Trigger(Transform t, float size)
    {
        // An existing collider is reused, so calling this again only resizes it into a square
        // trigger.
        var box = Need<BoxCollider2D>(t);
        box.isTrigger = true;
        box.size = new Vector2(size, size);
        return box;
    }

    static C Need<C>(Component c) where C : Component
    {
        var found = c.GetComponent<C>();
        // The ternary relies on Unity's overloaded comparison, which treats a destroyed component
        // as null; the ?? operator would not.
        return found != null ? found : c.gameObject.AddComponent<C>();
    }

    static Transform T(object o, string field)
    {
        object value = Kit.Get<object>(o, field);
        // The field may hold a GameObject or a Component; any other value fails the cast, and a
        // null value throws when .transform is read.
        return value is GameObject go ? go.transform : ((Component)value).transform;
    }

}
