/*
 * A main menu that starts the game scene, toggles sound, opens a store page and quits on Escape.
 * While enabled, it plays its clip on the main camera.
 */
using UnityEngine;
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Menu;

namespace RenviRel.Gui.Menus {
	public class MainMenu : Menu {
		public AnimationClip cameraAnimation;
		
		public Button buttonToggleSound;
		public Button buttonPlay;
		public Button buttonMoreGames;
			
		public string GameScene;

		void Awake () {
			this.buttonPlay.OnClicked += this.OnPlayClicked;
			this.buttonMoreGames.OnClicked += this.OnMoreGamesClicked;
			this.buttonToggleSound.OnClicked += this.OnToggleSoundClicked;
		}

        void Update() {
            // Escape quits the application, and Application.Quit has no effect in the editor.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

		void OnEnable() {
			// Requires a main camera with an Animation component, and the clip is replaced each
			// time the menu is enabled.
			Camera camera = Camera.main;
			
			Animation anim = camera.GetComponent<Animation>();
			anim.clip = cameraAnimation;
			anim.Play ();
		}

		void Start () {
		}

		private void OnPlayClicked (GuiComponent sender) {
			Debug.Log ("play -> " + GameScene);
			AwesomeCore.Instance.LoadLevel (GameScene);
		}

		private void OnToggleSoundClicked (GuiComponent sender) {
			AudioManager audio = AudioManager.Instance;

			audio.SoundEnabled = !audio.SoundEnabled;
			// Volume follows the flag at once: 1 when sound is enabled and 0 when it is disabled.
			audio.Volume = audio.SoundEnabled ? 1 : 0;
		}

		private void OnMoreGamesClicked (GuiComponent sender) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.moregames");
		}
	}
}
