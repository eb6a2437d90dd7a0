/*
 * Tints the selected avatar frame gold and resets every other frame to white. An index outside the
 * array leaves all frames white.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingAvatarPanel : MonoBehaviour
{
    public Image[] avatarFrame;

    public void UpdateSelectedSpriteColor(int selectedAvatar)
    {
        for (int i = 0; i < avatarFrame.Length; i++)
        {
            if (selectedAvatar == i)
            {
                avatarFrame[i].color = new Color(1f, 0.86f, 0.27f, 1f);
            }
            else
            {
                avatarFrame[i].color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1f);
            }
        }
    }
}
