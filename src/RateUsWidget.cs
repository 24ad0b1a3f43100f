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
    /// <summary>
    /// The game's Google Play page; the package is the one the product ids in AppConfigs use.
    /// </summary>
    [SerializeField]
    private string _storeUrl = "market://details?id=com.fenlemex.mexican_food_maker";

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
        Application.OpenURL(_storeUrl);
        Close();
    }

    private void laterButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        Close();
    }
}
