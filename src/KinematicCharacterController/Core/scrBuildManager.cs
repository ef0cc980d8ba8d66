using KinematicCharacterController;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// Helper for home building; links each furniture spot to its trigger, renderer, particles and
    /// placed instance, and tracks the build state.
    /// </summary>
    public class scrBuildManager : MonoBehaviour
    {
        private List<Furniture> availableFurniture = new List<Furniture>();    //List of all furniture
        private List<GameObject> catalogItemImages = new List<GameObject>();   //List of all catalog preview items
        [Header("Triggers")]
        public TriggerChecker catalogTrigger;           //The trigger on the catalog
        public TriggerChecker removingTrigger;          //The trigger on the furniture to be removed
        [Header("Action Promts")]
        public string catalogPromtText;
        public string placePromtText;
        public string takePromtText;
        public string removePromtText;
        public string removeFurniturePromtText;
        public string setRotationPromtText;
        private scrActionButtonPromt actionButton;      //Button promt UI

        [Header("State")]
        public Color notSelectedColor;
        public Color placingColor;
        public Color removingColor;
        public Color rotatingColor;
        public enum States  //Possible states
        {
            idle,
            catalog,
            placing,
            removing,
            rotating
        };
        [Header("Status")]
        public States state = States.idle;                  //Starting state

        [Header("Catalog")]

        public float catalogItemDistance;                   //Distance between catalog items
        public GameObject catalogParent;                    //The main catalog
        public GameObject catalogItemsParent;               //Parent of only the image objecs, only moves up and down
        /// <summary>
        /// Captured in Start from the editor position, so any value set in the inspector is
        /// overwritten at runtime.
        /// </summary>
        public Vector3 catalogItemsParentHomePosition;      //Local transform
        public GameObject catalogNoItemsParent;             //Parent of the no items text
        public GameObject catalogPreviewImagePrefab;        //Template preview image object
        private int catalogSelectedItem = 0;                //Currently selected item
        public TextMeshProUGUI NameTextMesh;                //UI text
        public TextMeshProUGUI DiscriptionTextMesh;         //UI text

        public AnimationCurve furnitureAnimation;           //Animation on furniture
        /// <summary>
        /// A separate oneshot object is spawned per sound, so clips can overlap without sharing
        /// this object's AudioSource.
        /// </summary>
        public GameObject audioOneshot;                     //UI method for playing an sfx, have to destroy otherwise, therefore not just a source
        public List<AudioClip> sndRemove;                   //SFX
        public List<AudioClip> sndPlace;                    //SFX
        AudioSource audioSource;                            //SFX
        public AudioClip sndCatalogUp;                      //SFX
        public AudioClip sndCatalogDown;                    //SFX
        public AudioClip sndCatalogSelect;                  //SFX
        public AudioClip sndSetRotation;
        float deltaTime;                                    //For frame independent timing

        [Header("SFX")]
        public int particleAmount = 30;                     //Amount of particles when build state changes
        float menuSoundVolume = 0.2f;                       //Sound effect volume

        public Furniture furnitureInHand;                   //Current furniture
        public GameObject lastPlacedObject;                 //Last placed furniture object instance
        /// <summary>
        /// True only on the first frame after a state change, so entry setup runs once per state.
        /// </summary>
        bool stateStart = true;                             //Bool to determine first frame of state
        scrWorldSaveDataContainer worldData;                //Reference to save game container
        MyCharacterController characterController;          //Reference
        /// <summary>
        /// Order matters: the list index is the spot identifier stored in save data, so reordering
        /// or inserting entries remaps saved furniture to other spots.
        /// </summary>
        public List<Transform> BuildPlaceParents;           //List of possible places, use same index as in cave save data string
        List<BuildPlace> buildPlaces = new List<BuildPlace>();              //Compact form of the above for more dynamic building and rotating

        public bool joystickWasHome = true;         //For joystick logic

        /// <summary>
        /// Compact per-spot record built once in Start from BuildPlaceParents; place always equals
        /// its own list index.
        /// </summary>
        private class BuildPlace                    //Compact data form for places in the cave
        {
            public int place;                       //Identifier equal to list index 
            public TriggerChecker trigger;          //Trigger that makes the player able to interact with this
            public Transform transform;             //The base parents transform
            public Renderer renderer;               //Renderer of the place
            public ParticleSystem particleSystem;   //Particle effect of the place
            public GameObject instance;             //Placed object instance
            public Furniture type;                  //Reference to what kind of furniture is assigned to this place
        }

        void Start()                                //General setup stuff
        {
            worldData = GetComponent<scrWorldSaveDataContainer>();
            // Both tagged objects must exist when Start runs, otherwise GetComponent is called on
            // null and setup stops here.
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            actionButton = GameObject.FindGameObjectWithTag("ActionButtonPromt").GetComponent<scrActionButtonPromt>();
            audioSource = GetComponent<AudioSource>();
            // Stored so the scrolling item list can be returned to its starting position later.
            catalogItemsParentHomePosition = catalogItemsParent.transform.localPosition;
            // Spots are appended in list order, so buildPlaces[i] always matches
            // BuildPlaceParents[i] and its saved index.
            for (int i = 0; i < BuildPlaceParents.Count; i++)   //fill build places
            {
                buildPlaces.Add(new BuildPlace());  //create new
                buildPlaces[i].place = i;            //set index
                // Each lookup takes the first matching child component, so a spot with several
                // triggers, renderers or particle systems uses only the first one found.
                buildPlaces[i].trigger = BuildPlaceParents[i].GetComponentInChildren<TriggerChecker>();  //find triger in child
                buildPlaces[i].transform = BuildPlaceParents[i].transform;
                buildPlaces[i].renderer = BuildPlaceParents[i].GetComponentInChildren<Renderer>();
                buildPlaces[i].particleSystem = BuildPlaceParents[i].GetComponentInChildren<ParticleSystem>();
            }
        }
    }
}
