/*
 * Shows, hides and wobbles a crown. Show and Hide start a scale tween that Update plays through
 * AnimationStatics.CrownShowHide, up to maxScale. While the crown is open or tweening, it rocks
 * about Z along CrownWobbleCurve. Show and Hide do nothing when the crown is already in the
 * requested state.
 */
using UnityEngine;

public class Crown : MonoBehaviour {

    public float wobbleTime = 1f;

    public float animTime = 0.5f;

    private float maxScale = 0.4f;

    private float wobbleTimer = 0f;
    private float timer = 0f;

    private bool isTweening = false;
    private int direction = 0;

    private bool isOpen = false;

    //This is the angle that the crowns look nice en standing.
    private float defAngle = 20.52f;

    //The delta of angle to wobble in both directions
    private float wobbleDelta = 40f;

    // Update is called once per frame
    void Update () {
        if (isTweening)
        {
            timer += Time.deltaTime;
            // Past animTime, the scale is set exactly to 0 or maxScale and the tween stops.
            if (timer >= animTime)
            {
                if (direction == -1)
                {
                    transform.localScale = new Vector3(0f, 0f, 1f);
                    isTweening = false;
                }
                else
                {
                    transform.localScale = new Vector3(maxScale, maxScale, 1f);
                    isTweening = false;
                }
            }
            else
            {
                float t = timer / animTime;
                if (direction == -1)
                    t = 1f - t;

                // The curve value is multiplied by maxScale, so a curve value of 1 gives a scale
                // of 0.4.
                float s = AnimationStatics.CrownShowHide.Evaluate(t) * maxScale;

                transform.localScale = new Vector3(s, s, 1f); 
            }
        }

        if (isOpen || isTweening)
        {
            wobbleTimer += Time.deltaTime;
            float t = wobbleTimer / wobbleTime;
            // The curve value is centred on 0.5 and spread by wobbleDelta around defAngle: 0 gives
            // 0.52 degrees, 0.5 gives 20.52 and 1 gives 40.52.
            float angle = (AnimationStatics.CrownWobbleCurve.Evaluate(t) - 0.5f) * wobbleDelta + defAngle;
            transform.localEulerAngles = new Vector3(0f, 0f, angle);
        }
    }

    public void Show()
    {
        if (!isOpen)
        {
            isOpen = true;
            isTweening = true;
            direction = 1;
            timer = 0f;
        }
    }

    public void Hide()
    {
        if (isOpen)
        {
            isOpen = false;
            isTweening = true;
            direction = -1;
            timer = 0f;
        }
    }
}
