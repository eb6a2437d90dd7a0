/*
 * Purchase status panel. OpenPanel shows a message with a loading circle. ChangeMessage swaps in
 * the result text, hides the circle, and closes the panel after AUTO_HIDE_TIME seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace PokerUI
{
    public class PurchaseBox : MonoBehaviour
    {
        private const float AUTO_HIDE_TIME = 2.0f;

        public Text msgText;
        public PanelDisplay animController;

        public GameObject loadingCircle;

        public void OpenPanel(string msg = "")
        {
            msgText.text = msg;
            loadingCircle.SetActive(true);
            animController.ShowNoBack();
        }

        public void ChangeMessage(string msg)
        {
            msgText.text = msg;
            loadingCircle.SetActive(false);

            // Each call starts its own timer, so repeated messages each schedule a hide two
            // seconds after they were set.
            StartCoroutine(AutoHide());
        }

        private IEnumerator AutoHide()
        {
            yield return new WaitForSeconds(AUTO_HIDE_TIME);
            animController.HideNoBack();
        }

        void ClosePanel()
        {
            animController.HideNoBack();
        }
    }
}
