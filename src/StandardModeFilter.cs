/*
 * Inverse of the pro filter: it removes the object when pro mode is on, and its gizmo is drawn
 * red.
 */
using UnityEngine;

public class StandardModeFilter : ProModeFilter {
   protected override void Awake()
    {
        destroyIfPro = true;
        base.Awake();
    }

    protected override Color GizmoColor()
    {
        return Color.red;
    }
}
