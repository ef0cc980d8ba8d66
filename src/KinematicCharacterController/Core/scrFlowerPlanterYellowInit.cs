using UnityEngine;

namespace KinematicCharacterController.Core
{ 
    /// <summary>
    /// Spawns one yellow planter on the grid cell under this planter the first time it is planted.
    /// </summary>
    public class scrFlowerPlanterYellowInit : MonoBehaviour
    {
        public GameObject YellowPlanter;
        scrFlowerPlanter myPlanter;

        bool spawnedYellow;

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
                if (!spawnedYellow)
                {
                    GameObject newLine = Instantiate(YellowPlanter);
                    newLine.transform.parent = transform.parent;
                    // Rounding x and z snaps the new planter to whole parent-space cells, for
                    // example 3.6 and -1.2 become 4 and -1.
                    newLine.transform.localPosition = new Vector3(Mathf.Round(transform.localPosition.x), 0, Mathf.Round(transform.localPosition.z));
                    newLine.transform.localEulerAngles = new Vector3(0, 0, 0);
                    
                    spawnedYellow = true;
                }
            }
        }
    }
}
