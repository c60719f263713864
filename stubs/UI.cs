// Stand-in for the engine's UI (UnityEngine.UI) and TextMesh Pro (TMPro): not the real ones. Texts keep
// their text and toggles their state, for the start to draw.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class ToggleGroup : Component
    {
    }

    public class Toggle : Component
    {
        public class ToggleEvent
        {
            List<Action<bool>> listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call)
            {
                this.listeners.Add(call);
            }

            internal void Invoke(bool value)
            {
                this.listeners.ForEach(l => l(value));
            }
        }

        bool on;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => this.on;
            set
            {
                if (this.on == value)
                {
                    return;
                }
                this.on = value;
                // Turning one toggle of a group on turns the others off.
                foreach (Toggle other in value && this.group != null ? Resources.FindObjectsOfTypeAll<Toggle>().Where(t => t.group == this.group && t != this) : new Toggle[0])
                {
                    other.isOn = false;
                }
                this.onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = string.Empty;
    }
}
