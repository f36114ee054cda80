/*
 * Serializable settings for one tile map layer; the collider and render mesh builders read
 * generateCollider, useColor and skipMeshGeneration.
 */
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	[System.Serializable]
	public class LayerInfo
	{
		public string name;
		public int hash = 0; // used when cloning tilemap
		public bool useColor = true;
		public bool generateCollider = true;
		public float z = 0.1f;
		public int unityLayer = 0;
		public bool skipMeshGeneration = false;
	}
}
