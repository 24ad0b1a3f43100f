/*
 * Process-wide game state held in one Singleton<GameModel> instance: the selected game type, the
 * chosen NPC and its index, the taco and cookie choices, the current step, and string keys that
 * name drag and tip events. It also provides helpers that reach into other systems. PathInit and
 * LoadTexture read saved image paths and image files, ShowTips opens a TipsWidget through
 * WidgetManager, and ChangeScene chains scene loading, module entry and the ad check.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameModel : Singleton<GameModel> {
    #region ui tips
    public const string FINISH_STEP = "GameFinishStep";
    public const string UGUIDRAG_TRIGGER = "UguiDragTrigger";
    public const string UGUIDRAG_TRIGGERS = "UguiDragTriggers";
    public const string TAKEPHTOT = "TakePhoto";

    public const string TIPS_NET = "Net";
    public const string TIPS_BACKTOHOME = "BackToHome";
    public const string TIPS_RESET = "Reset";
    public const string TIPS_RESETCAKEMIXTURE = "ResetCakeMixture";
    public const string TIPS_EXIT = "Exit";
    public const string TIPS_STARTOVER = "StartOver";
    #endregion
    /// <summary>
    /// 玩的次数，可能用不上
    /// </summary>
    public int PlayGameTimes = 0;

    /// <summary>
    /// 全局进度
    /// </summary>
    float progress;// Each plate progress
    public float Progress {
        get { return progress; }
        set
        {
            progress = value;
        }
    }
    /// <summary>
    /// 当前游戏的类型，比如treat ,taco, cookie 
    /// </summary>
    public GameType Game;
    /// <summary>
    /// 人物的ID 的Index
    /// </summary>
    public int NpcIndex = 0;
    public Texture2D Picture;
    #region Tacos Game
    public string[] mPaths;           //循环图片的存储路径
    //Taco Make Script Step Drag Type
    public const string TACO_DRAGINFRYPAN = "TacoMakeDragInFryPan";
    public const string TACO_DRAGOUTFRYPAN = "TacoMakeDragOutFryPan";
    public const string TACO_DRAGINPLATE = "TacoMakeDragInPlate";
    public const string TACO_DRAGOUTPLATE = "TacoMakeDragOutPlate";
    public const string TACO_SALADDRAG = "TacoMakeSaladDrag";
    public const string TACO_DISDISPOSEASSETS = "TacoMakeDisposeAssets";
    public const string TACO_NODRAG = "TacoMakeNoDrag";
    //Taco Make Script Material Index
    public int DragIndex;
    #endregion
    #region Cookie
    public const string COOKIE_FROSTINGPENDRAG = "CookieFrostingPenDrag";
    public const string CAKE_FROSTINGDRAG = "CakeFrostingDrag";
    #endregion
    /// <summary>
    /// -1 means no step has started; the base BaseView.Init writes -1 back each time a view starts.
    /// </summary>
    public int CurrentStep = -1;
  
    string _chooseNpc = string.Empty;

    /// <summary>
    /// 当前选择的人物ID
    /// </summary>
    public string CurrentChooseNpc {
        get { return _chooseNpc; }
        // Any value is stored, but only the four known names update NpcIndex (boy 0, girl_1 1,
        // girl_2 2, girl_3 3). Null, empty or other names leave NpcIndex at its previous value.
        set
        {
            _chooseNpc = value;
            if (!string.IsNullOrEmpty(_chooseNpc))
            {
                switch (_chooseNpc)
                {
                    case "boy":
                        NpcIndex = 0;
                        break;
                    case "girl_1":
                        NpcIndex = 1;
                        break;
                    case "girl_2":
                        NpcIndex = 2;
                        break;
                    case "girl_3":
                        NpcIndex = 3;
                        break;
                }
            }
        }
    }
    public Dictionary<string, string> npcList = new Dictionary<string, string>();
    /// <summary>
    /// Insert or overwrite: a repeated key replaces its path instead of throwing, as Dictionary.Add
    /// would.
    /// </summary>
    public void AddNpc(string key, string path)
    {
        if (npcList.ContainsKey(key))
            npcList[key] = path;
        else
            npcList.Add(key, path);
    }

    /// <summary>
    /// 读取Npc路径
    /// </summary>
    /// <returns></returns>
    public string GetNpcPath()
    {
        // Random.Range with int arguments excludes the upper bound, so index runs from 0 to 3 and
        // always hits one of the four names. The choice does not depend on CurrentChooseNpc.
        string[] arrNpc = new string[] { "boy", "girl_1", "girl_2", "girl_3" };
        int index = UnityEngine.Random.Range(0, 4);
        return "SOLTEVAN1073/NPC/" + arrNpc[index];
    }
    public string key = "photo_info";

    /// <summary>
    /// 循环图片的路径数组
    /// </summary>
    public void PathInit()
    {
        // Starts with four empty slots. Saved data under key is a comma-separated list and is kept
        // only if it splits into exactly four parts. Example: "a,b,c" gives 3 parts and "a,b,c,d,"
        // gives 5, so both reset to empty, while "a,,c,d" keeps four parts with an empty second
        // slot.
        mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        if (PlayerPrefs.HasKey(key))
        {
            string paths = PlayerPrefs.GetString(key);
            Debug.Log("Path: " + paths);
            mPaths = paths.Split(',');
            if (mPaths.Length != 4)
            {
                mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            }
        }       
    }

    /// <summary>
    /// 根据图片的路径获取图片
    /// </summary>
    /// <param name="path">图片路径</param>
    /// <returns></returns>
    public Texture2D LoadTexture(string path)
    {
        Debug.Log(path);
        if(File.Exists(path))
        {
            byte[] fileData = File.ReadAllBytes(path);
            // Returns null when path does not exist, so callers must check. Otherwise the 2x2 size
            // is only a starting size that LoadImage replaces.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
            tex.Apply();
            return tex;
        }

        return null;
    }

    
    /// <summary>
    /// 弹出提示页面（网络检查等）
    /// </summary>
    public void ShowTips(string tips,CallBack _yesBack = null,CallBack _noBack = null)
    {
        // Passing false leaves the previously open widget open, so the tip appears over it.
        // WidgetManager still records TipsWidget as the current widget.
        var _tipsWidget = WidgetManager.OpenWidget<TipsWidget>(null,false);
        _tipsWidget.ShowTips(tips,_yesBack,_noBack);
    }

    public int TacoType = 1;
    public CookieChooseMaterials ChooseFood = CookieChooseMaterials.None;
    public CookieChooseForm ChooseForm = CookieChooseForm.None;

    
    /// <summary>
    /// 切换场景
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="key"></param>
    public void ChangeScene(string sceneName, string key)
    {
        // The order matters. The module is entered only after LoadScene invokes its callback. The
        // ad check then runs with true when not everything is unlocked, and
        // SceneManger.ChangeScene runs only from that check's callback.
        SceneManger.Instance.LoadScene(sceneName, () =>
        {
            ModuleManager.Instance.EnterModule(key, true);
            SceneManger.Instance.CheckAdsShow(Singleton<LockModel>.Instance.isAllUnlocked ? false : true, () =>
            {
                SceneManger.Instance.ChangeScene(sceneName);
            });
        });
    }
}
