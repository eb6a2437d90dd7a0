#region NameSpaces

using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class SmoothText : MonoBehaviour
{
	#region Fields

	private Action onTweenFinish;
	public bool isGUI;
	private TextMesh textMesh;
	private Text uiText;
	private int currentValue, targetedValue;
	private float duration;

	/// <summary>
	/// This is the variable which stores the time when we started the tween of any amount.
	/// </summary>
	private float startTime;

	/// <summary>
	/// This to know about whether we are tweening the amount on the text or not
	/// </summary>
	private bool isTweening;

	#endregion

	#region Properties

	private string txtString
	{
		get
		{
			if (uiText)
				return uiText.text;
			return textMesh.text;
		}
		set
		{
			if (isGUI)
				uiText.text = value;
			else
				textMesh.text = value;
		}
	}

	#endregion

	#region Methods

	private void Awake()
	{
		if (isGUI)
		{
			uiText = GetComponent<Text>();
		}
		else
		{
			textMesh = GetComponent<TextMesh>();
		}
	}

	private void Update()
	{
		//Tweening Part
		if (isTweening)
		{
			// Elapsed time is clamped to duration, so the final frame hits the exact equality
			// checked below.
			float currentTime = Mathf.Min(Time.time - startTime, duration);
			this.txtString = Constants.CurrencyString((int) Mathf.Lerp(currentValue, targetedValue, currentTime/duration));

			if (currentTime == duration)
			{                
				this.txtString = Constants.CurrencyString(targetedValue);
                currentValue = targetedValue;
				isTweening = false;
				if (onTweenFinish != null)
				{
					onTweenFinish();
					onTweenFinish = null;
				}
			}
		}
	}

	//Use the following function to tween the amount on the text
	public void TweenAmount(int amount, float time = 1.0f, Action onFinish =  null)
	{
		// The start value is parsed from the displayed text as en-US currency. If parsing fails,
		// it becomes 0 and counting starts from zero.
		string amountStr = this.txtString.Replace("$", string.Empty);
		int.TryParse(amountStr, NumberStyles.Currency, CultureInfo.CreateSpecificCulture("en-US") ,out currentValue);
		// No tween when the shown value already matches, and onFinish is not called in that case.
		if (currentValue == amount) return;
		Tween(currentValue, amount, time);
        // Assigned after Tween, and it replaces any callback still pending from an earlier tween.
        onTweenFinish = onFinish;
	}

	//Use the following function to tween the amount on the text
	public void TweenAmountBy(int amount, float time = 1.0f, Action onFinish = null)
	{
		string amountStr = this.txtString.Replace("$", string.Empty);
		int.TryParse(amountStr, NumberStyles.Currency, CultureInfo.CreateSpecificCulture("en-US") ,out currentValue);
        Debug.Log(amountStr);
        Tween(currentValue, currentValue + amount, time);
        onTweenFinish = onFinish;
    }

	//To explicitly assign the current value
	public void SetAmount(int amount)
	{
		this.txtString = amount.ToString();
	}

	//Set the current variables to be tweened
	private void Tween(int curAmt, int targetAmt, float duration)
	{
		currentValue = curAmt;
		targetedValue = targetAmt;
		this.duration = duration;
		startTime = Time.time;
		isTweening = true;
	}

	#endregion
}
