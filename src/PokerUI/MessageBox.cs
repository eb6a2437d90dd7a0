/*
 * Show fills in the text, turns on the buttons that match the type and remembers the callback; a
 * button press hides the panel and runs that callback once. A later Show replaces a callback that
 * was never answered, so that one is never called. The back key hides a registered box through
 * PanelDisplay.Hide and skips the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PokerUI
{
    public enum MessageBoxType
    {
        NONE,
        WAIT,
        YESNO,
    }

    public enum MessageBoxResult
    {
        YES,
        NO,
    }

    /// <summary>
    /// Dialog shown through the PanelDisplay on the same object. NONE shows an OK button, WAIT no
    /// button (it stays until the next Show), YESNO passes the answer to the callback.
    /// </summary>
    public class MessageBox : MonoBehaviour
    {
        public Text msgText;
        public Button okButton;
        public Button yesButton;
        public Button noButton;

        private PanelDisplay panel;
        private Action<MessageBoxResult> callback;

        void Awake()
        {
            panel = GetComponent<PanelDisplay>();
            // OK reports YES, so the callback of a NONE box sees the same result as the Yes
            // button.
            okButton.onClick.AddListener(() => Close(MessageBoxResult.YES));
            yesButton.onClick.AddListener(() => Close(MessageBoxResult.YES));
            noButton.onClick.AddListener(() => Close(MessageBoxResult.NO));
        }

        public void Show(string msg, Action<MessageBoxResult> callback = null, MessageBoxType type = MessageBoxType.NONE, bool addToBackQueue = true)
        {
            msgText.text = msg;
            this.callback = callback;

            okButton.gameObject.SetActive(type == MessageBoxType.NONE);
            yesButton.gameObject.SetActive(type == MessageBoxType.YESNO);
            noButton.gameObject.SetActive(type == MessageBoxType.YESNO);

            if (addToBackQueue)
                panel.Show();
            else
                panel.ShowNoBack();
        }

        void Close(MessageBoxResult result)
        {
            panel.Hide();

            if (callback != null)
            {
                // The field is cleared before the callback runs, so a callback that calls Show
                // again keeps the new callback it set.
                Action<MessageBoxResult> cb = callback;
                callback = null;
                cb(result);
            }
        }
    }
}
