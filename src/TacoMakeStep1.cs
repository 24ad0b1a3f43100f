/*
 * Runs the first step: two buttons fly in along fixed local paths over 1.5 s and are only enabled
 * once that finishes. A click sets TacoType to 1 or 2, which the later slot components read, and
 * disables both buttons so only one choice counts. After 0.5 s, both buttons move to fixed outer
 * positions and the finish message is sent when the second move completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TacoMakeStep1 : BaseStep
{

	[SerializeField] Button _type1Button;
	[SerializeField] Button _type2Button;
	public override void Init()
	{
		base.Init();
		// The buttons start disabled so clicks during the fly-in do nothing.
		_type1Button.enabled = false;	
		_type2Button.enabled = false;	
		_type1Button.onClick.AddListener(type1ButtonClickHandler);	
		_type2Button.onClick.AddListener(type2ButtonClickHandler);	
	} 
	public override void Begin()
	{
		base.Begin();
		beginAnimation();
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_WindowPopUp);
		
	}

	void beginAnimation()
	{
		Vector3[] path1 = new Vector3[]
		{
			new Vector3(-610f,-244f,0),
			new Vector3(-508f,-143f,0),
			new Vector3(-407f,-42f,0),
			new Vector3(-306f,57f,0),
			new Vector3(-155f,-49f,0),
			new Vector3(-72f,-158f,0),
		};
		Vector3[] path2 = new Vector3[]
		{
			new Vector3(474f,100f,0),
			new Vector3(313f,269f,0),
			new Vector3(185f,-25f,0),
		};
		_type1Button.transform.DOLocalPath(path1,1.5f);
		_type1Button.GetComponent<AngleAnimation>().Play();
		// Only the second path's completion enables the buttons; both paths last 1.5 s, so they
		// finish together.
		_type2Button.transform.DOLocalPath(path2,1.5f).OnComplete(()=>{
			_type1Button.enabled = true;	
			_type2Button.enabled = true;	
		});
		_type2Button.GetComponent<AngleAnimation>().Play();
	}
	void type1ButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		_type1Button.enabled = false;	
		_type2Button.enabled = false;	
		Singleton<GameModel>.Instance.TacoType = 1;
		SetTimeout.add(0.5f, () =>
		{
			step1Finish();
		});	
	}
	void type2ButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		_type1Button.enabled = false;	
		_type2Button.enabled = false;	
		Singleton<GameModel>.Instance.TacoType = 2;
		SetTimeout.add(0.5f, () =>
		{
			step1Finish();
		});	
	}

	void step1Finish()
	{
		_type1Button.transform.DOLocalMove(new Vector3(-700f, -158f, 0), 0.8f, false);
		// This move takes 1 s and the first takes 0.8 s, so the finish message comes after both
		// have ended.
		_type2Button.transform.DOLocalMove(new Vector3(600f, -25f, 0), 1f, false).OnComplete(
			() => { tu(); });
	}


	void tu()
	{
		SendFinishMessage();
	}
}
