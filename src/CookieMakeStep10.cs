/*
 * Plays the last cookie step. On Begin the cookie slides into place. When that finishes the paper
 * is scaled down, and one second later the cookie background and the next button are shown.
 * Clicking next triggers the photo component half a second later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CookieMakeStep10 : BaseStep
{
    [SerializeField] private RectTransform _cookie;
    [SerializeField] private RectTransform _paper;
    [SerializeField] private RectTransform _bg;
    [SerializeField] private TakePhotoSetting _takePhoto;
    [SerializeField] private GameObject _cookieBg;

    [SerializeField] private Button _nextButton;

    public override void Init()
    {
        base.Init();
        // Reparents the cookie under this step so the later local-move target is measured in this
        // step's space. The background is then moved to the end of its sibling list.
        _cookie.transform.SetParent(transform);
        _bg.transform.SetAsLastSibling();

        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
   
    }

    private void beginAnimation()
    {

        _cookie.transform.DOLocalMove(new Vector3(25,-275,0), 0.6f).OnComplete(()=>
        {
            _paper.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            SetTimeout.add(1f, ()=> {
                _cookieBg.gameObject.SetActive(true);
                _nextButton.gameObject.SetActive(true);
            });
        });

    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        // Only the Button component is disabled, so the button stays visible but ignores further
        // clicks while the photo is pending.
        _nextButton.enabled = false;
        SetTimeout.add(0.5f, ()=> {
            _takePhoto.TakePhoto();
        });
    }

}
