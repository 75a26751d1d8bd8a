/*
 * Hooks into the sibling Hitable. Unless isAutoDestroyedByHitable is set, Hitable leaves the
 * object alive. When Hitable reports destruction, this shrinks scaleDownObject over half a second
 * and then destroys the object itself.
 */
using UnityEngine;
using System.Collections;

public class ReactOnHitable : MonoBehaviour
{
	public bool isAutoDestroyedByHitable;
	public GameObject scaleDownObject;

	protected virtual void Start()
	{
		Hitable hitable = GetComponent<Hitable>();
		hitable.dontAutoDestroy = !this.isAutoDestroyedByHitable;
		hitable.OnDestroyed += OnDestroyedFromHitable;
	}

	protected virtual void OnDestroyedFromHitable()
	{
		StartCoroutine(DestroyRoutine());
	}

	private IEnumerator DestroyRoutine()
	{
		float duration = 0.5f;

		if (scaleDownObject != null)
		{
			LeanTween.scale(scaleDownObject, Vector3.zero, duration).setEase(LeanTweenType.easeInExpo);
		}

		yield return new WaitForSeconds(duration);

		Destroy(gameObject);
	}
}
