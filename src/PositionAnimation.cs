/*
 * Moves a transform through the points in positionList, in local or world space as space selects.
 * Without DOTween, a coroutine lerps between neighbouring points once per frame and follows the
 * shared stop, pause, loop and ping-pong flags. With usDoTween set, Play hands the whole path to
 * one DOTween tween instead. PlayReverse always uses the coroutine, starting from the last point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PositionAnimation : BaseAnimation
{
    /// <summary>
    /// This selects the DOTween path in Play only; PlayReverse ignores it.
    /// </summary>
    public bool usDoTween = false;
    public List<Vector3> positionList = new List<Vector3>();
    public Space space = Space.Self;

    protected override void Start()
    {
        base.Start();
        // OnEnable has already called Play. This places the object at the first point while
        // DelayTime holds the coroutine back.
        if (isAutoPlay)
        {
            if (positionList != null && positionList.Count > 0)
            {
                if (space == Space.Self)
                {
                    transform.localPosition = positionList[0];
                }
                else
                {
                    transform.position = positionList[0];
                }
            }

        }
    }

    public override void Play()
    {
        base.Play();
        if (usDoTween == false)
        {
            if (positionList != null)
            {
                // Fewer than two points, or two equal ones, start nothing.
                if (positionList.Count > 2 || (positionList.Count == 2 && positionList[0] != positionList[1]))
                {
                    StartCoroutine(PlayAnimation(DelayTime, DurationTime, space));
                }
            }
        }
        else
        {
            // This branch skips the point-count guard, DelayTime, isLoop and isPingPong, and
            // builds one Catmull-Rom curve through every point over DurationTime. The tween is not
            // a coroutine, so Stop and StopAllCoroutines do not halt it. OnFinish fires when it
            // completes.
            if (space == Space.Self)
            {
                var tween = transform.DOLocalPath(positionList.ToArray(), DurationTime, PathType.CatmullRom, PathMode.Full3D);
                tween.OnComplete(delegate ()
                {
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                });
            }
            else
            {
                var tween = transform.DOPath(positionList.ToArray(), DurationTime, PathType.CatmullRom, PathMode.Full3D);
                tween.OnComplete(delegate ()
                {
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                });
            }
            
        }
    }

    /// <summary>
    /// startIndex picks the segment from positionList[startIndex] to the next point, and progress
    /// is the 0..1 position within it.
    /// </summary>
    IEnumerator PlayAnimation(float delayTime, float time,Space space = Space.Self, int startIndex = 0, float progress = 0)
    {
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }
        if (space == Space.Self)
        {
            transform.localPosition = positionList[0];
        }
        else
        {
            transform.position = positionList[0];
        }

        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;

        // For example, four points and time 1.5 give speed (4-1)*0.05/1.5 = 0.1. That is ten
        // frames per segment and thirty frames in all, which is 1.5 s only at 20 frames per
        // second.
        speed = (positionList.Count - 1) * spaceTime / time;
        while (isFoward ? progress < 1 : progress > 0)
        {
            // On isStop the object snaps back to the first point before the coroutine ends.
            if (isStop)
            {
                if (space == Space.Self)
                {
                    transform.localPosition = positionList[0];
                }
                else
                {
                    transform.position = positionList[0];
                }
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
                // count is fixed on the first animated frame, so points added later do not extend
                // this run.
                if (count == 0) count = positionList.Count;
                
                if (space == Space.Self)
                {
                    transform.localPosition = Vector3.Lerp(positionList[startIndex], positionList[startIndex+1], progress);
                }
                else
                {
                    transform.position = Vector3.Lerp(positionList[startIndex], positionList[startIndex + 1], progress);
                }
                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // With points A, B, C the run goes A→B, then B→C, and then reaches the end
                    // branch because 1 + 2 is not below 3.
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
                                // The ping-pong turn replays the last segment backward. Back at
                                // index 0, the run turns forward again.
                                startIndex = isFoward ? 0 : count  - 2;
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
                                OnFinish();
                            }
                            // The break ends the coroutine right after OnFinish; progress at 1
                            // while moving forward would also end the loop.
                            break;
                        }
                    }
                }
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        positionList.Clear();
        
    }

    public override void PlayReverse()
    {
        base.PlayReverse();
        if (positionList != null)
        {
            if (positionList.Count > 2 || (positionList.Count == 2 && positionList[0] != positionList[1]))
            {
                StartCoroutine(PlayReverseAnimation(DelayTime, DurationTime, space));
            }
        }
    }

    /// <summary>
    /// isFoward here means heading toward index 0. Each segment lerps from positionList[startIndex]
    /// to positionList[startIndex - 1].
    /// </summary>
    IEnumerator PlayReverseAnimation(float delayTime, float time, Space space = Space.Self, float progress = 0)
    {
        // Reverse starts from the last point.
        int startIndex = positionList.Count - 1;
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        if (space == Space.Self)
        {
            transform.localPosition = positionList[positionList.Count - 1];
        }
        else
        {
            transform.position = positionList[positionList.Count - 1];
        }

        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;

        speed = (positionList.Count - 1) * spaceTime / time;
        while (isFoward ? progress < 1 : progress > 0)
        {
            // Unlike the forward run, stopping here leaves the object where it is.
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
                if (count == 0) count = positionList.Count;
                
                if (space == Space.Self)
                {
                    transform.localPosition = Vector3.Lerp(positionList[startIndex], positionList[startIndex - 1], progress);
                }
                else
                {
                    transform.position = Vector3.Lerp(positionList[startIndex], positionList[startIndex - 1], progress);
                }
                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Heading toward index 0, another segment follows while startIndex > 1. So A,
                    // B, C plays C→B, then B→A, and then ends or turns.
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
                                // the end. Turning at the end restarts from the last point.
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
                            // OnFinish is not cleared, so it fires at the end of each non-looping
                            // reverse run.
                            progress = 1;
                            if (OnFinish != null)
                            {
                                OnFinish();
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
}
