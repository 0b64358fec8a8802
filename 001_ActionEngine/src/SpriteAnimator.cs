using UnityEngine;

/// <summary>
/// Plays frames on the SpriteRenderer of this object at framesPerSecond, once or looping.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public sealed class SpriteAnimator : MonoBehaviour
{
    public Sprite[] frames = new Sprite[0];
    public float framesPerSecond = 30.0f;
    public bool loop;

    private float time_;
    private bool playing_;

    /// <summary>
    /// With restart the animation starts again from the first frame; otherwise a running one goes
    /// on.
    /// </summary>
    public void Play(bool restart)
    {
        if (restart || !playing_)
        {
            time_ = 0.0f;
            ShowFrame(0);
        }

        playing_ = true;
    }

    private void Update()
    {
        if (!playing_ || frames.Length == 0)
        {
            return;
        }

        time_ += Time.deltaTime;
        var frame = Mathf.FloorToInt(time_ * framesPerSecond);
        if (frame >= frames.Length)
        {
            if (!loop)
            {
                // The last frame stays shown.
                playing_ = false;
                ShowFrame(frames.Length - 1);
                return;
            }

            frame %= frames.Length;
        }

        ShowFrame(frame);
    }

    private void ShowFrame(int index)
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null || index < 0 || index >= frames.Length)
        {
            return;
        }

        spriteRenderer.sprite = frames[index];
    }
}
