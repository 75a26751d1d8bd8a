/*
 * Keeps a shadow object on the ground beneath the athlete by raycasting down each LateUpdate. It
 * scales the shadow in or out over half a second whenever its visibility changes. isShadowVisible
 * and wasShadowVisible ensure an animation starts only on a change. Any running animation is
 * stopped first, so the new one continues from the current scale.
 */
using UnityEngine;
using System.Collections;

public class AthleteStencilShadow : MonoBehaviour
{
    public RagdollTransition ragdollTransitionScript;
    public LayerMask groundLayerMask;
    public GameObject shadowObject;
    public Transform parentObject;

    private Vector3 initScale;
    private const float animationTime = 0.5f;
    private float randomZ;
    bool isShadowVisible;
    bool wasShadowVisible;


    private void Start()
    {
        if (parentObject == null)
		{
            parentObject = transform;
		}

		// Z offset of one ten-thousandth of the starting height, so athletes starting at different
		// heights get slightly different offsets.
		randomZ = transform.position.y / 10000;
		initScale = shadowObject.transform.localScale;

        shadowObject.SetActive(false);
        shadowObject.transform.localScale = Vector3.zero;

        isShadowVisible = false;
        wasShadowVisible = isShadowVisible;
    }


    private void LateUpdate()
    {
        // The shadow is hidden when no ground lies within 10000 units below or the ragdoll has
        // been destroyed.
        if (Physics.Raycast(parentObject.position, Vector3.down, out RaycastHit hit, 10000, groundLayerMask) && !ragdollTransitionScript.RagdollIsDestroyed())
        {
            shadowObject.transform.position = hit.point + new Vector3(0, 0, randomZ);

            if (hit.point.y > 0.1f) // Because it flickers too much when very close
			    ShowHideStencilShadow(true);
			else
				ShowHideStencilShadow(false);

		}
        else
		{
            ShowHideStencilShadow(false);
		}
    }

    private void ShowHideStencilShadow(bool doShow)
	{
        isShadowVisible = doShow;

        if (isShadowVisible != wasShadowVisible)
		{
            wasShadowVisible = isShadowVisible;

            StopAllCoroutines();
            StartCoroutine(ShowHideRoutine(doShow));
		}
	}
	
	private IEnumerator ShowHideRoutine(bool doShow)
	{
		// Starting from the current scale lets an interrupted animation reverse without jumping.
		Vector3 startScale = shadowObject.transform.localScale;

        if (doShow)
            shadowObject.SetActive(true);
		    
        float t = 0;
		while (t <= 1)
		{
			// t passes 1 after about animationTime seconds; Lerp clamps t, so the last step lands
			// exactly on the target scale.
			t += Time.deltaTime / animationTime;
			shadowObject.transform.localScale = Vector3.Lerp(startScale, (doShow ? initScale : Vector3.zero), t);
			yield return null;
		}

        // Deactivation waits for the full shrink; if a show interrupts it, StopAllCoroutines means
        // this line never runs.
        if (!doShow)
            shadowObject.SetActive(false);
	}
}
