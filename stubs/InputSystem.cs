// Stand-in for Unity's Input System package, not its code: controls hold the values that tests or a player set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // Gives a control the value that a device would; null takes it away.
        public static void Set(string controlPath, object value)
        {
            if (value == null)
            {
                values.Remove(controlPath);
            }
            else
            {
                values[controlPath] = value;
            }
        }

        internal static object Get(string controlPath) => values.GetValueOrDefault(controlPath);
    }

    public class InputControl
    {
        public string name { get; internal set; }
        internal string path;
    }

    public class InputAction
    {
        readonly string[] bindings;
        bool enabled;

        public InputAction(params string[] bindings)
        {
            this.bindings = bindings;
        }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        // The first bound control that holds a value.
        public InputControl activeControl
        {
            get
            {
                string path = enabled ? bindings.FirstOrDefault(b => InputSystem.Get(b) != null) : null;
                return path == null ? null : new InputControl { name = path.Substring(path.LastIndexOf('/') + 1), path = path };
            }
        }

        public T ReadValue<T>() => activeControl != null && InputSystem.Get(activeControl.path) is T value ? value : default;
    }
}
