using UnityEngine;

namespace AwesomeEngine.Core.Managers
{
	/// <summary>
	/// A scene-wide single component, reachable through the static Instance once it is awake.
	/// </summary>
	public abstract class Manager<T> : MonoBehaviour where T : Manager<T>
	{
		public static T Instance { get; private set; }

		private void Awake()
		{
			Instance = (T)this;
			AwakeManager();
		}

		protected virtual void AwakeManager()
		{
		}
	}
}
