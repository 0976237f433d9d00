using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three best scores, kept in PlayerPrefs. Scores is ascending, the best last.
/// </summary>
public static class HighScoreList
{
	private const int _count = 3;
	private const string _keyPrefix = "HighScore";

	public static List<int> Scores { get; private set; }

	public static void LoadScores()
	{
		Scores = new List<int>();
		for (int i = 0; i < _count; ++i)
		{
			Scores.Add(PlayerPrefs.GetInt(_keyPrefix + i));
		}
		Scores.Sort();
	}

	public static void SubmitScore(int score)
	{
		if (Scores == null)
		{
			LoadScores();
		}
		Scores.Add(score);
		Scores.Sort();
		Scores.RemoveAt(0);
		for (int i = 0; i < _count; ++i)
		{
			PlayerPrefs.SetInt(_keyPrefix + i, Scores[i]);
		}
	}
}
