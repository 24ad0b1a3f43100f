/*
 * Runs a two-click chili step. The chili button slides in along a path. The first click tilts it
 * into position, and the second click pours, swapping its sprite and moving the _chili piece into
 * the _materials group before the step reports completion. chiliButtonClickNumber is the only
 * state kept between clicks. The button is disabled during each of its tweens, so a click cannot
 * start a second sequence mid-animation. Init must run before Begin, because Init registers the
 * click listener.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using CallBack = Games.CallBack;
public class RiceMakeStep6 : BaseStep
{
	
	[SerializeField]
	private RectTransform _materials,
    _chili;

    [SerializeField]
    private Button _chiliButton;
 
    /// <summary>
    /// Counts clicks. Zero selects the tilt-into-place branch, and any later value selects the pour
    /// branch. Nothing in this class resets it, so the count carries over if Begin runs again.
    /// </summary>
    private int chiliButtonClickNumber;

    public override void Init()
    {
	    base.Init();
        _chiliButton.onClick.AddListener(chiliButtonClickHandler);
	}

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        Vector3[] paths = new Vector3[] {
            new Vector3(455f, 31f, 0),
            new Vector3(392f, 148f, 0),
            new Vector3(308f, 2545f, 0),
            new Vector3(134f, 428f, 0),
            new Vector3(15f, 357f, 0),
            new Vector3(-174f, 296f, 0)
        };
        // Disabled during the slide-in, so the first click can only come after the button reaches
        // its last path point, (-174, 296).
        _chiliButton.enabled = false;
        _chiliButton.transform.DOLocalPath(paths, 1).OnComplete(() => {
            _chiliButton.enabled = true;
            FingerView.Instance.ShowFinger(_chiliButton.transform.position);
        });
    }

    private void chiliButtonClickHandler()
    {
        FingerView.Instance.Hide();
        _chiliButton.enabled = false;
        if (chiliButtonClickNumber == 0)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            chiliButtonClickNumber++;
            // The move (0.6 s) and rotation (0.8 s) run in parallel. The finger and button come
            // back only when the longer rotation ends.
            _chiliButton.transform.DOLocalMove(new Vector3(-174, 67, 0), 0.6f);
            _chiliButton.transform.DOLocalRotate(new Vector3(0, 0, -120), 0.8f)
                .OnComplete(() => {
                    FingerView.Instance.ShowFinger(_chiliButton.transform.position);
                    _chiliButton.enabled = true;
                });
        }
        else
        {
			chiliButtonClickNumber++;
			_chiliButton.enabled = false;
            // The second sprite shows at once. The 0.3 s timeout then swaps in the third sprite,
            // just before the chili piece appears and starts moving.
            _chiliButton.GetComponent<DynamicAsset>().url = "CCATS1073/UI/rice/3/green-chili2.png";
            _chiliButton.GetComponent<DynamicAsset>().LoadSprite();
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BottleOpen);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good);
            SetTimeout.add(0.3f, new CallBack(() => {
                _chiliButton.GetComponent<DynamicAsset>().url = "CCATS1073/UI/rice/3/green-chili3.png";
                _chiliButton.GetComponent<DynamicAsset>().LoadSprite();
                _chili.gameObject.SetActive(true);
                AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringJuice,1,true);
                _chili.transform.DOLocalMove(new Vector3(116,237,0),1.3f);
                _chili.transform.DOLocalRotate(new Vector3(0, 0, 120), 1.5f)
                    .OnComplete(() => {
                        // Reparenting into _materials and moving to the last sibling keeps the
                        // poured chili drawn above the other materials after the jar leaves.
                        _chili.SetParent(_materials);
                        _chili.SetAsLastSibling();
                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringJuice);
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Sweet);
                        _chiliButton.transform.DOLocalRotate(Vector3.zero, 0.8f);
                        _chiliButton.transform.DOLocalMove(new Vector3(509,31,0),1)
                            .OnComplete(() => {
                                // Completion is reported only after the button has moved back to
                                // (509, 31).
                                Messenger.DispatchEvent("GameFinishStep", this.StepNumber);
                            });
                    });
            }), true);
        }
    }
}
