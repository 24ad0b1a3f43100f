using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what the engine would for the game's launch: holds the SceneManger and LoginView prefabs and the
/// "GameStart" scene, loads the launch object carrying GameStart, and runs the player loop until the home
/// screen's LoginView is open. The game's log goes to the console.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Player.RegisterPrefab("UIPrefab/Others/SceneManger", () =>
        {
            var manager = Node("SceneManger", null).AddComponent<SceneManger>();
            Player.SetField(manager, "mask", Node("mask", manager.transform));
            Player.SetField(manager, "maskAndroid", Node("maskAndroid", manager.transform));
            return manager.gameObject;
        });
        Player.RegisterScene("GameStart", () =>
        {
            var canvas = Node("Canvas", null, 1920, 1080);
            canvas.transform.localPosition = new Vector3(960, 540, 0);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GameStartScene>();
            new GameObject("Main Camera").AddComponent<Camera>();
        });
        Player.RegisterPrefab("UIPrefab/Views/LoginView", LoginViewPrefab);

        // The launch scene: one object carrying GameStart (isDebug and allUnlocked off).
        Player.Build(() => new GameObject("GameStart").AddComponent<GameStart>());

        bool open = Player.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginView>() != null, 30);
        Console.WriteLine(open ? "Home screen open: LoginView at " + Player.Time.ToString("0.00") + " s" : "LoginView did not open within 30 s");
        return open ? 0 : 1;
    }

    static GameObject LoginViewPrefab()
    {
        var view = Node("LoginView", null, 1920, 1080).AddComponent<LoginView>();
        var play = Add<Button>("PlayButton", view.transform);
        Add<ScaleAnimation>("press", play.transform).scaleList.AddRange(new[] { Vector3.one, new Vector3(1.2f, 1.2f, 1) });
        var idle = Add<ScaleAnimation>("idle", play.transform);
        idle.scaleList.AddRange(new[] { Vector3.one, new Vector3(1.05f, 1.05f, 1), Vector3.one });
        idle.isLoop = idle.isAutoPlay = true;
        var logo = Node("Logo", view.transform);
        Add<PositionAnimation>("title", logo.transform).positionList.AddRange(new[] { new Vector3(0, 600, 0), new Vector3(0, 300, 0) });
        Add<PositionAnimation>("subtitle", logo.transform).positionList.AddRange(new[] { new Vector3(0, 500, 0), new Vector3(0, 200, 0) });
        var effect = Node("Effect", view.transform);
        effect.AddComponent<Particle2DSystem>();
        effect.SetActive(false);
        Player.SetField(view, "_logoObj", logo);
        Player.SetField(view, "_logoButton", Add<Button>("LogoButton", logo.transform));
        Player.SetField(view, "_playButton", play);
        Player.SetField(view, "_privacyPolicyButton", Add<Button>("PrivacyButton", view.transform));
        Player.SetField(view, "_rateUsButton", Add<Button>("RateUsButton", view.transform));
        Player.SetField(view, "_storeButton", Add<Button>("StoreButton", view.transform));
        Player.SetField(view, "_effect", effect);
        Player.SetField(view, "_moreGame", Node("MoreGame", view.transform));
        return view.gameObject;
    }

    /// <summary>A UI object (RectTransform) under parent.</summary>
    static GameObject Node(string name, Transform parent, float w = 100, float h = 100)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>A UI object with an Image and component T.</summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = Node(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<T>();
    }
}
