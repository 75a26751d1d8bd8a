/*
 * Lets a draggable parent pass touches to child receivers: on press it raycasts forward from the
 * touch point, forwards the press to any receiver it hits and remembers that receiver until
 * release. If the press turns into a drag, the child is cancelled and the parent moves instead.
 * The collider's centre can be held at its starting world position while the object moves.
 */
using UnityEngine;

namespace NorreTo
{
    public class ParentTouchReceiver : ClickableDraggable
    {
        public delegate void FingerDownDelegate(Vector3 worldPosition);

        public event FingerDownDelegate OnFingerDownOutsideChildren;

        public event Button.ButtonDelegate OnChildButton;
        
        private Vector3 originalColliderPosition;
        private TouchReceiver currentChild;
        public bool keepColliderPosition = true;

        public virtual void Awake()
        {
            BoxCollider col = GetComponent<Collider>() as BoxCollider;

            if (col)
            {
                // World position of the box's centre at Awake; TryKeepColliderPosition subtracts
                // the current position from it so the touch area stays where it began.
                originalColliderPosition = transform.position + col.center;
            }
            else if(keepColliderPosition)
            {
                keepColliderPosition = false;
                Debug.LogWarning("Keep collider position of " + GetType() + " can only be used with a BoxColliders");
            }
        }

        public override void FingerMoved(Vector2 toScreenPosition)
        {
            if (DragCheck(toScreenPosition))
            {
                // Cancelling the child here stops a drag on the parent from also completing a
                // press on the child.
                if (currentChild)
                {
                    currentChild.FingerCancel();
                    currentChild = null;
                }

                Drag(toScreenPosition);
            }
        }

        protected override void Drag(Vector2 toScreenPosition)
        {
            base.Drag(toScreenPosition);
            TryKeepColliderPosition();
        }

        public override void FingerUp()
        {
            if (currentChild)
            {
                // Buttons are released with ForceFingerUpOnButton and reported through
                // OnChildButton with false; other children get a plain FingerUp. The child is
                // released before base.FingerUp, which may call Clicked.
                Button button = currentChild as Button;

                if (button)
                {
                    button.ForceFingerUpOnButton();
                    
                    if(OnChildButton != null)
                        OnChildButton(false, button);
                }
                else
                    currentChild.FingerUp();
                
                currentChild = null;
            }

            base.FingerUp();
        }

        public override void FingerDown(Vector2 screenPosition, Vector3 worldPosition)
        {
            Ray ray = new Ray(worldPosition, Vector3.forward);
            RaycastHit hit;

            TouchControls instance = TouchControls.instance;
            bool hitChild = false;
            if (Physics.Raycast(ray, out hit, instance.touchRayLength, instance.layerMask))
            {
                currentChild = hit.collider.GetComponent<TouchReceiver>();

                if (currentChild)
                {
                    currentChild.FingerDown(screenPosition, worldPosition);
                    hitChild = true;
                }
            }

            // Fires when no receiver was hit or the hit one lies outside this hierarchy; the
            // parent's own FingerDown runs in every case.
            if (!hitChild || !currentChild.transform.IsChildOf(transform))
            {
                if (OnFingerDownOutsideChildren != null)
                    OnFingerDownOutsideChildren(worldPosition);
            }

            base.FingerDown(screenPosition, worldPosition);
        }

        protected void TryKeepColliderPosition()
        {
            if (keepColliderPosition)
            {
                BoxCollider col = GetComponent<Collider>() as BoxCollider;

                col.center = originalColliderPosition - transform.position;
            }
        }
    }
}
