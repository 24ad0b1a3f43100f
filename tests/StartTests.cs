/*
 * Drives the start of the game from launch to the food menu. The constructor registers scenes and
 * hand-built view prefabs through StartObjects.Register. Each test then builds GameStart or enters
 * a registered scene with StartObjects.Enter, clicks, taps, drags or presses keys through Player,
 * and waits with RunUntil for the active scene name or a view to appear. Registered scene hosts
 * get their private "start" field set to true, and the prefabs carry the fields and child nodes
 * the views read.
 */
using System.Collections.Generic;
using System.Reflection;
using Bones2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The start: launch to the home screen, the home screen, the customers (NPC) scene and the food menu.
/// </summary>
public class StartTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the registrations are repeated before every
    /// test.
    /// </summary>
    public StartTests()
    {
        StartObjects.Register();
    }

    [Fact]
    public void TheLaunchReachesTheHomeSceneAfterTheNetworkCheckAndOpensLoginView()
    {
        Player.Build(() => new GameObject("GameStart").AddComponent<GameStart>());

        // 6.5 s covers the network check: by then the launch has left GameStart, and within 2 s
        // more the home screen is back in GameStart.
        Player.Run(6.5f);
        Assert.NotEqual("GameStart", SceneManager.GetActiveScene().name);
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<LoginView>() != null, 2));

        Assert.Equal("GameStart", SceneManager.GetActiveScene().name);
        // The scene before home is recorded as "launch".
        Assert.Equal("launch", SceneManger.Instance.lastScene);
        Assert.Equal("food1.0_home", ModuleManager.Instance.Current);
        Assert.True(Object.FindObjectOfType<LoginView>().isActiveAndEnabled);
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void OnTheHomeScreenStoreOpensTheStoreAndPlayChangesToTheCustomers()
    {
        var login = StartObjects.Enter<LoginView>("GameStart");

        Player.Click(Kit.Get<Button>(login, "_storeButton"));
        Player.Run(0.5f);
        Assert.True(WidgetManager.GetWidget("StoreWidget").gameObject.activeInHierarchy);

        Player.Click(Kit.Get<Button>(login, "_playButton"));
        Player.Run(0.5f);
        // The button's particle effect plays before the scene changes to NPC.
        Assert.True(Kit.Get<GameObject>(login, "_effect").GetComponent<Particle2DSystem>().isPlaying);
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "NPC", 3));
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<CharacterView>() != null, 1));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheAndroidBackKeyOnASceneAsksTheExitTipAndYesQuits()
    {
        StartObjects.Enter<LoginView>("GameStart");

        // Escape is Unity's key for the Android back button.
        Player.PressKey(KeyCode.Escape);
        Player.Frame();
        var tips = Object.FindObjectOfType<TipsWidget>();
        Assert.True(tips.gameObject.activeInHierarchy);
        var shown = Kit.Get<Transform>(tips, "_tips");
        // On a scene the tip offers Exit and hides BackToHome.
        Assert.True(shown.Find("Exit").gameObject.activeSelf);
        Assert.False(shown.Find("BackToHome").gameObject.activeSelf);

        Player.Click(Kit.Get<Button>(tips, "_yesButton"));
        // Player records the quit request instead of quitting.
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void TheCustomersComeInAndNextChangesToTheFoodMenu()
    {
        var view = StartObjects.Enter<CharacterView>("NPC");
        var next = Kit.Get<Button>(view, "_nextButton");
        // Next stays hidden until the customers have come in.
        Assert.False(next.gameObject.activeSelf);

        Assert.True(Player.RunUntil(() => next.gameObject.activeSelf, 3));
        Player.Run(0.1f);
        // The four customers' final places, in the order of the "_children" array.
        var places = new[] { new Vector3(9, -411, 0), new Vector3(-257, -152, 0), new Vector3(8, -144, 0), new Vector3(262, -162, 0) };
        var customers = Kit.Get<Armature[]>(view, "_children");
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(places[i], customers[i].transform.localPosition);
            Assert.Equal(2, customers[i].animIndex);
            Assert.False(customers[i].transform.Find("slots/jia").gameObject.activeSelf);
        }

        // Next changes to the FoodChoose scene.
        Player.Click(next);
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "FoodChoose", 3));
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<FoodChooseView>() != null, 1));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ADishTappedThenCookSetsTheGameAndChangesToItsScene()
    {
        var view = StartObjects.Enter<FoodChooseView>("FoodChoose");
        var cook = Kit.Get<Button>(view, "_cookButton");

        // Tapping a dish sets the game type and shows the cook button.
        Player.Tap(Kit.At(Kit.Find("Corn")));
        Assert.Equal(GameType.Corn, Singleton<GameModel>.Instance.Game);
        Assert.True(cook.gameObject.activeInHierarchy);

        Player.Click(cook);
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "CornMake", 3));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ASwipeLeftTurnsTheMenuToItsSecondPage()
    {
        StartObjects.Enter<FoodChooseView>("FoodChoose");
        var corn = Kit.Find("Corn");

        // A 400 px drag to the left turns the menu one page forward.
        Player.Drag(Kit.At(corn), Kit.At(corn) + new Vector2(-400, 0));
        Player.Run(0.5f);

        Assert.False(corn.activeInHierarchy);
        // Taco's page faces front, with a y angle of 0 to one decimal place.
        Assert.Equal(0f, Kit.Find("Taco").transform.parent.localEulerAngles.y, 1);
        Player.Tap(Kit.At(Kit.Find("Taco")));
        Assert.Equal(GameType.Taco, Singleton<GameModel>.Instance.Game);
    }

    [Fact]
    public void TheMenusSwipeHintMovesOnTheFirstVisitUntilASwipeAndNeverShowsAgain()
    {
        var menu = StartObjects.Enter<FoodChooseView>("FoodChoose");
        var finger = Kit.Find("FingerView");
        Assert.NotNull(finger);
        float from = Kit.Find("start").transform.position.x, to = Kit.Find("end").transform.position.x;
        var xs = new List<float>();
        for (int i = 0; i < 30; i++)
        {
            Player.Frame();
            xs.Add(finger.transform.position.x);
        }
        Assert.True(finger.activeInHierarchy);
        // The finger moves between the "end" and "start" x positions, from 300 to -300 as Register
        // places them.
        Assert.All(xs, x => Assert.InRange(x, to, from));
        // Over 30 frames it moves more than 100 units to the left.
        Assert.True(xs[29] < xs[0] - 100);

        var corn = Kit.Find("Corn");
        Player.Drag(Kit.At(corn), Kit.At(corn) + new Vector2(-400, 0));
        // The first swipe hides the hint at once.
        Assert.False(finger.activeSelf);

        SceneManager.LoadSceneAsync("FoodChoose");
        // Waits for the old menu to be destroyed and a new one to be built, so the check below
        // reads the second visit.
        Assert.True(Player.RunUntil(() => !menu && Object.FindObjectOfType<FoodChooseView>() != null, 2));
        Player.Run(1);
        // On the second visit no hint is created.
        Assert.Null(Kit.Find("FingerView"));
        Assert.DoesNotContain(Player.Logs, l => l.StartsWith("Exception"));
    }
}

/// <summary>
/// The scenes and prefabs the start reaches, as the engine would hold them.
/// </summary>
static class StartObjects
{
    public static void Register()
    {
        Kit.RegisterSceneManger();
        Player.RegisterScene("GameStart", () => Kit.Canvas().gameObject.AddComponent<GameStartScene>());
        // NPC and FoodChoose hosts get "start" set to true as the scene loads.
        Player.RegisterScene("NPC", () => Player.SetField(Kit.Canvas().gameObject.AddComponent<NPCScene>(), "start", true));
        Player.RegisterScene("FoodChoose", () => Player.SetField(Kit.Canvas().gameObject.AddComponent<FoodChooseScene>(), "start", true));
        // CornMake holds only a canvas: the tests check only that the scene changes to it.
        Player.RegisterScene("CornMake", () => Kit.Canvas());
        Kit.RegisterView<LoginView>(view =>
        {
            var play = Kit.Get<Button>(view, "_playButton").transform;
            var logo = Kit.Get<GameObject>(view, "_logoObj").transform;
            // Two scale and two position animations, under the play button and the logo.
            for (int i = 0; i < 2; i++)
            {
                Kit.Node<ScaleAnimation>("scale" + i, play).scaleList.AddRange(new[] { Vector3.one, new Vector3(1.1f, 1.1f, 1) });
                Kit.Node<PositionAnimation>("move" + i, logo).positionList.AddRange(new[] { Vector3.zero, new Vector3(0, 100, 0) });
            }
            Kit.Get<GameObject>(view, "_effect").AddComponent<Particle2DSystem>();
        });
        Kit.RegisterView<StoreWidget>();
        Kit.RegisterView<TipsWidget>(tips =>
        {
            // Exit and BackToHome are the children under "_tips" that the tips widget shows or
            // hides.
            Kit.Node("Exit", Kit.Get<Transform>(tips, "_tips"));
            Kit.Node("BackToHome", Kit.Get<Transform>(tips, "_tips"));
        });
        Player.RegisterPrefab("UIPrefab/Views/CharacterView", () =>
        {
            var view = Kit.Node<CharacterView>("CharacterView", null, 0, 0, 1920, 1080);
            var heads = new Button[4];
            var names = new[] { "boy", "girl_1", "girl_2", "girl_3" };
            for (int i = 0; i < 4; i++)
            {
                // Four head buttons in a row at x -600, -200, 200 and 600.
                heads[i] = Kit.Node<RawImage>(names[i], view.transform, -600 + 400 * i, 300).gameObject.AddComponent<Button>();
            }
            Player.SetField(view, "_headButton", heads);
            Kit.Wire(view, ("_children", 4));
            foreach (var customer in Kit.Get<Armature[]>(view, "_children"))
            {
                // Each customer gets a "slots/jia" child, which the customers test expects hidden.
                Kit.Node("jia", Kit.Node("slots", customer.transform).transform);
            }
            return view.gameObject;
        });
        Player.RegisterPrefab("UIPrefab/Views/FoodChooseView", () =>
        {
            var view = Kit.Node<FoodChooseView>("FoodChooseView", null, 0, 0, 1920, 1080);
            // Raycasts on the background are off so taps reach the dishes.
            view.GetComponent<Image>().raycastTarget = false;
            var pages = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                pages[i] = Kit.Node("page" + (i + 1), view.transform, 0, 0, 1200, 800).transform;
            }
            var dishes = new[] { "Corn", "Cookie", "Cake", "Taco", "Rice" };
            var list = new RectTransform[5];
            for (int i = 0; i < 5; i++)
            {
                // Corn goes to page1 at x 0; i % 2 then picks the page: Cookie (i 1) to page2 and
                // Cake (i 2) to page3 at -300, Taco (i 3) to page2 and Rice (i 4) to page3 at 300.
                list[i] = (RectTransform)Kit.Node<Image>(dishes[i], pages[i == 0 ? 0 : 2 - i % 2], i == 0 ? 0 : i < 3 ? -300 : 300, 0, 300, 300).transform;
            }
            Player.SetField(view, "_foodList", list);
            Player.SetField(view, "_backButton", Kit.Node<Button>("back", view.transform, -850, 450));
            Player.SetField(view, "_cookButton", Kit.Node<Button>("cook", view.transform, 0, -400));
            Player.SetField(view, "_start", Kit.Node("start", view.transform, 300, -250));
            Player.SetField(view, "_end", Kit.Node("end", view.transform, -300, -250));
            return view.gameObject;
        });
        Kit.RegisterFinger();
    }

    /// <summary>Loads a registered scene as the engine would and returns its view once opened.</summary>
    public static T Enter<T>(string scene) where T : BaseView
    {
        // Waits up to 2 s for the view, then one more frame.
        SceneManager.LoadSceneAsync(scene);
        Assert.True(Player.RunUntil(() => Object.FindObjectOfType<T>() != null, 2));
        Player.Frame();
        return Object.FindObjectOfType<T>();
    }

}
