using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The street corn (CornMakeScene, CornMakeView and its six steps) as the game runs it.
/// </summary>
public class CornTests : GameTest
{
    [Fact]
    public void CornRecipeRunsFromTheChoiceToTheEatWidget()
    {
        var view = CornPrefabs.OpenScene();
        var s = Kit.Get<List<BaseStep>>(view, "_steps");

        // Step 1: eight corns come in and land in the grid; a locked one keeps its overlay on top.
        var grid = Kit.Get<RectTransform>(s[0], "grid");
        Assert.True(Player.RunUntil(() => grid.childCount == 8, 10));
        var next = Kit.Get<Button>(s[0], "_nextButton");
        Player.Tap(Kit.At(grid.Find("2")));
        Player.Run(0.5f);
        Assert.False(next.gameObject.activeSelf);
        Assert.Equal(1, Singleton<CornMakeModel>.Instance.MaizeChoose);
        Assert.True(grid.Find("2").Find("lockedObj").gameObject.activeSelf);
        Assert.False(grid.Find("3").Find("lockedObj").gameObject.activeSelf);
        Player.Click(grid.Find("3").GetComponent<Button>());
        Player.Run(0.5f);
        Assert.Equal(3, Singleton<CornMakeModel>.Instance.MaizeChoose);
        Assert.True(grid.Find("3").GetChild(0).gameObject.activeSelf);
        Assert.True(Player.Click(next));
        Assert.True(Player.RunUntil(() => s[1].gameObject.activeSelf, 2));
        Assert.False(s[0].gameObject.activeSelf);

        // Step 2: four taps push the cob onto the skewer.
        var maize = Kit.Get<DynamicAsset>(s[1], "_maize");
        Assert.Equal("CCATS1073/UI/corn/2-3/3.png", maize.url);
        for (int i = 0; i < 4; i++)
        {
            Player.Run(3);
            Player.Tap(Kit.At(maize));
        }
        Assert.True(Player.RunUntil(() => s[2].gameObject.activeSelf, 10));

        // Step 3: lid, lighter, flames; the step stays up under the roasting.
        Player.Run(2);
        Assert.True(Player.Click(Kit.Get<Button>(s[2], "_grillButton")));
        Player.Run(2);
        Assert.True(Player.Click(Kit.Get<Button>(s[2], "_igniterButton")));
        Assert.True(Player.RunUntil(() => s[3].gameObject.activeSelf, 5));
        Assert.True(s[2].gameObject.activeSelf);

        // Step 4: the roast ends by sending the gridiron away, which step 3 hears.
        int moves = 0;
        Messenger.AddListener(CornMakeModel.MOVE_GRIDIRON, () => moves++);
        Assert.True(Player.RunUntil(() => moves == 1, 20));
        Player.Run(1);
        Assert.Equal(new Vector3(-959, -193, 0), Kit.Get<RectTransform>(s[2], "_gridiron").localPosition);
        Assert.True(Player.RunUntil(() => s[4].gameObject.activeSelf, 3));
        Assert.False(s[2].gameObject.activeSelf);
        Assert.False(s[3].gameObject.activeSelf);

        // Step 5: the mayonnaise brush paints under its tip; past 80% the Next button shows.
        var next5 = Kit.Get<Button>(s[4], "_nextButton");
        var brush = Kit.Get<UGUIDrag>(s[4], "_brush");
        Player.Run(2.5f);
        Player.MouseDown(Kit.At(brush));
        Player.Frame();
        CornPrefabs.Stroke(new Vector2(1140, 450), new Vector2(1380, 450));
        Assert.False(next5.gameObject.activeSelf);
        CornPrefabs.Stroke(new Vector2(1380, 510), new Vector2(1140, 510));
        Assert.True(next5.gameObject.activeSelf);
        Player.MouseUp();
        Player.Run(2);

        // The three bowls are shaken over the plate, then the lemon is squeezed.
        var plate = Kit.At(Kit.Get<GameObject>(s[4], "_triggerPlate"));
        foreach (var bowl in new[] { "_bowelCaraway", "_bowelCheese", "_bowlPepper" })
        {
            var drag = Kit.Get<RectTransform>(s[4], bowl).GetComponent<UGUIDrag>();
            Assert.True(drag.enabled);
            Player.Drag(Kit.At(drag), plate);
            Player.Run(3.5f);
        }
        var lemon = Kit.Get<Button>(s[4], "_lemonButton");
        Assert.True(Player.RunUntil(() => lemon.enabled, 5));
        Player.Click(lemon);
        Assert.True(Player.RunUntil(() => s[5].gameObject.activeSelf, 12));

        // Step 6: Next takes the photo; after the last step the eat widget opens.
        Player.Run(0.5f);
        Assert.True(Player.Click(Kit.Get<Button>(s[5], "_nextButton")));
        Assert.True(Player.RunUntil(() => WidgetManager.GetWidget("EatWidget") != null, 3));
        Assert.NotNull(Singleton<GameModel>.Instance.Picture);
        Assert.True(WidgetManager.GetWidget("EatWidget").gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheLightingStepLightsOnceForATappedTwiceIgniterAndStillSendsTheGrillAwayWhenPlayedAgain()
    {
        Kit.RegisterFinger();
        CornMakeStep3 step = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            step = Kit.Wire(Kit.Node<CornMakeStep3>("step3", canvas, 0, 0, 1920, 1080));
            step.StepNumber = 2;
            Kit.Node("fire", Kit.Get<RectTransform>(step, "_lighter"));
            step.gameObject.SetActive(false);
        });
        var finished = new List<int>();
        Messenger.AddListener<int>("GameFinishStep", s => finished.Add(s));
        var igniter = Kit.Get<Button>(step, "_igniterButton");
        var gridiron = Kit.Get<RectTransform>(step, "_gridiron");

        // The igniter tapped again while the flames appear lights them once and finishes once.
        step.Begin();
        Player.Run(2);
        Player.Click(Kit.Get<Button>(step, "_grillButton"));
        Player.Run(2);
        Player.Click(igniter);
        Player.Run(0.2f);
        Player.Click(igniter);
        Player.Run(4);
        Assert.Equal(new[] { 2 }, finished);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));

        // Played again, the step takes the igniter and hears the roast's end.
        step.gameObject.SetActive(false);
        step.Begin();
        Assert.True(igniter.enabled);
        Player.Run(2);
        Messenger.DispatchEvent(CornMakeModel.MOVE_GRIDIRON);
        Player.Run(1);
        Assert.Equal(new Vector3(-959, -193, 0), gridiron.localPosition);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }
}

/// <summary>
/// The corn scene and the prefabs it reaches, built as the game's Resources hold them.
/// </summary>
public static class CornPrefabs
{
    /// <summary>The hook the item template's Button carries in the prefab: its onClick picks this item.</summary>
    public class Pick : MonoBehaviour
    {
        public CornMakeStep1 step;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => step.itemChooseButtonClickHandler(gameObject));
        }
    }

    /// <summary>Moves the held pointer along the points in small steps, a frame each.</summary>
    public static void Stroke(params Vector2[] points)
    {
        Vector2 from = Input.mousePosition;
        foreach (var to in points)
        {
            for (int i = 1; i <= 12; i++)
            {
                Player.MouseMove(from + (to - from) * (i / 12f));
                Player.Frame();
            }
            from = to;
        }
    }

    static void Frames(FrameAnimation anim)
    {
        anim.gameObject.AddComponent<DynamicAsset>();
        anim.SpriteUrl = new List<string> { "a.png", "b.png", "c.png", "d.png", "e.png" };
    }

    static BaseStep Step(Transform view, int index, Type type, Action<BaseStep> setUp)
    {
        var step = (BaseStep)Kit.Node("step" + (index + 1), view, 0, 0, 1920, 1080).AddComponent(type);
        step.StepNumber = index;
        step.gameObject.SetActive(false);
        setUp?.Invoke(step);
        Kit.Wire(step);
        return step;
    }

    static void ViewPrefab(CornMakeView v)
    {
        v.start = true;
        var t = v.transform;
        var steps = new List<BaseStep>
        {
            Step(t, 0, typeof(CornMakeStep1), s =>
            {
                var item = Kit.Node<Button>("maizeChooseItem", s.transform);
                item.gameObject.AddComponent<DynamicAsset>();
                item.gameObject.AddComponent<Pick>().step = (CornMakeStep1)s;
                Kit.Node("mark", item.transform).SetActive(false);
                var locked = Kit.Node<Button>("lockedObj", item.transform).gameObject.AddComponent<LockedObj>();
                Kit.Wire(locked);
                item.gameObject.SetActive(false);
                Player.SetField(s, "maizeChooseItem", item.GetComponent<DynamicAsset>());
                var next = Kit.Node<Button>("nextButton", s.transform, 700, -400);
                next.gameObject.SetActive(false);
                Player.SetField(s, "_nextButton", next);
            }),
            Step(t, 1, typeof(CornMakeStep2), s =>
            {
                // The cob (with the skewer, under the holder that drops at the end) is drawn over the plate.
                Player.SetField(s, "_plate", Kit.Node<Image>("plate", s.transform).transform);
                var holder = Kit.Node("maizeHolder", s.transform);
                Player.SetField(s, "_prod", Kit.Node<Image>("prod", holder.transform).transform);
                var maize = Kit.Node<Button>("maize", holder.transform).gameObject.AddComponent<DynamicAsset>();
                Player.SetField(s, "_maize", maize);
            }),
            // Step 3 stays up under the roast (the view closes it when step 4 ends).
            Step(t, 2, typeof(CornMakeStep3), s => s.FinishClose = false),
            Step(t, 3, typeof(CornMakeStep4), null),
            Step(t, 4, typeof(CornMakeStep5), s =>
            {
                foreach (var bowl in new[] { "_bowelCaraway", "_bowelCheese", "_bowlPepper" })
                {
                    var drag = Kit.Node<UGUIDrag>(bowl, s.transform);
                    drag.gameObject.AddComponent<DragTrigger>();
                    drag.gameObject.AddComponent<BoxCollider2D>();
                    Player.SetField(s, bowl, drag.transform);
                    Player.SetField(s, bowl == "_bowelCaraway" ? "_carawayDrag" : bowl == "_bowelCheese" ? "_cheeseDrag" : "_pepperDrag", drag);
                }
                // The brush sits in the mayonnaise bowl; it paints 140 px under its centre, onto paintCanvas.
                var meyo = Kit.Node("bowlMeyo", s.transform);
                Player.SetField(s, "_bowlMeyo", meyo.transform);
                Player.SetField(s, "_brush", Kit.Node<UGUIDrag>("brush", meyo.transform));
                var paint = Kit.Node<RenderTexturePainter>("paintCanvas", s.transform, 300, -200, 200, 120);
                paint.gameObject.AddComponent<PaintCompleteChecker>();
                Player.SetField(s, "_paintCanvas", paint);
                var plate = Kit.Node("triggerPlate", s.transform, 0, -125, 300, 150);
                plate.AddComponent<BoxCollider2D>().isTrigger = true;
                Player.SetField(s, "_triggerPlate", plate);
            }),
            Step(t, 5, typeof(CornMakeStep6), s => Player.SetField(s, "_takePhoto", Kit.Wire(s.gameObject.AddComponent<TakePhotoSetting>()))),
        };
        Player.SetField(v, "_steps", steps);
        Kit.Node("fire", Kit.Get<RectTransform>(steps[2], "_lighter"));
        Kit.Get<GameObject>(steps[3], "_fireEffect").AddComponent<Particle2DSystem>();
        Frames(Kit.Get<FrameAnimation>(steps[4], "_lemonAnimation"));
        foreach (var drag in v.GetComponentsInChildren<UGUIDrag>(true))
        {
            drag.dragingParentNode = null;
        }
    }

    /// <summary>Loads the corn scene (CornMakeScene on the canvas, start set) after the menu chose corn; returns the view it opened.</summary>
    public static CornMakeView OpenScene()
    {
        Kit.RegisterSceneManger();
        Kit.RegisterFinger();
        Kit.RegisterView<EatWidget>(w => Kit.Get<List<Button>>(w, "_games")[0].name = "Corn");
        Kit.RegisterView<CornMakeView>(ViewPrefab, ("_steps", 0));
        Singleton<GameModel>.Instance.Game = GameType.Corn;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            Kit.Node("BackGround", canvas);
            Player.SetField(canvas.gameObject.AddComponent<CornMakeScene>(), "start", true);
        });
        Player.Frame();
        return ViewManager.Instance.GetView<CornMakeView>();
    }
}
