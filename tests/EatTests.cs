/*
 * Drives a recipe's end through EatWidget: the last step's photo, bites on the dish until Eat
 * Again shows, serving customers who wear saved head photos, and leaving by Next or Home.
 * OpenEatWidget puts a 1920x1080 picture and the dish into GameModel, builds a canvas with a
 * current view, names the current scene after the dish, then opens the widget. RegisterEatPrefabs
 * has to run before that, so the widget, TipsWidget, the NPC and FoodChoose scenes and the four
 * customer prefabs can be resolved. Every test ends by checking that no log line starts with
 * "Exception".
 */
using System.Collections.Generic;
using System.IO;
using Bones2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The end of a recipe: the dish photo, then eating or serving the dish in EatWidget.
/// </summary>
public class EatTests : GameTest
{
    /// <summary>
    /// The customer prefab names, registered under "SOLTEVAN1073/NPC/"; a customer's position in
    /// this array is the index of the head photo it should wear.
    /// </summary>
    static readonly string[] Npcs = { "boy", "girl_1", "girl_2", "girl_3" };

    [Fact]
    public void TheLastStepsNextTakesACanvasSizedPhotoThenSendsItsFinishStep()
    {
        CornMakeStep6 step = null;
        GameObject tips = null, home = null;
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            canvas.gameObject.AddComponent<CanvasScaler>();
            ViewManager.Instance.Init(canvas);
            step = Kit.Node<CornMakeStep6>("CornMakeStep6", canvas);
            step.StepNumber = 5;
            var setting = step.gameObject.AddComponent<TakePhotoSetting>();
            Player.SetField(step, "_takePhoto", setting);
            Kit.Wire(step);
            // With referenceCanvas cleared on the capture, the picture is expected to match the
            // 1920x1080 canvas, as asserted below.
            Player.SetField(Kit.Wire(setting).GetComponentInChildren<ScreenCapture>(), "referenceCanvas", null);
            tips = Kit.Node("tips", step.transform);
            home = Kit.Node("homeButton", canvas);
            // Both objects are hidden for the capture; afterwards the asserts expect tips to be
            // visible again and the home button to stay hidden.
            Player.SetField(setting, "_hideObjects", new List<GameObject> { tips, home });
        });
        var finished = new List<int>();
        // The listener is added before the first frame so that the step's finish dispatch is
        // recorded.
        Messenger.AddListener<int>("GameFinishStep", s => finished.Add(s));
        Player.Frame();

        Player.Click(Kit.Find("_nextButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => finished.Count > 0, 3));

        var picture = Singleton<GameModel>.Instance.Picture;
        Assert.Equal(new[] { 1920, 1080 }, new[] { picture.width, picture.height });
        // The capture must leave no render texture active once it is done.
        Assert.Null(RenderTexture.active);
        Assert.Equal(new[] { 5 }, finished);
        Assert.True(tips.activeSelf);
        Assert.False(home.activeSelf);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// The dish picked on the Eat screen must be bitten past its threshold: 60% for four dishes and
    /// 55% for Cake.
    /// </summary>
    [Theory]
    [InlineData(GameType.Corn, 0.60f)]
    [InlineData(GameType.Taco, 0.60f)]
    [InlineData(GameType.Rice, 0.60f)]
    [InlineData(GameType.Cookie, 0.60f)]
    [InlineData(GameType.Cake, 0.55f)]
    public void BitesShowEatAgainOnceTheDishThresholdIsPassedAndNotBefore(GameType dish, float threshold)
    {
        var eat = OpenEatWidget(dish);
        Player.Click(Kit.Get<Button>(eat, "_eatButton"));
        Player.Run(0.6f);
        var dishButton = Kit.Find(dish.ToString());
        var checker = dishButton.GetComponentInChildren<PaintCompleteChecker>();
        var eatAgain = Kit.Get<Button>(eat, "_eatAgain").gameObject;
        Assert.False(eatAgain.activeSelf);

        // The check runs on pointer-up, before the click takes that tap's bite.
        float before = 0, last = 0;
        // Taps walk an 8x8 grid 40 px apart around the dish centre: i=0 hits (-140,-140), i=7 hits
        // (140,-140) and i=63 hits (140,140). This stays inside the 320 px painter. The loop stops
        // at the tap that shows Eat Again.
        for (int i = 0; i < 64 && !eatAgain.activeSelf; i++)
        {
            // Each tap is judged on the progress left by earlier bites, so before is what the
            // showing tap saw and last is what the tap before it saw.
            last = before;
            before = checker.Progress;
            Player.Tap(Kit.At(dishButton) + new Vector2(-140 + 40 * (i % 8), -140 + 40 * (i / 8)));
        }

        Assert.True(eatAgain.activeSelf);
        Assert.True(Kit.Get<Button>(eat, "_nextButton").gameObject.activeSelf);
        Assert.True(before >= threshold);
        // The previous tap saw progress just under the threshold (for Cake, 0.50 to 0.5499), so
        // Eat Again shows on the first tap after the threshold is crossed.
        Assert.InRange(last, threshold - 0.05f, threshold - 0.0001f);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ServingBringsACustomerWithTheSavedHeadPhotoThenTheNextOneAndHomeStartsOver()
    {
        // Four PNG head photos, i wide (10+i) and 20 high, are saved and listed in PlayerPrefs;
        // PathInit makes GameModel read that list.
        var files = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            string file = Path.Combine(Application.persistentDataPath, "head" + i + ".png");
            File.WriteAllBytes(file, new Texture2D(10 + i, 20).EncodeToPNG());
            files.Add(file);
        }
        PlayerPrefs.SetString("photo_info", string.Join(",", files));
        Singleton<GameModel>.Instance.PathInit();
        var eat = OpenEatWidget(GameType.Cake);
        var npcParent = Kit.Get<RectTransform>(eat, "_npcParent");
        var close = Kit.Get<Button>(eat, "_photoCloseButton");
        var photo = Kit.Get<GameObject>(eat, "_photoObj");

        Player.Click(Kit.Get<Button>(eat, "_serveButton"));
        Assert.True(Player.RunUntil(() => photo.activeSelf && close.enabled, 10));

        var first = npcParent.GetComponentInChildren<Armature>();
        var head = Kit.Get<RawImage>(first.GetComponent<CharecterHead>(), "head");
        // The customer object is expected to carry the full prefab path as its name; stripping the
        // prefix gives its slot in Npcs.
        int index = System.Array.IndexOf(Npcs, first.name.Substring("SOLTEVAN1073/NPC/".Length));
        Assert.True(head.gameObject.activeSelf);
        Assert.All(Kit.Get<List<GameObject>>(first.GetComponent<CharecterHead>(), "headList"), h => Assert.False(h.activeSelf));
        // Widths tie the photo to the customer. For example, girl_2 has index 2 and must show the
        // 12-wide picture.
        Assert.Equal(10 + index, head.texture.width);
        Assert.True(Kit.Get<RectTransform>(eat, "_zhanParent").childCount > 0);

        Player.Click(close);
        // !first turns true once Unity destroys the first customer; the wait holds until that
        // happens and a new Armature has arrived.
        Assert.True(Player.RunUntil(() => !first && npcParent.GetComponentInChildren<Armature>() != null, 10));
        // The next customer's photo shows at its full size again.
        Assert.True(Player.RunUntil(() => photo.activeSelf && close.enabled, 10));
        Assert.Equal(Vector3.one, photo.transform.localScale);

        Player.Click(Kit.Get<Button>(eat, "_homeButton"));
        Player.Frame();
        var tipsWidget = Object.FindObjectOfType<TipsWidget>();
        // From the Eat screen, Home offers Start Over and not Exit; confirming returns to the NPC
        // scene and drops the picture.
        Assert.True(Kit.Get<Transform>(tipsWidget, "_tips").Find("StartOver").gameObject.activeSelf);
        Assert.False(Kit.Get<Transform>(tipsWidget, "_tips").Find("Exit").gameObject.activeSelf);
        Player.Click(Kit.Get<Button>(tipsWidget, "_yesButton"));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "NPC", 5));
        Assert.Null(Singleton<GameModel>.Instance.Picture);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void NextChangesToFoodChooseAndClearsThePicture()
    {
        var eat = OpenEatWidget(GameType.Rice);

        Player.Click(Kit.Get<Button>(eat, "_nextButton"));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "FoodChoose", 5));

        Assert.Null(Singleton<GameModel>.Instance.Picture);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// The recipe's end as its view leaves it: the photo in GameModel, EatWidget opened over the view, with the
    /// prefabs and scenes it reaches registered.
    /// </summary>
    static EatWidget OpenEatWidget(GameType dish)
    {
        RegisterEatPrefabs();
        Singleton<GameModel>.Instance.Game = dish;
        Singleton<GameModel>.Instance.Picture = new Texture2D(1920, 1080);
        Player.Build(() =>
        {
            var canvas = Kit.Canvas();
            ViewManager.Instance.Init(canvas);
            // The current view is always named CakeMakeView, whatever the dish.
            ViewManager.Instance.CurrentView = Kit.Node<BaseView>("CakeMakeView", canvas, 0, 0, 1920, 1080);
        });
        // The scene name is the dish followed by "Make", for example "RiceMake".
        SceneManger.Instance.currentScene = dish + "Make";
        var eat = WidgetManager.OpenWidget<EatWidget>(null, true);
        Player.Frame();
        return eat;
    }

    static void RegisterEatPrefabs()
    {
        Kit.RegisterSceneManger();
        Player.RegisterScene("NPC", () => Kit.Node("npcRoot"));
        Player.RegisterScene("FoodChoose", () => Kit.Node("menuRoot"));
        Kit.RegisterView<TipsWidget>(t =>
        {
            Kit.Node("StartOver", Kit.Get<Transform>(t, "_tips"));
            Kit.Node("Exit", Kit.Get<Transform>(t, "_tips"));
        });
        Kit.RegisterView<EatWidget>(w =>
        {
            var games = Kit.Get<List<Button>>(w, "_games");
            for (int i = 0; i < games.Count; i++)
            {
                // Button i is named after GameType i+1, so Kit.Find(dish.ToString()) finds the
                // dish's button. Each button gets a 320x320 painter with a completion checker.
                games[i].name = ((GameType)(i + 1)).ToString();
                ((RectTransform)games[i].transform).sizeDelta = new Vector2(320, 320);
                games[i].transform.SetAsLastSibling();
                var painter = Kit.Node<RenderTexturePainter>("painter", games[i].transform, 0, 0, 320, 320);
                painter.gameObject.AddComponent<PaintCompleteChecker>();
                painter.gameObject.AddComponent<Canvas>();
                Kit.Node<Canvas>("top", games[i].transform);
            }
            var number = Kit.Get<GameObject>(w, "_number");
            number.AddComponent<DynamicAsset>();
            number.AddComponent<FrameAnimation>().SpriteUrl = new List<string> { "n0", "n1", "n2", "n3", "n4" };
            // The light parent is moved under the photo object without keeping its world position,
            // so it shows and hides with the photo.
            Kit.Get<RectTransform>(w, "_lightParent").SetParent(Kit.Get<GameObject>(w, "_photoObj").transform, false);
            foreach (var hidden in new[] { "_eatAgain", "_photoObj", "_eatEffect", "_zhanObj" })
            {
                // These fields hold either a GameObject or a Component; both are hidden through
                // their GameObject.
                var o = Kit.Get<object>(w, hidden);
                (o as GameObject ?? ((Component)o).gameObject).SetActive(false);
            }
        }, ("_games", 5), ("_lights", 2), ("_painter", 1), ("_checker", 1));
        for (int i = 0; i < Npcs.Length; i++)
        {
            // A copy of i is taken so that each prefab factory keeps its own index and not the
            // loop's final value.
            int index = i;
            Player.RegisterPrefab("SOLTEVAN1073/NPC/" + Npcs[i], () =>
            {
                var npc = Kit.Node<Armature>(Npcs[index]);
                var head = Kit.Wire(npc.gameObject.AddComponent<CharecterHead>(), ("headList", 2));
                Player.SetField(head, "index", index);
                return npc.gameObject;
            });
        }
    }

}
