using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar for timed and stirring work. The value it shows is also the shared
/// GameModel.Progress, which the steps read to decide when the work is done.
/// </summary>
public class ProgressWidget : BaseWidget
{
    /// <summary>
    /// A filled Image; its fillAmount is the bar.
    /// </summary>
    [SerializeField]
    private Image _bar;

    /// <summary>
    /// When true, closing sets GameModel.Progress back to 0. Each open turns it on again.
    /// </summary>
    public bool resetProgress = true;

    public override void Open()
    {
        base.Open();
        resetProgress = true;
    }

    /// <summary>
    /// Stores fraction (1 = done; steps may go past 1) as GameModel.Progress and fills the bar up
    /// to full.
    /// </summary>
    public void SetProgress(float fraction)
    {
        Singleton<GameModel>.Instance.Progress = fraction;
        _bar.fillAmount = Mathf.Min(fraction, 1f);
    }

    public override void Close(bool isOpenLast = true)
    {
        if (resetProgress)
        {
            Singleton<GameModel>.Instance.Progress = 0;
            _bar.fillAmount = 0;
        }
        base.Close(isOpenLast);
    }
}
