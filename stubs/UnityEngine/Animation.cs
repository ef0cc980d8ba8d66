// Stand-in for Unity's animation (Animator, AnimationClip): nothing is animated or drawn; the Animator
// keeps the layer weights set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public class Animator : Behaviour, IEngineComponent
    {
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            foreach (var kv in ((Animator)source).layerWeights) layerWeights[kv.Key] = kv.Value;
        }
    }
}
