/*
 * Turns Unity's 2D trigger callbacks on this object into three public events, so other scripts can
 * react to colliders entering, staying in or leaving it; enter and exit also write a debug log
 * line.
 */
using UnityEngine;
using System;

/// <summary>
/// 检测出去是否碰撞检测
/// </summary>
public class CheckTrigger : MonoBehaviour
{
    public event Action<Collider2D> OnTriggerEnterAction = null;
    public event Action<Collider2D> OnTriggerExitAction = null;
    public event Action<Collider2D> OnTriggerStayAction = null;


    /// <summary>
    /// Changed only through IsOnTriggerEnter; none of the trigger handlers below read or set it.
    /// </summary>
    private bool _isOnTriggerEnter = false;

    public bool IsOnTriggerEnter
    {
        get
        {
            return _isOnTriggerEnter;
        }

        set
        {
            _isOnTriggerEnter = value;

        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("开始接触");
        if (OnTriggerEnterAction != null)
        {
            OnTriggerEnterAction(collider);
        }

    }

    void OnTriggerExit2D(Collider2D collider)
    {
        Debug.Log("接触结束");
        if (OnTriggerExitAction != null)
        {
            OnTriggerExitAction(collider);
        }

    }

    void OnTriggerStay2D(Collider2D collider)
    {

        if (OnTriggerStayAction != null)
        {
            OnTriggerStayAction(collider);
        }

    }
}
