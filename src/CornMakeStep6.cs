/*
 * Sets up the last corn-making step and takes a photo when it is finished. Start wires and shows
 * the next button. A tap disables the button and triggers TakePhoto on the assigned
 * TakePhotoSetting 0.5 s later.
 */
using UnityEngine;
using UnityEngine.UI;

public class CornMakeStep6 : BaseStep
{
    [SerializeField]
    private RectTransform _maize;
    [SerializeField]
    private RectTransform _yan;
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private TakePhotoSetting _takePhoto;

    protected override void Start()
    {
        base.Start();
        _nextButton.GetComponent<Image>().raycastTarget = true;
        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
        _nextButton.gameObject.SetActive(true);
        _nextButton.enabled = true;
        // Both pieces are re-parented under this step's transform, so they move and hide with the
        // step.
        _yan.SetParent(transform);
        _yan.gameObject.SetActive(true);
        _maize.SetParent(transform);
    }

    public override void Begin()
    {
        base.Begin();
    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        // Disabling the Button component stops further clicks, so one tap schedules one photo.
        _nextButton.enabled = false;
        SetTimeout.add(0.5f, () =>
        {
            _takePhoto.TakePhoto();
        }, true);
    }
}
