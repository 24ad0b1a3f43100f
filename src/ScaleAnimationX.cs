/*
 * Flips the RectTransform horizontally on a timer. While play is set, every duration seconds it
 * sets the x scale to 1 and then -1 alternately. Play resets the timer so the first flip sets x to
 * 1.
 */
using DG.Tweening;
using UnityEngine;

public class ScaleAnimationX : MonoBehaviour
{
    private RectTransform rect;

    [SerializeField]
    private bool play;
    private float time;
    [SerializeField]
    private float duration = 1f;

    private bool forward = true;

    // Use this for initialization
    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (play)
        {
            time += Time.deltaTime;
            if (time >= duration)
            {
                rect.localScale = new Vector3(forward ? 1 : -1,1,1);
                forward = !forward;
                time = 0;
            }
        }
    }

    public void Play()
    {
        forward = true;
        time = 0;
        play = true;
    }
}
