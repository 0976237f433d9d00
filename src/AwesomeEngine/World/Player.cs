/*
 * Base type for world players; others read a player's position through the overridable
 * GetTransform.
 */
using UnityEngine;

namespace AwesomeEngine.World
{
	public class Player : MonoBehaviour
	{
		public virtual Transform GetTransform()
		{
			return transform;
		}
	}
}
