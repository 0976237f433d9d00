/*
 * Shows three high scores on number sprites inside a container that can be hidden or shown, and
 * showing it also refreshes the values. RefreshScores reads the last three entries of
 * HighScoreList.Scores.
 */
using UnityEngine;

public class HighScoreGUI : MonoBehaviour
{
    [SerializeField]
    private LGNumberSprite _first;
    [SerializeField]
    private LGNumberSprite _second;
    [SerializeField]
    private LGNumberSprite _third;
    [SerializeField]
    private GameObject _container;

    void Start()
    {

    }

    void Update()
    {

    }

    public void HideHighScores()
    {
        _container.SetActive(false);
    }

    public void ShowHighScores()
    {
        _container.SetActive(true);
        RefreshScores();
    }

    public void RefreshScores()
    {
        if (HighScoreList.Scores != null)
        {
            // With a null list or fewer than three entries, the sprites keep whatever values they
            // already held.
            if (HighScoreList.Scores.Count >= 3)
            {
                // The last entry in the list goes to _first, the one before it to _second, and the
                // third from last to _third.
                _first.Value = HighScoreList.Scores[HighScoreList.Scores.Count - 1];
                _second.Value = HighScoreList.Scores[HighScoreList.Scores.Count - 2];
                _third.Value = HighScoreList.Scores[HighScoreList.Scores.Count - 3];
            }
        }
    }

}
