/*
 * Opens, finds and closes overlay widgets (BaseWidget) inside the current page. A widget is found
 * by GameObject name among the children of ViewManager.CurrentView, including inactive ones. When
 * none matches, it is instantiated from Resources under UIPrefab/Widgets and initialized. It is
 * then parented to the current page, or to ViewParent when no page is open, and shown on top.
 * OpenWidget keeps the last opened widget's name in a static field and can close the previous
 * widget, recording its name in the new widget's lastWidgetList.
 */
using System;
using UnityEngine;

/// <summary>
/// Widget部件管理器
/// 1）管理部件的创建，查找和打开
/// </summary>
public class WidgetManager
{
    //当前部件名
    public static string currentWidgetName;

    /// <summary>
    /// 打开部件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="finishCallback">完成回调</param>
    /// <param name="isCloseLastWidget">是否关闭上一次的部件</param>
    /// <returns></returns>
    public static T OpenWidget<T>(Action finishCallback = null, bool isCloseLastWidget = true) where T : BaseWidget
    {
        // The lookup key is typeof(T).ToString(), the full type name, which is also the prefab
        // name and the name given to a new object.
        var name = getWidgetType<T>();
        var target = (T)CreateWidget(name, finishCallback);
        if (target != null)
        {
            var lastWidget = GetWidget(currentWidgetName);
            // The previous widget is closed only when asked, when it is still found under the
            // current page, and when it is a different object. currentWidgetName then points at
            // the new widget even when isCloseLastWidget is false.
            if (isCloseLastWidget && lastWidget && lastWidget != target)
            {
                target.lastWidgetList.Add(lastWidget.widgetName);
                lastWidget.Close(false);
            }
            currentWidgetName = target.name;
        }
        else
        {
            Debug.LogError("打开失败！");
        }
        return target;
    }

    /// <summary>
    /// 参数只为说明type为T，不会再使用Type type做为参数
    /// </summary>
    /// <param name="widgetName"></param>
    /// <returns></returns>
    public static BaseWidget CreateWidget(string widgetName, Action finishCallback = null)
    {
        if (string.IsNullOrEmpty(widgetName))
            return null;

        BaseWidget target = GetWidget(widgetName);
        // An existing widget is reused: it is moved to the front and opened again, without a
        // second Init.
        if (target)
        {
            target.transform.SetAsLastSibling();
            target.Open();
        }
        else
        {
            try
            {
                var go = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefab/Widgets/" + widgetName)) as GameObject;
                if (go)
                {
                    go.name = widgetName;
                    target = go.GetComponent<BaseWidget>();
                    target.widgetName = widgetName;
                    // Init runs on the newly named instance before it is parented and before Open.
                    target.Init();
                    if (ViewManager.Instance.CurrentView != null)
                    {
                        attachAndReset(go, ViewManager.Instance.CurrentView.transform);
                    }
                    else
                    {
                        attachAndReset(go, ViewManager.Instance.ViewParent.transform);
                    }
                    go.transform.SetAsLastSibling();
                    target.Open();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return null;
            }
        }

        if (finishCallback != null)
            finishCallback();

        return target;
    }

    /// <summary>
    /// 获取部件
    /// </summary>
    /// <param name="widgetName"></param>
    /// <returns></returns>
    public static BaseWidget GetWidget(string widgetName)
    {
        if (!string.IsNullOrEmpty(widgetName))
        {
            if (ViewManager.Instance.CurrentView != null)
            {
                // Only the current page is searched, so with no CurrentView this returns null even
                // when widgets exist under ViewParent.
                var widgets = ViewManager.Instance.CurrentView.GetComponentsInChildren<BaseWidget>(true);
                foreach (var widget in widgets)
                {
                    // The first widget with that exact object name, in hierarchy order.
                    if (widget.name == widgetName)
                    {
                        return widget;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 获取部件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetWidget<T>() where T : BaseWidget
    {
        // Looks up by typeof(T).Name, the type's simple name.
        return (T)GetWidget(typeof(T).Name);
    }

    /// <summary>
    /// 关闭部件
    /// </summary>
    /// <param name="widgetName">部件名</param>
    public static void CloseWidget(string widgetName)
    {
        var widget = GetWidget(widgetName);
        if (widget != null)
        {
            // Passes true to Close, while OpenWidget passes false when it closes the previous
            // widget.
            widget.Close(true);
        }
    }

    static string getWidgetType<T>() where T : BaseWidget
    {
        return typeof(T).ToString();
    }

    static void attachAndReset(GameObject go, Transform parent, GameObject prefab = null)
    {
        // Same placement as ViewManager's attachAndReset: the parent's origin, unit scale, and
        // zero size and offsets when no prefab is given.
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
