using System;
using UnityEngine;

/// <summary>
/// A seat's move timer: shows the whole seconds left until it runs out or is stopped.
/// </summary>
public class SpriteTimer : MonoBehaviour
{
    public TextMesh timeText;

    private float timeLeft;
    private bool running = false;

    public void StartTimer(float seconds)
    {
        timeLeft = seconds;
        running = true;
        timeText.text = Math.Ceiling(timeLeft).ToString();
    }

    public void StopTimer()
    {
        running = false;
        timeText.text = string.Empty;
    }

    void Update()
    {
        if (!running)
            return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
            StopTimer();
        else
            timeText.text = Math.Ceiling(timeLeft).ToString();
    }
}
