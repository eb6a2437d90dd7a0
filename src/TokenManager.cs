/*
 * Splits a chip amount into token colors by greedily taking the largest denomination not above the
 * remainder. Six colors cycle over twelve denominations, so index i gets color i mod 6. For 1200
 * this gives 1000 white, then 100 blue twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TokenManager
{
	private static int[] tokenRange = {1, 5, 10, 50, 100, 500, 1000, 5000, 10000, 50000, 100000, 500000};
	private static Color[] tokenColor = {Color.white, Color.red, Color.yellow, Color.green, Color.blue, Color.cyan};

	public static List<Color> GetTokensForAmount(int amount, int maxTokens = 10)
	{
		List<Color> colors = new List<Color>();
		// maxTokens caps the list, so any remainder beyond ten tokens gets no token.
		while (amount > 0 && colors.Count < maxTokens)
		{
			int i = GetMaxValueToken(amount);
			amount -= tokenRange[i];
			colors.Add(tokenColor[i % tokenColor.Length]);
		}
		return colors;
	}

	private static int GetMaxValueToken(int amount)
	{
		int i = 0;
		// Amounts of 500000 or more end on the top index, through this branch or by the loop
		// running out.
		if (amount > tokenRange[tokenRange.Length - 1])
		{
			return tokenRange.Length - 1;
		}
		for (; i < tokenRange.Length - 1; i++)
		{
			if (amount >= tokenRange[i] && amount < tokenRange[i + 1])
			{
				break;
			}
		}
		return i;
	}
}
