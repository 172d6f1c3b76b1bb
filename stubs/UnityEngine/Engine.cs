// Stand-in for the Unity player loop: the host or a test runs frames with Engine.Step; Start, Update, coroutines, Invoke and Destroy follow Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float time, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        private static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static float fixedTimeLeft;

        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static event Action<float> PhysicsStep;

        internal static void Register(GameObject go)
        {
            if (!objects.Contains(go))
                objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(go => !go.isDestroyed).ToList();

        // Activates a loaded scene's root objects together, as a scene load does: every object is active before the first Awake runs.
        public static void Activate(IEnumerable<GameObject> roots)
        {
            var all = roots.ToList();
            foreach (var root in all)
                root.SetActiveSilently(true);
            foreach (var go in all.SelectMany(root => root.Hierarchy()).ToList())
                if (go.activeInHierarchy)
                    go.OnActiveChanged(true);
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            RunDestroys();
            SceneManagement.SceneManager.LoadPending();
            RunStarts();
            fixedTimeLeft += Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                // In this stub, Time.deltaTime and Time.time keep the frame's values while
                // FixedUpdate runs. Unity returns Time.fixedDeltaTime and Time.fixedTime when they
                // are read inside FixedUpdate.
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
            }
            Broadcast("Update");
            // This stub advances every update mode other than UnscaledTime once per frame by
            // Time.deltaTime, including the physics mode. Unity steps that mode with the fixed
            // update.
            foreach (var animator in LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Animator>()).ToList())
                animator.Advance(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            RunInvokes();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds; t += deltaTime)
                Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < maxSeconds; t += deltaTime)
            {
                if (condition())
                    return true;
                Step(deltaTime);
            }
            return condition();
        }

        // The player quits: every live behaviour gets OnApplicationQuit.
        public static void Quit()
        {
            foreach (var behaviour in LiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
                Call(behaviour, "OnApplicationQuit");
        }

        // The player's window loses or regains focus: every live behaviour gets OnApplicationFocus, then OnApplicationPause (paused while unfocused).
        public static void Focus(bool focus)
        {
            foreach (var behaviour in LiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
            {
                Call(behaviour, "OnApplicationFocus", focus);
                Call(behaviour, "OnApplicationPause", !focus);
            }
        }

        public static void Reset()
        {
            foreach (var go in objects.ToList())
                if (!go.isDestroyed && go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Exceptions.Clear();
            fixedTimeLeft = 0f;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            InputSystem.InputSystem.RemoveListeners();
            foreach (var device in InputSystem.InputSystem.devices)
                InputSystem.InputSystem.RaiseDeviceChange(device, InputSystem.InputDeviceChange.Removed);
            Input.Reset();
        }

        private static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            return LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = ActiveBehaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled && !b.isDestroyed && !BeingDestroyed(b)).ToList()).Count > 0)
            {
                foreach (var behaviour in pending)
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                        StartCoroutine(behaviour, routine);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.isDestroyed && !BeingDestroyed(behaviour))
                    Call(behaviour, message);
        }

        // An object that Destroy has been called on gets no more Start or Update.
        private static bool BeingDestroyed(Component component)
            => destroyQueue.Any(d => d.time <= Time.time && (d.target == component || d.target == component.gameObject || component.transform.IsChildOf(d.target as GameObject)));

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var found))
                return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return methods[(type, name, argCount)] = found;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var method = FindMethod(target.GetType(), name, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (var coroutine in coroutines.Where(match).ToList())
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.wait = null;
            while (coroutine.stack.Count > 0 && !coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    moved = false;
                    coroutine.stack.Clear();
                }
                if (!moved)
                {
                    if (coroutine.stack.Count > 0)
                        coroutine.stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.wait = current;
                coroutine.frame = Time.frameCount;
                coroutine.resumeAt = current is WaitForSeconds seconds ? Time.time + seconds.seconds : 0f;
                return;
            }
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        private static bool Ready(Coroutine coroutine, bool endOfFrame)
        {
            switch (coroutine.wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= coroutine.resumeAt;
                case Coroutine other:
                    return !endOfFrame && other.done;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    return !endOfFrame && coroutine.frame < Time.frameCount;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done)
                    continue;
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    StopCoroutines(c => c == coroutine);
                    continue;
                }
                if (Ready(coroutine, endOfFrame))
                    Advance(coroutine);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
            => invokes.Add((owner, method, Time.time + time, repeat));

        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == owner && i.method == method);

        private static void RunInvokes()
        {
            foreach (var invoke in invokes.ToList())
            {
                if (invoke.time > Time.time || !invokes.Remove(invoke))
                    continue;
                if (invoke.owner == null)
                    continue;
                if (invoke.repeat >= 0f)
                    invokes.Add((invoke.owner, invoke.method, invoke.time + Mathf.Max(invoke.repeat, 0.0001f), invoke.repeat));
                Call(invoke.owner, invoke.method);
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target != null)
                destroyQueue.Add((target, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (var entry in destroyQueue.ToList())
            {
                if (entry.time > Time.time)
                    continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null)
                return;
            switch (target)
            {
                case GameObject go:
                    foreach (Transform child in go.transform)
                        DestroyNow(child.gameObject);
                    foreach (var component in go.components.ToList())
                        DestroyComponent(component);
                    if (go.transform.parent != null)
                        go.transform.SetParent(null, false);
                    go.isDestroyed = true;
                    objects.Remove(go);
                    break;
                // Unity refuses to destroy a Transform component and logs an error. This stub
                // destroys the Transform's whole GameObject instead.
                case Transform transform:
                    DestroyNow(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour)
            {
                if (behaviour.enabledCalled)
                    behaviour.OnBecameInactive();
                if (behaviour.awoken)
                    Call(behaviour, "OnDestroy");
                if (behaviour is MonoBehaviour mono)
                {
                    mono.StopAllCoroutines();
                    mono.CancelInvoke();
                }
            }
            component.isDestroyed = true;
        }

        internal static void UnloadScene()
        {
            foreach (var go in LiveObjects())
                if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset)
                    DestroyNow(go);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In this stub, real time is only the sum of the step sizes passed to Engine.Step, not the
        /// wall clock as in Unity. So WaitForSecondsRealtime also waits on stepped time here.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        private static float levelLoadTime;

        /// <summary>
        /// This stub takes dt exactly as given. Unity caps deltaTime at Time.maximumDeltaTime,
        /// which also limits how many FixedUpdate steps a long frame runs.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() => levelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float until = -1f;

        public WaitForSecondsRealtime(float time) => seconds = time;

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                    until = Time.realtimeSinceStartup + seconds;
                if (Time.realtimeSinceStartup < until)
                    return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// In this stub, progress jumps straight from 0 to 1. Unity reports values in between, and
        /// for a scene load with allowSceneActivation false it holds at 0.9.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
