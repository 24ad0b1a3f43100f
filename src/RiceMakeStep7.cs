/*
 * Slides the corn container in along a five-point path. A single click pours it into the pan and
 * shows the pan corn and effect. Timed delays then swap the bowl sprite, hide the bowl and return
 * the container to its start point (-699, -72), after which the step reports that it is finished.
 * The finger hint is placed on _corn, while clicks arrive through _cornButton, which is registered
 * in Init.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using CallBack = Games.CallBack;
public class RiceMakeStep7 : BaseStep
{
	

	[SerializeField]
	private RectTransform _corn;

	[SerializeField]
	private DynamicAsset _bowlCorn;

	[SerializeField]
	private GameObject _panCorn;

    [SerializeField]
    private Button _cornButton;

	[SerializeField]
	private GameObject _cornEffect;


    public override void Init()
    {
	    base.Init();
        _cornButton.onClick.AddListener(cornButtonClickHandler);
	}


	public override void Begin() {
		base.Begin ();
        beginAniamtion();
	}

    private void beginAniamtion()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        Vector3[] paths = new Vector3[] {
            new Vector3(-699,-72,0),
            new Vector3(-586,128,0),
            new Vector3(-463,279,0),
            new Vector3(-300,405,0),
            new Vector3(-93,316,0),
        };
        _corn.transform.DOLocalPath(paths, 1).OnComplete(() => {
            FingerView.Instance.ShowFinger(_corn.transform.position);
        });
    }

    private void cornButtonClickHandler()
    {
        // Disabled for the rest of the step. Nothing here re-enables it, so the pour runs only
        // once.
        _cornButton.enabled = false;
        FingerView.Instance.Hide();
        // The pouring sound loops until StopMusicByPath is called in the 3 s timeout.
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourCereal,1,true);
        _corn.transform.DOLocalMove(new Vector3(164, 233,0),0.6f);
        _corn.transform.DOLocalRotate(Vector3.zero, 0.8f).OnComplete(() =>{
            _cornEffect.SetActive(true);
            _panCorn.SetActive(true);
            _panCorn.transform.SetAsLastSibling();

            // Both timeouts are counted from the end of the tilt. The bowl sprite changes at 2 s,
            // and the pour ends at 3 s.
            SetTimeout.add(2f, new CallBack(() =>{
                _bowlCorn.url = "CCATS1073/UI/rice/3/corn2.png";
                _bowlCorn.LoadSprite();
            }), true);

            SetTimeout.add(3f, new CallBack(() => {
                _cornEffect.SetActive(false);
                _bowlCorn.gameObject.SetActive(false);
                _corn.transform.DOLocalRotate(new Vector3(0,0,-35), 0.6f);
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourCereal);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_AhHa);
                _corn.transform.DOLocalMove(new Vector3(-699, -72, 0), 1).OnComplete(() => {
                    Messenger.DispatchEvent("GameFinishStep", this.StepNumber);
                });
            }), true);
        });
    }
}
