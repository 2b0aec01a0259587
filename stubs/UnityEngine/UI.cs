// Stand-in for the Unity engine: UI widgets, UnityEvent and the audio mixer, keeping the values set on them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) { return true; }
    }
}

namespace UnityEngine.Events
{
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
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string method) => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method });
        public void Invoke(T0 arg0)
        {
            foreach (var p in m_PersistentCalls) p.m_Target.GetType().GetMethod(p.m_MethodName).Invoke(p.m_Target, new object[] { arg0 });
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public void SetNativeSize() { } // A placeholder sprite has no size.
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

    public class Button : UIBehaviour { }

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
