// Stand-in for the Unity engine's player loop: the one entry point (EngineHost) that the host program
// and the tests call to build objects and run frames. Each frame runs Start, FixedUpdate with the
// physics step, Update, coroutines, Invoke, LateUpdate, end of frame and the destroy queue, as the
// engine orders them. Lifecycle methods are found by name, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> deferred;
        internal static bool buildingAsset;

        /// <summary>Exceptions thrown by game code during frames; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Every line the game wrote through Debug.Log and its siblings.</summary>
        public static readonly List<string> LogLines = new List<string>();
        /// <summary>Set when the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Destroys every object and resets time, scenes and resources, for a new run.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (!go.destroyed) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            Exceptions.Clear(); LogLines.Clear();
            QuitRequested = false;
            deferred = null;
            Time.Reset();
            SceneRegistry.Reset();
            Resources.Reset();
            Physics.Reset();
            Random.Reset();
            UnityEngine.InputSystem.InputSystemHost.Reset();
            RenderLoop.Reset();
        }

        /// <summary>Builds objects as a scene holds them: their Awake and OnEnable run once the build is done,
        /// after the fields have been set.</summary>
        public static void Build(Action build)
        {
            if (deferred != null) { build(); return; }
            deferred = new List<Component>();
            try { build(); }
            finally
            {
                var list = deferred;
                deferred = null;
                foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
            }
        }

        /// <summary>Builds a prefab: an asset outside every scene that only Instantiate brings to life.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try { var go = new GameObject(name); build?.Invoke(go); return go; }
            finally { buildingAsset = was; }
        }

        public static void RegisterScene(string name, Action build) => SceneRegistry.Register(name, build);

        /// <summary>Clicks the immediate-mode GUI button with this label during the next frame's OnGUI.</summary>
        public static void ClickGUI(string label) => GUI.clicks.Add(label);

        public static void Frame()
        {
            UnityEngine.InputSystem.InputSystem.Update();
            Time.Advance();
            RunStarts();
            Time.inFixedStep = true;
            while (Time.ConsumeFixedStep())
            {
                Each("FixedUpdate");
                Physics.Step();
                Resume(c => c.Waiting is WaitForFixedUpdate);
                RunStarts();
            }
            Time.inFixedStep = false;
            Each("Update");
            Resume(c => c.ReadyAfterUpdate());
            RunInvokes();
            Each("LateUpdate");
            RenderLoop.Render();
            Each("OnGUI");
            GUI.clicks.Clear();
            SceneRegistry.ProcessLoads();
            Resume(c => c.Waiting is WaitForEndOfFrame);
            ProcessDestroyQueue();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Runs frames until the condition holds; false when maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void RunFor(float seconds) { float end = Time.time + seconds; while (Time.time < end) Frame(); }

        // ---------- registry ----------
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToList();
        internal static IEnumerable<T> FindObjects<T>(bool includeInactive) where T : Object
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T tg) yield return tg;
                foreach (var c in go.components.ToList()) if (c is T t && !c.destroyed) yield return t;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.gameObject.IsAsset) return;
            if (deferred != null) { deferred.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.enableNotified)
                {
                    mb.enableNotified = true;
                    Call(mb, "OnEnable");
                }
            }
            else if (c is IEngineComponent ec) ec.OnActivated();
        }

        internal static void ActivationChanged(List<(GameObject go, bool wasActive)> before)
        {
            if (deferred != null) return;
            foreach (var (go, was) in before)
            {
                if (go.destroyed || go.IsAsset) continue;
                bool now = go.activeInHierarchy;
                if (now && !was) foreach (var c in go.components.ToList()) { if (!c.destroyed) Awaken(c); }
                else if (!now && was) foreach (var c in go.components.ToList()) Deactivate(c);
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.enableNotified)
            {
                mb.enableNotified = false;
                Call(mb, "OnDisable");
                StopCoroutines(mb, x => true);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool wasActiveAndEnabled)
        {
            if (!(b is MonoBehaviour mb) || mb.gameObject == null || mb.gameObject.IsAsset || deferred != null) return;
            if (mb.isActiveAndEnabled && !wasActiveAndEnabled)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (!mb.enableNotified) { mb.enableNotified = true; Call(mb, "OnEnable"); }
            }
            else if (!mb.isActiveAndEnabled && mb.enableNotified)
            {
                mb.enableNotified = false;
                Call(mb, "OnDisable");
            }
        }

        // ---------- destroy ----------
        internal static void QueueDestroy(Object obj, float time) => destroyQueue.Add((obj, time));

        static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time + 1E-5f).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time + 1E-5f);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == mb);
                behaviours.Remove(mb);
            }
            else if (c is IEngineComponent ec) ec.OnDestroyed();
            c.destroyed = true;
        }

        // ---------- instantiate ----------
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // an asset such as a Material or a ScriptableObject: a copy of its fields
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            List<Component> created = new List<Component>();
            bool wasAsset = buildingAsset;
            buildingAsset = false;
            var outer = deferred;
            deferred = created;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && pair.Value is IEngineComponent ec) ec.CopiedFrom(sc);
                if (parent != null) root.transform.SetParent(parent, worldStays);
                if (pos.HasValue) root.transform.position = pos.Value;
                if (rot.HasValue) root.transform.rotation = rot.Value;
            }
            finally { deferred = outer; buildingAsset = wasAsset; }
            if (outer != null) outer.AddRange(created);
            else foreach (var c in created) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeFlag = src.activeFlag;
            map[src] = go;
            if (src.transform is RectTransform srt) { var rt = go.AddComponent<RectTransform>(); rt.CopyRect(srt); }
            go.transform.localPos = src.transform.localPos;
            go.transform.localRot = src.transform.localRot;
            go.transform.localScl = src.transform.localScl;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                if (nc is Behaviour nb && c is Behaviour ob && !ob.enabled) nb.SetEnabledSilently(false);
                ComponentAdded(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.AttachTo(go.transform);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.Contains("<"))
                        yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string s: return s;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t.Namespace != "System" && !(v is Delegate))
            {
                var n = t.IsValueType ? v : Activator.CreateInstance(t, true);
                if (t.IsValueType) return v;
                CopyFields(v, n, map);
                return n;
            }
            // Other values pass to the clone as the same reference. For example, a public
            // Dictionary field ends up shared by the original and its copy. Unity does not
            // serialize such types, so its clone would instead keep the field's initial value.
            return v;
        }

        // ---------- method lookup ----------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            methodCache[(type, name)] = m;
            return m;
        }

        internal static bool CallMethod(object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object result = Invoke(target, m, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
            if (result is IEnumerator it && target is MonoBehaviour mb) StartCoroutine(mb, it, name);
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static void Call(MonoBehaviour mb, string name) => CallMethod(mb, name);

        /// <summary>Sends an engine message (a trigger or collision callback) to every behaviour of the object.</summary>
        internal static void Message(GameObject go, string name, object arg)
        {
            if (go == null || go.destroyed) return;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && go.activeInHierarchy) CallMethod(mb, name, arg);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in behaviours.ToList())
                    if (!mb.started && !mb.destroyed && mb.awoken && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, "Start");
                    }
            }
        }

        static void Each(string name)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, name);
        }

        internal static void BroadcastAll(string name)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.awoken && !mb.gameObject.IsAsset) Call(mb, name);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var c = new Coroutine(owner, routine, methodName);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.Owner == owner && which(c)).ToList())
            {
                c.Done = true;
                coroutines.Remove(c);
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToList())
                if (!c.Done && !c.Owner.destroyed && ready(c)) Step(c);
            coroutines.RemoveAll(c => c.Done);
        }

        static void Step(Coroutine c)
        {
            c.Waiting = null;
            while (c.Stack.Count > 0)
            {
                var top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); c.Done = true; return; }
                if (c.Done) return;
                if (!more) { c.Stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.Waiting = cur;
                c.WaitStart = Time.time;
                c.WaitStartReal = Time.unscaledTime;
                c.WaitFrame = Time.frameCount;
                return;
            }
            c.Done = true;
        }

        // ---------- invoke ----------
        class InvokeEntry { public MonoBehaviour owner; public string name; public float time; }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
            => invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time });
        internal static void CancelInvokes(MonoBehaviour owner, string name) => invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => invokes.Any(i => i.owner == owner && i.name == name);

        static void RunInvokes()
        {
            foreach (var i in invokes.OrderBy(i => i.time).ToList())
            {
                if (i.time > Time.time + 1E-5f || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!i.owner.destroyed && i.owner.gameObject.activeInHierarchy) CallMethod(i.owner, i.name);
            }
        }

        internal static void SetEnabledSilently(this Behaviour b, bool v) => typeof(Behaviour).GetField("enabledFlag", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(b, v);
    }

    /// <summary>An engine-side component (collider, rigidbody, renderer…) that wants to hear of its activation.</summary>
    internal interface IEngineComponent
    {
        void OnActivated();
        void OnDestroyed();
        void CopiedFrom(Component source);
    }
}
