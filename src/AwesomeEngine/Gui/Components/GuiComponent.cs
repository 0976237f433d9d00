/*
 * Common base type for GUI elements such as Button; it adds no behaviour.
 */
using UnityEngine;

namespace AwesomeEngine.Gui.Components
{
	public class GuiComponent : MonoBehaviour
	{
	}
}
