/*
 * Scrolls a texture by adding speed over time to an offset. The offset goes either into a
 * RawImage's uv rect, or into a renderer's texture offset through a property block on a single
 * material slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrScrollTexture : MonoBehaviour
{

    public Vector2 speed;
    public string textureType = "_Texture";

    string textureTypeST = string.Empty;
    
    Renderer renderer;
    
    RawImage rawImage;
    
    Vector2 currentPos;
    
    public int materialIndex;
    public bool isUI;

    private MaterialPropertyBlock mpb;

    // Start is called before the first frame update
    void Start()
    {
        if (isUI)
        {
            rawImage = GetComponent<RawImage>();
            return;
        }
        
        renderer = GetComponent<Renderer>();

        // The texture's scale and offset live in the property named after the texture with "_ST"
        // appended.
        textureTypeST = textureType + "_ST";

        mpb = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(mpb, materialIndex);
    }

    // Update is called once per frame
    void Update()
    {
        currentPos += speed * Time.deltaTime;

        if (!isUI)
        {
            Vector4 scaleOffset = mpb.GetVector(textureTypeST);

            // A zero scale means the block holds no value yet, so the slot's shared material
            // supplies the tiling; only the offset is then replaced.
            if (scaleOffset.x == 0 || scaleOffset.y == 0)
            {
                scaleOffset = renderer.sharedMaterials[materialIndex].GetVector(textureTypeST);
            }

            mpb.SetVector(textureTypeST, new Vector4(scaleOffset.x, scaleOffset.y, currentPos.x, currentPos.y));

             renderer.SetPropertyBlock(mpb, materialIndex);
        }
        else
        {
            // The existing rect size is kept, so only the position of the UV window scrolls.
            rawImage.uvRect = new Rect(currentPos, rawImage.uvRect.size);
        }
    }
}
