/*
 * Runs the character-select screen. On Open, four Armature characters slide in, and the next
 * button appears when the last of them arrives. Each head button asks for camera permission and
 * then opens a TakePhotoWidget. A "TakePhoto" message puts the new texture on the matching head
 * button. Init also loads photos saved at GameModel.mPaths onto the same-numbered buttons. Home
 * and next both stop coroutines, timeouts and messages before changing scene.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Bones2D;
using UnityEngine;

public class CharacterView : BaseView
{
    [SerializeField]
    private Button _homeButton;
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private Armature[] _children;
    [SerializeField]
    private Button[] _headButton;

    public override void Init()
    {
        base.Init();
        _nextButton.gameObject.SetActive(false);

        // Subscribed here and removed in Close, so the photo listener lives from Init to Close.
        Messenger.AddListener<int,Texture2D>("TakePhoto", changeHeadImage);
        _homeButton.onClick.AddListener(homeButtonClickHandler);
        _nextButton.onClick.AddListener(nextButtonClickHandler);
        for (int i = 0; i < _headButton.Length; i++)
        {
            UGUIEventListener.Get(_headButton[i].gameObject).onClick = headButtonClickHandler;
        }
        npcInit();
        
        Singleton<GameModel>.Instance.PathInit();
        // Entry i of mPaths feeds head button i, so mPaths must not be longer than _headButton.
        // Empty paths leave the button as it is.
        for (int i = 0; i < Singleton<GameModel>.Instance.mPaths.Length; i++)
        {
            var m_FilePath = Singleton<GameModel>.Instance.mPaths[i];
            if (!string.IsNullOrEmpty(m_FilePath))
            {
                var tex = Singleton<GameModel>.Instance.LoadTexture(m_FilePath);
                // The button's name doubles as the material texture property name.
                _headButton[i].GetComponent<RawImage>().material.SetTexture(_headButton[i].name, tex);
                _headButton[i].GetComponent<RawImage>().texture = tex;
            }
        }
    }

    private void homeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

        Singleton<GameModel>.Instance.ShowTips("BackToHome", delegate() {
            // Runs only after the player confirms the tip. Timeouts and messages are cleared
            // before the scene changes so no callbacks outlive this view.
            _homeButton.enabled = false;
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            WidgetManager.CloseWidget("TipsWidget");
            Singleton<GameModel>.Instance.ChangeScene("GameStart", "food1.0_home");
        });
    }

    private void nextButtonClickHandler()
    {
        // Disabled at once, so repeated taps during the 0.5s delay do nothing.
        _nextButton.enabled = false;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        SetTimeout.add(0.5f, delegate
        {
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            // Resets CurrentStep so the next cooking view starts from its first step.
            Singleton<GameModel>.Instance.CurrentStep = 0;
            SceneManger.Instance.ChangeScene("FoodChoose");
        });
    }

    public override void Open()
    {
        base.Open();
        npcEnterAnimation();
    }

    public override void Close()
    {
        base.Close();
        Messenger.RemoveListener<int,Texture2D>("TakePhoto", changeHeadImage);
    }
    
    private void headButtonClickHandler(GameObject obj)
    {
        // Stores the tapped head's name as the chosen character before permission is asked.
        Singleton<GameModel>.Instance.CurrentChooseNpc = obj.name;
        
        System.Action<bool, string> OnPermissionAction = delegate (bool isOk, string codestring) {
            if (isOk)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
                WidgetManager.OpenWidget<TakePhotoWidget>(null,true);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("This app has no access to camera, please check in settings.");
            }
            // The callback clears itself after one result, so a later permission result does not
            // reopen the widget.
            PluginManager.Instance.OnPermissionAction = null;
        };
        
        PluginManager.Instance.OnPermissionAction = OnPermissionAction;
        PluginManager.Instance.permissiom.requestRuntimePermissions(101, 4L);
    }
    
    /// <summary>
    /// Asks Unity for webcam authorization and reports the result, always with an empty code
    /// string.
    /// </summary>
    IEnumerator RequestPermission(System.Action<bool,string> onResult){
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            onResult(true,string.Empty);
        }
        else
        {
            onResult(false,string.Empty);
        }
    }

    private void npcInit()
    {
        // Start positions for the entrance slide. The loop assumes at least four characters.
        _children[0].transform.localPosition = new Vector3(774, -411, 0);
        for (int i = 1; i < 4; i++)
        {
            _children[i].transform.localPosition = new Vector3(1027, -162, 0);
        }
    }

    private void npcEnterAnimation()
    {
        for (int i = 0; i < _children.Length; i++)
        {
            // Every character starts on animation 0 before the slide.
            _children[i].animIndex = 0;
        }
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Take_a_picture,1,0.5f,true);
        _children[0].transform.DOLocalMove(new Vector3(9, -411, 0), 2).OnComplete(delegate
        {
            _children[0].animIndex = 2;
            _children[0].transform.Find("slots").Find("jia").gameObject.SetActive(false);
        });
        // This slide is the longest at 2.5s, against 2, 2.35 and 2.2 for the others. Showing the
        // next button here means it appears after all four have arrived.
        _children[1].transform.DOLocalMove(new Vector3(-257, -152, 0), 2.5f).OnComplete(delegate
        {
            _children[1].animIndex = 2;
            _children[1].transform.Find("slots").Find("jia").gameObject.SetActive(false);
            _nextButton.gameObject.SetActive(true);
        });
        _children[2].transform.DOLocalMove(new Vector3(8, -144, 0), 2.35f).OnComplete(delegate
        {
            _children[2].animIndex = 2;
            _children[2].transform.Find("slots").Find("jia").gameObject.SetActive(false);
        });
        _children[3].transform.DOLocalMove(new Vector3(262, -162, 0), 2.2f).OnComplete(delegate
        {
            _children[3].animIndex = 2;
            _children[3].transform.Find("slots").Find("jia").gameObject.SetActive(false);
        });
    }

    private void changeHeadImage(int index,Texture2D tex)
    {
        // The index comes from the message and must be within _headButton.
        _headButton[index].GetComponent<RawImage>().material.SetTexture(_headButton[index].name, tex);
        _headButton[index].GetComponent<RawImage>().texture = tex;
    }
}
