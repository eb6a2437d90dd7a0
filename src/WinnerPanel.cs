using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WinnerPanel : MonoBehaviour
{
    private const float PANEL_SHOW_DURATION = 5.0f;

    public Text amountText;
    private PanelDisplay panelDisplay;

    void Start()
    {
        panelDisplay = GetComponent<PanelDisplay>();
    }

    /// <summary>
    /// Shows for PANEL_SHOW_DURATION seconds; panelDisplay is set in Start, so calling before Start
    /// throws.
    /// </summary>
    public void Show(int amount)
    {
        amountText.text = amount + string.Empty;
        panelDisplay.ShowNoBack();
        StartCoroutine(AutoClose());
    }

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(PANEL_SHOW_DURATION);
        this.panelDisplay.HideNoBack();
    }
}
