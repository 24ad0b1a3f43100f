/*
 * Fades a GameObject by driving a CanvasGroup's alpha through the values in alphaList, and adds
 * that component when it is missing. Play and PlayReverse first restart through BaseAnimation.
 * Each then starts one coroutine that interpolates between neighbouring entries, one step per
 * frame, going forward from the first entry or backward from the last. Both coroutines check the
 * shared flags isStop, isPause, isLoop and isPingPong on every step, so changing those flags
 * during a run alters it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaAnimation : BaseAnimation
{
    public List<float> alphaList = new List<float>();
   

    /// <summary>
    /// Unity calls OnEnable before Start, so with isAutoPlay set the base has already called Play.
    /// This sets the first opacity so the object shows it while DelayTime holds the coroutine back.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (isAutoPlay)
        {
            if (alphaList != null && alphaList.Count > 0)
            {
                CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
                if (!canvasGroup)
                {
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    // A group added here stays interactable but stops blocking raycasts, so the
                    // fading object does not catch pointer input.
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = false;
                }
                canvasGroup.alpha = alphaList[0];
            }

        }
    }

    

    public override void Play()
    {
        base.Play();
        if (alphaList != null)
        {
            // The run starts only with more than two keyframes, or with exactly two that differ.
            // For example, [1, 1] or a single entry starts nothing, and OnFinish never fires.
            if (alphaList.Count > 2 || (alphaList.Count == 2 && alphaList[0] != alphaList[1]))
            {
                StartCoroutine(PlayAnimation(DelayTime, DurationTime, Space.Self));
            }
        }
    }

    /// <summary>
    /// startIndex picks the segment being played, from alphaList[startIndex] to
    /// alphaList[startIndex + 1], and progress is the 0..1 position inside that segment. The delay
    /// counts real time, so it ignores Time.timeScale.
    /// </summary>
    IEnumerator PlayAnimation(float delayTime, float time, Space space = Space.Self, int startIndex = 0,float progress = 0)
    {
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        CanvasGroup cg = this.gameObject.GetComponent<CanvasGroup>();
        if (!cg)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
            cg.interactable = true;
            cg.blocksRaycasts = false;
        }
        cg.alpha = alphaList[0];

        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;
        // This is the progress added per frame, so each of the Count-1 segments lasts 1/speed
        // frames. For example, three keyframes and time 1 give speed 0.1: ten frames per segment
        // and twenty frames in all, which is one second only at 20 frames per second.
        speed = (alphaList.Count - 1) * spaceTime / time;
        // Moving to the next segment resets progress, so the loop keeps going. Apart from an
        // isStop break, it ends only when the non-looping finish leaves progress at 1 while moving
        // forward.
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
                // count is fixed on the first animated frame, so entries added to alphaList after
                // that do not lengthen this run.
                if (count == 0) count = alphaList.Count;
                
                cg.alpha = Mathf.Lerp(alphaList[startIndex], alphaList[startIndex + 1], progress);
                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Going forward, another segment follows while startIndex + 2 < count; going
                    // backward, while startIndex > 0. With [0, 1, 0.5] the run plays 0→1, then
                    // 1→0.5, then takes the end branch.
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
                                // Ping-pong flips direction and replays the end segment the other
                                // way, so the value retraces its path without a jump.
                                isFoward = !isFoward;
                                startIndex = isFoward ? 0 : (count - 2);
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
                            // A final opacity of exactly 1 removes the CanvasGroup, and with it
                            // the raycast setting. The next run adds a fresh group.
                            if(alphaList[alphaList.Count-1] == 1)
                                Destroy(cg);
                            if (OnFinish != null)
                            {
                                OnFinish();
                                // OnFinish is cleared after it fires, so a callback has to be
                                // assigned again for each run it should follow.
                                OnFinish = null;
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
        if (alphaList != null)
        {
            if (alphaList.Count > 2 || (alphaList.Count == 2 && alphaList[0] != alphaList[1]))
            {
                StartCoroutine(PlayReverseAnimation(DelayTime, DurationTime, Space.Self));
            }
        }
    }
    /// <summary>
    /// This starts at the last keyframe. Here isFoward means moving toward lower indices, and each
    /// segment runs from alphaList[startIndex] to alphaList[startIndex - 1].
    /// </summary>
    IEnumerator PlayReverseAnimation(float delayTime, float time, Space space = Space.Self, float progress = 0)
    {
        int startIndex = alphaList.Count - 1;
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        CanvasGroup cg = this.gameObject.GetComponent<CanvasGroup>();
        if (!cg)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
            cg.interactable = true;
            cg.blocksRaycasts = false;
        }
        cg.alpha = alphaList[alphaList.Count - 1];
        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;
        speed = (alphaList.Count - 1) * spaceTime / time;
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
                if (count == 0) count = alphaList.Count;
                
                cg.alpha = Mathf.Lerp(alphaList[startIndex], alphaList[startIndex - 1], progress);
                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // Moving toward index 0, another segment follows while startIndex > 1. So [0,
                    // 1, 0.5] plays 0.5→1, then 1→0, and then ends or turns.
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
                                OnFinish = null;
                            }
                        }
                    }
                }
            }
        }

    }

    public override void Clear()
    {
        base.Clear();
        alphaList.Clear();
    }

}
