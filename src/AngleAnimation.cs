/*
 * Rotates a transform through the local Euler angles in angleList, stepping between neighbouring
 * entries on each frame inside a coroutine. Play runs from the first entry and PlayReverse from
 * the last. Both coroutines read the shared BaseAnimation flags on every step to stop, wait, loop
 * or ping-pong.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AngleAnimation : BaseAnimation
{
    public List<Vector3> angleList = new List<Vector3>();
    protected override void Start()
    {
        base.Start();
        if (isAutoPlay)
        {
            if (angleList != null && angleList.Count > 0)
            {
                // With isAutoPlay set, OnEnable has already called Play. This shows the first
                // angle while DelayTime holds the coroutine back.
                transform.localEulerAngles = angleList[0];
            }

        }
    }

    public override void Play()
    {
        base.Play();
        if (angleList != null)
        {
            // Fewer than two angles, or two equal ones, start no coroutine, and OnFinish does not
            // fire.
            if (angleList.Count > 2 || (angleList.Count == 2 && angleList[0] != angleList[1]))
            {
                StartCoroutine(PlayAnimation(DelayTime, DurationTime, Space.Self));
            }
        }
    }

    IEnumerator PlayAnimation(float delayTime, float time, Space space = Space.Self, int startIndex = 0, float progress = 0)
    {
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }
        transform.localEulerAngles = angleList[0];
        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;

        // This is progress per frame. For example, five angles and time 2 give (5-1)*0.05/2 = 0.1,
        // so there are ten frames per segment and forty frames in all.
        speed = (angleList.Count - 1) * spaceTime / time;
        while (isFoward ? progress < 1 : progress > 0)
        {
            if (isStop) break;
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
                // count is captured on the first animated frame, and it bounds startIndex for the
                // rest of the run.
                if (count == 0) count = angleList.Count;
                

                // Each Euler component is interpolated on its own, not along the shortest turn.
                // For example, z going from 350 to 10 passes through 180, sweeping 340 degrees
                // instead of 20.
                transform.localEulerAngles = Vector3.Lerp(angleList[startIndex], angleList[startIndex + 1], progress);



                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // A segment's end either advances startIndex or, at the last segment, falls
                    // through to the loop or finish handling.
                    if (isFoward ? startIndex + 2 < count : startIndex > 0)
                    {
                        startIndex += isFoward ? 1 : -1;
                    }
                    else
                    {
                        //回环
                        if (isLoop)
                        {
                            //乒乓
                            if (isPingPong)
                            {
                                isFoward = !isFoward;
                                // The ping-pong turn replays the final segment backward. Returning
                                // to index 0 turns the run forward again from the first segment.
                                startIndex = isFoward ? 0 : count - 2;
                                progress = isFoward ? 0 : 1;
                            }
                            else
                            {
                                //重复
                                startIndex = 0;
                            }
                        }
                        else
                        {
                            progress = 1;
                            if (OnFinish != null)
                            {
                                // OnFinish stays assigned here, so it fires again at the end of
                                // every later non-looping run.
                                OnFinish();
                            }
                        }
                    }
                }
            }
        }
    }

    public override void PlayReverse()
    {
        base.PlayReverse();
        if (angleList != null)
        {
            if (angleList.Count > 2 || (angleList.Count == 2 && angleList[0] != angleList[1]))
            {
                StartCoroutine(PlayReverseAnimation(DelayTime, DurationTime, Space.Self));
            }
        }
    }


    /// <summary>
    /// This starts at the last angle and lerps from angleList[startIndex] toward
    /// angleList[startIndex - 1]. isFoward here means heading toward index 0.
    /// </summary>
    IEnumerator PlayReverseAnimation(float delayTime, float time, Space space = Space.Self, float progress = 0)
    {
        int startIndex = angleList.Count - 1;

        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }
        // transform.transform is the same Transform as transform.
        transform.transform.localEulerAngles = angleList[angleList.Count - 1];

        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;

        speed = (angleList.Count - 1) * spaceTime / time;
        while (isFoward ? progress < 1 : progress > 0)
        {
            if (isStop) break;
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
                if (count == 0) count = angleList.Count;
                
                transform.localEulerAngles = Vector3.Lerp(angleList[startIndex], angleList[startIndex - 1], progress);

                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Heading toward index 0, another segment follows while startIndex > 1.
                    // Heading back, one follows while startIndex + 1 < count.
                    if (isFoward ? startIndex > 1 : startIndex + 1 < count)
                    {
                        startIndex += isFoward ? -1 : 1;
                    }
                    else
                    {
                        //回环
                        if (isLoop)
                        {
                            //乒乓
                            if (isPingPong)
                            {
                                isFoward = !isFoward;
                                // Turning at index 0 replays the segment from index 1 back toward
                                // the end. Turning at the end restarts from the last angle.
                                startIndex = isFoward ? count - 1 : 1;
                                progress = isFoward ? 0 : 1;
                            }
                            else
                            {
                                //重复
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

    }
    /// <summary>
    /// This empties angleList as well as resetting the flags, so Play does nothing until the list
    /// is refilled.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        angleList.Clear();
    }
}
