/*
 * Holds the playback settings and control flags shared by the keyframe animations, along with the
 * restart logic they call. Play and PlayReverse first call Stop, which halts every coroutine on
 * the component. They then clear isStop and isPause so the new coroutine is not cut off at once.
 */
using UnityEngine;
using UnityEngine.Events;

public class BaseAnimation : MonoBehaviour
{
    public UnityAction OnFinish;
    public float DelayTime;
    public float DurationTime = 1;
    public bool isLoop;
    public bool isPingPong;
    public bool isAutoPlay;

    public bool isStop;
    public bool isPause;
    /// <summary>
    /// This is shared by all instances and rebuilt in each Start. Paused coroutines yield it to
    /// check again every 0.1 s of real time.
    /// </summary>
    public static WaitForSecondsRealtime wait;




    protected virtual void Start()
    {
        wait = new WaitForSecondsRealtime(0.1f);

    }

    public virtual void Play()
    {
        Stop();
        isStop = false;
        isPause = false;

    }
	
	public virtual void PlayReverse()
    {
        Stop();
        isStop = false;
        isPause = false;

    }

    public virtual void Init()
    {

    }

    public virtual void Clear()
    {
        isLoop = isAutoPlay = isStop = isPause = false;
    }

    protected virtual void OnEnable()
    {
        if (isAutoPlay)
        {
            Play();
        }
    }

    protected virtual void OnDisable()
    {
        StopAllCoroutines();
    }

    protected virtual void OnDestroy()
    {
        StopAllCoroutines();
        Clear();
    }

    public virtual void Stop()
    {
        isStop = true;
        StopAllCoroutines();
    }

    public virtual void Pause()
    {
        isPause = true;
        StopAllCoroutines();
    }
    public virtual void RePlay()
    {
        isPause = false;
    }

    public static WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
}
