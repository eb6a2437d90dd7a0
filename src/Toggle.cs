/*
 * Custom checkbox. Each button click flips isOn, shows or hides the check mark to match, and then
 * invokes OnClick. SetToggleStatus sets the state without invoking OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle : MonoBehaviour
{
    public Image checkMark;
    public Button button;
    bool isOn;

    public Button.ButtonClickedEvent OnClick;

    public bool IsOn
    {
        get { return isOn; }
    }

    void Start()
    {
        if (checkMark == null)
        {
            // When no image is assigned, the check mark is taken from the second child, which must
            // have an Image.
            checkMark = transform.GetChild(1).GetComponent<Image>();
        }

        if (button == null)
        {
            button = this.gameObject.GetComponent<Button>();
        }

        button.onClick.AddListener(()=>{ToggleButtonOverride();});
    }

    void ToggleButtonOverride()
    {
        isOn = isOn ? false : true;
        checkMark.enabled = isOn;

        if (OnClick != null)
        {
            OnClick.Invoke();
        }
    }

    public void SetToggleStatus(bool status)
    {
        isOn = status;
        checkMark.enabled = isOn;
    }
}
