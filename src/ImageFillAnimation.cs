/*
 * Animates an Image's fillAmount through the values in fillValue. A coroutine steps between
 * neighbouring entries once per frame and honours the shared BaseAnimation stop, pause, loop and
 * ping-pong flags. There is no reverse playback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ImageFillAnimation : BaseAnimation
{
    private Image _fillImage;
    public List<float> fillValue = new List<float>();
    protected override void Start()
    {
        base.Start();
        _fillImage = GetComponent<Image>();
        if (_fillImage == null)
        {
            Debug.LogError("There is no image in " + name);
        }
        // Play begins with Stop, so this replaces the run that OnEnable may already have started
        // and begins again from the first fill value.
        if (isAutoPlay)
        {
            _fillImage.fillAmount = fillValue[0];
            Play();
        }
    }

    public override void Play()
    {
        base.Play();
        // The Image is fetched again because OnEnable can call Play before Start has cached it.
        // Without an Image, no coroutine starts.
        _fillImage = GetComponent<Image>();
        if (fillValue != null)
        {
            if (fillValue.Count > 2 || (fillValue.Count == 2 && fillValue[0] != fillValue[1]))
            {
                if (_fillImage != null)
                {
                    StartCoroutine(PlayAnimation(DelayTime, DurationTime, Space.Self));
                }
            }
        }
    }

    IEnumerator PlayAnimation(float delayTime, float time, Space space = Space.Self, int startIndex = 0, float progress = 0)
    {
        if (delayTime != 0)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        _fillImage.fillAmount = fillValue[0];

        float speed = 0;
        float spaceTime = 0.05f;
        bool isFoward = true;
        int count = 0;
        // For example, five fill values and time 2 give speed (5-1)*0.05/2 = 0.1, so there are ten
        // frames per segment and forty frames in all.
        speed = (fillValue.Count - 1) * spaceTime / time;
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
                if (count == 0) count = fillValue.Count;
                
                _fillImage.fillAmount = Mathf.Lerp(fillValue[startIndex], fillValue[startIndex + 1], progress);
                if (isFoward ? progress >= 1 : progress <= 0)
                {
                    progress = isFoward ? 0 : 1;
                    // startIndex moves forward while another segment follows and backward while
                    // above 0. Otherwise the loop, ping-pong or finish rules apply.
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
                                // The ping-pong turn replays the last segment backward, so the
                                // fill retraces without a jump.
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
                            if (OnFinish != null)
                            {
                                // OnFinish is not cleared, so it fires at the end of every
                                // non-looping run.
                                OnFinish();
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
        fillValue.Clear();
    }
}
