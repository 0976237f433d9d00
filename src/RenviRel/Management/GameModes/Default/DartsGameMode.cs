/*
 * Runs the darts game as a state machine stepped once per frame in Update. It spawns a player car,
 * waits for a launch, and follows the flying passenger with board cameras. It records the pin
 * score for each try, and after MaxTries tries it submits the total to HighScoreList and offers
 * restart, main menu or a store link. Button callbacks only set flags, which Update reads on a
 * later frame. ChangeState runs a state's entry actions before storing it.
 */
using UnityEngine;
using AwesomeEngine.Gameplay.GameMode;
using AwesomeEngine.World;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using RenviRel.Management.Camera;
using AwesomeEngine.Gui.Menu;
using RenviRel.Gui.Menus;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Hud.Parts;
using RenviRel.Gui.Hud.Parts;
using AwesomeEngine.Gui.Components;
using RenviRel.World;
using RenviRel.Props;

namespace RenviRel.Management.GameModes.Default
{
	public class DartsGameMode : GameMode
	{
		public UnityEngine.Camera[] _dartBoardCameras;
		public UnityEngine.Camera _mainCamera;
		public CarThirdPersonCamera _camera;
		public LGNumberSprite ScoreText;
		public LGNumberSprite RoundText;
		public AudioClip LaunchSound;
		public AudioClip FlySound;
		[SerializeField]
		private GameObject _strike;
		public Transform[] _cameraTriggers;
		public Transform _cameraStartPos;

		private OcPlayer _player;
		private DartsCar _car;
		[SerializeField]
		private RoundTotals _totals;

		public int Score;
		public int MaxTries;
		private int _tries;
		/// <summary>
		/// Holds one score per try, sized MaxTries in LIMBO. Tries not yet played stay zero, so
		/// summing every entry gives the running total.
		/// </summary>
		private int[] _scores;
		private int _totalScore;
		/// <summary>
		/// Holds the value of Time.timeSinceLevelLoad after which the current throw is treated as
		/// finished.
		/// </summary>
		private float _timeToRetry;
		/// <summary>
		/// Set whenever the pin manager reports a change, and cleared by whichever scoring state
		/// reads it next.
		/// </summary>
		private bool _scoreChanged;

		[SerializeField]
		private PinManager _targets;
		[SerializeField]
		private HighScoreGUI _highscore;

		public GameObject PointOfNoReturn;

		/// <summary>
		/// Starting in LIMBO makes the first Update allocate the score array and begin spawning.
		/// </summary>
		private DART_STATES _state = DART_STATES.LIMBO;

		private enum DART_STATES
		{
			LIMBO = 0,
			SPAWNING = 1,
			READY = 2,
			LAUNCHED = 3,
			SHOWING_TRY_SCORE = 4,
			SHOWING_FINAL_SCORE = 5,
			RESTARTING = 6,
			QUITTING_TO_MAIN_MENU = 7
		}

		/// <summary>
		/// Together with _restart, _mainMenu, _moreGames and _launch, these flags are set by
		/// callbacks and cleared once Update or ChangeState acts on them.
		/// </summary>
		private bool _continue;

		[SerializeField]
		private Button _restartButton;
		private bool _restart;

		[SerializeField]
		private Button _mainMenuButton;
		private bool _mainMenu;

		[SerializeField]
		private Button _moreGamesButton;
		private bool _moreGames;

		private Button _launchButton;
		private bool _launch;
		public CarHudPart _carHud;
		/// <summary>
		/// Becomes true once the passenger passes PointOfNoReturn, so the launch timer is started
		/// only once per round.
		/// </summary>
		private bool _launchTimeOut;
		public float LaunchTimeout;
		public float TimeOut = 30f;
		private LGTimer _launchTimer = new LGTimer();
		private GameObject _pauseButton;

		private int _count;

		protected override void AwakeGameMode()
		{
			// Loads the stored scores before any submission in LAUNCHED or SHOWING_FINAL_SCORE.
			HighScoreList.LoadScores();
		}

		private void Start()
		{
			_restartButton.OnClicked += OnRestart;
			_mainMenuButton.OnClicked += OnMainMenu;
			_moreGamesButton.OnClicked += OnMoreGames;

			// The launch button comes from a CarHudPart found in the scene, so one must exist when
			// Start runs.
			_carHud = FindObjectOfType<CarHudPart>();
			_launchButton = _carHud.LaunchButton;
			_launchButton.OnClicked += OnLaunch;

		}

		private void OnDestroy()
		{
			_launchButton.OnClicked -= OnLaunch;
			_restartButton.OnClicked -= OnRestart;
			_mainMenuButton.OnClicked -= OnMainMenu;
			_moreGamesButton.OnClicked -= OnMoreGames;
		}

		/// <summary>
		/// Resets the cameras and clears the look-at target. It then removes the player from the
		/// world manager before destroying it, so SPAWNING creates a fresh one.
		/// </summary>
		private void Respawn()
		{
			ResetCameras();
			LookatJustin.Target = null;
			if (_player != null)
			{
				Manager<WorldManager>.Instance.Players.Remove(_player);
				Destroy(_player.gameObject);
			}
			_player = null;
		}

		private void Update()
		{
			// Pins are checked in every state, so pins that fall after the result appears still
			// change the score.
			if (_targets.CheckPins())
			{
				_scoreChanged = true;

				// A round worth more than 10 points shows the strike object, which is hidden again
				// on entering READY.
				if (_targets.GetScore() > 10 && !_strike.activeInHierarchy)
				{
					_strike.SetActive(true);
				}
			}

			switch (_state)
			{
				case DART_STATES.LIMBO:
				{
					_tries = 0;
					_scores = new int[MaxTries];
					ResetScore();
					ChangeState(DART_STATES.SPAWNING);
					break;
				}
				case DART_STATES.SPAWNING:
				{
					// Spawning spans at least two frames: one frame adds the player, and later
					// frames wait until its DartsCar child can be found.
					if (_player != null)
					{
						_car = _player.GetComponentInChildren<DartsCar>();
						if (_car != null)
						{
							SetRound();
							SetScore();
							_carHud.gameObject.SetActive(true);
							DisablePauseMenu(false);

							_launchButton.gameObject.SetActive(true);
							ChangeState(DART_STATES.READY);
						}
					}
					else
					{
						_player = Manager<WorldManager>.Instance.AddPlayer<OcPlayer>();
					}
					break;
				}
				case DART_STATES.READY:
				{
					// Launches on the L key, on the HUD button, or once the launch timer reports a
					// timeout.
					if (Input.GetKey(KeyCode.L) || _launch || _launchTimer.TimeOut())
					{
						_launch = false;
						_launchTimeOut = false;
						_launchTimer.Stop();
						_launchButton.gameObject.SetActive(false);
						_camera.Target = _car._passenger.transform;
						_car.LaunchPassenger();
						_car.GetComponent<Car>().enabled = false;
						_carHud.gameObject.SetActive(false);
						AudioSource.PlayClipAtPoint(LaunchSound, _car.transform.position, 2.0f);
						AudioSource.PlayClipAtPoint(FlySound, _car.transform.position, 2.0f);
						LookatJustin.Target = _car._passenger;
						// For example, with TimeOut 30 and a launch at 12.5 s, the throw is judged
						// finished after 42.5 s.
						_timeToRetry = TimeOut + Time.timeSinceLevelLoad;
						ChangeState(DART_STATES.LAUNCHED);
					}
					else
					{
						if (!_launchTimeOut)
						{
							if (_car._passenger.transform.position.z > PointOfNoReturn.transform.position.z)
							{
								_launchTimeOut = true;
								_launchTimer.Start(LaunchTimeout);
							}
						}
					}
					break;
				}
				case DART_STATES.LAUNCHED:
				{

					if (_scoreChanged)
					{
						_scoreChanged = false;
						// Overwrites the current try's slot, since after each round's reset the
						// pin score counts only that round.
						_scores[_tries] = _targets.GetScore();
						SetScore();
					}

					SetTargetCamera();

					if (Time.timeSinceLevelLoad > _timeToRetry)
					{
						_dartBoardCameras[_dartBoardCameras.Length - 1].enabled = true;
						// With MaxTries 3, tries 0 and 1 open the next-round menu and try 2 ends
						// the game.
						if (_tries == MaxTries - 1)
						{
							HighScoreList.SubmitScore(_totalScore);
							_totals.SetScores(_scores, MaxTries);
							_highscore.ShowHighScores();
							_restartButton.gameObject.SetActive(true);
							_mainMenuButton.gameObject.SetActive(true);
							_moreGamesButton.gameObject.SetActive(true);
							DisablePauseMenu(true);
							ChangeState(DART_STATES.SHOWING_FINAL_SCORE);
						}
						else
						{
							_totals.SetScores(_scores, _tries + 1);
							_restartButton.gameObject.SetActive(false);
							_mainMenuButton.gameObject.SetActive(false);
							_moreGamesButton.gameObject.SetActive(false);
							Manager<MenuManager>.Instance.ActivateMenu<NextRoundMenu>();
							// This subscription is removed when the player continues, so only one
							// handler stays attached at a time.
							Manager<MenuManager>.Instance.GetMenu<NextRoundMenu>().OnNext += OnNext;
							ChangeState(DART_STATES.SHOWING_TRY_SCORE);
						}


					}

					break;
				}
				case DART_STATES.SHOWING_TRY_SCORE:
				{

					if (_scoreChanged)
					{
						_scoreChanged = false;
						_scores[_tries] = _targets.GetScore();
						_totals.SetScores(_scores, _tries + 1);
						SetScore();
					}

					if (_continue)
					{
						Manager<MenuManager>.Instance.GetMenu<NextRoundMenu>().OnNext -= OnNext;
						_continue = false;
						_restart = false;
						// Respawn runs before _tries increments, and SPAWNING then updates the
						// round label from the new count.
						Respawn();
						_tries++;

						// Resetting the pins makes the next round's GetScore start from zero.
						_targets.ResetScores();
						_totals.Hide();

						_restartButton.gameObject.SetActive(false);

						ChangeState(DART_STATES.SPAWNING);
					}

					break;
				}
				case DART_STATES.SHOWING_FINAL_SCORE:
				{


					// Late pin changes after the final result rewrite the last slot, resubmit the
					// total and redraw the high scores.
					if (_scoreChanged)
					{
						_scoreChanged = false;
						_scores[_tries] = _targets.GetScore();
						SetScore();
						_totals.SetScores(_scores, MaxTries);
						HighScoreList.SubmitScore(_totalScore);
						_highscore.RefreshScores();
					}

					if (_restart)
					{
						_continue = false;
						_restart = false;
						ChangeState(DART_STATES.RESTARTING);
					}
					else if (_mainMenu || (Input.GetKey(KeyCode.Escape)))
					{
						_mainMenu = false;
						ChangeState(DART_STATES.QUITTING_TO_MAIN_MENU);
					}
					else if (_moreGames)
					{
						_moreGames = false;
						Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.moregames");
					}

					break;
				}
			}
		}

		/// <summary>
		/// Entry actions run before _state is assigned. RESTARTING and QUITTING_TO_MAIN_MENU leave
		/// the level from here.
		/// </summary>
		private void ChangeState(DART_STATES newState)
		{
			switch (newState)
			{
				case DART_STATES.SPAWNING:
				{

					break;
				}
				case DART_STATES.READY:
				{
					_strike.SetActive(false);
					_launch = false;
					_launchTimer.Stop();
					break;
				}
				case DART_STATES.LAUNCHED:
				{
					break;
				}
				case DART_STATES.SHOWING_TRY_SCORE:
				{
					_continue = false;
					break;
				}
				case DART_STATES.SHOWING_FINAL_SCORE:
				{
					_restart = false;
					_mainMenu = false;
					_moreGames = false;
					// An interstitial is requested each time the final score screen is entered.
					Manager<AdManager>.Instance.ShowInterstital();
					break;
				}
				case DART_STATES.RESTARTING:
				{
					// The pending-ad flag is cleared before the restart so the new level does not
					// carry it over.
					AdManager.IsAdPending = false;
					AwesomeCore.Instance.RestartLevel();
					break;
				}
				case DART_STATES.QUITTING_TO_MAIN_MENU:
				{
					AdManager.IsAdPending = false;
					AwesomeCore.Instance.LoadLevel("MainMenu");
					break;
				}
			}
			_state = newState;
		}

		private void ResetScore()
		{
			for (int i = 0; i < _scores.Length; ++i)
			{
				_scores[i] = 0;
			}
		}

		/// <summary>
		/// Sums every slot of _scores and shows the result. Unplayed slots are zero, so the sum is
		/// the score so far.
		/// </summary>
		private void SetScore()
		{
			_totalScore = 0;
			for (int i = 0; i < _scores.Length; ++i)
			{
				_totalScore += _scores[i];
			}
			ScoreText.Value = _totalScore;
		}

		private void SetRound()
		{
			// _tries counts from zero, so the label shows 1 for the first round.
			RoundText.Value = _tries + 1;
		}

		private void ScoreChanged()
		{
			_scoreChanged = true;
		}

		private void OnNext()
		{
			_continue = true;
		}

		private void OnRestart(GuiComponent sender)
		{
			_restart = true;
		}
		private void OnMainMenu(GuiComponent sender)
		{
			_mainMenu = true;
		}

		private void OnMoreGames(GuiComponent sender)
		{
			_moreGames = true;
		}

		private void OnLaunch(GuiComponent sender)
		{
			_launch = true;
		}

		/// <summary>
		/// Sets the menu manager's pause flag and shows or hides the pause button. The button is
		/// looked up once from MainHudPart and then cached.
		/// </summary>
		void DisablePauseMenu(bool disable)
		{
			Manager<MenuManager>.Instance.DisablePauseButton = disable;
			if (_pauseButton == null)
			{
				_pauseButton = HudManager.GetHudPart<MainHudPart>().buttonPause.gameObject;
			}
			if (_pauseButton != null)
			{
				_pauseButton.SetActive(!disable);
			}
		}

		/// <summary>
		/// Points the follow camera and the main camera at the start position. It then turns off
		/// one board camera per trigger, so _dartBoardCameras must hold at least as many cameras as
		/// _cameraTriggers holds triggers.
		/// </summary>
		void ResetCameras()
		{
			_camera.Target = _cameraStartPos;
			_mainCamera.enabled = true;
			_mainCamera.transform.position = _cameraStartPos.position;
			_mainCamera.transform.rotation = _cameraStartPos.rotation;
			
			
			for (int i = 0; i < _cameraTriggers.Length; ++i)
			{
				_dartBoardCameras[i].enabled = false;
			}
		}

		/// <summary>
		/// Walks the triggers from last to first and picks the highest index whose z the passenger
		/// has passed. That board camera is enabled and the main camera is turned off, while every
		/// other board camera is disabled. For example, with triggers at z 10, 20 and 30 and the
		/// passenger at 25, camera 1 is enabled and cameras 0 and 2 are turned off.
		/// </summary>
		private void SetTargetCamera()
		{
			if (_cameraTriggers != null)
			{
				int i = 0;

				int index = _cameraTriggers.Length - 1;
				bool found = false;

				for (; index >= 0; --index)
				{
					if (!found)
					{
						if (_car._passenger.transform.position.z > _cameraTriggers[index].position.z)
						{
							found = true;
							i = index;
							continue;
						}
					}

					if (_dartBoardCameras[index].enabled)
					{
						_dartBoardCameras[index].enabled = false;
					}
				}

				if (found)
				{
					if (_mainCamera.enabled)
					{
						_mainCamera.enabled = false;
					}
					if (!_dartBoardCameras[i].enabled)
					{
						_dartBoardCameras[i].enabled = true;
					}
				}
			}
		}
	}
}
