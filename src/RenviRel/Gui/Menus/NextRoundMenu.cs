/*
 * A between-round menu that shows a totals panel and lets the player continue through an optional
 * OnNext callback. It can also open the pause menu, hiding the totals first.
 */
using UnityEngine;
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Menu;
using RenviRel.Gui.Hud.Parts;

namespace RenviRel.Gui.Menus {
	public class NextRoundMenu : Menu {
		public Button buttonNext;
		public Button buttonPause;
		public OnNextHandler OnNext;
        GameObject _totals;

		void Awake () {
			this.buttonNext.OnClicked += this.OnNextClicked;
			this.buttonPause.OnClicked += this.OnPauseClicked;
            // The panel is looked up once by its hierarchy path. GameObject.Find returns only
            // active objects, so the panel must be active when Awake runs or this field stays
            // null.
            _totals = GameObject.Find("Gui/Totals");
		}

		void OnDestroy () {
			this.buttonNext.OnClicked -= this.OnNextClicked;
			this.buttonPause.OnClicked -= this.OnPauseClicked;
		}

		void OnEnable () {
			this.ShowTotals ();
		}

		private void OnNextClicked (GuiComponent sender) {
			// The callback runs before the menu is deactivated.
			if (this.OnNext != null) {
				this.OnNext ();
			}

            MenuManager.Instance.DeactivateMenu();
		}

        private void OnPauseClicked(GuiComponent sender)
        {
            if(_totals != null){
                _totals.SetActive (false);
            }
            MenuManager.Instance.ActivatePauseMenu();
        }

		private void ShowTotals () {

            _totals.SetActive (true);
		}
        public void Update(){
            // Escape behaves the same as the pause button.
            if (Input.GetKeyDown (KeyCode.Escape)) {
                if(_totals != null){
                    _totals.SetActive (false);
                }
                MenuManager.Instance.ActivatePauseMenu();
            }
        }
		public delegate void OnNextHandler ();
	}
}
