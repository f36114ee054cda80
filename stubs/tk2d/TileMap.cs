// Stand-in for 2D Toolkit 1.x tile-map data: the data holders that src/tk2dRuntime's mesh and collider builders read.
using System;
using UnityEngine;
using tk2dRuntime.TileMap;

/// <summary>A sprite collection: its materials and sprite definitions.</summary>
[Serializable]
public class tk2dSpriteCollectionData
{
    public Material[] materials = new Material[0];

    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
}

/// <summary>One sprite's geometry: render mesh data, material and collider data.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
    public enum ColliderType { Unset, None, Box, Mesh }

    public Vector3[] positions = new Vector3[0];

    public Vector2[] uvs = new Vector2[0];

    public int[] indices = new int[0];

    public int materialId;

    /// <summary>Corner and size of the untrimmed sprite; [0] is read as the corner.</summary>
    public Vector3[] untrimmedBoundsData = new Vector3[2];

    public ColliderType colliderType = ColliderType.Unset;

    /// <summary>Box: centre then half-size; Mesh: the collider vertices.</summary>
    public Vector3[] colliderVertices = new Vector3[0];

    public int[] colliderIndicesFwd = new int[0];
}

/// <summary>A tile map: its data, sprite collection, layers of chunks and colour channel.</summary>
public class tk2dTileMap : MonoBehaviour
{
    public tk2dTileMapData data;

    public int partitionSizeX = 32;

    public int partitionSizeY = 32;

    public bool serializeRenderData;

    public tk2dSpriteCollectionData SpriteCollectionInst { get; set; }

    public Layer[] Layers { get; set; }

    public ColorChannel ColorChannel { get; set; }

    public Mesh GetOrCreateMesh()
    {
        return new Mesh();
    }

    /// <summary>Marks a mesh as changed for the editor; nothing to do here.</summary>
    public void TouchMesh(Mesh mesh)
    {
    }
}

/// <summary>Tile-map settings: tile size and offset, sort order, tile prefabs and layer settings.</summary>
[Serializable]
public class tk2dTileMapData
{
    /// <summary>The corner the tiles are written from.</summary>
    public enum SortMethod { BottomLeft, TopLeft, BottomRight, TopRight }

    public Vector3 tileSize = new Vector3(1f, 1f, 1f);

    /// <summary>x: shift of odd rows in tiles; y: depth offset.</summary>
    public Vector2 tileOffset;

    public SortMethod sortMethod = SortMethod.BottomLeft;

    public UnityEngine.Object[] tilePrefabs = new UnityEngine.Object[0];

    public LayerInfo[] Layers = new LayerInfo[0];

    public int NumLayers
    {
        get { return Layers.Length; }
    }

    public void GetTileOffset(out float x, out float y)
    {
        x = tileOffset.x;
        y = tileOffset.y;
    }
}

namespace tk2dRuntime.TileMap
{
    /// <summary>The tiles of one chunk (row-major sprite ids, -1 for none) and its meshes.</summary>
    [Serializable]
    public class SpriteChunk
    {
        public int[] spriteIds = new int[0];

        public GameObject gameObject;

        public Mesh mesh;

        public Mesh colliderMesh;

        public MeshCollider meshCollider;

        public bool Dirty { get; set; }

        /// <summary>True when no tile is set.</summary>
        public bool IsEmpty
        {
            get
            {
                foreach (int id in spriteIds)
                {
                    if (id >= 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Destroys the collider mesh and the MeshCollider.</summary>
        public void DestroyColliderData(tk2dTileMap tileMap)
        {
            if (colliderMesh != null)
            {
                UnityEngine.Object.DestroyImmediate(colliderMesh);
            }
            if (meshCollider != null)
            {
                UnityEngine.Object.Destroy(meshCollider);
            }
            colliderMesh = null;
            meshCollider = null;
        }
    }

    /// <summary>A layer split into numColumns x numRows chunks of divX x divY tiles (chunks row-major).</summary>
    [Serializable]
    public class Layer
    {
        public int numColumns;

        public int numRows;

        public int divX = 32;

        public int divY = 32;

        public SpriteChunk[] chunks = new SpriteChunk[0];

        public SpriteChunk GetChunk(int x, int y)
        {
            return chunks[y * numColumns + x];
        }

        /// <summary>True when every chunk is empty.</summary>
        public bool IsEmpty
        {
            get
            {
                foreach (SpriteChunk chunk in chunks)
                {
                    if (!chunk.IsEmpty)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }

    /// <summary>Vertex colours of one chunk: (partitionSizeX + 1) x (partitionSizeY + 1) corners.</summary>
    [Serializable]
    public class ColorChunk
    {
        public Color32[] colors = new Color32[0];

        public bool Dirty { get; set; }
    }

    /// <summary>The tile map's colour layer: chunks laid out like a layer's, and the colour used without one.</summary>
    [Serializable]
    public class ColorChannel
    {
        public Color clearColor = new Color(1f, 1f, 1f, 1f);

        public int numColumns;

        public ColorChunk[] chunks = new ColorChunk[0];

        /// <summary>The chunk at (x, y), or null when the channel has none there.</summary>
        public ColorChunk GetChunk(int x, int y)
        {
            int i = y * numColumns + x;
            return i >= 0 && i < chunks.Length ? chunks[i] : null;
        }

        /// <summary>True when no chunk holds colours.</summary>
        public bool IsEmpty
        {
            get
            {
                foreach (ColorChunk chunk in chunks)
                {
                    if (chunk != null && chunk.colors.Length > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }

    public static class BuilderUtil
    {
        /// <summary>
        /// Loop bounds (start, end exclusive) and steps over a w x h chunk for the sort method:
        /// from the left or right column and from the bottom or top row.
        /// </summary>
        public static void GetLoopOrder(tk2dTileMapData.SortMethod sortMethod, int w, int h,
            out int x0, out int x1, out int dx, out int y0, out int y1, out int dy)
        {
            bool fromRight = sortMethod == tk2dTileMapData.SortMethod.BottomRight || sortMethod == tk2dTileMapData.SortMethod.TopRight;
            bool fromTop = sortMethod == tk2dTileMapData.SortMethod.TopLeft || sortMethod == tk2dTileMapData.SortMethod.TopRight;
            x0 = fromRight ? w - 1 : 0;
            x1 = fromRight ? -1 : w;
            dx = fromRight ? -1 : 1;
            y0 = fromTop ? h - 1 : 0;
            y1 = fromTop ? -1 : h;
            dy = fromTop ? -1 : 1;
        }
    }
}
