/*
 * Records a result when stacked. A subclass supplies the current value, its storage, key prefix
 * and text format; the base updates and shows best and last, then requests an interstitial from
 * AdManager.
 */
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Menu;
using RenviRel.Management;
using System;
using UnityEngine;

namespace RenviRel.Gui.Menus
{
    public abstract class ResultMenu<T> : Menu where T : IComparable<T>
	{
		public TextMesh textCurrent;
		public TextMesh textLast;
		public TextMesh textBest;
		public Button buttonRestart;

		protected abstract string GetKeyPrefix ();
		protected abstract T GetCurrent ();
		protected abstract T GetValue (string key);
		protected abstract void SetValue (string key, T value);
		protected abstract string FormatString (T value);

		/// <summary>
		/// A prefix P gives the keys "PBest" and "PLast"; ClearRecords deletes those same two keys
		/// from PlayerPrefs.
		/// </summary>
		protected string keyBest { get { return GetKeyPrefix() + "Best"; } }
		protected string keyLast { get { return GetKeyPrefix() + "Last"; } }

		/// <summary>
		/// A subclass that overrides Awake must call this, or the restart button stays unwired.
		/// </summary>
		protected virtual void Awake ()
		{
			buttonRestart.OnClicked += OnReplayClicked;
			disableBackButton = true;
		}

		public override void OnStacked ()
		{
			// Get value
			var value = GetCurrent();

			// Update best and last value
			UpdateBest(value);
			// Shows the previously stored result before overwriting it with the current one.
			UpdateLast(value);

			// Layout text
			textCurrent.text = FormatString(value);

			AdManager.Instance.ShowInterstital();
		}

		void UpdateBest (T current)
		{
			// hasBest relies on SetValue storing under this PlayerPrefs key. The best is replaced
			// when none exists or CompareTo returns 1, so a tie keeps the old best.
			bool hasBest = PlayerPrefs.HasKey(keyBest);
			T best = GetValue(keyBest);

			if (!hasBest || current.CompareTo(best) == 1)
			{
				SetValue(keyBest, current);
				best = current;
			}

			textBest.text = FormatString(best);
		}

		void UpdateLast(T current)
		{
			T last = GetValue(keyLast);
			textLast.text = FormatString(last);
			SetValue(keyLast, current);
		}

		[ContextMenu("Clear records")]
		void ClearRecords ()
		{
			PlayerPrefs.DeleteKey(keyBest);
			PlayerPrefs.DeleteKey(keyLast);
		}

		void OnReplayClicked (GuiComponent sender)
		{
			AwesomeCore.Instance.RestartLevel();
		}
	}

}
