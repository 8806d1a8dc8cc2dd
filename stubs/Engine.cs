// Stand-in for the part of the Unity player that the game does not call: it holds the scene's root
// objects and the registered resources, runs the frames (MonoBehaviour Awake, Start, Update) and passes
// on taps and key presses. Only the example and the tests call it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static class Engine
    {
        const int FramesPerSecond = 60;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static string DataPath { get; private set; }
        public static string SceneName { get; internal set; }
        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> Roots => roots.Select(t => t.gameObject).ToList();

        /// <summary>Ends every object, tween and resource, and keeps the saved data in dataPath.</summary>
        public static void Reset(string dataPath) {
            foreach (var root in Roots) UnityEngine.Object.Destroy(root);
            assets.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Billing.Store.paid = false;
            DataPath = Directory.CreateDirectory(dataPath).FullName;
            PlayerPrefs.Reload();
            (SceneName, QuitRequested) = ("Game", false);
        }

        public static void Register(string path, UnityEngine.Object asset) => assets[path] = asset;

        public static void Run(float seconds) {
            for (int i = 0; i < Math.Round(seconds * FramesPerSecond); i++) Frame();
        }

        public static void Frame() {
            Time.deltaTime = 1f / FramesPerSecond;
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (var behaviour in starting) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (var behaviour in Behaviours()) Call(behaviour, "Update");
            keysDown.Clear();
        }

        public static void PressKey(KeyCode key) {
            keysDown.Add(key);
            Frame();
        }

        /// <summary>
        /// Sends the tap to the first object from the tapped one up through its parents that has a
        /// Button or an EventTrigger; a press without release sends the pointer down alone.
        /// </summary>
        public static string Tap(GameObject tapped, bool release = true) {
            if (!tapped.activeInHierarchy) return "blocked: " + tapped.name + " is not active";
            var graphic = tapped.GetComponent<Graphic>();
            if (graphic != null && !graphic.raycastTarget) return "blocked: " + tapped.name + " is not a raycast target";
            for (var t = tapped.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts) return "blocked by " + t.name;
            for (var t = tapped.transform; t != null; t = t.parent) {
                var button = t.GetComponent<Button>();
                var trigger = t.GetComponent<EventTrigger>();
                if (button == null && trigger == null) continue;
                Send(trigger, EventTriggerType.PointerDown);
                if (!release) return t.name + " pressed";
                Send(trigger, EventTriggerType.PointerUp);
                if (button != null && !button.interactable) return "blocked: " + t.name + " is not interactable";
                button?.onClick.Invoke();
                Send(trigger, EventTriggerType.PointerClick);
                return t.name + " took the tap";
            }
            return "nothing took the tap";
        }

        static void Send(EventTrigger trigger, EventTriggerType type) {
            foreach (var entry in trigger?.triggers.Where(e => e.eventID == type).ToList() ?? new List<EventTrigger.Entry>())
                entry.callback.Invoke(new BaseEventData());
        }

        static List<MonoBehaviour> Behaviours() =>
            Roots.SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Awaken(GameObject go) {
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>())
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy) {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
        }

        // Messages are found by name, private ones in base classes too, as Unity finds them.
        internal static void Call(MonoBehaviour behaviour, string message) {
            if (!behaviour || !behaviour.gameObject.activeInHierarchy && message != "OnDestroy") return;
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method)) {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                messages[key] = method;
            }
            if (method != null) ((Action)Delegate.CreateDelegate(typeof(Action), behaviour, method))();
        }
    }
}
