/*
 * Base for UI pages. Unity calls Start, which calls the virtual Init, and the base Init resets the
 * shared GameModel step counter to -1; a subclass that overrides Init should call base to keep
 * that reset. Open and Close only toggle the GameObject's active state, and ViewManager calls Open
 * after it creates or reuses a view.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 所有View类
/// </summary>
public class BaseView : MonoBehaviour
{
    public BaseView() { }
    protected virtual void Awake()
    {
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init()
    {
        Singleton<GameModel>.Instance.CurrentStep = -1;
    }

    IEnumerator LoadImages()
    {
        //加载TransComp下的所有图片
        DynamicAsset[] allImages = transform.GetComponentsInChildren<DynamicAsset>();
        for (int i = 0; i < allImages.Length; i++)
        {
            allImages[i].LoadSprite();
        }
        
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 打开
    /// </summary>
    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnDestroy()
    {
    }
}
