/*
 * Assigns shared materials from a storage asset to a plant's tree, leaf, leaf-LOD and core
 * renderers. The leaf renderers also get a property block carrying colour, leaf index and
 * billboard size. Start runs the block sync and both material syncs once, in edit mode as well;
 * UpdateLeafColor later changes only the colour and applies the block again.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Vegetation material storage", menuName = "[Here Comes Niko]/Vegetation Material Storage",
    order = 1)]
public class scrVegetationMaterialStorage : ScriptableObject {

    public Material TreeMaterial;

    public Material LeafMaterial;

    public Material LeafLod1Material;

    public Material LeafCoreMaterial;
}

[ExecuteInEditMode]
public class scrVegetationRenderer : MonoBehaviour {
    private static readonly int ColorProperty = Shader.PropertyToID("_Color");
    private static readonly int LeafProperty = Shader.PropertyToID("_LeafIndex");
    private static readonly int BillboardSizeProperty = Shader.PropertyToID("_BillboardSize");

    public MeshRenderer[] Trees;
    public MeshRenderer[] Leaves;
    public MeshRenderer[] LeavesLod;
    public MeshRenderer Core;

    public Color Color = Color.green;
    public int LeafIndex = 3;
    public float BillboardSize = 0.5f;

    public MaterialPropertyBlock Mpb;

    public scrVegetationMaterialStorage Storage;
    
    void Start() {
        SyncLeavesPropertyBlock();
        SyncTreeMaterial();
        SyncLeavesMaterial();
    }
    
    public void UpdateLeafColor(UnityEngine.Color color) {
        Color = color;
        
        SyncLeavesPropertyBlock();
    }
    
    private void SyncLeavesMaterial() {
        foreach (var leaf in Leaves) {
            // Leaves already using a shader whose name contains "Imp", or whose object name
            // contains "Core", keep their current material.
            if (leaf.sharedMaterial != Storage.LeafMaterial && !leaf.sharedMaterial.shader.name.Contains("Imp") && !leaf.name.Contains("Core")) {
                leaf.sharedMaterial = Storage.LeafMaterial;
            }
        }

        foreach (var leaf in LeavesLod) {
            if (leaf.sharedMaterial != Storage.LeafLod1Material) {
                leaf.sharedMaterial = Storage.LeafLod1Material;
            }
        }

        if (Core != null) {
            if (Core.sharedMaterial != Storage.LeafCoreMaterial) {
                Core.sharedMaterial = Storage.LeafCoreMaterial;
            }
        }
    }

    private void SyncTreeMaterial() {
        if (Trees == null) {
            return;
        }
        
        for (int i = 0; i < Trees.Length; i++) {
            // Each tree renderer gets the tree material, even when it already has it.
            Trees[i].sharedMaterial = Storage.TreeMaterial;
        }
    }

    private void SyncLeavesPropertyBlock() {
        // With no leaves, the block is neither created nor applied, so the LOD leaves and the core
        // get no block either.
        if (Leaves == null || Leaves.Length == 0) {
            return;
        }
        
        if (Mpb == null) {
            Mpb = new MaterialPropertyBlock();
        }

        // One block is shared by every leaf, LOD leaf and core renderer, so they all show the same
        // colour, index and size.
        Mpb.SetColor(ColorProperty, Color);
        Mpb.SetInt(LeafProperty, LeafIndex);
        Mpb.SetFloat(BillboardSizeProperty, BillboardSize);

        if (Leaves == null) {
            return;
        }
        foreach (MeshRenderer child in Leaves) {
            child.SetPropertyBlock(Mpb);
        }

        foreach (var child in LeavesLod) {
            child.SetPropertyBlock(Mpb);
        }

        if (Core != null) {
            Core.SetPropertyBlock(Mpb);
        }
    }
}
