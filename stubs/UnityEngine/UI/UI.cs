// Part of the Unity engine stand-in (stubs/UnityEngine): the UI components and events the scripts
// use. Nothing is drawn; the host reads Text and invokes Button clicks.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Behaviour
    {
        public string text = "";

        public void Select() { }
        public void ActivateInputField() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager { }
}
