// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and TextMeshPro's TMPro text.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    // Text shown on screen; EngineHost prints it when it changes.
    public class Graphic : MonoBehaviour
    {
        public string text;
        public Color color;
        internal string shown;
    }

    public class Text : Graphic { }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        /// <summary>
        /// Does nothing here, unlike Unity, where Select makes this field the selected UI object.
        /// </summary>
        public void Select() { }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic { }
}
