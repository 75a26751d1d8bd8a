/*
 * Replaces a target's child visuals with the art prefab from the trick-shooting rules, using the
 * gold material when the target has scrap. Nothing happens if the object has no ShootingTarget.
 */
using UnityEngine;

public class ShootingTargetInstancer : MonoBehaviour {

    public void Init(bool hasScrap)
    {
        ShootingTarget shootingTarget = GetComponent<ShootingTarget>();
        if(shootingTarget != null)
        {
			TrickShootingRules rules = EventController.instance.eventRules as TrickShootingRules;

			foreach(Transform t in transform)
            {
                // Existing children are hidden, not destroyed.
                t.gameObject.SetActive(false);
            }

			var go = Instantiate(rules.targetArtPrefab, transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;

            if(hasScrap)
            {
                ShootingTargetArt art = go.GetComponent<ShootingTargetArt>();
                art.SetSharedMaterial(rules.goldTargetMaterial);
            }
        }
    }

}
