// Stand-in for Unity's Input System package; not its code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // Gives a control the value that a device would (null: none).
        public static void Set(string controlPath, object value) => values[controlPath] = value;

        internal static object Get(string controlPath) => values.GetValueOrDefault(controlPath);
    }

    public class InputControl
    {
        public string name { get; internal set; }
    }

    public class InputAction
    {
        readonly string[] bindings;
        bool enabled;

        public InputAction(params string[] bindings) => this.bindings = bindings;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        string ActivePath => enabled ? bindings.FirstOrDefault(b => InputSystem.Get(b) != null) : null;

        public InputControl activeControl => ActivePath is string path ? new InputControl { name = path.Split('/').Last() } : null;

        /// <summary>
        /// A value of another type gives default here; Unity's ReadValue throws on a type mismatch.
        /// </summary>
        public T ReadValue<T>() => ActivePath is string path && InputSystem.Get(path) is T value ? value : default;
    }
}
