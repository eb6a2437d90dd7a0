using UnityEngine;

/// <summary>
/// Scales a panel in and out over the popup curve. The object stays active; a hidden panel has a
/// scale of 0. Show and Hide also register the panel with the back button manager.
/// </summary>
public class PanelDisplay : MonoBehaviour
{
    private float timer = 0f;
    private float animTime = 0.5f;
    private bool isTweening = false;
    private int direction = 0;
    private bool isAddedToQueue = false;

    void Awake()
    {
        direction = transform.localScale.x == 0 ? -1 : 1;
    }

    void Update()
    {
        if (isTweening)
        {
            timer += Time.deltaTime;
            if (timer >= animTime)
            {
                float end = direction == -1 ? 0f : 1f;
                transform.localScale = new Vector3(end, end, 1f);
                isTweening = false;
            }
            else
            {
                float t = timer / animTime;
                if (direction == -1)
                    t = 1f - t;

                float s = AnimationStatics.PopupShowHideCurve.Evaluate(t);
                transform.localScale = new Vector3(s, s, 1f);
            }
        }
    }

    public void Show()
    {
        ShowNoBack();
        if (!isAddedToQueue && BackButtonManager._instance != null)
        {
            BackButtonManager._instance.AddDialogBoxes(gameObject);
            isAddedToQueue = true;
        }
    }

    public void Hide()
    {
        HideNoBack();
        if (isAddedToQueue && BackButtonManager._instance != null)
        {
            BackButtonManager._instance.RemoveDialogBox(gameObject);
            isAddedToQueue = false;
        }
    }

    public void ShowNoBack()
    {
        StartTween(1);
    }

    public void HideNoBack()
    {
        StartTween(-1);
    }

    void StartTween(int dir)
    {
        // Showing a shown panel or hiding a hidden one leaves it as it is.
        if (direction == dir)
            return;

        direction = dir;
        isTweening = true;
        timer = 0f;
    }
}
