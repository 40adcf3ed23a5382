// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        List<Delegate> calls = new List<Delegate>();

        protected void add(Delegate call) => calls.Add(call);
        protected void invoke(params object[] args) => calls.ToList().ForEach(c => c.DynamicInvoke(c.Method.GetParameters().Length == 0 ? null : args));
        /// <summary>
        /// This clears every listener, those from AddVoidPersistentListener too, whereas Unity's
        /// RemoveAllListeners keeps persistent listeners.
        /// </summary>
        public void RemoveAllListeners() => calls.Clear();

        /// <summary>
        /// Stand-in for the inspector's persistent call to a method without arguments.
        /// </summary>
        public void AddVoidPersistentListener(Action call) => calls.Add(call);

        /// <summary>
        /// Instantiate's copy: listeners on objects inside the copied hierarchy move to their copies.
        /// </summary>
        internal UnityEventBase copy(Func<Delegate, Delegate> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(remap).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) => add(call);
        public void Invoke() => invoke();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(Action<T0> call) => add(call);
        public void Invoke(T0 arg) => invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        /// <summary>
        /// Nothing in this stub raises onClick and there is no interactable flag; Unity's Button
        /// invokes it on a click.
        /// </summary>
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class GraphicRaycaster : Behaviour { }

    public class Dropdown : Behaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
        public Events.UnityEvent<int> onValueChanged = new Events.UnityEvent<int>();
        int selected;

        /// <summary>
        /// Setting another option raises onValueChanged, as a player's choice does.
        /// </summary>
        public int value
        {
            get { return selected; }
            set
            {
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (value == selected) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData { text = t }));
        public void AddOptions(List<OptionData> data) => options.AddRange(data);
    }
}

namespace UnityEngine.Assertions { }
