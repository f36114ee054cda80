/*
 * Serializable per-tile values: an int, a float and a string.
 */
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	[System.Serializable]
	public class TileInfo
	{
		public int intVal = 0;
		public float floatVal = 0;
		public string stringVal = "";
	}
}
