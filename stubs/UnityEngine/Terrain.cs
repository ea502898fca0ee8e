// Stand-in for the engine's terrain: Terrain, TerrainData (heights, trees, layers, alphamaps) and TerrainLayer.
using System;

namespace UnityEngine
{
    /// <summary>
    /// treeDistance is read-only here and follows the quality level; Unity's Terrain.treeDistance
    /// is a settable per-terrain property.
    /// </summary>
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        /// <summary>The current quality level's tree distance, as the terrain quality overrides give it.</summary>
        public float treeDistance => QualitySettings.terrainTreeDistance;
    }

    public class TerrainLayer : Object
    {
        public Texture2D diffuseTexture, normalMapTexture;
    }

    public class TreePrototype
    {
        public GameObject prefab;
    }

    public struct TreeInstance
    {
        /// <summary>Position in the terrain's area, each axis 0..1.</summary>
        public Vector3 position;
        public float widthScale, heightScale;
        /// <summary>Turn about the vertical, in radians.</summary>
        public float rotation;
        public int prototypeIndex;
    }

    public class TerrainData : Object
    {
        int resolution = 33, alphaResolution = 16;
        float[,] heights = new float[33, 33];
        float[,,] alphamaps;
        TreePrototype[] prototypes = new TreePrototype[0];
        TreeInstance[] trees = new TreeInstance[0];
        TerrainLayer[] layers = new TerrainLayer[0];

        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public TreePrototype[] treePrototypes { get => (TreePrototype[])prototypes.Clone(); set => prototypes = (TreePrototype[])(value ?? new TreePrototype[0]).Clone(); }
        public TreeInstance[] treeInstances { get => (TreeInstance[])trees.Clone(); set => trees = (TreeInstance[])(value ?? new TreeInstance[0]).Clone(); }
        public TerrainLayer[] terrainLayers { get => (TerrainLayer[])layers.Clone(); set => layers = (TerrainLayer[])(value ?? new TerrainLayer[0]).Clone(); }

        /// <summary>Samples per side of the height grid; setting it clears the heights.</summary>
        public int heightmapResolution
        {
            get => resolution;
            // Any value of 2 or more is kept as given; Unity rounds the resolution to a power of
            // two plus one within its allowed range.
            set { resolution = Math.Max(2, value); heights = new float[resolution, resolution]; }
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            CheckRange(xBase, yBase, values.GetLength(1), values.GetLength(0), resolution);
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++) heights[yBase + y, xBase + x] = Mathf.Clamp01(values[y, x]);
        }

        /// <summary>World-unit height (above the terrain's y) at normalized x, z, bilinear between the samples.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (resolution - 1), fy = Mathf.Clamp01(y) * (resolution - 1);
            int x0 = Math.Min((int)fx, resolution - 2), y0 = Math.Min((int)fy, resolution - 2);
            float tx = fx - x0, ty = fy - y0;
            float near = Mathf.LerpUnclamped(heights[y0, x0], heights[y0, x0 + 1], tx);
            float far = Mathf.LerpUnclamped(heights[y0 + 1, x0], heights[y0 + 1, x0 + 1], tx);
            return Mathf.LerpUnclamped(near, far, ty) * size.y;
        }

        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float e = 1f / (resolution - 1);
            float dx = (GetInterpolatedHeight(x + e, y) - GetInterpolatedHeight(x - e, y)) / (2f * e * size.x);
            float dz = (GetInterpolatedHeight(x, y + e) - GetInterpolatedHeight(x, y - e)) / (2f * e * size.z);
            return new Vector3(-dx, 1f, -dz).normalized;
        }

        /// <summary>Samples per side of the layer weights; a fresh map gives the first layer all the weight.</summary>
        public int alphamapResolution { get => alphaResolution; set => alphaResolution = Math.Max(1, value); }
        public int alphamapWidth => alphaResolution;
        public int alphamapHeight => alphaResolution;

        float[,,] Alphamaps()
        {
            int n = layers.Length;
            if (alphamaps != null && alphamaps.GetLength(0) == alphaResolution && alphamaps.GetLength(2) == n) return alphamaps;
            var map = new float[alphaResolution, alphaResolution, n];
            float[,,] old = alphamaps != null && alphamaps.GetLength(2) > 0 ? alphamaps : null;
            for (int y = 0; y < alphaResolution; y++)
                for (int x = 0; x < alphaResolution; x++)
                    for (int l = 0; l < n; l++)
                        map[y, x, l] = old == null ? (l == 0 ? 1f : 0f)
                            : y < old.GetLength(0) && x < old.GetLength(1) && l < old.GetLength(2) ? old[y, x, l] : 0f;
            return alphamaps = map;
        }

        /// <summary>Layer weights of a block, indexed [z, x, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            CheckRange(x, y, width, height, alphaResolution);
            float[,,] map = Alphamaps();
            var result = new float[height, width, map.GetLength(2)];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < map.GetLength(2); l++) result[j, i, l] = map[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            CheckRange(x, y, map.GetLength(1), map.GetLength(0), alphaResolution);
            float[,,] target = Alphamaps();
            if (map.GetLength(2) != target.GetLength(2)) throw new ArgumentException("Alphamap layers must match the terrain layers (" + target.GetLength(2) + ").");
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++) target[y + j, x + i, l] = map[j, i, l];
        }

        static void CheckRange(int x, int y, int width, int height, int resolution)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > resolution || y + height > resolution)
                throw new ArgumentException("Trying to access out-of-bounds terrain data.");
        }
    }
}
