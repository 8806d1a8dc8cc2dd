// Stand-in for Unity's UI, events, event system and scene loading (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.SceneManagement, UnityEditor.Events): the components' state
// and their listeners. Nothing is drawn; StandIn.Engine routes taps as the event system would.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Button : Component
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class GridLayoutGroup : Component
    {
        public int constraintCount = 2;
    }

    public class CanvasScaler : Component
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        internal List<Delegate> calls = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => ((UnityAction)call)());
    }

    // A persistent listener may take no argument, as one set in the Inspector may.
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0) {
            foreach (var call in calls.ToList())
                if (call is UnityAction<T0> withArgument) withArgument(arg0); else ((UnityAction)call)();
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction call) => unityEvent.calls.Add(call);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    /// <summary>
    /// Only three event types exist in this stub; Unity's EventTriggerType has many more, such as
    /// PointerEnter and Drag.
    /// </summary>
    public enum EventTriggerType { PointerDown, PointerUp, PointerClick }

    public class EventTrigger : Component
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Ends the scene's objects but those kept by DontDestroyOnLoad.
        public static void LoadScene(string sceneName) {
            // The old scene's objects are destroyed at once in this stub; in Unity the scene loads
            // in the next frame.
            Console.WriteLine("[scene] " + sceneName);
            foreach (var root in Engine.roots.ToList())
                if (!root.gameObject.kept) Object.Destroy(root.gameObject);
            Engine.SceneName = sceneName;
        }
    }
}
