using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no question pop-up. _tips holds one child per tip key ("Exit", "BackToHome", "StartOver",
/// "Reset", "Net", "ResetCakeMixture"), named by the key; ShowTips shows only the matching one.
/// </summary>
public class TipsWidget : BaseWidget
{
    [SerializeField]
    private Transform _tips;
    [SerializeField]
    private Button _yesButton;
    [SerializeField]
    private Button _noButton;

    private CallBack _yesBack;
    private CallBack _noBack;
    private bool _isClosing;

    public override void Init()
    {
        base.Init();
        _yesButton.onClick.AddListener(yesButtonClickHandler);
        _noButton.onClick.AddListener(noButtonClickHandler);
    }

    /// <summary>
    /// Shows the tip for key and keeps the two callbacks for the buttons; either may be null.
    /// </summary>
    public void ShowTips(string key, CallBack yes, CallBack no)
    {
        _yesBack = yes;
        _noBack = no;
        for (int i = 0; i < _tips.childCount; i++)
        {
            Transform tip = _tips.GetChild(i);
            tip.gameObject.SetActive(tip.name == key);
        }
    }

    public override void Open()
    {
        base.Open();
        _isClosing = false;
    }

    /// <summary>
    /// Callers' yes callbacks also close the widget by name, so only the first close runs.
    /// </summary>
    public override void Close(bool isOpenLast = true)
    {
        if (_isClosing)
        {
            return;
        }
        _isClosing = true;
        base.Close(isOpenLast);
    }

    private void yesButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        answer(_yesBack);
    }

    private void noButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        answer(_noBack);
    }

    /// <summary>
    /// A second tap during the close is ignored (_isClosing). Both callbacks are dropped, so a
    /// reopen without ShowTips runs neither.
    /// </summary>
    private void answer(CallBack callBack)
    {
        if (_isClosing)
        {
            return;
        }
        _yesBack = null;
        _noBack = null;
        Close();
        if (callBack != null)
        {
            callBack();
        }
    }
}
