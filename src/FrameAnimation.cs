/*
 * Plays a sprite sequence on an Image by pointing DynamicAsset at one URL from SpriteUrl at a
 * time. Update advances _curFrame once more than 1/FPS seconds have gathered, but only while
 * IsPlaying is set and no sprite is still loading. It then applies loop or ping-pong rules at
 * either end and runs any action registered for the new frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class FrameAnimation : MonoBehaviour
{
    DynamicAsset _asset;
    Image _imageSource;
    public List<string> SpriteUrl;

    public float FPS = 5f;
    public bool IsPlaying;
    public bool AutoPlay;
    public bool PingPong;
    public bool Loop;
    public bool isSetNativeSize = true;

    int _curFrame = 0;
    float _delta = 0f;
    public bool Foward = true;

    /// <summary>
    /// These are per-frame actions. Dictionary.Add throws on a second action for the same frame, so
    /// call ClearFrame before replacing one.
    /// </summary>
    Dictionary<int, UnityAction> diu = new Dictionary<int, UnityAction>(); 

    public CallBack onPlayEndCall;

    //是否正在资源加载中
    bool isLoading = false;

    public int FrameCount
    {
        get
        {
            return SpriteUrl.Count;
        }
    }

    void Awake()
    {
        _imageSource = GetComponent<Image>();
        _asset = GetComponent<DynamicAsset>();
    }

    void OnEnable()
    {
        if (AutoPlay)
        {
            Play();
        }
    }

    public void Play()
    {
        _curFrame = 0;
        SetSprite(_curFrame);
        IsPlaying = true;
        Foward = true;
    }

    public void PlayReverse()
    {
        // SpriteUrl is reversed in place, so the order stays flipped for later Play calls until
        // PlayReverse runs again.
        SpriteUrl.Reverse();
        _curFrame = 0;
        SetSprite(_curFrame);
        Play();
    }


    void SetSprite(int idx)
    {
        if (FrameCount == 0)
            return;
        isLoading = true;

        _asset.url = SpriteUrl[idx];
        // The listener removes every onInited listener, not only itself. It then clears isLoading,
        // which Update checks so that frames never advance while a sprite is still loading.
        _asset.onInited.AddListener(delegate()
        {
            _asset.onInited.RemoveAllListeners();
            if (isSetNativeSize)
            {
                _imageSource.SetNativeSize();
            }
            isLoading = false;
        });
        _asset.LoadSprite();
    }

    public void SetFrame(int idx)
    {
        SetSprite(idx);
    }

    /// <summary>
    /// 用这个方法来控制帧动画的进行
    /// </summary>
    void Update()
    {
        if (IsPlaying == false || FrameCount == 0 || isLoading == true)
            return;

        _delta += Time.deltaTime;
        // _delta is reset rather than reduced, so spare time is dropped. With FPS 5, the frame
        // changes on the first update after more than 0.2 s has gathered.
        if (_delta > 1 / FPS)
        {
            _delta = 0f;
            //foward or revert
            if (Foward == true)
                _curFrame++;
            else
                _curFrame--;

            //out of the duration
            if (_curFrame >= FrameCount)
            {
                if (Loop == true)
                {
                    //is pingpong
                    if (PingPong == true)
                    {
                        //revert stat set it's last frame to current
                        Foward = false;
                        // With three frames, a ping-pong loop shows 0, 1, 2, 2, 1, 0, 0, 1,
                        // because each turn shows the end frame a second time.
                        _curFrame = FrameCount - 1;
                    }
                    else
                    {
                        _curFrame = 0;
                    }
                }
                else
                {
                    IsPlaying = false;

                    if (onPlayEndCall != null)
                    {
                        onPlayEndCall();
                        // onPlayEndCall is cleared after it runs, so it fires once per assignment.
                        onPlayEndCall = null;
                    }
                    return;
                }
            }
            else if (_curFrame < 0)
            {//Foward to the head
                if (Loop == true)
                {
                    //is pingpong
                    if (PingPong == true)
                    {
                        //foward stat set it's first frame to current
                        Foward = true;
                        _curFrame = 0;
                    }
                    else
                    {
                        _curFrame = FrameCount - 1;
                    }
                }
                else
                {
                    // Running past the first frame without Loop stops playback without calling
                    // onPlayEndCall.
                    IsPlaying = false;
                    return;
                }
            }

            SetSprite(_curFrame);
            if (diu.ContainsKey(_curFrame))
            {
                diu[_curFrame]();
            }
        }
    }

    public void Pause()
    {
        IsPlaying = false;
    }

    public void Continue()
    {
        if (IsPlaying == false)
            IsPlaying = true;
    }
    public void Stop()
    {
        _curFrame = 0;
        SetSprite(_curFrame);
        IsPlaying = false;
    }

    public void Rewind()
    {
        _curFrame = 0;
        SetSprite(_curFrame);
        Play();
    }

    public void AddActionAtFrame(int frame, UnityAction ua)
    {
        diu.Add(frame, ua);
    }

    public void ClearFrame()
    {
        diu.Clear();
    }

    void OnDestroy()
    {
       
    }
}
