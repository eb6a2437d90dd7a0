/*
 * Exposes three animation curves set in the Inspector through static fields, so other code can
 * read them without holding this component.
 */
using UnityEngine;


public class AnimationStatics : MonoBehaviour
{
    public AnimationCurve crownShowHide;
    public static AnimationCurve CrownShowHide;

    public AnimationCurve crownWobbleCurve;
    public static AnimationCurve CrownWobbleCurve;   

    public AnimationCurve popupShowHideCurve;
    public static AnimationCurve PopupShowHideCurve;

    /// <summary>
    /// The static fields stay null until this Awake runs.
    /// </summary>
    void Awake () 
    {
        CrownShowHide = crownShowHide;
        CrownWobbleCurve = crownWobbleCurve;
        PopupShowHideCurve = popupShowHideCurve;
  
    }

}
