/*
 * Moves this object's local position to one of six vectors set in the Inspector, chosen by the
 * current screen width-to-height ratio. The ratio class is kept in one static field shared by
 * every instance, so only the first Awake computes it and later instances reuse the result. In the
 * editor, each instance also starts a coroutine that re-reads the screen once a second, because
 * the game view can be resized while running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This allows functionality to adjust the UI anchor for specific screen ratios.
public class AspectAdjustPosition : MonoBehaviour
{
    /// <summary>
    /// { ASPECT_5_4, ASPECT_4_3, ASPECT_3_2, ASPECT_16_10, ASPECT_5_3, ASPECT_16_9 }
    /// </summary>
    public Vector3 pos5_4;   
    public Vector3 pos4_3;   
    public Vector3 pos3_2;   
    public Vector3 pos16_10;   
    public Vector3 pos5_3;   
    public Vector3 pos16_9;  

    /// <summary>
    /// None marks the ratio as not yet computed; CalculateAspect sets a value in every branch, so
    /// it never leaves this as None.
    /// </summary>
    public static ScreenAspect curAspectRatio = ScreenAspect.None;
    
    /// <summary>
    /// Checks the known ratios in order and falls back to 16:9, so any unmatched ratio, such as
    /// 1920x1080 (1.777...) or a 2:1 display, uses pos16_9. For example, 1024x768 gives 1.3333334
    /// and selects 4:3.
    /// </summary>
    static void CalculateAspect()
    {
        if (IsApproxEqual((float)Screen.width /(float)Screen.height, 1.25f))
            curAspectRatio =  ScreenAspect.ASPECT_5_4;
        else if (IsApproxEqual((float)Screen.width /(float)Screen.height, 1.3333334f))
            curAspectRatio =  ScreenAspect.ASPECT_4_3;
        else if (IsApproxEqual((float)Screen.width /(float)Screen.height, 1.5f))
            curAspectRatio =  ScreenAspect.ASPECT_3_2;
        else if (IsApproxEqual((float)Screen.width /(float)Screen.height, 1.6f))
            curAspectRatio =  ScreenAspect.ASPECT_16_10;
        else if (IsApproxEqual((float)Screen.width /(float)Screen.height, 1.6666666f))
            curAspectRatio =  ScreenAspect.ASPECT_5_3;
        else
            curAspectRatio =  ScreenAspect.ASPECT_16_9;
    }

    /// <summary>
    /// Compares the squared difference to 0.00001, which allows a tolerance of about 0.00316 either
    /// way.
    /// </summary>
    static bool IsApproxEqual(float a, float b)
    {
        float diff = a - b;
        if(diff*diff <= 0.00001f)
            return true;
        return false;
    }

    void Awake ()
    {

        if (curAspectRatio == ScreenAspect.None)
            CalculateAspect();

        ChangePosition();

        // We only need to track aspect changes while we're in the editor
        if (Application.isEditor)
        {
            StartCoroutine(HandleAspectChange());
        }
        
    }

    IEnumerator HandleAspectChange ()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
           
            CalculateAspect();
            ChangePosition();
        }
    }

    void ChangePosition()
    {
        switch (curAspectRatio)
        {
            case ScreenAspect.ASPECT_5_4:       transform.localPosition = pos5_4;           break;
            case ScreenAspect.ASPECT_4_3:       transform.localPosition = pos4_3;           break;
            case ScreenAspect.ASPECT_3_2:       transform.localPosition = pos3_2;           break;
            case ScreenAspect.ASPECT_16_10:     transform.localPosition = pos16_10;         break;
            case ScreenAspect.ASPECT_5_3:       transform.localPosition = pos5_3;           break;
            case ScreenAspect.ASPECT_16_9:      transform.localPosition = pos16_9;          break;

            default: break;
        }
    }
}
