/*
 * Runs the cutter-choice step: five cutter buttons tween onto the screen, and the player picks one
 * before a next button appears. Init resets the listeners, hides the next button, and puts the
 * cutters in their start positions with the buttons off. Begin plays the entry sounds and tweens,
 * turning on each button when its tween ends. Clicking a cutter moves a shared check marker onto
 * it and records the choice in GameModel.ChooseForm. The next button tweens all cutters back out
 * and, once the hat's shrink ends, sends the finish message.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 选择压花模型
/// </summary>
public class CookieMakeStep6 : BaseStep
{
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private GameObject _checkObj;
    [SerializeField]
    private Button _body;
    [SerializeField]
    private Button _heart;
    [SerializeField]
    private Button _hat;
    [SerializeField]
    private Button _round;
    [SerializeField]
    private Button _skull;

    public override void Init()
    {
        base.Init();
        // Cleared first so a repeated Init does not attach these handlers twice.
        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
        _body.onClick.RemoveListener(bodyClickHandler);
        _body.onClick.AddListener(bodyClickHandler);
        _heart.onClick.RemoveListener(heartClickHandler);
        _heart.onClick.AddListener(heartClickHandler);
        _hat.onClick.RemoveListener(hatClickHandler);
        _hat.onClick.AddListener(hatClickHandler);
        _round.onClick.RemoveListener(roundClickHandler);
        _round.onClick.AddListener(roundClickHandler);
        _skull.onClick.RemoveListener(skullClickHandler);
        _skull.onClick.AddListener(skullClickHandler);

        // The next button stays hidden until a cutter is clicked, so the step cannot finish
        // without a choice. Each cutter's component is turned off so it ignores clicks until its
        // entry tween has ended.
        showNextButton(false);
        _hat.transform.localScale = Vector3.zero;
        _hat.enabled = false;
        _body.transform.localPosition = new Vector3(580, 768, 0);
        _body.enabled = false;
        _heart.transform.localPosition = new Vector3(-468, 768, 0);
        _heart.enabled = false;
        _round.transform.localPosition = new Vector3(514, -739, 0);
        _round.enabled = false;
        _skull.transform.localPosition = new Vector3(-574, -739, 0);
        _skull.enabled = false;
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    /// <summary>
    /// 显示下一步按钮
    /// </summary>
    private void showNextButton(bool status)
    {
        _nextButton.gameObject.SetActive(status);
    }

    /// <summary>
    /// 开始动画
    /// </summary>
    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Choose_the_shape_cutter, 1, 1, true);
        // Every entry tween lasts 1 s, and its completion turns on only its own button.
        _body.transform.DOLocalMove(new Vector3(213f, 278.5f, 0), 1f).OnComplete(delegate
        {
            _body.enabled = true;
        });
        _heart.transform.DOLocalMove(new Vector3(-163f, 278.5f, 0), 1f).OnComplete(delegate
        {
            _heart.enabled = true;
        });
        _hat.transform.DOScale(1f, 1f).OnComplete(delegate
        {
            _hat.enabled = true;
        });
        _skull.transform.DOLocalMove(new Vector3(-184f, -136.5f, 0), 1f).OnComplete(delegate
        {
            _skull.enabled = true;
        });
        _round.transform.DOLocalMove(new Vector3(220f, -152, 0), 1f).OnComplete(delegate
        {
            _round.enabled = true;
        });
    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        _nextButton.enabled = true;
        // The handler removes itself, so further clicks during the exit cannot restart the tweens
        // or send the finish message again.
        _nextButton.onClick.RemoveListener(nextButtonClickHandler);
        // The exit targets are the start positions from Init.
        _body.transform.DOLocalMove(new Vector3(580, 768, 0), 0.5f);
        _heart.transform.DOLocalMove(new Vector3(-468, 768, 0), 0.5f);
        // The hat's shrink lasts 0.6 s and the other tweens 0.5 s, so its completion runs after
        // all cutters have left. That is where the next button is hidden and the finish message is
        // sent.
        _hat.transform.DOScale(0, 0.6f).OnComplete(delegate
        {
            showNextButton(false);
            SendFinishMessage();
        });
        _skull.transform.DOLocalMove(new Vector3(-574, -739, 0), 0.5f);
        _round.transform.DOLocalMove(new Vector3(514, -739, 0), 0.5f);
    }

    private void bodyClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1, 1, true);
        // Each of the five click handlers works the same way: it moves the marker under its own
        // button, centres it there, writes its own ChooseForm value and shows the next button, so
        // a later click overwrites both the marker and the choice.
        _checkObj.transform.SetParent(_body.transform);
        _checkObj.transform.localPosition = Vector3.zero;
        _checkObj.SetActive(true);
        Singleton<GameModel>.Instance.ChooseForm = CookieChooseForm.body;
        showNextButton(true);
    }

    private void heartClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1, 1, true);
        _checkObj.transform.SetParent(_heart.transform);
        _checkObj.transform.localPosition = Vector3.zero;
        _checkObj.SetActive(true);
        Singleton<GameModel>.Instance.ChooseForm = CookieChooseForm.heart;
        showNextButton(true);
    }

    private void hatClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1, 1, true);
        _checkObj.transform.SetParent(_hat.transform);
        _checkObj.transform.localPosition = Vector3.zero;
        _checkObj.SetActive(true);
        Singleton<GameModel>.Instance.ChooseForm = CookieChooseForm.hat;
        showNextButton(true);
    }

    private void roundClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1, 1, true);
        _checkObj.transform.SetParent(_round.transform);
        _checkObj.transform.localPosition = Vector3.zero;
        _checkObj.SetActive(true);
        Singleton<GameModel>.Instance.ChooseForm = CookieChooseForm.round;
        showNextButton(true);
    }

    private void skullClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1, 1, true);
        _checkObj.transform.SetParent(_skull.transform);
        _checkObj.transform.localPosition = Vector3.zero;
        _checkObj.SetActive(true);
        Singleton<GameModel>.Instance.ChooseForm = CookieChooseForm.skull;
        showNextButton(true);
    }
}
