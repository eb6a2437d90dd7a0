using UnityEngine;
using System;

public class Share
{
    /// <summary>
    /// Hands the text to the device's share sheet, here a mailto: link.
    /// </summary>
    public static void CallShare(string title, string subject, string text)
    {
        Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(text));
    }
}
