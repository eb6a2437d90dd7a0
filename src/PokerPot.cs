/*
 * Tracks one pot's amount and the ids of players in it, and shows the amount on a SmoothText
 * label. SetMoney replaces the amount and AddMoney adds to it. Both tween the label, hiding it
 * once it reaches zero, and ToString gives a form like "[Money:300 Players:1, 4]".
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PokerPot : MonoBehaviour {

	public List<int> playersInPot;
	public int moneyInPot;

	public SmoothText amtText;

	void Awake ()
	{
		playersInPot = new List<int>();
		moneyInPot = 0;
	}

	public void SetMoney(int amt)
	{
		moneyInPot = amt;
		if(moneyInPot != 0)
		{
			amtText.gameObject.SetActive(true);
			amtText.TweenAmount(amt, 0.5f);
		}
		else
		{
			amtText.TweenAmount(0, 0.5f, delegate ()
			{
				amtText.gameObject.SetActive(false);
			});
		}
	}

	public void AddMoney(int amt, Transform playerSpot )
	{
		moneyInPot += amt;
		// A negative amt that brings the pot to zero takes the hide branch.
		if (moneyInPot != 0)
		{
			amtText.gameObject.SetActive(true);
			amtText.TweenAmount(moneyInPot, 0.5f);
		}
		else
		{
			amtText.TweenAmount(0, 0.5f, delegate ()
			{
				amtText.gameObject.SetActive(false);
			});
		}
	}

	public override string ToString ()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("[");
		sb.Append("Money:");
		sb.Append(moneyInPot);
		sb.Append(" Players:");
		for(int i=0; i<playersInPot.Count; i++)
		{
			sb.Append(playersInPot[i]);
			if(i+1<playersInPot.Count)
			{
				sb.Append(", ");
			}
		}
		sb.Append("]");
		return sb.ToString();
	}
}
