// Stand-in for the Unity engine's time and coroutine types (Time, Coroutine and the yield
// instructions): the clock that EngineHost advances, and what a coroutine may wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The length of one frame of the stand-in's loop, in seconds (60 frames a second).</summary>
        public const float FrameLength = 1f / 60f;
        static float fixedAccumulator;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is the same value as deltaTime with no smoothing, unlike Unity, which averages it
        /// over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>This machine's clock since the run started: it goes on while the game blocks the thread
        /// inside a frame, as a frame limiter does. The loop's own waits follow unscaledTime instead, so a
        /// run takes the same frames on any machine.</summary>
        public static float realtimeSinceStartup => (float)realClock.Elapsed.TotalSeconds;
        static readonly System.Diagnostics.Stopwatch realClock = System.Diagnostics.Stopwatch.StartNew();

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = fixedAccumulator = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            realClock.Restart();
        }

        internal static void Advance()
        {
            frameCount++;
            // Every frame is exactly FrameLength long, however much real time passed, unlike
            // Unity, where unscaledDeltaTime measures the real gap between frames.
            unscaledDeltaTime = FrameLength;
            unscaledTime += FrameLength;
            time += FrameLength * timeScale;
            fixedAccumulator += FrameLength * timeScale;
        }

        internal static bool ConsumeFixedStep()
        {
            if (fixedAccumulator + 1E-6f < fixedDeltaTime) return false;
            fixedAccumulator -= fixedDeltaTime;
            fixedTime += fixedDeltaTime;
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float WaitStart, WaitStartReal;
        internal int WaitFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner; Root = root; MethodName = methodName;
            Stack.Push(root);
        }

        internal bool ReadyAfterUpdate()
        {
            switch (Waiting)
            {
                case null: return Time.frameCount > WaitFrame;
                case WaitForSeconds w: return Time.time >= WaitStart + w.seconds - 1E-5f;
                case WaitForSecondsRealtime r: return Time.unscaledTime >= WaitStartReal + r.waitTime - 1E-5f;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.Done;
                case WaitForEndOfFrame _: return false;
                case WaitForFixedUpdate _: return false;
                default: return Time.frameCount > WaitFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly float start;
        public WaitForSecondsRealtime(float time) { waitTime = time; start = Time.unscaledTime; }
        public override bool keepWaiting => Time.unscaledTime < start + waitTime - 1E-5f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        /// <summary>
        /// Progress jumps from 0 to 1 on completion, unlike Unity, which reports values in between.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete has run is never called here, unlike Unity, which calls a
        /// handler added to an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }
}
