// Stand-in for Unity's Input System (UnityEngine.InputSystem): PlayerInput in "Send Messages" mode. The host calls
// Send(action, value); an enabled PlayerInput then sends On<Action>(InputValue) to the scripts on its GameObject.
using System;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        // Host-facing: an action fired with its value (a Vector2 for sticks and the mouse, a float for buttons and
        // the scroll wheel, 1 for pressed). Returns false when this PlayerInput is disabled, as its actions are then.
        public bool Send(string action, object value)
        {
            if (!isActiveAndEnabled) return false;
            gameObject.SendMessage("On" + action, new InputValue(value), SendMessageOptions.DontRequireReceiver);
            return true;
        }
    }

    public class InputValue
    {
        readonly object value;
        internal InputValue(object value) { this.value = value; }

        public TValue Get<TValue>() where TValue : struct
        {
            if (value == null) return default;
            if (value is TValue v) return v;
            if (typeof(TValue) == typeof(float) && value is IConvertible c) return (TValue)(object)c.ToSingle(null);
            throw new InvalidOperationException($"This input holds a {value.GetType().Name}, not a {typeof(TValue).Name}");
        }

        // Pressed at or past the default button press point, as in the Input System.
        public bool isPressed => Get<float>() >= 0.5f;
    }
}
