/*
 * Puts a sender's name and message into the two labels of a chat bubble.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatBubble : MonoBehaviour
{
    public Text nameText;
    public Text messageText;

    public void SetChatBubble(string name, string message)
    {
        nameText.text = name;
        messageText.text = message;
    }
}
