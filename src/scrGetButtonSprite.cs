using UnityEngine;
using UnityEngine.UI;

public class scrGetButtonSprite : MonoBehaviour
{
    public scrDeviceManager.Buttons button;
    private scrDeviceManager deviceManager;
    private Image image;
    private SpriteRenderer sprite;
    // Start is called before the first frame update
    void Start()
    {
        deviceManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrDeviceManager>();
        image = GetComponent<Image>();
        sprite = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Queried every frame so the glyph follows a change of input device; a SpriteRenderer on
        // the object takes precedence over an Image.
        if(sprite == null)
            image.sprite = deviceManager.GetButtonSprite(button);
        else
            sprite.sprite = deviceManager.GetButtonSprite(button);
    }
}
