using System.Collections.Generic;
using AwesomeEngine.World;
using UnityEngine;

namespace AwesomeEngine.Core.Managers
{
	/// <summary>
	/// Keeps the players of the world; the first one is the main player.
	/// </summary>
	public class WorldManager : Manager<WorldManager>
	{
		public List<Player> Players = new List<Player>();

		public Player MainPlayer
		{
			get { return Players.Count > 0 ? Players[0] : null; }
		}

		public T AddPlayer<T>() where T : Player, new()
		{
			T player = new GameObject(typeof(T).Name).AddComponent<T>();
			Players.Add(player);
			return player;
		}
	}
}
