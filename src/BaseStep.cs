/*
 * Base for one step of a game scene. Start calls the overridable Init, and Begin activates the
 * step. When FinishClose is set, Finish kills every DOTween tween, hides the object and clears the
 * lock. SendFinishMessage broadcasts the step number so a listener can pick the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BaseStep : MonoBehaviour
{
    /// <summary>
    /// This is the value sent with GameFinishStep. It stays -1 unless the inspector or a subclass
    /// sets it.
    /// </summary>
    public int StepNumber=-1;
    public bool FinishClose = true;

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {
        Init();
    }

    public void LoadAllImages()
    {
    }
    /// <summary>
    /// 只执行这个场景的  
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadImage()
    {
        // GetComponentsInChildren also returns this transform itself, so its own DynamicAsset
        // components load too. Every sprite load starts in the same frame, before the single
        // end-of-frame wait.
        foreach (Transform g in this.transform.GetComponentsInChildren<Transform>())
        {
            DynamicAsset[] _asset = g.transform.GetComponents<DynamicAsset>();
            for (int i = 0; i < _asset.Length; ++i)
            {
                Debug.LogWarning("url = " + _asset[i].url);
                _asset[i].LoadSprite();
            }
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 初始化，当前场景中的所有数据，包括创建，初始化
    /// </summary>
    public virtual void Init()
    {

    }

    /// <summary>
    /// 这个场景数据初始化完成，可以执行内容
    /// </summary>
    public virtual void Begin()
    {
        transform.gameObject.SetActive(true);
    }

   /// <summary>
   /// 每次重回player step
   /// </summary>  
    public virtual void ReShow() {
        
    }

    public virtual void Finish()
    {
        if (FinishClose)
        {
            DOTween.KillAll(false);                      
            this.gameObject.SetActive(false);
            Singleton<LockModel>.Instance.LockedID = string.Empty;
        }
    }

    /// <summary>
    /// 此场景完成，发送完成信息，寻找下一个场景
    /// </summary>
    public virtual void SendFinishMessage()
    {
        Messenger.DispatchEvent("GameFinishStep", StepNumber);
    }

    public virtual void Close()
    {
        this.gameObject.SetActive(false);
    }

    public virtual void OnDestroy()
    {
   
    }

    protected virtual void OnEnable() {
        
    }

    protected virtual void OnDisable()
    {

    }
}
