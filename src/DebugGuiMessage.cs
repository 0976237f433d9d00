using UnityEngine;

/// <summary>
/// A line of text for the debug overlay.
/// </summary>
public class DebugGuiMessage
{
	public string text;
	public Color color;
}
