/*
 * Base type for stackable menus; MenuManager calls OnStacked on push and OnUnstacked on pop.
 */
using UnityEngine;

namespace AwesomeEngine.Gui.Menu
{
	public class Menu : MonoBehaviour
	{
		protected bool disableBackButton;

		public virtual void OnStacked()
		{
		}

		public virtual void OnUnstacked()
		{
		}
	}
}
