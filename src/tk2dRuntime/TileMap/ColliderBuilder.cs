/*
 * Generates MeshCollider geometry for tile map chunks. Build visits each non-empty layer whose
 * LayerInfo has generateCollider set, and passes each non-empty chunk to BuildForChunk along with
 * the coordinates of the chunk's first tile. BuildForChunk gathers the box and mesh collider
 * shapes of the chunk's tiles into one vertex list and one index list. When there are enough
 * triangles, it welds the vertices and strips duplicate faces, then assigns the result to the
 * chunk's MeshCollider; a chunk with no vertices has its collider data destroyed instead.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tk2dRuntime.TileMap
{
	public static class ColliderBuilder
	{
		public static void Build(tk2dTileMap tileMap)
		{
			for (int layer = 0; layer < tileMap.Layers.Length; ++layer)
			{
				Layer currentLayer = tileMap.Layers[layer];
				if (currentLayer.IsEmpty || tileMap.data.Layers[layer].generateCollider == false)
					continue;

				for (int y = 0; y < currentLayer.numRows; ++y)
				{
					// Chunk row y starts at tile row y * divY; the parity of this absolute row
					// drives the odd-row offset in BuildLocalMeshForChunk.
					int baseY = y * currentLayer.divY;
					for (int x = 0; x < currentLayer.numColumns; ++x)
					{
						int baseX = x * currentLayer.divX;
						SpriteChunk chunk = currentLayer.GetChunk(x, y);
						if (chunk.IsEmpty)
							continue;

						BuildForChunk(tileMap, chunk, baseX, baseY);
					}
				}
			}
		}

		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY)
		{
			Vector3[] 	colliderMeshVertices = new Vector3[0];
			int[] 		colliderMeshIndices = new int[0];
			
			BuildLocalMeshForChunk(tileMap, chunk, baseX, baseY, ref colliderMeshVertices, ref colliderMeshIndices);

			
			
			// More than six indices, which means at least three triangles, are needed before
			// welding and duplicate removal run; WeldVertices also needs at least one vertex to
			// read.
			if (colliderMeshIndices.Length > 6)
			{
				colliderMeshVertices = WeldVertices(colliderMeshVertices, ref colliderMeshIndices);
				colliderMeshIndices = RemoveDuplicateFaces(colliderMeshIndices);
			}
			
			if (colliderMeshVertices.Length > 0)
			{
				// The old collider mesh is destroyed before a new one is taken from
				// GetOrCreateMesh, so each rebuild replaces it rather than reusing it.
				if (chunk.colliderMesh != null) {
					Object.DestroyImmediate(chunk.colliderMesh);
					chunk.colliderMesh = null;
				}
				// An existing MeshCollider on the chunk object is reused, and one is added only
				// when none is found.
				if (chunk.meshCollider == null) {
					chunk.meshCollider = chunk.gameObject.GetComponent<MeshCollider>();
					if (chunk.meshCollider == null) {
						chunk.meshCollider = chunk.gameObject.AddComponent<MeshCollider>();
					}
				}	
				
				chunk.colliderMesh = tileMap.GetOrCreateMesh();
				chunk.colliderMesh.vertices = colliderMeshVertices;
				chunk.colliderMesh.triangles = colliderMeshIndices;
				chunk.colliderMesh.RecalculateBounds();

                if (tileMap.serializeRenderData)
                {
                    chunk.mesh.RecalculateNormals();
                }
			
				chunk.meshCollider.sharedMesh = chunk.colliderMesh;
			}
			else
			{
				chunk.DestroyColliderData(tileMap);
			}
		}
		
		static void BuildLocalMeshForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY, ref Vector3[] vertices, ref int[] indices)
		{
			List<Vector3> localVertices = new List<Vector3>();
			List<int> localIndices = new List<int>();
			
			int numSpriteDefinitions = tileMap.SpriteCollectionInst.spriteDefinitions.Length;
			
			Vector3 tileSize = tileMap.data.tileSize;
			Object[] tilePrefabs = tileMap.data.tilePrefabs;
			
			float yOffset = 0, zOffset = 0;
			tileMap.data.GetTileOffset(out yOffset, out zOffset);
			
			int[] spriteIdsC = chunk.spriteIds;
			for (int y = 0; y < tileMap.partitionSizeY; ++y)
			{
				// Tiles in odd absolute rows are shifted by yOffset tile widths in x; for example
				// baseY 32 and y 3 give row 35, which is odd, so currOdd equals yOffset.
				float currOdd = ((baseY + y) & 1) * yOffset;
				for (int x = 0; x < tileMap.partitionSizeX; ++x)
				{
					int spriteId = spriteIdsC[y * tileMap.partitionSizeX + x];
					Vector3 tilePos = new Vector3(tileSize.x * (x + currOdd), tileSize.y * y, 0);
					if (spriteId < 0 || spriteId >= numSpriteDefinitions)
						continue;
					
					// Tiles that map to a prefab get no collider here.
					if (tilePrefabs[spriteId])
						continue;
					
					tk2dSpriteDefinition def = tileMap.SpriteCollectionInst.spriteDefinitions[spriteId];
					// This offset is added to the tile's indices so they address its own vertices
					// in the shared list.
					int baseIndex = localVertices.Count;
					
					if (def.colliderType == tk2dSpriteDefinition.ColliderType.Box) {
						Vector3 boxCenter 	= def.colliderVertices[0] + tilePos;
						Vector3 boxSize 	= def.colliderVertices[1];
						
						// colliderVertices[1] acts as a half extent: centre (0.5, 0.5, 0) with
						// size (0.5, 0.5, 0.2) gives x and y from 0 to 1 and z from -0.2 to 0.2.
						Vector3 min = boxCenter - boxSize;
						Vector3 max = boxCenter + boxSize;
		
						// 2-----3
						// |     |
						// 0-----1
						
						localVertices.Add(new Vector3(min.x, min.y, min.z));
						localVertices.Add(new Vector3(min.x, min.y, max.z));
						localVertices.Add(new Vector3(max.x, min.y, min.z));
						localVertices.Add(new Vector3(max.x, min.y, max.z));
						
						localVertices.Add(new Vector3(min.x, max.y, min.z));
						localVertices.Add(new Vector3(min.x, max.y, max.z));
						localVertices.Add(new Vector3(max.x, max.y, min.z));
						localVertices.Add(new Vector3(max.x, max.y, max.z));
						
						// These eight triangles cover the min-y, max-y, max-x and min-x sides;
						// none lies on a z face, so the box stays open at both z ends.
						int[] boxIndices = new int[] {
							// reverse order for proper face normals
							2,1,0, 3,1,2, 4,5,6, 6,5,7, 
							6,7,3, 6,3,2, 1,5,4, 0,1,4, 
						};
						
						foreach (int v in boxIndices)
							localIndices.Add(baseIndex + v);
					}
					else if (def.colliderType == tk2dSpriteDefinition.ColliderType.Mesh) {
						for (int i = 0; i < def.colliderVertices.Length; ++i) {
							Vector3 pos = def.colliderVertices[i] + tilePos;
							localVertices.Add(pos);
						}
						foreach (int i in def.colliderIndicesFwd) {
							localIndices.Add(baseIndex + i);
						}
					}
				}
			}
			
			vertices = localVertices.ToArray();
			indices = localIndices.ToArray();
		}
		
		private static int CompareWeldVertices(Vector3 a, Vector3 b)
		{
			// Compares x, then y, then z; a difference within 0.01 counts as equal on that axis,
			// so (1.005, 2, 0) and (1, 2, 0) compare as 0.
			float epsilon = 0.01f;
			float comparisonX = a.x - b.x;
			if (Mathf.Abs(comparisonX) > epsilon) return (int)Mathf.Sign(comparisonX);
			
			float comparisonY = a.y - b.y;
			if (Mathf.Abs(comparisonY) > epsilon) return (int)Mathf.Sign(comparisonY);
			
			float comparisonZ = a.z - b.z;
			if (Mathf.Abs(comparisonZ) > epsilon) return (int)Mathf.Sign(comparisonZ);
			
			return 0;
		}
		
		// Weld vertices that are close enough to each other
		static Vector3[] WeldVertices(Vector3[] vertices, ref int[] indices)
		{
			int[] sortedIndices = new int[vertices.Length];
			for (int i = 0; i < vertices.Length; ++i) {
				sortedIndices[i] = i;
			}
			
			System.Array.Sort<int>(sortedIndices, (a, b) => CompareWeldVertices(vertices[a], vertices[b]));
			
			List<Vector3> newVertices = new List<Vector3>();
			// conversionTable maps each original vertex index to the index of its welded vertex in
			// newVertices.
			int[] conversionTable = new int[vertices.Length];
			
			Vector3 prevUniqueVector = vertices[sortedIndices[0]];
			newVertices.Add(prevUniqueVector);
			conversionTable[sortedIndices[0]] = newVertices.Count - 1;
			
			for (int i = 1; i < sortedIndices.Length; ++i) {
				Vector3 currentVertex = vertices[sortedIndices[i]];
				
				// Each vertex is compared with the last kept vertex rather than its sorted
				// neighbour, and it starts a new welded vertex only when the two differ.
				if (CompareWeldVertices(currentVertex, prevUniqueVector) != 0)
				{
					prevUniqueVector = currentVertex;
					newVertices.Add(prevUniqueVector);
					conversionTable[sortedIndices[i]] = newVertices.Count - 1;
				}
				
				conversionTable[sortedIndices[i]] = newVertices.Count - 1;
			}
			
			// Update indices
			for (int i = 0; i < indices.Length; ++i) {
				// indices is rewritten in place through ref, so the caller's array now addresses
				// the welded vertices.
				indices[i] = conversionTable[indices[i]];
			}
			
			return newVertices.ToArray();
		}

		private static int CompareDuplicateFaces(int[] indices, int face0index, int face1index)
		{
			for (int i = 0; i < 3; ++i) {
				int comparison = indices[face0index + i] - indices[face1index + i];
				if (comparison != 0) return comparison;
			}
			
			return 0;
		}
		
		// Make all faces unique
		static int[] RemoveDuplicateFaces(int[] indices)
		{
			// Each triangle's three indices are sorted in this copy, so faces (0,1,2) and (2,1,0)
			// both become 0,1,2 and compare equal.
			int[] sortedFaceIndices = new int[indices.Length];
			for (int i = 0; i < indices.Length; i += 3) {
				int[] sortedTriIndices = new int[] {indices[i], indices[i + 1], indices[i + 2]};
				System.Array.Sort<int>(sortedTriIndices);
				
				// This sorts the indices in faces, but does not sort the faces among themselves
				sortedFaceIndices[i] = sortedTriIndices[0];
				sortedFaceIndices[i + 1] = sortedTriIndices[1];
				sortedFaceIndices[i + 2] = sortedTriIndices[2];
			}
			
			// These are the start offsets of each triangle; sorting them brings identical faces
			// next to each other.
			int[] faceIndices = new int[indices.Length / 3];
			for (int i = 0; i < faceIndices.Length; ++i) {
				faceIndices[i] = i * 3;
			}
			
			System.Array.Sort<int>(faceIndices, (a, b) => CompareDuplicateFaces(sortedFaceIndices, a, b));
			
			List<int> newIndices = new List<int>();
			for (int i = 0; i < faceIndices.Length; ++i) {
				// A face equal to the next one is dropped together with it, so a face shared by
				// two adjacent boxes disappears entirely; three equal faces leave one.
				if (i != faceIndices.Length - 1 && CompareDuplicateFaces(sortedFaceIndices, faceIndices[i], faceIndices[i + 1]) == 0) {
					++i;
				}
				else {
					// copy over the contents
					for (int j = 0; j < 3; ++j) {
						// Kept faces are copied from the unsorted indices, so their original
						// winding survives.
						newIndices.Add(indices[faceIndices[i] + j]);
					}
				}
			}
			
			return newIndices.ToArray();
		}
	}
}
