using UnityEngine;

/// <summary>
/// One line of the round totals, shown on the TextMesh beside it.
/// </summary>
public class RoundScore : MonoBehaviour
{
	public void SetScore(int round, int score)
	{
		GetComponent<TextMesh>().text = "Round " + round + ": " + score;
	}
}
