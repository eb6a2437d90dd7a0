using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress panel for the Facebook account link, shown through the PanelDisplay on the same
/// object without back button handling.
/// </summary>
public class FbLoginPanel : MonoBehaviour
{
    public Text msgText;
    public GameObject closeButton;

    private PanelDisplay panel;

    void Awake()
    {
        panel = GetComponent<PanelDisplay>();
    }

    public void ShowLoginPanel(string msg)
    {
        msgText.text = msg;
        closeButton.SetActive(true);
        panel.ShowNoBack();
    }

    public void HideLoginPanel()
    {
        panel.HideNoBack();
    }

    public void HideCloseButton()
    {
        closeButton.SetActive(false);
    }

    public void SetErrorMessage(string msg)
    {
        msgText.text = msg;
        closeButton.SetActive(true);
    }
}
