/*
 * Runs a timed fire-fighting round. On awake it adds the player and hides every extinguish zone
 * and the fire-fighting and car HUD parts. StartGameMode plays a three-second camera countdown,
 * then starts a 120-second timer and opens a job at a random zone. Reaching that zone stops the
 * car and spawns a HoseController there. When the hose reports all fires out, the job is closed, a
 * new zone is picked, the counter rises and the timer gains completionTimeBonus seconds. The
 * ExtinguishZone and HoseController properties hold the current job, and CloseJob clears them.
 */
using AwesomeEngine.Gameplay.GameMode;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Tools.Timing;
using System.Collections;
using System.Collections.Generic;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Menu;
using RenviRel.Gui.Hud.Parts;
using RenviRel.Gui.Menus;
using RenviRel.Management;
using RenviRel.Props;
using RenviRel.World;
using UnityEngine;

namespace RenviRel.Management.GameModes.FireFighting
{
	using Camera = UnityEngine.Camera;

	public class FireFightingGameMode : GameMode
	{
		private FireFightingHudPart hudPart;

		public HoseController HoseControllerPrefab;

		public List<ExtinguishZone> ExtinguishZones = new List<ExtinguishZone>();
	
		public ExtinguishZone ExtinguishZone { get; private set; }

		public HoseController HoseController { get; private set; }

		public float completionTimeBonus = 20.0f;

		/// <summary>
		/// Holds the previous job's zone so GetRandomExtinguishZone can leave it out of the next
		/// pick.
		/// </summary>
		private ExtinguishZone lastExtinguishZone;
	
		private Camera mainCamera;

		private int firesExtinguished = 0;

		/// <summary>
		/// The setter also writes the HUD counter, so hudPart must already be assigned in
		/// AwakeGameMode before any assignment.
		/// </summary>
		public int FiresExtinguished
		{
			get { return firesExtinguished; }
			set
			{
				firesExtinguished = value;
				hudPart.textFiresExtinguished.text = value.ToString();
			}
		}

		protected override void AwakeGameMode()
		{
			WorldManager worldManager = Manager<WorldManager>.Instance;
			worldManager.AddPlayer<OcPlayer>();

			// Initialize extinguish zones and hide them initially
			foreach (var extinguishZone in ExtinguishZones)
			{
				extinguishZone.Initialize();
				extinguishZone.SetFireAndSmokeEnabled(false);

				extinguishZone.gameObject.SetActive(false);
			}

			hudPart = HudManager.GetHudPart<FireFightingHudPart>();
			mainCamera = Camera.main;

			// Stays hidden through the countdown; OnCountdownFinished turns it back on.
			SetHudPartEnabled(false);

			// Disable car hud until countdown is finished
			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			carHudPart.gameObject.SetActive(false);
		}

		public override void StartGameMode()
		{
			StartCoroutine(UpdateCountdown());
		}

		private void OnCountdownFinished()
		{
			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			carHudPart.gameObject.SetActive(true);

			SetHudPartEnabled(true);

			// When the 120 seconds run out, the timer calls OnTimeLimitReached.
			Timer.StartCountDown(120, OnTimeLimitReached);
			SetupNewJob();
		}

		/// <summary>
		/// Disables the car and main camera and shows the camera at child 0 of carSpawnPoint. It
		/// then writes 3, 2, 1 one second apart while playing the animator states "CountdownCam3",
		/// "CountdownCam2" and "CountdownCam1".
		/// </summary>
		protected IEnumerator UpdateCountdown()
		{
			CarManager carManager = Manager<CarManager>.Instance;

			Car car = carManager.Car;
			car.enabled = false;

			Camera mainCam = Camera.main;
			mainCam.enabled = false;

			Transform spawnCamTrans = carManager.carSpawnPoint.GetChild(0);
			Camera spawnCam = spawnCamTrans.camera;
			Animator spawnCamAnimator = spawnCam.GetComponent<Animator>();
			spawnCam.gameObject.SetActive(true);

			CountdownHudPart hudPartCountdown = HudManager.GetHudPart<CountdownHudPart>();
			hudPartCountdown.gameObject.SetActive(true);

			for (int timeLeft = 3; timeLeft > 0; timeLeft--)
			{
				hudPartCountdown.textCountdown.text = timeLeft.ToString();
				spawnCamAnimator.Play("CountdownCam" + timeLeft);
				yield return new WaitForSeconds(1.0f);
			}

			car.enabled = true;
			spawnCam.gameObject.SetActive(false);
			mainCam.enabled = true;
			// Control and the timer start here, before "Go!" is written, so the text shows during
			// the first second of play.
			OnCountdownFinished();

			hudPartCountdown.textCountdown.text = "Go!";

			yield return new WaitForSeconds(1.0f);
			hudPartCountdown.gameObject.SetActive(false);
		}

		private void Update()
		{
			Timer.Update();

			string text = Timer.TimeStamp.ToString();
			// Writes the text only when it changed, so the TextMesh is not reassigned every frame.
			if (!hudPart.textTimeLeft.text.Equals(text))
			{
				hudPart.textTimeLeft.text = text;
			}
		}

		[ContextMenu("Force finish")]
		private void OnTimeLimitReached()
		{
			// Disabling the component stops Update, which freezes both the timer and the time-left
			// text.
			enabled = false;

			CloseJob();
			
			OcPlayer player = ((OcPlayer) Manager<WorldManager>.Instance.MainPlayer);
			Car car = player.Car;

			car.enabled = false;

			Manager<HudManager>.Instance.SetHudEnabled(false);
			Manager<MenuManager>.Instance.ActivateMenu<FireFightingResultMenu>();
		}

		private void SetupNewJob()
		{
			// CloseJob stores the current zone in lastExtinguishZone and hides it before the next
			// zone is chosen.
			CloseJob();

			ExtinguishZone = GetRandomExtinguishZone();
			ExtinguishZone.OnPlayerInPosition += OnExtinguishZoneReached;
			ExtinguishZone.SetFireAndSmokeEnabled(true);
			ExtinguishZone.enabled = true;

			ExtinguishZone.gameObject.SetActive(true);

			// Update pointer
			hudPart.Pointer.target = ExtinguishZone.transform;
			hudPart.Pointer.gameObject.SetActive(true);
		}

		private ExtinguishZone GetRandomExtinguishZone()
		{
			// A copy is made so that removing the last zone never changes the inspector list.
			// Random.Range with ints excludes the upper bound: with zones A, B and C and last zone
			// B, it draws index 0 or 1 from [A, C].
			List<ExtinguishZone> extinguishZones = new List<ExtinguishZone>(ExtinguishZones);

			// Do not take the same extinguish zone twice
			if (lastExtinguishZone) 
				extinguishZones.Remove(lastExtinguishZone);

			int index = Random.Range(0, extinguishZones.Count);
			return extinguishZones[index];
		}

		[ContextMenu("Force extinguish zone reached")]
		private void ForceExtinguishZoneReached()
		{
			OnExtinguishZoneReached(ExtinguishZone);
		}

		private void OnExtinguishZoneReached(ExtinguishZone extinguishZone)
		{
			// Deactivate pointer
			hudPart.Pointer.target = null;
			hudPart.Pointer.gameObject.SetActive(false);

			// Prevent further triggering of this event
			ExtinguishZone.OnPlayerInPosition -= OnExtinguishZoneReached;
			ExtinguishZone.enabled = false;
			
			OcPlayer player = ((OcPlayer)Manager<WorldManager>.Instance.MainPlayer);
			Car car = player.Car;

			// Stop and deactivate car controller
			car.rigidbody.velocity = Vector3.zero;
			car.enabled = false;

			// The hose is parented to the game mode and placed at the zone's building camera.
			// SetExtinguishZone then switches the view to that camera, and CloseJob destroys the
			// hose later.
			HoseController = (HoseController) Instantiate(HoseControllerPrefab);
			HoseController.transform.parent = transform;
			HoseController.transform.position = ExtinguishZone.BuildingCamera.transform.position;
			HoseController.SetExtinguishZone(this.ExtinguishZone);
			HoseController.OnFiresExtinguished += OnFiresExtinguished;

			// Disable car hud until job is completed
			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			carHudPart.gameObject.SetActive(false);

			Debug.Log("Extinguish zone reached.");
		}

		private void OnFiresExtinguished(HoseController hoseController)
		{
			hoseController.OnFiresExtinguished -= OnFiresExtinguished;

			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			carHudPart.gameObject.SetActive(true);

			OcPlayer player = ((OcPlayer)Manager<WorldManager>.Instance.MainPlayer);
			Car car = player.Car;
			car.enabled = true;

			// CloseJob destroys the hose and restores the main camera. SetupNewJob then calls
			// CloseJob again, which finds nothing left to close, and picks a zone other than the
			// one just finished.
			CloseJob();
			SetupNewJob();

			FiresExtinguished++;
			// The bonus is added straight onto the running countdown; for example, 35 s left plus
			// 20 gives 55 s.
			Timer.TimeStamp.Seconds += completionTimeBonus;

			hudPart.ShowFireExtinguishedHelpmessage();
			hudPart.ShowTimeEarnedMessage(completionTimeBonus);
		}

		private void CloseJob()
		{
			// Close old job
			if (ExtinguishZone != null)
			{
				lastExtinguishZone = ExtinguishZone;
				lastExtinguishZone.gameObject.SetActive(false);
				ExtinguishZone = null;
			}

			if (HoseController != null)
			{
				Destroy(HoseController.gameObject);
				HoseController = null;
			}

			// mainCamera is cached in AwakeGameMode and re-enabled on every close, undoing the
			// switch to the building camera.
			mainCamera.enabled = true;
		}
	}
}
