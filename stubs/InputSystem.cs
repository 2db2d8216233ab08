// Stand-in for Unity's Input System: the actions and callback contexts that the handlers read.
// The host builds each context with its phase and value, as PlayerInput would.
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        public string name { get; }

        public InputAction(string name)
        {
            this.name = name;
        }

        public struct CallbackContext
        {
            private readonly InputActionPhase phase;
            private readonly object value;

            public CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                this.value = value;
            }

            public InputAction action { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public T ReadValue<T>() where T : struct => value is T read ? read : default;
        }
    }
}
