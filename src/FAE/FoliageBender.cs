/*
 * Each frame, copies this object's world position and its strength and radius into global shader
 * values; since they are global, only one set holds at a time.
 */
using System;
using UnityEngine;

namespace FAE
{
    public class FoliageBender : MonoBehaviour
    {
        [Range(0, 100)]
        public float strength = 20;

        [Range(0, 5)]
        public float radius = 1.5f;

        private void Update()
        {
            Shader.SetGlobalVector("_ObstaclePosition", transform.position);
            Shader.SetGlobalFloat("_BendingStrength", strength);
            Shader.SetGlobalFloat("_BendingRadius", radius);
        }
    }

}
