using UnityEngine;

public class FaceUpdate : MonoBehaviour
{
    public AnimationClip[] animations;
    Animator anim;
    public float delayWeight;
    float current;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            current = 1;
        }
        else
        {
            // Eases layer 1 toward 0 by delayWeight per frame; 0.1 keeps 90% of the weight each
            // frame.
            current = Mathf.Lerp(current, 0, delayWeight);
        }

        anim.SetLayerWeight(1, current);
    }
}
