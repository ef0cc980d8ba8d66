/*
 * Once the scrFlowerPlanter on this object reports gotPlanted, spawns four echo copies facing 0,
 * 90, 180 and 270 degrees and turns on the particles. The echoed flag keeps this to a single time.
 */
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrFlowerPlanterBlue : MonoBehaviour
    {
        public GameObject echo;
        scrFlowerPlanter myPlanter;

        bool echoed;
        public GameObject particles;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            myPlanter = GetComponent<scrFlowerPlanter>();
        }

        // Update is called once per frame
        void Update()
        {
            if (myPlanter.gotPlanted)
            {
                if (!echoed)
                {
                    CreateEcho(new Vector3(0, 0, 0));
                    CreateEcho(new Vector3(0, 90, 0));
                    CreateEcho(new Vector3(0, 180, 0));
                    CreateEcho(new Vector3(0, 270, 0));
                    echoed = true;

                    particles.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The angle is set after parenting, so it is relative to the parent. A forward step of
        /// lossyScale.x world units is one local unit when the parent is uniformly scaled; with
        /// parent scale 2 and angle 90, the echo moves 2 units along the parent's right axis.
        /// </summary>
        void CreateEcho(Vector3 angle)
        {
            GameObject newEcho = Instantiate(echo);
            newEcho.transform.parent = transform.parent;
            newEcho.transform.position = transform.position;
            newEcho.transform.localEulerAngles = angle;
            newEcho.transform.position += newEcho.transform.forward * transform.parent.lossyScale.x;
        }
    }
}
