/*
 * Draws terrain detail by GPU instancing with a material copy that is given the prototype's
 * texture. BakeTerrainDetail turns the terrain's first one or two detail layers into one transform
 * and one colour per instance. These are kept in serialized arrays, so the bake is stored with the
 * object. In both play and edit mode, Update uploads those arrays to compute buffers whenever
 * _dirty is set. It then draws every instance with one DrawMeshInstancedIndirect call bounded by
 * the terrain's bounds. Reset discards the bake and releases the buffers, and OcclusionCuller has
 * no members.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class OcclusionCuller : MonoBehaviour
{
}

[ExecuteInEditMode]
public class scrTerrainDetailOptimizer : MonoBehaviour
{
    public Material material;
    [SerializeField]
    private Material instancedMaterial;

    private Terrain _terrain;

    private List<Matrix4x4> _instances = new List<Matrix4x4>();
    private List<Color>     _instanceColors = new List<Color>();

    public Mesh _detailMesh;

    private ComputeBuffer      meshPropertiesBuffer;
    private ComputeBuffer      argsBuffer;

    [SerializeField]
    private Bounds bounds;

    [SerializeField]
    private bool _baked;
    // True on load too, so baked arrays that were serialized are uploaded again.
    private bool _dirty = true;
    
    [SerializeField]
    private Matrix4x4[]  _positions;
    [SerializeField]
    private Color[] _colors;

    public void BakeTerrainDetail()
    {
        _terrain = GetComponent<Terrain>();
        
        // At density 0, nothing is baked and any previous bake is left as it was.
        if(_terrain.detailObjectDensity == 0)
            return;
        
        _instances.Clear();
        _instanceColors.Clear();
        BakeLayer(0);
        // Only the first two detail prototypes are ever baked.
        if (_terrain.terrainData.detailPrototypes.Length > 1)
            BakeLayer(1);

        // Copied into arrays because the private lists are not serialized, while these arrays are
        // stored with the component.
        _positions = new Matrix4x4[_instances.Count];
        _colors = new Color[_instances.Count];

        for (int i = 0; i < _instances.Count; i++)
        {
            _positions[i] = _instances[i];
            _colors[i] = _instanceColors[i];
        }
        
        _baked = true;
        _dirty = true;
    }
    
    void BakeLayer(int l)
    {
        TerrainData terrainData = _terrain.terrainData;
        var     detnumber = l;

        DetailPrototype[] detailPrototypes = terrainData.detailPrototypes;

        int width = terrainData.detailWidth;
        int height = terrainData.detailHeight;

        // World size of one detail cell, e.g. a 1000-unit-wide terrain with 500 detail columns
        // gives 2 units per cell.
        float xDelta = terrainData.size.x / width;
        float zDelta = terrainData.size.z / height;

        bool grassThinning = false;

        float grassDensity = 0;

        // Below full density, an occupied cell is kept while grassCounter is below 1/(1-density);
        // otherwise the counter drops by that amount. E.g. density 0.5 gives 2: the counter
        // reaches 1 and the cell is kept, then reaches 2 and falls back to 0, so every second
        // occupied cell is kept.
        if (_terrain.detailObjectDensity < 1.0f)
        {
            grassDensity = 1.0f / (1.0f - _terrain.detailObjectDensity);
            grassThinning = true;
        }

        float grassCounter = 0.0f;

        DetailPrototype detailPrototype = detailPrototypes[detnumber];

        // A fresh copy of the material is made for each baked layer.
        instancedMaterial = new Material(material);
        instancedMaterial.SetTexture ("_Texture", detailPrototype.prototypeTexture);
        instancedMaterial.SetColor ("_WavingTint", terrainData.wavingGrassTint);

        // The layer is indexed [y, x], and any count above zero yields one instance, whatever the
        // count is.
        int[,]    detailLayer = terrainData.GetDetailLayer(0, 0, terrainData.detailWidth, terrainData.detailHeight, detnumber);

        Bounds boundsTest = new Bounds (transform.position, Vector3.up * 10);

        for (int y = 0; y < terrainData.detailHeight; y++)
        {
            for (int x = 0; x < terrainData.detailWidth; x++)
            {
                if (detailLayer[y,x] > 0)
                {
                    grassCounter++;
                    
                    bool    place = false;
                    if (!grassThinning)
                    {
                        place = true;
                    }
                    else
                    {
                        place = grassCounter < grassDensity;
                    }

                    if (place)
                    {
                        // The cell is moved from terrain-local to world space; SampleHeight is
                        // relative to the terrain, so the terrain's own height is added back.
                        Vector3 pos = _terrain.gameObject.transform.TransformPoint(new Vector3(x * xDelta, 0, y * zDelta));
                        
                        var height2 = _terrain.SampleHeight(pos);
                        pos.y = height2 + _terrain.GetPosition().y;
                        boundsTest.Encapsulate(pos);

                        // Each instance is lifted 0.5 up, given a random yaw and scaled 2 by 1 by
                        // 2, so rebaking changes the rotations.
                        Matrix4x4 mat = Matrix4x4.TRS(pos + Vector3.up * 0.5f,
                            Quaternion.Euler(0, UnityEngine.Random.value * 360, 0),
                            new Vector3 (2,1,2)) ;

                        _instances.Add(mat);
                        _instanceColors.Add(detailPrototype.healthyColor);
                    }
                    else
                    {
                        grassCounter -= grassDensity;
                    }
                }
            }
        }

        // Culling uses the terrain's bounds, moved from its corner to where the terrain sits.
        bounds = terrainData.bounds;
        bounds.center += _terrain.GetPosition();
    }

    /// <summary>
    /// Unity also calls Reset when the component is added or reset in the Inspector, which clears
    /// any bake then too.
    /// </summary>
    public void Reset()
    {
        _positions = new Matrix4x4[0];
        _colors = new Color[0];

        _instances.Clear();
        _instanceColors.Clear();
        
        if (meshPropertiesBuffer != null)
            meshPropertiesBuffer.Dispose();

        if (argsBuffer != null)
            argsBuffer.Dispose();
        
        _baked = false;
        _dirty = true;
        _positions = null;
        _colors = null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        IsBaked();
    }

    /// <summary>
    /// Depends on _terrain having been set by BakeTerrainDetail, and writes the zeroed layer 0 back
    /// into the terrain data itself.
    /// </summary>
    private void ClearTerrainDetail()
    {
        int[,]  landscape_sample;

        landscape_sample = _terrain.terrainData.GetDetailLayer(0, 0, _terrain.terrainData.detailWidth, _terrain.terrainData.detailHeight, 0);
        for(int y = 0; y < _terrain.terrainData.detailHeight; y ++)
        {
            for(int x = 0; x < _terrain.terrainData.detailWidth; x ++)
            {
                landscape_sample[x, y] = 0;
            }
        }

        _terrain.terrainData.SetDetailLayer(0, 0, 0, landscape_sample);
    }
    
    /// <summary>
    /// A bake counts only when the position and colour arrays are both non-empty and equal in
    /// length.
    /// </summary>
    bool IsBaked()
    {
        if (_positions == null || _colors == null)
            return false;
        if (_positions.Length == 0 || _colors.Length == 0)
            return false;
        if (_positions.Length != _colors.Length)
            return false;
        
        return true;
    }
    
    private void SyncToGPU()
    {
        if(!IsBaked())
            return;
        
        // The buffers are rebuilt only after a bake or on load, both of which set _dirty.
        if(!_dirty)
            return;

        // Argument buffer used by DrawMeshInstancedIndirect.
		uint[] args = new uint[5] { 0, 0, 0, 0, 0 };
		// Arguments for drawing mesh.
		// 0 == number of triangle indices, 1 == population, others are only relevant if drawing submeshes.
		args[0] = _detailMesh.GetIndexCount(0);
		args[1] = (uint)_positions.Length;
		args[2] = _detailMesh.GetIndexStart(0);
		args[3] = _detailMesh.GetBaseVertex(0);
		
        // The buffers of an earlier upload are released before new ones are made.
        if (meshPropertiesBuffer != null)
            meshPropertiesBuffer.Dispose();

        if (argsBuffer != null)
            argsBuffer.Dispose();

        // One indirect-arguments element of five uints, 20 bytes.
        argsBuffer = new ComputeBuffer(1, args.Length * sizeof(uint), ComputeBufferType.IndirectArguments);
        argsBuffer.SetData(args);

        var props = new MeshProperties[_positions.Length];

        for (int i = 0; i < _positions.Length; i++)
        {
            var     properties = new MeshProperties();
            properties.mat = _positions[i];
            properties.color = _colors[i];
            props[i] = properties;
        }

        // The stride is 80 bytes per instance: 64 for the matrix and 16 for the colour.
        meshPropertiesBuffer = new ComputeBuffer(_positions.Length, MeshProperties.Size());

        meshPropertiesBuffer.SetData(props);

        instancedMaterial.SetBuffer ("_Properties", meshPropertiesBuffer);
        _dirty = false;
    }

    /// <summary>
    /// Per-instance record uploaded as _Properties, whose field order must match the sizes summed
    /// in Size().
    /// </summary>
    private struct MeshProperties {
        public Matrix4x4 mat;
        /// <summary>
        /// Kept as a Vector4 so a Color converts directly into its four floats.
        /// </summary>
        public Vector4 color;

        public static int Size() {
            return sizeof(float) * 4 * 4 + // matrix;
                   sizeof(float) * 4;      // color;
        }
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (!IsBaked())
            return;
        
        SyncToGPU();
        
        // The instances are culled as one set against bounds, with no per-instance culling on the
        // CPU.
        Graphics.DrawMeshInstancedIndirect (_detailMesh, 0, instancedMaterial, bounds, argsBuffer);
    }
}
