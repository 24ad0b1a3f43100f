/*
 * Keeps one page (BaseView) open at a time under a RectTransform parent and tracks a back stack of
 * page names. A page is named by its type name and loaded from Resources under UIPrefab/Views. It
 * is reused when the current page, or the first page found under the parent, already has that
 * name, and it is brought to the front. Opening a page with a different name pushes or trims the
 * history and destroys the old page. OpenLastView reopens the newest history entry, which the trim
 * then removes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 管理各种页面
/// 1）提供页面跳转
/// 2）管理页面历史，并可返回不同页面
/// </summary>
public class ViewManager : MonoBehaviour
{
    /// <summary>
    /// 页面跳转的历史
    /// </summary>
    private List<string> _pageHistory = new List<string>();

    //唯一实例
    static ViewManager _instance;
    /// <summary>
    /// The single type of instance in the game.
    /// </summary>
    public static ViewManager Instance
    {
        get
        {
            // Created on first access: a new GameObject carries the component, the screen is kept
            // from sleeping, and the object survives scene loads. OnDestroy clears the field, so
            // the next access builds a fresh instance.
            if (_instance == null)
            {
                var gameObj = new GameObject();
                _instance = gameObj.AddComponent<ViewManager>();
                gameObj.name = _instance.GetType().ToString();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                DontDestroyOnLoad(_instance);
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// ViewManager的父物体
    /// </summary>
    RectTransform _viewParent;
    /// <summary>
    /// 各种View的父物体
    /// </summary>
    public RectTransform ViewParent
    {
        get
        {
            // Until Init or the setter supplies a parent, it is looked up as a child named Canvas
            // and then cached.
            if (_viewParent == null)
                _viewParent = transform.Find("Canvas").GetComponent<RectTransform>();
            return _viewParent;
        }
        set
        {
            _viewParent = value;
        }
    }

    /// <summary>
    /// 当前View
    /// </summary>
    public BaseView CurrentView
    {
        get;
        set;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="parent"></param>
    public void Init(RectTransform parent)
    {
        // Rebinds to a new parent and drops the current page and the history, so the next open
        // starts with an empty back stack.
        ViewParent = parent;
        if (CurrentView != null)
        {
            destroyView(CurrentView);
            CurrentView = null;
        }

        _pageHistory.Clear();
    }

    #region public interface
    /// <summary>
    /// 打开一个新页面（带过场时间）
    /// </summary>
    /// <param name="wait"></param>
    /// <param name="finishCallback"></param>
    public void OpenView<T>(float wait, Action finishCallback = null) where T : BaseView
    {
        // Defers the open by wait seconds through SetTimeout, so the caller gets no view back.
        // finishCallback runs after the page opens.
        SetTimeout.add(wait, () =>
            {
                OpenView<T>(finishCallback);
            }, true);
    }

    /// <summary>
    /// 打开一个新页面
    /// </summary>
    /// <param name="finishCallback"></param>
    public T OpenView<T>(Action finishCallback = null) where T : BaseView
    {
        // typeof(T).ToString() gives the full type name, which is used both as the prefab name and
        // as the name the page's GameObject receives.
        var temp = openViewAc(getViewType<T>(), finishCallback);
        return (T)temp;
    }

    /// <summary>
    /// 打开一个新页面
    /// </summary>
    /// <param name="finishCallback"></param>
    public BaseView OpenView(string viewName, Action finishCallback = null)
    {
        var temp = openViewAc(viewName, finishCallback);
        return temp;
    }

    public T GetView<T>() where T : BaseView
    {
        var temp = this.ViewParent.GetComponentInChildren<T>();
        return temp;
    }

    /// <summary>
    /// 返回上一个页面
    /// </summary>
    public void OpenLastView()
    {
        if (this._pageHistory.Count > 0)
        {
            // The entry is not removed here. openViewAc calls destroyCurrentView with this name,
            // and RefreshHistory finds the name and trims it. Example: with history [A, B] and C
            // open, this opens B and leaves [A].
            var view = this._pageHistory[this._pageHistory.Count - 1];
            this.openViewAc(view);
        }
    }
    #endregion

    #region private methods
    private string getViewType<T>() where T : BaseView
    {
        return typeof(T).ToString();
    }

    private BaseView openViewAc(string viewName, Action finishCallback = null)
    {
        var target = createView(viewName);
        if (target != null)
        {
            // A page with the same name is reused without being closed, so the history changes
            // only when the name differs. finishCallback is skipped if no page could be created.
            if (CurrentView != null)
            {
                if (CurrentView.name != target.name)
                {
                    destroyCurrentView(target.name);
                }
            }
            CurrentView = target;
            target.Open();

            if (finishCallback != null)
                finishCallback();
        }
        return target;
    }

    BaseView createView(string viewName)
    {
        if (string.IsNullOrEmpty(viewName))
            return null;

        if (CurrentView != null)
            if (viewName == CurrentView.name)
                return CurrentView;

        // The search is depth-first, includes inactive objects and returns only the first
        // BaseView, so reuse happens only when that first one has the requested name.
        var target = this.ViewParent.GetComponentInChildren<BaseView>(true);
        if (target == null || target.name != viewName)
        {
            var prefab = Resources.Load<GameObject>("UIPrefab/Views/" + viewName);
            var go = prefab ? GameObject.Instantiate(prefab) as GameObject : null;
            if (go)
            {
                attachAndReset(go, this.ViewParent);

                go.name = viewName;
                target = go.GetComponent<BaseView>();
            }
            else
            {
                Debug.LogError("错误! 找不到路径: UIPrefab/Views/" + viewName);
            }
        }
        //将该页面放置在视图层级的最后一位(画布的最前面) 
        if (target != null)
        {
            target.transform.SetAsLastSibling();
        }
        return target;
    }

    void destroyCurrentView(string viewName)
    {
        RefreshHistory(viewName);

        if (CurrentView != null)
        {
            destroyView(CurrentView);
        }
    }

    void destroyView(BaseView view)
    {
        // Close deactivates the page at once; Destroy then removes the object at the end of the
        // frame.
        view.Close();

        GameObject.Destroy(view.gameObject);
    }

    /// <summary>
    /// 刷新历史
    /// </summary>
    void RefreshHistory(string type)
    {
        // Going back to a page already in the history removes it and everything after it, while
        // opening a new page pushes the current one. Example: with [A, B] and C open, opening D
        // gives [A, B, C] and opening A gives [].
        var index = this._pageHistory.IndexOf(type);
        if (index >= 0)
        {
            this._pageHistory.RemoveRange(index, this._pageHistory.Count - index);
        }
        else
        {
            if (CurrentView)
            {
                this._pageHistory.Add(CurrentView.name);
            }
        }
    }
    #endregion

    void attachAndReset(GameObject go, Transform parent, GameObject prefab = null)
    {
        // Puts the instance at the parent's origin with unit scale. Without a prefab it zeroes
        // size and offsets so a stretch-anchored page fills the parent; with one it copies the
        // prefab's size, position and offsets.
        var rect = go.transform as RectTransform;
        if (rect)
        {
            rect.SetParent(parent);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;

            if (prefab == null)
            {
                rect.sizeDelta = Vector2.zero;
                rect.localPosition = Vector2.zero;
                rect.offsetMax = Vector2.zero;
                rect.offsetMin = Vector2.zero;
            }
            else
            {
                var prefabRect = prefab.transform as RectTransform;
                if (prefabRect)
                {
                    rect.sizeDelta = prefabRect.sizeDelta;
                    rect.localPosition = prefabRect.localPosition;
                    rect.offsetMax = prefabRect.offsetMax;
                    rect.offsetMin = prefabRect.offsetMin;
                }
            }
        }
    }
}
