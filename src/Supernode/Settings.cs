/*
 * Holds scene-wide colors, unlock times, tuning values and prefab and container references, all
 * reached through a static instance set in Awake. GetColorForValue maps a node value to a palette
 * color.
 */
using System . Collections ;
using System . Collections . Generic ;
using UnityEngine ;

namespace Supernode
{
    public class Settings : MonoBehaviour
    {
        public Color[ ] palette = new Color [ ] { } ;

        public Color lineColor ;
        public Color uiColor ; 
        public Color electricityColor ; 
        public Color almostWhiteColor ; 
        [Space]
        public float[ ] timeOfSinkUnlocks ; 
        public float[ ] timeOfSourceUnlocks ; 
        public float[ ] timeOfNegativeSourceUnlocks ;

        [Space]
        public float maxDistToLineDelete = 0.4f;
        public float negativeSourceProbability = 0.1f ; 

        [Space]
        public GameObject lineContainer;
        public GameObject nodeContainer;
        public GameObject sinkNodeContainer;
        public GameObject itemContainer;

        [Space]
        public Material lineMaterial;
        public GameObject intermediateNode;
        public GameObject sinkNode;
        public GameObject sourceNode;
        public GameObject item;
        public GameObject connector;
        public GameObject edge;


        private static Settings instance;
        /// <summary>
        /// Returns null until a Settings has run Awake; if there are several, the last one to wake
        /// replaces the others.
        /// </summary>
        public static Settings GetInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        public Color GetColorForValue(int value)
        {
            // A value of -1 uses palette entry 7, so the palette needs at least eight colors.
            if (value == -1)
            {
                return palette[7];
            }

            // Maps a value to palette[value - 1], clamped. With 5 colors, value 1 gives index 0,
            // value 9 gives 4, and 0 or below gives 0.
            int index = Mathf.Max(0, Mathf.Min(value - 1, palette.Length - 1));
            return palette[index];
        }

    }
}
