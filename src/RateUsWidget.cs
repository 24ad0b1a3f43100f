using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rating prompt. Rating opens the store page and records it, so FoodChooseView stops offering the
/// prompt; later only closes it.
/// </summary>
public class RateUsWidget : BaseWidget
{
    [SerializeField]
    private Button _rateButton;
    [SerializeField]
    private Button _laterButton;

    public override void Init()
    {
        base.Init();
        _rateButton.onClick.AddListener(rateButtonClickHandler);
        _laterButton.onClick.AddListener(laterButtonClickHandler);
    }

    private void rateButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        Singleton<LockModel>.Instance.SaveRateused();
        Application.OpenURL("market://details?id=" + Application.identifier);
        Close();
    }

    private void laterButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        Close();
    }
}
