using UnityEngine;

namespace NorreTo
{
    /// <summary>
    /// Receive touch as if it is a button, with up and down states
    /// </summary>
    public class Button : TouchReceiver
    {
        public delegate void ButtonDelegate(bool down, Button sender);

        public event ButtonDelegate OnButton;

        /// <summary>
        /// Called when raycast is not on button
        /// </summary>
        public System.Action OnButtonCancel;
        [Tooltip("Optional PointerClick trigger can be added")]
        public UnityEngine.EventSystems.EventTrigger trigger;

        Vector2 lastScreenPosition = Vector2.zero;
        public override void FingerMoved(Vector2 toScreenPosition)
        {
            lastScreenPosition = toScreenPosition;
        }

        public override void FingerUp()
        {
            RaycastHit hit;
            // Uses the last position reported by FingerMoved, which TouchControls also calls at the press.
            if (SingletonMonoBehaviour<TouchControls>.instance.Raycast(lastScreenPosition, out hit) && hit.collider == GetComponent<Collider>())
                FingerUpOnButton();
            else
            {
                if(OnButtonCancel != null)
                    OnButtonCancel();
                FingerCancel();
            }
        }

        /// <summary>
        /// Emulates the button getting the finger up on itself
        /// </summary>
        public virtual void ForceFingerUpOnButton()
        {
            FingerUpOnButton();
        }

        protected virtual void FingerUpOnButton()
        {
            if (OnButton != null)
                OnButton(false, this);

            // Passes a null event, so trigger handlers must not read the event data.
            if (trigger)
                trigger.OnPointerClick(null);
        }

        public override void FingerDown(Vector2 screenPosition, Vector3 worldPosition)
        {
            if (OnButton != null)
                OnButton(true, this);
        }
    }
}
