using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the round start down in countText and runs the move timer of one displayed seat at a
/// time (seatTimers is indexed by displayed seat).
/// </summary>
public class Countdown : MonoBehaviour
{
    public Text countText;
    public SpriteTimer[] seatTimers;

    public int TotalTime { get; set; }

    private float timeLeft;
    private bool counting = false;
    private SpriteTimer activeTimer;

    public void CountDownFrom(int seconds)
    {
        timeLeft = seconds;
        counting = true;
        countText.text = seconds.ToString();
    }

    public void CountDownFrom(int seconds, int seat)
    {
        HideAnyActiveTimer();
        activeTimer = seatTimers[seat];
        activeTimer.StartTimer(seconds);
    }

    public void StopCountdown()
    {
        counting = false;
        countText.text = string.Empty;
        HideAnyActiveTimer();
    }

    public void HideAnyActiveTimer()
    {
        if (activeTimer != null)
        {
            activeTimer.StopTimer();
            activeTimer = null;
        }
    }

    void Update()
    {
        if (!counting)
            return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            counting = false;
            countText.text = string.Empty;
        }
        else
        {
            countText.text = Math.Ceiling(timeLeft).ToString();
        }
    }
}
