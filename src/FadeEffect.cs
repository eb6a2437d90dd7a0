/*
 * Tweens a white UI Image between transparent and opaque in Update and runs a completion action
 * when the tween ends. FadeIn ramps alpha from 0 to 1 and then starts a FadeOut back to 0. The
 * fade-out deactivates the object, and callers can hook both ends through the stored callbacks.
 * StartTween resets the shared tween state, so starting a fade replaces any tween still running.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class FadeEffect : MonoBehaviour
{
    private const string FADE_IN_ANIMATION_STATE_NAME = "FadeIn";
    private const string FADE_OUT_ANIMTION_STATE_NAME = "FadeOut";

    public Image uiImage;
    private float startTime;
    private bool isTweening;
    private Color startColor = new Color(1f, 1f, 1f, 0f);
    private Color endColor = new Color(1f, 1f, 1f, 1f);
    private float duration = 0.5f;
    public System.Action complete = null;
    private System.Action onFadeInCompleted = () => { };
    private System.Action onFadeOutCompleted = () => { };

    void Awake()
    {
    }

    void Update()
    {
        if (isTweening)
        {
            // t is clamped so the lerp factor stops at exactly 1. For example, with duration 0.8
            // and 1.1 s elapsed, t is 0.8 and the image reaches endColor.
            float t = Mathf.Min(Time.time - startTime, duration);
            uiImage.color = Color.Lerp(startColor, endColor, t / duration);

            // Exact equality works because Mathf.Min returns duration itself once the elapsed time
            // passes it.
            if (t == duration)
            {
                uiImage.color = endColor;
                isTweening = false;
                if (complete != null)
                {
                    complete();
                }
                else
                {
                    // FadeIn and FadeOut always pass a callback, so destruction happens only if
                    // the public complete field is cleared externally.
                    Destroy(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Starts the fade-out first, reusing the stored fade-out callback, and then runs the fade-in
    /// callback. The fade-out uses FadeOut's default 1 s duration whatever duration the fade-in
    /// had.
    /// </summary>
    void FadeInComplete()
    {
        FadeOut(onFadeOutCompleted);
        if (onFadeInCompleted != null)
        {
            onFadeInCompleted();
        }
    }

    void FadeOutComplete()
    {
        this.gameObject.SetActive(false);
        if (onFadeOutCompleted != null)
        {
            onFadeOutCompleted();
        }
    }

    public void FadeIn(System.Action fadeInCallback = null, System.Action fadeOutCallback = null, float duration = 0.8f)
    {
        this.gameObject.SetActive(true);
        onFadeInCompleted = fadeInCallback;
        onFadeOutCompleted = fadeOutCallback;

        StartTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), duration, FadeInComplete);
    }

    public void FadeOut(System.Action fadeOutCallback = null, float duration = 1.0f)
    {
        this.gameObject.SetActive(true);
        onFadeOutCompleted = fadeOutCallback;
        StartTween(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), duration, FadeOutComplete);
    }

    private void StartTween(Color startingColor, Color endingColor, float duration, System.Action callback = null)
    {
        this.startColor = startingColor;
        this.endColor = endingColor;
        uiImage.color = this.startColor;
        this.duration = duration;
        this.complete = callback;

        this.isTweening = true;
        this.startTime = Time.time;
    }
}
