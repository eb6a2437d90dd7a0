/*
 * Animates a panel between a hidden and a shown pose over half a second. Toggle flips the open
 * flag and starts a tween, which Update advances each frame: it scales the panel by the curve and
 * moves it linearly between hidePos and showPos. When hiding, normalized time runs backwards, so
 * the same curve plays in reverse. Opening registers the panel with the back-button manager, and
 * closing unregisters it.
 */
using UnityEngine;

public class HelpPanel : MonoBehaviour {

	public AnimationCurve curve;
	public Vector3 hidePos;
	public Vector3 showPos;
	private float timer;
	private bool isTweening;
	private int direction;
	private RectTransform rectTransform;
	private BackButtonManager backBtnMgr;
	private float animTime = 0.5f;
	
	private bool open;

	void Awake(){
		rectTransform = GetComponent<RectTransform>();
		backBtnMgr = FindObjectOfType<BackButtonManager>();
	}

	// Update is called once per frame
	void Update () {
		if(isTweening){
			timer += Time.deltaTime;
			// The tween ends by snapping to the exact end pose, so the last frame's overshoot of
			// animTime leaves no partial scale.
			if(timer >= animTime){	// The Tween has Completed ##
				if(direction == -1){
					rectTransform.localScale = new Vector3(0,0,1);
					rectTransform.anchoredPosition3D = hidePos;
					isTweening = false;
				}else{
					rectTransform.localScale = new Vector3(1,1,1);
					rectTransform.anchoredPosition3D = showPos;
					isTweening = false;
				}
			}
			else{
				float timePosition = timer/animTime;
				// Hiding at timer 0.1 gives 0.2, reversed to 0.8, so the scale is curve(0.8) and
				// the panel sits 80% of the way from hidePos toward showPos.
				if(direction == -1) // Reverse scaling animation
					timePosition = 1-timePosition;
				float scaleFactor = curve.Evaluate(timePosition);
				rectTransform.localScale = new Vector3(scaleFactor,scaleFactor,1);
				if(direction == -1)
					rectTransform.anchoredPosition3D = hidePos + (showPos - hidePos)*timePosition;
				else
					rectTransform.anchoredPosition3D = hidePos + (showPos - hidePos)*timePosition;
			}
		}
	}
	
	public void Toggle(){
		if(open)
			Hide();
		else
			Show();
	}
	
	void Show(){
		isTweening = true;
		direction = 1;
		timer = 0;
		open = true;
		if(backBtnMgr!=null)
			backBtnMgr.AddDialogBoxes(gameObject);
	}
	
	void Hide(){
		isTweening = true;
		direction = -1;
		timer = 0;
		open = false;
		if(backBtnMgr!=null)
			backBtnMgr.RemoveDialogBox(gameObject);
	}
}
