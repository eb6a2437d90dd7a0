/*
 * DisplayMessage and ShowDualMessage both stop every coroutine on this component first, so a newer
 * message cancels any clear or second-text step still pending from an older one. A dual message
 * shows the first text for two seconds and then the second; with hideAfter set, it clears two
 * seconds after that.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows notices in the table's message text; a new message replaces the one shown and its
/// pending clear.
/// </summary>
public class GameMessageManager : MonoBehaviour
{
    private const float DUAL_MESSAGE_TIME = 2f;

    public static GameMessageManager _instance = null;

    public Text messageText;

    void Awake()
    {
        _instance = this;
    }

    public void DisplayMessage(string text, bool hideAfter, float seconds)
    {
        StopAllCoroutines();
        messageText.text = text;
        // With hideAfter false, the text stays until another message replaces it.
        if (hideAfter)
            StartCoroutine(ClearAfter(seconds));
    }

    public void ShowDualMessage(string first, string second, bool hideAfter)
    {
        StopAllCoroutines();
        StartCoroutine(DualMessage(first, second, hideAfter));
    }

    IEnumerator DualMessage(string first, string second, bool hideAfter)
    {
        messageText.text = first;
        yield return new WaitForSeconds(DUAL_MESSAGE_TIME);
        messageText.text = second;
        if (hideAfter)
        {
            yield return new WaitForSeconds(DUAL_MESSAGE_TIME);
            messageText.text = string.Empty;
        }
    }

    IEnumerator ClearAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        messageText.text = string.Empty;
    }
}
