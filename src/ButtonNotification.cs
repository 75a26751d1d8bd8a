/*
 * Shows or hides a notification badge made of an icon and a background. It does this either at
 * once or with LeanTween scale tweens. When animated, both parts are made active before any tween
 * starts, and they are set to the target active state only in each tween's completion callback, so
 * a hidden badge stays visible until its shrink finishes.
 */
using UnityEngine;

public class ButtonNotification : MonoBehaviour
{
	public Transform iconTransform;
	public Transform bgTransform;

	public void SetState(bool setOn, bool animate  = false)
	{
		if(animate)
			AnimateState(setOn);
		else
		{
			iconTransform.gameObject.SetActive(setOn);
			bgTransform.gameObject.SetActive(setOn);
		}
	}

	void AnimateState(bool setOn)
	{
		var iconDstScale = Vector3.one; 
		var bgDstScale = Vector3.one;

		if(setOn)
		{
			iconTransform.gameObject.SetActive(true);
			bgTransform.gameObject.SetActive(true);
			iconTransform.localScale = Vector3.zero;
			bgTransform.localScale = Vector3.zero;
		}
		else
		{
			// Hiding squashes the icon to zero width and depth while stretching its height to 1.5,
			// and shrinks the background to nothing.
			iconDstScale = new Vector3(0f, 1.5f, 0f);
			bgDstScale =  Vector3.zero;
			iconTransform.localScale = Vector3.one;
			bgTransform.localScale = Vector3.one;
		}	

		var animDuration = 0.5f;
		LeanTween.scale(iconTransform.gameObject, iconDstScale, animDuration)
		.setEase(LeanTweenType.easeOutExpo)
		.setOnComplete(()=>
		{
			iconTransform.gameObject.SetActive(setOn);
		});

		// The background tween lasts 1 s, twice the icon's 0.5 s, so the background keeps moving
		// after the icon has finished.
		LeanTween.scale(bgTransform.gameObject, bgDstScale, animDuration*2f)
		.setEase(LeanTweenType.easeInOutElastic)
		.setOnComplete(()=>
		{
			bgTransform.gameObject.SetActive(setOn);
		});
	}
}
