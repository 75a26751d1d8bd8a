/*
 * Controls a leg-mounted gun: swaps its material for the locked state, mirrors it to the other
 * side, and parents it to a holder that LeanTween scales in from flat.
 */
using UnityEngine;

public class AthleteLegGun : MonoBehaviour
{
    public GameObject gunObject;

    public Material lockedMaterial;
    public Material unlockedMaterial;

    public void SetLockState(bool locked = false)
    {
        Material targetMaterial = unlockedMaterial;

        if (locked)
        {
            targetMaterial = lockedMaterial;
        }

        gunObject.GetComponent<Renderer>().material = targetMaterial;
    }

    public void FlipGunObject()
    {
        // Mirrors the gun across the local X axis.
        gunObject.transform.localPosition = new Vector3(-gunObject.transform.localPosition.x, gunObject.transform.localPosition.y, gunObject.transform.localPosition.z);

        // The new yaw is 180 - y, so 60 becomes 120 and 120 becomes 60.
        float sideFlipAngle = 90f + (90f - gunObject.transform.localEulerAngles.y);
        gunObject.transform.localRotation = Quaternion.Euler(new Vector3(gunObject.transform.localEulerAngles.x, sideFlipAngle, gunObject.transform.localEulerAngles.z));
    }

    //A somewhat advanced method of defined how the gun object is scaled in on initialization
    public void InitGun(GameObject gunHolderObject, float scaleInDelay = 0f)
    {
        //Set parent
        transform.SetParent(gunHolderObject.transform, false);
        // SetParent with false keeps the local values, which are then reset to sit at the holder's
        // origin.
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;

        // The holder starts flat on Y, then elastically scales to one over 1 s after the delay.
        // The earlier cancel restarts any running tween.
        gunHolderObject.transform.localScale = new Vector3(1f, 0f, 1f);

        //Scale in
        LeanTween.cancel(gunHolderObject);
        LeanTween.scale(gunHolderObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(scaleInDelay).setOvershoot(0.5f);
    }
}
