using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Making the taco: the menu's taco reaching its scene and view, the shell choice, frying with the
/// clamp, the meat on the taco, the cheese, and the photo eaten in the eat widget at the end.
/// </summary>
public class TacoTests : GameTest
{
    [Fact]
    public void TheMenusTacoOpensTheTacoViewWhoseShellChoiceSetsTheTacoType()
    {
        Register();
        Kit.RegisterView<FoodChooseView>(v =>
        {
            var foods = Kit.Get<List<RectTransform>>(v, "_foodList");
            var pages = new[] { Kit.Node("page1", v.transform), Kit.Node("page2", v.transform), Kit.Node("page3", v.transform) };
            var names = new[] { "Taco", "Corn", "Cookie", "Cake", "Rice" };
            for (int i = 0; i < foods.Count; i++)
            {
                foods[i].name = names[i];
                foods[i].SetParent(pages[i == 0 ? 0 : 2 - i % 2].transform, false);
            }
            foods[0].localPosition = new Vector3(0, 200, 0);
            Kit.Get<Button>(v, "_cookButton").transform.localPosition = new Vector3(0, -300, 0);
        }, ("_foodList", 5));
        Player.RegisterScene("TacoMake", TacoScene);
        Player.Build(() => Player.SetField(Kit.Canvas().gameObject.AddComponent<FoodChooseScene>(), "start", true));
        Player.Frame();

        Player.Tap(Kit.At(Kit.Find("Taco")));
        Player.Tap(Kit.At(Kit.Get<Button>(ViewManager.Instance.GetView<FoodChooseView>(), "_cookButton")));
        Assert.True(Player.RunUntil(() => ViewManager.Instance.GetView<TacoView>() != null, 5));
        Assert.Equal("TacoMake", SceneManger.Instance.currentScene);

        var steps = Kit.Get<List<BaseStep>>(ViewManager.Instance.GetView<TacoView>(), "_steps");
        Player.Run(1.6f);
        Player.Tap(Kit.At(Kit.Get<Button>(steps[0], "_type2Button")));
        // The second shell needs no rolling: step 2 passes it on to the frying.
        Assert.True(Player.RunUntil(() => Singleton<GameModel>.Instance.CurrentStep == 2, 3));
        Assert.Equal(2, Singleton<GameModel>.Instance.TacoType);
        Assert.True(steps[2].gameObject.activeSelf);
        Assert.False(steps[0].gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheFriedTacoLiftedByTheClampAndCarriedToThePlateFinishesTheFrying()
    {
        Register();
        TacoMakeStep3 step = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            step = Step3(canvas);
            step.StepNumber = 2;
        });
        int finished = -1;
        Messenger.AddListener<int>("GameFinishStep", s => finished = s);
        step.Begin();
        var taco = Kit.Get<DynamicAsset>(step, "_panTaco1");
        Assert.True(Player.RunUntil(() => taco.url == "CCATS1073/UI/taco/3/taco4.png", 40));
        Player.Run(1);
        Assert.True(Singleton<GameModel>.Instance.Progress >= 1);

        // The player takes the taco with the clamp and lets go over the pan: the clamp springs back.
        var clamp = Kit.Get<UGUIDrag>(step, "_clamp");
        Player.Drag(Kit.At(clamp), Kit.At(Kit.Get<RectTransform>(step, "_fryingPan")));
        Assert.Same(Kit.Get<RectTransform>(step, "_clampFood"), taco.transform.parent);
        Player.Run(0.5f);
        var plate = Kit.Get<RectTransform>(step, "_plate");
        Player.Drag(Kit.At(clamp), Kit.At(plate));

        Assert.True(Player.RunUntil(() => finished == 2, 5));
        Assert.Same(plate, taco.transform.parent);
        // The bar closed with the frying, and the progress it kept went back to 0.
        Assert.Null(Object.FindObjectOfType<ProgressWidget>());
        Assert.Equal(0, Singleton<GameModel>.Instance.Progress);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AMeatDraggedOntoTheTacoIsAddedToIt()
    {
        Register();
        TacoMakeStep4 step = null;
        Player.Build(() =>
        {
            var canvas = Kit.CameraCanvas();
            ViewManager.Instance.Init(canvas);
            step = Step4(canvas);
        });
        step.Begin();
        var grid = Kit.Get<RectTransform>(step, "grid");
        Assert.True(Player.RunUntil(() => grid.childCount == 10, 10));
        Player.Run(0.7f);

        // On the camera canvas the taco takes the meat from 1.8 world units (180 px) away: a drop 50 px off is on it.
        var meat = grid.Find("1").GetComponent<TacoAddFood>();
        Player.Drag(Kit.At(meat._materialsDrag), Kit.At(Kit.Get<RectTransform>(step, "_platTaco1Food")) + new Vector2(50, -30));
        Player.Run(1);

        var added = Kit.Get<DynamicAsset>(step, "_plateTaco1Meat");
        Assert.True(added.gameObject.activeSelf);
        Assert.Equal("CCATS1073/UI/taco/5-6/taco/meat/1.png", added.url);
        Assert.True(Kit.Get<Button>(step, "nextButton").gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void FoodSlotsHiddenAndShownAgainStillHearTheirDrags()
    {
        Register();
        TacoMakeStep4 step = null;
        TacoAddFoodItem item = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            step = Step4(canvas);
            item = Kit.Wire(Kit.Node<TacoAddFoodItem>("item", canvas, -600, -300));
            item._materialsDrag.gameObject.AddComponent<DynamicAsset>();
            Kit.Get<DynamicAsset>(item, "_materials").GetComponent<Image>().raycastTarget = false;
            Kit.Get<LockedObj>(item, "_lockedObj").gameObject.AddComponent<Button>();
        });
        step.Begin();
        var grid = Kit.Get<RectTransform>(step, "grid");
        Assert.True(Player.RunUntil(() => grid.childCount == 10, 10));
        Player.Run(0.7f);
        item.InitMeatDrag(3);
        item.EnableDrag();
        // The grid's panel and the other slot are hidden and shown again.
        foreach (var slot in new GameObject[] { grid.gameObject, item.gameObject })
        {
            slot.SetActive(false);
            slot.SetActive(true);
        }

        // A meat dropped short of the taco goes back to its slot.
        var meat = grid.Find("1").GetComponent<TacoAddFood>();
        Player.Drag(Kit.At(meat._materialsDrag), new Vector2(300, 300));
        Player.Run(0.5f);
        Assert.Equal(new Vector3(12.329f, 78.98f, 0), meat._materialsDrag.transform.localPosition);
        // The other slot kind marks the food it drags.
        Player.Drag(Kit.At(item._materialsDrag), new Vector2(300, 300));
        Assert.Equal(3, Singleton<GameModel>.Instance.DragIndex);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AfterTheCheeseTheTacoViewOpensTheEatWidget()
    {
        Register();
        Singleton<GameModel>.Instance.Game = GameType.Taco;
        Player.Build(TacoScene);
        Player.Frame();
        var steps = Kit.Get<List<BaseStep>>(ViewManager.Instance.GetView<TacoView>(), "_steps");
        // Shell 1 (the model's default), rolling, frying and fillings, each played in the tests above, end as the steps end them.
        for (int i = 0; i < 4; i++)
        {
            steps[i].SendFinishMessage();
        }
        var cheese = WidgetKit.Items(10);
        Player.Tap(Kit.At(cheese["1"]));
        Player.Run(1);
        Player.Tap(Kit.At(Kit.Get<RectTransform>(steps[4], "_grinder")));
        var next = Kit.Get<Button>(steps[4], "nextButton");
        Assert.True(Player.RunUntil(() => next.gameObject.activeInHierarchy, 5));
        Player.Tap(Kit.At(next));

        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<EatWidget>() != null, 3));
        var taco = Kit.Get<List<Button>>(Object.FindObjectOfType<EatWidget>(), "_games")[0];
        Assert.True(taco.gameObject.activeSelf);
        // The step's photo, the size of the canvas, is the dish to eat.
        var picture = Singleton<GameModel>.Instance.Picture;
        Assert.Equal(new[] { 1920, 1080 }, new[] { picture.width, picture.height });
        Assert.True(Player.RunUntil(() => taco.GetComponentInChildren<RenderTexturePainter>().sourceTexture == picture, 2));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>The prefabs the taco scene loads: the view with its five steps and the widgets they open.</summary>
    static void Register()
    {
        Kit.RegisterSceneManger();
        Kit.RegisterFinger();
        WidgetKit.Progress();
        WidgetKit.Dec();
        Kit.RegisterView<EatWidget>(w =>
        {
            var taco = Kit.Get<List<Button>>(w, "_games")[0];
            taco.name = "Taco";
            Kit.Node<RenderTexturePainter>("painter", taco.transform).gameObject.AddComponent<PaintCompleteChecker>();
        });
        Kit.RegisterView<TacoView>(v =>
        {
            v.start = true;
            Kit.Get<LockedObj>(v, "_locked").gameObject.AddComponent<Button>();
            var steps = new List<BaseStep> { Step1(v.transform), Kit.Wire(Kit.Node<TacoMakeStep2>("TacoMakeStep2", v.transform)),
                Step3(v.transform), Step4(v.transform), WidgetKit.Step5(v.transform) };
            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].StepNumber = i;
                steps[i].gameObject.SetActive(false);
            }
            Player.SetField(v, "_steps", steps);
        }, ("_steps", 0));
    }

    /// <summary>The "TacoMake" scene: its canvas carries the scene host, set to open the view.</summary>
    static void TacoScene()
    {
        Player.SetField(Kit.Canvas().gameObject.AddComponent<TacoMakeScene>(), "start", true);
    }

    static TacoMakeStep1 Step1(Transform parent)
    {
        var step = Kit.Wire(Kit.Node<TacoMakeStep1>("TacoMakeStep1", parent));
        Kit.Get<Button>(step, "_type1Button").gameObject.AddComponent<AngleAnimation>();
        Kit.Get<Button>(step, "_type2Button").gameObject.AddComponent<AngleAnimation>();
        return step;
    }

    /// <summary>The frying step: the pan and the plate carry the clamp's trigger colliders.</summary>
    static TacoMakeStep3 Step3(Transform parent)
    {
        var step = Kit.Wire(Kit.Node<TacoMakeStep3>("TacoMakeStep3", parent));
        var clamp = Kit.Get<UGUIDrag>(step, "_clamp");
        clamp.gameObject.AddComponent<Button>();
        clamp.gameObject.AddComponent<DragTrigger>();
        Kit.Get<RectTransform>(step, "_clampFood").SetParent(clamp.transform, false);
        Kit.Get<RectTransform>(step, "_bg").GetComponent<Image>().raycastTarget = false;
        Kit.Get<DynamicAsset>(step, "_panTaco1").url = "CCATS1073/UI/taco/3/taco1.png";
        foreach (var (field, width) in new[] { ("_fryingPan", 300), ("_plate", 200) })
        {
            var trigger = Kit.Get<RectTransform>(step, field);
            trigger.sizeDelta = new Vector2(width, 120);
            trigger.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        }
        return step;
    }

    /// <summary>The fillings step: the food template's drag copy aims at the taco on the plate.</summary>
    static TacoMakeStep4 Step4(Transform parent)
    {
        var step = Kit.Wire(Kit.Node<TacoMakeStep4>("TacoMakeStep4", parent));
        var food = Kit.Get<TacoAddFood>(step, "_materialsItem");
        food.GetComponent<Image>().raycastTarget = false;
        Kit.Get<DynamicAsset>(food, "_materials").GetComponent<Image>().raycastTarget = false;
        food._materialsDrag.gameObject.AddComponent<DynamicAsset>();
        Player.SetField(food._materialsDrag, "point", Kit.Get<RectTransform>(step, "_platTaco1Food"));
        Kit.Get<LockedObj>(food, "_lockedObj").gameObject.AddComponent<Button>();
        food.gameObject.SetActive(false);
        Kit.Get<DynamicAsset>(step, "_plateTaco1Meat").gameObject.SetActive(false);
        return step;
    }
}
