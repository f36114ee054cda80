/*
 * Builds the visible meshes of tile map chunks. Build visits each non-empty layer and skips chunks
 * whose sprite and colour data are both clean, unless forceBuild is set. It clears each visited
 * chunk's mesh, then calls BuildForChunk for non-empty chunks unless the layer skips mesh
 * generation outside edit mode. BuildForChunk copies each tile's sprite vertices and UVs and
 * colours them from the colour channel or with a single clear colour. It groups the triangles into
 * one submesh per material actually used.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tk2dRuntime.TileMap
{
	public static class RenderMeshBuilder
	{
		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk, bool useColor, bool skipPrefabs, int baseX, int baseY)
		{
			List<Vector3> localVertices = new List<Vector3>();
			List<Color> localColors = new List<Color>();
			List<Vector2> localUvs = new List<Vector2>();
			
			int[] spriteIdsC = chunk.spriteIds;
			Vector3 tileSize = tileMap.data.tileSize;
			
			int numSpriteDefinitions = tileMap.SpriteCollectionInst.spriteDefinitions.Length;
			Object[] tilePrefabs = tileMap.data.tilePrefabs;
			
			// The clear colour comes from the colour channel only when colour is requested and a
			// channel exists, and is white otherwise; it is chosen before useColor is dropped for
			// a missing or empty colour chunk.
			Color32 clearColor = (Color32)((useColor && tileMap.ColorChannel != null)?tileMap.ColorChannel.clearColor:Color.white);
			if (colorChunk == null || colorChunk.colors.Length == 0)
				useColor = false;
			
			int loopXstart, loopXend, loopXincr;
			int loopYstart, loopYend, loopYincr;
			// Loop start, end and step follow the tile map's sort method; the loops test with !=
			// so a negative step runs backwards, and this sets the order in which tiles enter the
			// mesh.
			BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, tileMap.partitionSizeX, tileMap.partitionSizeY,
				out loopXstart, out loopXend, out loopXincr, out loopYstart, out loopYend, out loopYincr);
			
			float yOffset = 0, zOffset = 0;
			tileMap.data.GetTileOffset(out yOffset, out zOffset);
			
			// There is one triangle list per material in the sprite collection, indexed by
			// def.materialId.
			var subMeshIndices = new List<int>[tileMap.SpriteCollectionInst.materials.Length];
			for (int subMeshIndex = 0; subMeshIndex < subMeshIndices.Length; ++subMeshIndex)
				subMeshIndices[subMeshIndex] = new List<int>();

			// The colour grid stores tile corners, so each row has one more entry than there are
			// tiles; a partitionSizeX of 32 gives 33.
			int colorVertsPerRow = tileMap.partitionSizeX + 1;
			for (int y = loopYstart; y != loopYend; y += loopYincr)
			{
				float currOdd = ((baseY + y) & 1) * yOffset;
				for (int x = loopXstart; x != loopXend; x += loopXincr)
				{
					int spriteId = spriteIdsC[y * tileMap.partitionSizeX + x];
					Vector3 tilePos = new Vector3(tileSize.x * (x + currOdd), tileSize.y * y, 0);
					
					if (spriteId < 0 || spriteId >= numSpriteDefinitions)
						continue;
					
					if (skipPrefabs && tilePrefabs[spriteId])
						continue;
					
					tk2dSpriteDefinition def = tileMap.SpriteCollectionInst.spriteDefinitions[spriteId];
					int baseIndex = localVertices.Count;
					for (int i = 0; i < def.positions.Length; ++i)
					{
						if (useColor)
						{
							// Bilinear interpolation
							Color c00 = colorChunk.colors[y * colorVertsPerRow + x];
							Color c10 = colorChunk.colors[y * colorVertsPerRow + x + 1];
							Color c01 = colorChunk.colors[(y + 1) * colorVertsPerRow + x];
							Color c11 = colorChunk.colors[(y + 1) * colorVertsPerRow + (x + 1)];
				
							// calculate lerp fraction
							Vector3 localPos = def.positions[i] - def.untrimmedBoundsData[0]; // position local to tile, zero-cornered
							Vector3 tileCenter = localPos + tileMap.data.tileSize * 0.5f;
							// The fraction across the tile is clamped to 0..1: a vertex with
							// localPos.x 0 gets tileCenter.x of half a tile, so xf is 0.5, an even
							// mix of the left and right corner colours.
							float xf = Mathf.Clamp01(tileCenter.x / tileMap.data.tileSize.x);
							float yf = Mathf.Clamp01(tileCenter.y / tileMap.data.tileSize.y);
				
							Color cf =
								Color.Lerp(
									Color.Lerp(c00, c10, xf),
									Color.Lerp(c01, c11, xf),
									yf);
			
							localColors.Add(cf);
						}
						else {
							localColors.Add(clearColor);
						}
						localVertices.Add(tilePos + def.positions[i]);
						localUvs.Add(def.uvs[i]);
					}
					
					List<int> indexList = subMeshIndices[def.materialId];
					for (int i = 0; i < def.indices.Length; ++i)
					{
						indexList.Add(baseIndex + def.indices[i]);
					}
				}
			}
			
			if (chunk.mesh == null) {
				chunk.mesh = tileMap.GetOrCreateMesh();
			}
			chunk.mesh.vertices = localVertices.ToArray();
			chunk.mesh.uv = localUvs.ToArray();
			chunk.mesh.colors = localColors.ToArray();
			
			// Only materials with triangles become submeshes, in material order; with materials A,
			// B and C where only A and C are used, there are two submeshes, using A and then C.
			List<Material> subMeshMaterials = new List<Material>();
			int materialIndex = 0, subMeshCount = 0;
			foreach (List<int> indexList in subMeshIndices) {
				if (indexList.Count > 0) {
					subMeshMaterials.Add(tileMap.SpriteCollectionInst.materials[materialIndex]);
					++subMeshCount;
				}
				++materialIndex;
			}
			
			// When there are no triangles at all, subMeshCount and the renderer's materials stay
			// as they were.
			if (subMeshCount > 0) {
				chunk.mesh.subMeshCount = subMeshCount;
				chunk.gameObject.renderer.materials = subMeshMaterials.ToArray();
				
				// ctr numbers the non-empty lists in the same order, so submesh k matches
				// subMeshMaterials[k].
				int ctr = 0;
				foreach (List<int> indexList in subMeshIndices) {
					if (indexList.Count > 0) {
						chunk.mesh.SetTriangles(indexList.ToArray(), ctr);
						++ctr;
					}
				}
			}

			chunk.mesh.RecalculateBounds();
            if (tileMap.serializeRenderData)
            {
                chunk.mesh.RecalculateNormals();
            }
			
			MeshFilter meshFilter = chunk.gameObject.GetComponent<MeshFilter>();
			meshFilter.sharedMesh = chunk.mesh;
		}
		
		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild)
		{
			// Outside edit mode, tiles with prefabs get no quad; in edit mode they are drawn.
			bool skipPrefabs = (editMode)?false:true;
			bool conditionalBuild = !forceBuild;
			
			// Iterate through all layers with data
			int numLayers = tileMap.data.NumLayers;
			for (int layer = 0; layer < numLayers; ++layer)
			{
				Layer currentLayer = tileMap.Layers[layer];
				if (currentLayer.IsEmpty)
					continue;
				
				LayerInfo layerInfo = tileMap.data.Layers[layer];
				bool useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layer].useColor;
				
				for (int y = 0; y < currentLayer.numRows; ++y)
				{
					int baseY = y * currentLayer.divY;
					for (int x = 0; x < currentLayer.numColumns; ++x)
					{
						int baseX = x * currentLayer.divX;
						SpriteChunk chunk = currentLayer.GetChunk(x, y);
						ColorChunk colorChunk = tileMap.ColorChannel.GetChunk(x, y);
						// A missing colour chunk counts as clean.
						bool colorChunkDirty = colorChunk != null && colorChunk.Dirty;
						
						if (conditionalBuild == true) { // only build if dirty
							if (!colorChunkDirty && !chunk.Dirty)
								continue;
						}
						
						// simply overwrite previous values
						if (chunk.mesh != null)
							chunk.mesh.Clear();

						// The mesh is cleared before this test, so a chunk that has become empty
						// keeps an empty mesh.
						if (chunk.IsEmpty)
							continue;

						// This is equivalent to editMode or the layer not skipping mesh
						// generation.
						if (editMode || (!editMode && !layerInfo.skipMeshGeneration)) {
							BuildForChunk(tileMap, chunk, colorChunk, useColor, skipPrefabs, baseX, baseY);
						}
						
						if (chunk.mesh != null) {
							tileMap.TouchMesh(chunk.mesh);
						}
					}
				}
			}
		}
	}
}
