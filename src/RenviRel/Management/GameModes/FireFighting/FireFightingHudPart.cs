/*
 * HUD part holding the pointer and the fire-fighting texts. Each Show method fades one text in,
 * holds it and fades it out through a coroutine stored per TextMesh in messages.
 */
using System.Collections;
using System.Collections.Generic;
using AwesomeEngine.Gui.Hud.Components;
using AwesomeEngine.Gui.Hud.Parts;
using UnityEngine;

namespace RenviRel.Management.GameModes.FireFighting
{
	public class FireFightingHudPart : HudPart
	{
		public ObjectivePointer Pointer;
		public TextMesh textFiresExtinguished;
		public TextMesh textTimeLeft;
		public TextMesh textTimeEarned;
		public TextMesh textHelpSpray;
		public TextMesh textHelpFireExtinguished;

		private Dictionary<TextMesh, Coroutine> messages = new Dictionary<TextMesh, Coroutine>();

		public void ShowSprayHelpMessage()
		{
			ShowMessage(textHelpSpray);
		}

		public void ShowFireExtinguishedHelpmessage()
		{
			ShowMessage(textHelpFireExtinguished);
		}

		public void ShowTimeEarnedMessage(float time)
		{
			// The cast truncates the value, so a bonus of 20.7 shows as "+20 seconds".
			textTimeEarned.text = "+" + (int) time + " seconds";
			ShowMessage(textTimeEarned);
		}

		private void ShowMessage(TextMesh tm)
		{
			// Each message fades in over 0.3 s, stays for 2 s and fades out over 1 s. Showing it
			// again stops the earlier showing, so only one coroutine writes the text's alpha.
			Coroutine running;
			if (messages.TryGetValue(tm, out running))
			{
				StopCoroutine(running);
			}
			messages[tm] = StartCoroutine(UpdateMessage(tm, 0.3f, 2.0f, 1.0f));
		}

		private IEnumerator UpdateMessage(TextMesh tm, float fadeInTime, float stayTime, float fadeOutTime)
		{
			// Fade in
			float curTime = 0.0f;
			// The loop ends only when alpha is exactly 1, which the clamp reaches once curTime is
			// at least fadeInTime. Because curTime starts at 0, re-showing a visible message first
			// drops it to alpha 0.
			while (tm.color.a != 1.0f)
			{
				Color newC = tm.color;
				newC.a = Mathf.Clamp((curTime) / fadeInTime, 0.0f, 1.0f);
				tm.color = newC;
				curTime += Time.deltaTime;
				yield return null;
			}

			// Wait
			yield return new WaitForSeconds(stayTime);

			// Fade out
			curTime = 0.0f;
			while (tm.color.a != 0.0f)
			{
				Color newC = tm.color;
				newC.a = 1.0f - Mathf.Clamp((curTime) / fadeOutTime, 0.0f, 1.0f);
				tm.color = newC;
				curTime += Time.deltaTime;
				yield return null;
			}
		}
	}
}
