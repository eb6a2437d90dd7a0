using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One per level, on the level's main object: the back key hides the newest open dialog, or sends
/// "BtnBack" to this object when none is open.
/// </summary>
public class BackButtonManager : MonoBehaviour
{
    public static BackButtonManager _instance = null;

    private List<GameObject> dialogBoxes = new List<GameObject>();

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (dialogBoxes.Count > 0)
                dialogBoxes[dialogBoxes.Count - 1].SendMessage("Hide");
            else
                SendMessage("BtnBack");
        }
    }

    public void AddDialogBoxes(GameObject dialogBox)
    {
        dialogBoxes.Remove(dialogBox);
        dialogBoxes.Add(dialogBox);
    }

    public void RemoveDialogBox(GameObject dialogBox)
    {
        dialogBoxes.Remove(dialogBox);
    }
}
