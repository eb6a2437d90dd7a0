using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu reward window; a hidden panel has localScale 0, so that tells open from closed.
/// </summary>
public class DailyReward : MonoBehaviour
{
    public static DailyReward _instance = null;

    public PanelDisplay rewardWindow;
    public Text rewardText;

    void Awake()
    {
        _instance = this;
    }

    public void ToggelRewardWindow()
    {
        if (rewardWindow.transform.localScale.x == 0)
        {
            rewardText.text = string.Format(TextConstants.MAINMENU_DAILY_REWARD_EARNED, PlayerProfile.reward);
            rewardWindow.Show();
        }
        else
        {
            rewardWindow.Hide();
        }
    }
}
