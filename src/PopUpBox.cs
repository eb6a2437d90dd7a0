/*
 * Shows a message with an "Open" animation. Type 0 keeps the close button for manual dismissal;
 * any other type hides the button and closes after popUpVisible seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopUpBox : MonoBehaviour
{
    public Text msgText;
    public Button closeButton;
    public Animator animator;

    public void ShowPopUp(string msg, int popUpType = 0, float popUpVisible = 1.0f)
    {
        // Cancels any pending auto-close so a new message is not closed by the previous timer.
        StopAllCoroutines();
        msgText.text = msg;
        animator.Play("Open");
        closeButton.gameObject.SetActive(popUpType == 0);
        if (popUpType != 0)
        {
            StartCoroutine(ClosePopUp(popUpVisible));
        }
    }

    private IEnumerator ClosePopUp(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        animator.Play("Close");
        msgText.text = string.Empty;
    }
}
