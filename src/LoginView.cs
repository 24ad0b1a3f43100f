/*
 * Runs the title screen. Init wires each button to its handler and caches the animations under the
 * play button and the logo. It also subscribes to the "UnlockByType" message so that a completed
 * unlock closes both store widgets. Open plays a voice line, re-enables the logo button after 3
 * seconds and, after 1 second, flattens the z position of the first child under _moreGame. The
 * play button runs its press animation, particle effect and sound, and one second later clears
 * timers, messages and coroutines before loading the "NPC" scene.
 */
using Particle2D;
using UnityEngine;
using UnityEngine.UI;

public class LoginView : BaseView
{
    [SerializeField] private GameObject _logoObj;
    [SerializeField] private Button _logoButton;
    [SerializeField] private Button _playButton;

    [SerializeField] private Button _privacyPolicyButton;
    [SerializeField] private Button _rateUsButton;
    [SerializeField] private Button _storeButton;

    [SerializeField] private GameObject _effect;

    [SerializeField] private GameObject _moreGame;

    private ScaleAnimation[] _animations;
    private PositionAnimation[] _logoAnimations;

    public override void Init()
    {
        base.Init();
        _playButton.onClick.AddListener(playButtonClickHandler);
        _privacyPolicyButton.onClick.AddListener(privacyPolicyButtonClickHandler);
        _rateUsButton.onClick.AddListener(rateUsButtonClickHandler);
        _storeButton.onClick.AddListener(storeButtonClickHandler);
        _logoButton.onClick.AddListener(logoButtonClickHandler);
        // playButtonClickHandler indexes [0] and [1], so the play button and its children must
        // hold at least two ScaleAnimation components, taken in hierarchy order.
        _animations = _playButton.GetComponentsInChildren<ScaleAnimation>();
        // logoButtonClickHandler plays [0] and [1], so at least two PositionAnimation components
        // must sit under the logo.
        _logoAnimations = _logoObj.transform.GetComponentsInChildren<PositionAnimation>();
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
    }

    private void UnlockedByType(LockModel.UnlockContent _unlockContent)
    {
        WidgetManager.CloseWidget("MiniStoreWidget");
        WidgetManager.CloseWidget("StoreWidget");
    }

    public override void Open()
    {
        base.Open();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_MexicanFoodsMaker, 1,  0, true);
        SetTimeout.add(3f, delegate
        {
            _logoButton.enabled = true;
        }, true);
        SetTimeout.add(1f, delegate
        {
            // The guard skips the adjustment when _moreGame has no children; only the first child
            // is moved, with its x and y kept and its z set to 0.
            if (_moreGame.gameObject.transform.childCount > 0)
            {
                var temp = _moreGame.gameObject.transform.GetChild(0);
                temp.transform.localPosition = new Vector3(temp.transform.localPosition.x,temp.transform.localPosition.y ,0);
            }
        }, true);
    }
    public override void Close()
    {
        base.Close();
        Messenger.RemoveListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
    }

    private void logoButtonClickHandler()
    {
        _effect.SetActive(false);
        // The logo button stays disabled until the first animation's OnFinish runs, so repeated
        // taps cannot restart the motion; the effect is hidden and then replayed at the end.
        _logoButton.enabled = false;
        // OnFinish is assigned rather than added, so each click replaces the previous callback
        // instead of stacking another one; only animation [0] is waited on.
        _logoAnimations[0].OnFinish = delegate
        {
            _logoButton.enabled = true;
            _effect.SetActive(true);
            _effect.GetComponent<Particle2DSystem>().Play();
        };
        _logoAnimations[0].Play();
        _logoAnimations[1].Play();
    }

    private void storeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        WidgetManager.OpenWidget<StoreWidget>(null, true);
    }

    private void playButtonClickHandler()
    {
        // Disabling the button keeps a second tap from queuing another scene change during the
        // one-second delay; animation [1] is stopped before [0] plays.
        _playButton.enabled = false;
        _animations[1].Stop();
        _animations[0].Play();
        _effect.SetActive(true);
        _effect.GetComponent<Particle2DSystem>().Play();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ShopDoorBell, 1, 0, true);
       
        SetTimeout.add(1f, delegate
        {
            // The pending timeouts, message listeners and coroutines are torn down inside this
            // callback, just before ChangeScene, so nothing from this view runs into the next
            // scene.
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            StopAllCoroutines();
            SceneManger.Instance.ChangeScene("NPC");
        }, true);
    }

    private void privacyPolicyButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        if (!string.IsNullOrEmpty("https://www.gamestudio.example/privacy-policy/"))
        {
            Application.OpenURL("https://www.gamestudio.example/privacy-policy/");
        }
    }

    private void rateUsButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        WidgetManager.OpenWidget<RateUsWidget>(null, true);
    }
}
