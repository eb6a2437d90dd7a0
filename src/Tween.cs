/*
 * Each frame, one timer counts first through the delay and then through the move; the frame that
 * reaches the end snaps to the target before onComplete runs.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves localPosition from one point to another over duration seconds after delay seconds, then
/// calls onComplete. A new StartTween replaces the running one.
/// </summary>
public class Tween : MonoBehaviour
{
    private Vector3 from;
    private Vector3 to;
    private float duration;
    private float delay;
    private float timer;
    private bool isTweening = false;
    private Action onComplete;

    public void StartTween(Vector3 from, Vector3 to, float duration, float delay, Action onComplete)
    {
        this.from = from;
        this.to = to;
        this.duration = duration;
        this.delay = delay;
        this.onComplete = onComplete;
        timer = 0f;
        isTweening = true;
    }

    public void StartTween(Vector3 from, Vector3 to, float duration, Action onComplete = null)
    {
        StartTween(from, to, duration, 0f, onComplete);
    }

    void Update()
    {
        if (!isTweening)
            return;

        timer += Time.deltaTime;
        if (timer < delay)
            return;

        // With duration 0 this branch is taken on the first frame past the delay, so the division
        // below never sees a zero duration.
        if (timer - delay >= duration)
        {
            transform.localPosition = to;
            // Cleared before the callback, so an onComplete that calls StartTween to chain another
            // move keeps that new tween running.
            isTweening = false;
            if (onComplete != null)
                onComplete();
        }
        else
        {
            // With delay 1 and duration 2, at timer 2 the fraction is (2 - 1) / 2 = 0.5, halfway
            // between from and to.
            transform.localPosition = Vector3.Lerp(from, to, (timer - delay) / duration);
        }
    }
}
