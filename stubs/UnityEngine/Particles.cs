// Stand-in for Unity's particle system (ParticleSystem and its main and emission modules): no particle is
// simulated or drawn. The system keeps the module values set through the modules, which write through to
// it as the engine's module structs do.
namespace UnityEngine
{
    public class ParticleSystem : Component, IEngineComponent
    {
        MinMaxGradient startColor = Color.white;
        MinMaxCurve rateOverTime = 10f;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() { }
        public void Stop() { }
        public void Emit(int count) { }

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (ParticleSystem)source;
            startColor = s.startColor;
            rateOverTime = s.rateOverTime;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            readonly float value;
            public MinMaxCurve(float constant) { value = constant; }
            public float constant => value;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            readonly Color value;
            public MinMaxGradient(Color color) { value = color; }
            public Color color => value;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
