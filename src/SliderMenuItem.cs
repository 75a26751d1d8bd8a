/*
 * Base for slider entries. Highlight tweens the icon to the highlighted or original scale and
 * pushes it forward on Z. A highlighted item is moved last among its siblings, while an
 * unhighlighted one springs its rotation back to zero. Update then spins a highlighted icon at 50
 * degrees a second, and subclasses hook in through the two virtual methods.
 */
using UnityEngine;

public class SliderMenuItem : MonoBehaviour
{
	public GameObject iconHolder;
	public float highlightedScale = 1.5f;
	public float originalScale = 1f;
	public float highlightedZ = -10f;

	protected bool isHighlighted { get; private set; }

	public void Highlight(bool isHighlight)
	{
		isHighlighted = isHighlight;
		LeanTween.cancel (iconHolder);

		float targetScale = isHighlight ? highlightedScale : originalScale;
		LeanTween.scale (iconHolder, Vector3.one * targetScale, 0.3f).setEaseOutBack ();	
		iconHolder.transform.localPosition = Vector3.forward * (isHighlight? highlightedZ : 0);
		if(isHighlight)
		{
			// Move to front
			transform.SetAsLastSibling();
		}
		else
		{
			LeanTween.rotateLocal (iconHolder, Vector3.zero, 1f).setEaseOutElastic();
		}
		OnHighlighted (isHighlighted);
	}

	protected virtual void OnHighlighted(bool isHighlighted)
	{
		
	}

	protected virtual void OnHighlightedUpdate(bool isHighlighted)
	{
		if(isHighlighted)
		{
			iconHolder.transform.Rotate (Vector3.up * Time.deltaTime * 50f);
		}
	}

	protected void Update()
	{
		OnHighlightedUpdate (isHighlighted);
	}
}
