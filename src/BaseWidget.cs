/*
 * Base behaviour for a UI widget that can be opened and closed. Init wires the close button and
 * optional mask click to Close, starts sprite loading on child DynamicAsset components, hides the
 * object and, for the Scale animation, sets up a ScaleAnimation that grows from zero to full size.
 * Close waits briefly and then either plays the configured animation in reverse or finishes at
 * once. The finishing step may reopen the last name in lastWidgetList through WidgetManager, then
 * destroys or deactivates this object. Init is expected to run before Open, since it deactivates
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseWidget : MonoBehaviour
{
    public Button btnClose;
    public Button maskLayer;
    public float DurationTime = 0.3f;
    public WidgetCloseMode widgetCloseMode;
    public WidgetAnimation widgetAnimation;
    public bool isClickMaskClose;
    [HideInInspector]
    public string widgetName;
    [HideInInspector]
    public List<string> lastWidgetList = new List<string>();

    public virtual void Init()
    {
        // Started while the object is still active, because Unity cannot start a coroutine on an
        // inactive object; the sprite loads run at once, before the deactivation below.
        StartCoroutine(LoadImages());

        if (isClickMaskClose)
        {
            // maskLayer must be assigned whenever isClickMaskClose is set, since it is used
            // without a null check.
            maskLayer.onClick.AddListener(() =>
            {
                Close();
            });
        }

        if (btnClose != null)
        {
            btnClose.onClick.AddListener(() =>
            {
                Close();
            });
        }

        gameObject.SetActive(false);

        switch (widgetAnimation)
        {
            case WidgetAnimation.Scale:
                ScaleAnimation scaleAnimation = gameObject.GetComponent<ScaleAnimation>();

                if (scaleAnimation == null)
                {
                    scaleAnimation = gameObject.AddComponent<ScaleAnimation>();
                }

                scaleAnimation.isAutoPlay = true;
                scaleAnimation.DurationTime = DurationTime;
                // The list is cleared first so repeated setup does not append extra keyframes;
                // zero then one makes the opening grow from nothing to full size, and PlayReverse
                // in closing shrinks it back.
                scaleAnimation.scaleList.Clear();
                scaleAnimation.scaleList.Add(Vector3.zero);
                scaleAnimation.scaleList.Add(Vector3.one);

                break;
            case WidgetAnimation.Position:
                break;
        }
    }

    IEnumerator LoadImages()
    {
        DynamicAsset[] allImages = transform.GetComponentsInChildren<DynamicAsset>();
        for (int i = 0; i < allImages.Length; i++)
        {
            allImages[i].LoadSprite();
        }
        // Every LoadSprite call has already run synchronously by this point, so this yield only
        // ends the coroutine after the frame.
        yield return new WaitForEndOfFrame();
    }



    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close(bool isOpenLast = true)
    {
        // Like Init, this needs the object to be active so the coroutine can start.
        StartCoroutine(closeDelay(isOpenLast));
    }

    IEnumerator closeDelay(bool isOpenLast)
    {
        // Real time is used so closing still proceeds when Time.timeScale is zero, such as while
        // the game is paused.
        yield return new WaitForSecondsRealtime(0.2f);
        // Unity's overloaded null check, true once the object has been destroyed during the wait.
        if (gameObject != null)
        {
            switch (widgetAnimation)
            {
                case WidgetAnimation.Scale:
                    ScaleAnimation scaleAnimation = GetComponent<ScaleAnimation>();
                    scaleAnimation.OnFinish = () =>
                    {
                        if (isOpenLast)
                        {
                            if (lastWidgetList.Count != 0)
                            {
                                // Pops the stack. For example, with ["A", "B"] the widget "B" is
                                // created and the list becomes ["A"].
                                BaseWidget baseWidget = WidgetManager.CreateWidget(lastWidgetList[lastWidgetList.Count - 1]);
                                lastWidgetList.RemoveAt(lastWidgetList.Count - 1);
                                WidgetManager.currentWidgetName = baseWidget.name;
                            }
                            else
                            {
                                // Nothing to return to, so no widget is recorded as current.
                                WidgetManager.currentWidgetName = null;
                            }
                        }

                        // With DestroyGameObject the object is removed; otherwise it is only
                        // hidden and keeps its listeners and state for later reuse.
                        if (widgetCloseMode == WidgetCloseMode.DestroyGameObject)
                        {
                            Destroy(gameObject);
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    };

                    scaleAnimation.PlayReverse();
                    break;
                case WidgetAnimation.Position:
                    PositionAnimation positionAnimation = GetComponent<PositionAnimation>();
                    positionAnimation.OnFinish = () =>
                    {
                        if (isOpenLast)
                        {
                            if (lastWidgetList.Count != 0)
                            {
                                BaseWidget baseWidget = WidgetManager.CreateWidget(lastWidgetList[lastWidgetList.Count - 1]);
                                lastWidgetList.RemoveAt(lastWidgetList.Count - 1);
                                WidgetManager.currentWidgetName = baseWidget.name;
                            }
                            else
                            {
                                WidgetManager.currentWidgetName = null;
                            }
                        }

                        if (widgetCloseMode == WidgetCloseMode.DestroyGameObject)
                        {
                            Destroy(gameObject);
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    };
                    positionAnimation.PlayReverse();
                    break;
                // With no animation, the return and teardown run right after the delay.
                default:
                    if (isOpenLast)
                    {
                        if (lastWidgetList.Count != 0)
                        {
                            BaseWidget baseWidget = WidgetManager.CreateWidget(lastWidgetList[lastWidgetList.Count - 1]);
                            lastWidgetList.RemoveAt(lastWidgetList.Count - 1);
                            WidgetManager.currentWidgetName = baseWidget.name;
                        }
                        else
                        {
                            WidgetManager.currentWidgetName = null;
                        }
                    }

                    if (widgetCloseMode == WidgetCloseMode.DestroyGameObject)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                    break;
            }
        }
    }

    protected virtual void OnDisable()
    {
        // Clearing the callback keeps the close logic from the last Close from running again the
        // next time the scale animation finishes, for example when the widget is shown again.
        switch (widgetAnimation)
        {
            case WidgetAnimation.Scale:
                ScaleAnimation scaleAnimation = GetComponent<ScaleAnimation>();
                if (scaleAnimation != null)
                {
                    scaleAnimation.OnFinish = null;
                }
                break;
            case WidgetAnimation.Position:
                break;
        }
    }

    /// <summary>
    /// Empty virtual hook that subclasses can override for their own teardown.
    /// </summary>
    public virtual void OnDestroy()
    {
    }
}
