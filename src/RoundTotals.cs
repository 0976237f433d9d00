/*
 * Shows a column of per-round score rows over an optional background. SetScores creates the rows
 * on demand and only rebuilds them when the round count changes. Hide deactivates the rows and the
 * background without destroying them.
 */
using UnityEngine;
 
public class RoundTotals : MonoBehaviour 
{
    public GameObject RoundScorePrefab;

    [SerializeField]
    private GameObject _background;

    private RoundScore[] _rounds;
    public float LineDistance = 1.0f;
 
	void Start () {
        
	}
	
	void Update () {
	    
	}

    public void Hide()
    {
        if (_rounds != null)
        {
            for (int i = 0; i < _rounds.Length; ++i)
            {
                _rounds[i].gameObject.SetActive(false);
            }
        }
        if(_background != null)
        {
            _background.SetActive(false);
        }
    }

    public void SetScores(int[] scores, int visibleRounds)
    {
        if (_rounds == null)
        {
            // Rows are rebuilt only when missing or when the array length changes, so repeated
            // calls reuse the existing objects.
            InitLabels(scores.Length);
        }
        else
        {
            if (_rounds.Length != scores.Length)
            {
                InitLabels(scores.Length);
            }
        }

        for (int i = 0; i < _rounds.Length; ++i)
        {
            _rounds[i].SetScore(i + 1, scores[i]);
            // Rows at or beyond visibleRounds still receive their score but stay inactive.
            if (i < visibleRounds)
            {
                _rounds[i].gameObject.SetActive(true);
            }
            else
            {
                _rounds[i].gameObject.SetActive(false);
            }
        }
        if (_background != null)
        {
            _background.SetActive(true);
        }
    }

    private void InitLabels(int rounds)
    {
        // Destroys any previous rows before allocating the new array.
        for (int i = 0; _rounds != null && i < _rounds.Length; ++i)
        {
            Destroy(_rounds[i].gameObject);
        }
        _rounds = new RoundScore[rounds];

        for (int i = 0; i < rounds; ++i)
        {
            GameObject go = (GameObject)Instantiate(RoundScorePrefab, transform.position, transform.rotation);
            go.transform.parent = transform;
            // Each row moves down by LineDistance times its index in its own space, so with
            // LineDistance 1 the third row sits 2 units below the first.
            go.transform.Translate(0, -LineDistance * i, 0);
            _rounds[i] = go.GetComponent<RoundScore>();
        }
    }

}
