using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Bones2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The pop-up widgets (tips, picker list, head photo) as the game's callers use them; the progress bar is
/// played by the rice frying (RiceTests) and the taco frying (TacoTests).
/// </summary>
public class WidgetTests : GameTest
{
    [Fact]
    public void YesOnTheStartOverTipRunsItsCallbackOnceAndClosesTheTip()
    {
        Kit.RegisterView<TipsWidget>(w =>
        {
            WidgetKit.Bare(w);
            foreach (var key in new[] { "Exit", "StartOver", "Reset" })
            {
                Kit.Node(key, Kit.Get<Transform>(w, "_tips"));
            }
            Kit.Get<Button>(w, "_yesButton").transform.localPosition = new Vector3(-200, -200, 0);
            Kit.Get<Button>(w, "_noButton").transform.localPosition = new Vector3(200, -200, 0);
        });
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            ViewManager.Instance.CurrentView = Kit.Node<BaseView>("CakeMakeView", canvas, 0, 0, 1920, 1080);
        });
        int yes = 0, no = 0;
        // As the recipe views' home buttons ask it: yes also closes the tip by name.
        Singleton<GameModel>.Instance.ShowTips("StartOver", () => { yes++; WidgetManager.CloseWidget("TipsWidget"); }, () => no++);
        var tips = WidgetManager.GetWidget<TipsWidget>();
        var shown = Kit.Get<Transform>(tips, "_tips");
        Assert.True(shown.Find("StartOver").gameObject.activeSelf);
        Assert.False(shown.Find("Exit").gameObject.activeSelf);

        var yesButton = Kit.At(Kit.Get<Button>(tips, "_yesButton"));
        Player.Tap(yesButton);
        Player.Tap(yesButton);
        Player.Run(0.5f);

        Assert.Equal(1, yes);
        Assert.Equal(0, no);
        Assert.False(tips.gameObject.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void APickedCheeseReachesTheTacoStepButALockedOneDoesNot()
    {
        Kit.RegisterSceneManger();
        Kit.RegisterFinger();
        WidgetKit.Dec();
        TacoMakeStep5 step = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            step = WidgetKit.Step5(canvas);
        });
        step.Begin();
        var items = WidgetKit.Items(10);
        var sprinkle = Kit.Get<DynamicAsset>(step, "_addCheeseItem");

        Assert.True(Kit.Get<LockedObj>(items["2"], "_locked").gameObject.activeSelf);
        Player.Tap(Kit.At(items["2"]));
        Player.Run(0.5f);
        Assert.True(string.IsNullOrEmpty(sprinkle.url));
        Assert.False(items["2"].isChoose);

        Player.Tap(Kit.At(items["1"]));
        Player.Run(0.5f);
        Assert.Equal("CCATS1073/UI/taco/7/cheese1_1.png", sprinkle.url);
        Assert.True(items["1"].isChoose);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ACustomersPhotoGoesOnTheirHeadAndIsBackAfterTheSavedPathsAreRead()
    {
        Kit.RegisterView<CharacterView>(v =>
        {
            foreach (var child in Kit.Get<Armature[]>(v, "_children"))
            {
                Kit.Node("jia", Kit.Node("slots", child.transform).transform);
            }
            var heads = new List<Button>();
            foreach (var name in new[] { "boy", "girl_1", "girl_2", "girl_3" })
            {
                heads.Add(Kit.Node<RawImage>(name, v.transform, -600 + 400 * heads.Count, 300).gameObject.AddComponent<Button>());
            }
            Player.SetField(v, "_headButton", heads);
        }, ("_children", 4), ("_headButton", 0));
        Kit.RegisterView<TakePhotoWidget>(w =>
        {
            WidgetKit.Bare(w);
            Kit.Get<RectTransform>(w, "_photoArea").sizeDelta = new Vector2(300, 400);
            Kit.Get<Button>(w, "_shootButton").transform.localPosition = new Vector3(0, -450, 0);
        });
        RectTransform canvas = null;
        Player.Build(() =>
        {
            canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
        });
        ViewManager.Instance.OpenView<CharacterView>();
        Player.Frame();

        Player.Tap(Kit.At(Kit.Find("girl_2")));
        var camera = WidgetManager.GetWidget<TakePhotoWidget>();
        Player.Tap(Kit.At(Kit.Get<Button>(camera, "_shootButton")));
        var photo = Kit.Find("girl_2").GetComponent<RawImage>();
        Assert.Equal(300, photo.texture.width);
        Assert.Same(photo.texture, photo.material.GetTexture("girl_2"));
        Player.Run(0.5f);
        Assert.False(camera.gameObject.activeSelf);

        // The customers' screen is opened again: it reads "photo_info" back through GameModel.PathInit.
        ViewManager.Instance.Init(canvas);
        Player.Frame();
        ViewManager.Instance.OpenView<CharacterView>();
        Player.Frame();
        var again = Kit.Find("girl_2").GetComponent<RawImage>();
        Assert.NotSame(photo, again);
        Assert.Equal(400, again.texture.height);
        Assert.Null(Kit.Find("boy").GetComponent<RawImage>().texture);
        Assert.Equal(2, System.Array.FindIndex(Singleton<GameModel>.Instance.mPaths, p => File.Exists(p)));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }
}

/// <summary>
/// Prefabs and reads shared by the widget and taco tests.
/// </summary>
static class WidgetKit
{
    /// <summary>A widget whose back lets taps through and that has no close or mask button.</summary>
    public static void Bare(BaseWidget w)
    {
        w.GetComponent<Image>().raycastTarget = false;
        Object.DestroyImmediate(w.btnClose.gameObject);
        Object.DestroyImmediate(w.maskLayer.gameObject);
    }

    /// <summary>A frame animation with its DynamicAsset and a few frames.</summary>
    public static FrameAnimation Frames(FrameAnimation f, int count = 3)
    {
        f.gameObject.AddComponent<DynamicAsset>();
        f.SpriteUrl = new List<string>();
        for (int i = 0; i < count; i++)
        {
            f.SpriteUrl.Add("frame" + i + ".png");
        }
        return f;
    }

    /// <summary>The progress bar widget.</summary>
    public static void Progress()
    {
        Kit.RegisterView<ProgressWidget>(w =>
        {
            Bare(w);
            Kit.Get<Image>(w, "_bar").raycastTarget = false;
        });
    }

    /// <summary>The picker list: a row low on the screen; each item has a Button and a lock overlay with its Button.</summary>
    public static void Dec()
    {
        Kit.RegisterView<DecWidget>(w =>
        {
            Bare(w);
            var content = Kit.Get<RectTransform>(w, "_content");
            content.localPosition = new Vector3(0, -400, 0);
            content.GetComponent<Image>().raycastTarget = false;
            var item = Kit.Get<DecFoodItem>(w, "_itemTemplate");
            item.gameObject.AddComponent<Button>();
            Kit.Get<LockedObj>(item, "_locked").gameObject.AddComponent<Button>();
        });
    }

    /// <summary>
    /// Waits for the picker's items 1..count and lays them out in a row, as the list's layout group does.
    /// </summary>
    public static Dictionary<string, DecFoodItem> Items(int count)
    {
        Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<DecFoodItem>().Length == count, 10));
        var items = new Dictionary<string, DecFoodItem>();
        foreach (var item in Object.FindObjectsOfType<DecFoodItem>())
        {
            items[item.name] = item;
            item.transform.localPosition = new Vector3(item.transform.GetSiblingIndex() * 150 - 700, 0, 0);
        }
        return items;
    }

    /// <summary>The taco's cheese step: the DecWidget menu, the grinder (a Button) and the cheese it sprinkles.</summary>
    public static TacoMakeStep5 Step5(Transform parent)
    {
        var step = Kit.Wire(Kit.Node<TacoMakeStep5>("TacoMakeStep5", parent));
        Kit.Get<RectTransform>(step, "_grinder").gameObject.AddComponent<Button>();
        Kit.Get<DynamicAsset>(step, "_grinderCheese").gameObject.AddComponent<PositionAnimation>();
        Kit.Get<Button>(step, "nextButton").transform.localPosition = new Vector3(700, -200, 0);
        var photo = Kit.Wire(step.gameObject.AddComponent<TakePhotoSetting>(), ("_hideObjects", 0));
        Player.SetField(photo.GetComponentInChildren<ScreenCapture>(), "referenceCanvas", null);
        return step;
    }
}
