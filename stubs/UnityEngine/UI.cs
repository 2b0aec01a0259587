// Stand-in for the Unity engine: UI widgets, UnityEvent and the audio mixer, keeping the values set on them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    /// <summary>Persistent calls are the ones wired in the editor: serialized, so a clone calls its own target.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void AddPersistentListener(Object target, string method) => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method });
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var p in m_PersistentCalls) p.m_Target.GetType().GetMethod(p.m_MethodName).Invoke(p.m_Target, new object[] { arg0 });
            foreach (var c in m_Calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        /// <summary>A change on a live object prints "[object name] text".</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == (value = value ?? "")) return;
                m_Text = value;
                if (!gameObject.m_Template && !m_Destroyed) Engine.Print("[" + name + "] " + value);
            }
        }
    }

    public class Button : UIBehaviour
    {
        [NonSerialized] public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : UIBehaviour
    {
        public float minValue, maxValue = 1f;
        [SerializeField] float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Clamped to minValue..maxValue, as in Unity; onValueChanged runs when it changes.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
