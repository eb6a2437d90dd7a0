/*
 * Animates a card sprite. TurnAndChange is a coroutine that rotates the card about Y toward 180
 * degrees and swaps its sprite partway through. ScaleCard starts a scale tween that Update
 * advances each frame, and the tween ends with an optional callback.
 */
using UnityEngine;
using System.Collections;

public class CardUI : MonoBehaviour {

	bool isTurning = false;
	bool isScaling = false;
	float startTime = 0f;
	System.Action onComplete;
	Vector3 scaleFrom = Vector3.one, scaleTo = Vector3.one;
	float scaleDur = 0.5f;

    //this will flip the card and change its sprite
	public IEnumerator TurnAndChange(Sprite sprite,float duration = 0.5f){
        float startTime = Time.time;
        float t = 0;
        float angleY = this.transform.localEulerAngles.y;
        float newAngleY = 180;

		isTurning = true; //Just to make sure the card can't be changed.

		while(isTurning){
			if(t == duration)
			{
				isTurning = false;
				break;
			}

			t = Mathf.Min (Time.time - startTime, duration);
            angleY = Mathf.LerpAngle(angleY, newAngleY, t / duration);
            this.transform.localEulerAngles = new Vector3(0, angleY, 0);

			// The sprite is swapped once the card passes 85 degrees, so the change happens while
			// the card is close to edge-on.
			if(angleY >= 85f){
				this.GetComponent<SpriteRenderer>().sprite = sprite;
			}
			yield return null;
		}
	}

	public void ChangeSprite(Sprite sprite){
		isTurning = false; //Incase TurnAndChange is still running.
		this.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public void ScaleCard(Vector3 scaleTo, float duration = 0.5f, System.Action onComplete = null){
		// A scale already running is snapped to its target, so the new tween starts from there;
		// the earlier onComplete is replaced without being called.
		if(isScaling)
		{
			this.transform.localScale = this.scaleTo;
		}

		this.scaleFrom = this.transform.localScale;
		this.scaleTo = scaleTo;
		this.scaleDur = duration;
		this.onComplete = onComplete;
		this.startTime = Time.time;

		isScaling = true;
	}

	void Update ()
	{
		if (isScaling)
		{
			// Clamping makes elapsedTime equal scaleDur exactly at the end, so the check below
			// fires: with a 0.5 s duration, 0.7 s elapsed gives fraction 1.
			float elapsedTime = Mathf.Clamp(Time.time - startTime,0,scaleDur);

			this.transform.localScale = Vector3.Lerp (scaleFrom, scaleTo, elapsedTime / scaleDur);

			if (elapsedTime == scaleDur)
			{
				this.transform.localScale = scaleTo;
				isScaling = false;
				if (onComplete != null)
					onComplete.Invoke ();
			}
		}
	}
}
