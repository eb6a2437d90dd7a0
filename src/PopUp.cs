/*
 * Opens and closes an animated panel through its "Open" and "Close" states, using isOpen to ignore
 * repeated calls. It can also register the panel's GameObject with the BackButtonManager singleton
 * while the panel is open.
 */
using UnityEngine;

public class PopUp : MonoBehaviour
{
    bool isOpen;
    /// <summary>
    /// Set only after a successful registration, so ClosePanel unregisters exactly the panels that
    /// were added and does nothing when no manager existed at open time.
    /// </summary>
    bool isAddToQueue;

    public Animator anim;

    public bool IsOpen
    {
        get{return isOpen;}
    }

    public void OpenPanel(bool addToQueue = true)
    {
        if (isOpen)
        {
            return;
        }

        isOpen = true;

        if (addToQueue)
        {
          AddToBackButtonQueue();
        }
        anim.Play("Open");
    }

    public void ClosePanel()
    {
        if (!isOpen)
        {
            return;
        }

        if (isAddToQueue)
        {
            RemoveFromBackButtonQueue();
        }

        isOpen = false;
        anim.Play("Close");
    }

    public void TogglePanel()
    {
        if (isOpen)
        {
            ClosePanel();
        }
        else
        {
            OpenPanel(true);
        }
    }

    void AddToBackButtonQueue()
    {
      if(BackButtonManager._instance != null)
      {
        BackButtonManager._instance.AddDialogBoxes(gameObject);
        isAddToQueue = true;
      }
    }

    void RemoveFromBackButtonQueue()
    {
      if(BackButtonManager._instance != null)
      {
        BackButtonManager._instance.RemoveDialogBox(gameObject);
        isAddToQueue = false;
      }
    }
}
