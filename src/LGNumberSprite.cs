using UnityEngine;

/// <summary>
/// A number shown on the TextMesh beside it.
/// </summary>
public class LGNumberSprite : MonoBehaviour
{
	private int _value;

	public int Value
	{
		get { return _value; }
		set
		{
			_value = value;
			GetComponent<TextMesh>().text = value.ToString();
		}
	}
}
