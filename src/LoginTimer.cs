using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent clock: StartTimer and StopTimer run and pause it; TotalTimeTaken shows the time
/// counted in a label and keeps it current while the clock runs.
/// </summary>
public class LoginTimer : MonoBehaviour
{
    public static LoginTimer _instance = null;

    private float totalTime = 0f;
    private float startTime;
    private bool running = false;
    private Text timerLabel;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (running && timerLabel != null)
            timerLabel.text = TimeString();
    }

    public void StartTimer()
    {
        if (running)
            return;
        running = true;
        startTime = Time.time;
    }

    public void StopTimer()
    {
        if (!running)
            return;
        totalTime += Time.time - startTime;
        running = false;
    }

    public void TotalTimeTaken(Text label)
    {
        timerLabel = label;
        timerLabel.text = TimeString();
    }

    private string TimeString()
    {
        int seconds = Mathf.FloorToInt(running ? totalTime + Time.time - startTime : totalTime);
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
