/*
 * Scales this transform through a list of keyframe scales, using the timing and flags from
 * BaseAnimation. Play and PlayReverse start a coroutine only if there is something to animate.
 * Each coroutine waits DelayTime and then lerps one segment at a time, one step per frame. At the
 * end of each segment it moves on, loops or ping-pongs, or calls OnFinish if it is not looping.
 * StopReset stops and snaps back to the first scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ScaleAnimation : BaseAnimation
{
    /// <summary>
    /// These are the keyframes in order. Play runs from index 0 to the last one, and PlayReverse
    /// runs from the last one back to 0.
    /// </summary>
    public List<Vector3> scaleList = new List<Vector3>();

    protected override void Start()
    {
        base.Start();
        if (isAutoPlay)
        {
            if (scaleList.Count > 0)
            {
                // This is applied in Start so the object already shows the first keyframe during
                // any start delay.
                transform.localScale = scaleList[0];
            }

        }
    }

    public override void Play()
    {
        base.Play();
        if (scaleList != null)
        {
            // A single keyframe, or two equal ones, gives nothing to animate, so no coroutine
            // starts.
            if (scaleList.Count > 2 || (scaleList.Count == 2 && scaleList[0] != scaleList[1]))
            {
                StartCoroutine(PlayAnimation(DelayTime, DurationTime));
            }
        }
    }

    public void StopReset()
    {
        Stop();
        if (scaleList != null)
        {
            if (scaleList.Count > 2 || (scaleList.Count == 2 && scaleList[0] != scaleList[1]))
            {
                this.transform.localScale = scaleList[0];
            }
        }
    }


    private IEnumerator PlayAnimation(float delayTime, float time, Space space = Space.Self, int startIndex = 0, float progress = 0)
    {
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }


        transform.localScale = scaleList[0];

        float speed = 0f;
        float spaceTime = 0.1f; 
        bool isFoward = true;
        int count = 0;

        // This is the progress added per frame for one segment. With 3 keyframes and DurationTime
        // 2, speed is 2 × 0.1 / 2 = 0.1, so each segment takes about 10 frames; the duration is
        // counted in frames.
        speed = (scaleList.Count - 1) * spaceTime / time;

        // The segment-end code resets progress, so the loop ends only on isStop or on a
        // non-looping finish, which sets progress to 1 while moving forward.
        while (isFoward ? progress < 1 : progress > 0)
        {
            if (isStop)
            {
                transform.localScale = scaleList[0];
                break;
            }
            if (isPause)
            {
                yield return wait;
            }
            else
            {
                yield return waitFrame;
                if (isFoward)
                {
                    progress += speed;
                    if (progress > 1)
                    {
                        progress = 1;
                    }
                }
                else
                {
                    progress -= speed;
                    if (progress < 0)
                    {
                        progress = 0;
                    }
                }
                if (count == 0)
                {
                    count = scaleList.Count;
                }
                // This interpolates within segment startIndex to startIndex + 1. Moving backward
                // runs progress from 1 down to 0 over the same pair.
                transform.localScale = Vector3.Lerp(scaleList[startIndex], scaleList[startIndex + 1], progress);

                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Example with 3 keyframes going forward: after segment 0 to 1, 0 + 2 < 3, so
                    // it moves to segment 1. After segment 1 to 2, 1 + 2 is not below 3, so it
                    // loops, turns round or finishes.
                    if (isFoward ? startIndex + 2 < count : startIndex > 0)
                    {
                        startIndex += isFoward ? 1 : -1;
                    }
                    else if (isLoop)
                    {
                        if (isPingPong)
                        {
                            isFoward = !isFoward;
                            // Turning round backward starts on the last segment, count - 2, with
                            // progress at 1. Turning forward starts on segment 0 with progress at
                            // 0.
                            startIndex = isFoward ? 0 : count - 2;
                            progress = isFoward ? 0 : 1;
                        }
                        else
                        {
                            startIndex = 0;
                        }
                    }
                    else
                    {
                        progress = 1;
                        if (OnFinish != null)
                        {
                            OnFinish();
                        }
                    }
                }
            }
        }
    }


    public override void PlayReverse()
    {
        base.PlayReverse();
        if (scaleList != null)
        {
            if (scaleList.Count > 2 || (scaleList.Count == 2 && scaleList[0] != scaleList[1]))
            {
                StartCoroutine(PlayReverseAnimation(DelayTime, DurationTime));
            }
        }
    }

    private IEnumerator PlayReverseAnimation(float delayTime, float time, Space space = Space.Self, float progress = 0)
    {
        // Reverse lerps from startIndex down to startIndex - 1, so it starts at the last keyframe.
        int startIndex = scaleList.Count - 1; 
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        transform.localScale = scaleList[scaleList.Count - 1];

        float speed = 0f;
        float spaceTime = 0.1f;
        bool isFoward = true;
        int count = 0; 

        speed = (scaleList.Count - 1) * spaceTime / time;
        while (isFoward ? progress < 1 : progress > 0)
        {
            if (isStop)
            {
                break;
            }
            if (isPause)
            {
                yield return wait;
            }
            else
            {
                yield return waitFrame;
                if (isFoward)
                {
                    progress += speed;
                    if (progress > 1)
                    {
                        progress = 1;
                    }
                }
                else
                {
                    progress -= speed;
                    if (progress < 0)
                    {
                        progress = 0;
                    }
                }
                if (count == 0)
                {
                    count = scaleList.Count;
                }
                transform.localScale = Vector3.Lerp(scaleList[startIndex], scaleList[startIndex - 1], progress);

                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Here forward means toward index 0. It continues while startIndex > 1, so the
                    // final segment is 1 to 0.
                    if (isFoward ? startIndex > 1 : startIndex + 1 < count)
                    {
                        startIndex += isFoward ? -1 : 1;
                    }
                    else if (isLoop)
                    {
                       
                        if (isPingPong)
                        {
                            isFoward = !isFoward;
                            // Turning toward the end restarts on the pair 1 and 0 with progress 1,
                            // so falling progress moves from keyframe 0 toward keyframe 1. Turning
                            // back restarts at the last keyframe.
                            startIndex = isFoward ? count - 1 : 1;
                            progress = isFoward ? 0 : 1;
                        }
                        else
                        {
                            startIndex = count - 1;
                        }
                    }
                    else
                    {
                        progress = 1;
                        if (OnFinish != null)
                        {
                            OnFinish();
                        }
                    }
                }
            }
        }
    }


    public override void Clear()
    {
        base.Clear();
        // This also empties the keyframes, after which Play and PlayReverse start nothing.
        scaleList.Clear();
    }
}
