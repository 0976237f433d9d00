/*
 * Collects the menus under it once, when it wakes, and shows them as a stack. Stacking hides the
 * current top, shows and pushes the new menu, then calls OnStacked. Popping hides the top, calls
 * OnUnstacked and shows the menu beneath.
 */
using System.Collections.Generic;
using System.Linq;
using AwesomeEngine.Core.Managers;

namespace AwesomeEngine.Gui.Menu
{
	/// <summary>
	/// Stacks the menus found under it: only the top one, the one shown last, is active.
	/// </summary>
	public class MenuManager : Manager<MenuManager>
	{
		public Menu PauseMenu;

		public bool DisablePauseButton { get; set; }

		private Menu[] menus;
		private readonly Stack<Menu> stack = new Stack<Menu>();

		protected override void AwakeManager()
		{
			menus = GetComponentsInChildren<Menu>(true);
		}

		public T GetMenu<T>() where T : Menu
		{
			return menus.OfType<T>().FirstOrDefault();
		}

		public void ActivateMenu<T>() where T : Menu
		{
			Stack(GetMenu<T>());
		}

		public void ActivatePauseMenu()
		{
			// Pause is refused while disabled or already stacked, so repeated pause clicks push it
			// only once.
			if (DisablePauseButton || stack.Contains(PauseMenu))
			{
				return;
			}
			Stack(PauseMenu);
		}

		public void DeactivateMenu()
		{
			// Popping an empty stack throws InvalidOperationException.
			Menu menu = stack.Pop();
			menu.gameObject.SetActive(false);
			menu.OnUnstacked();
			if (stack.Count > 0)
			{
				stack.Peek().gameObject.SetActive(true);
			}
		}

		private void Stack(Menu menu)
		{
			if (stack.Count > 0)
			{
				stack.Peek().gameObject.SetActive(false);
			}
			menu.gameObject.SetActive(true);
			stack.Push(menu);
			menu.OnStacked();
		}
	}
}
