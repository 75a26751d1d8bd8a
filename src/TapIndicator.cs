/*
 * Blinking tap hint: enabling it hides the art for startDelay seconds, then alternates the two tap
 * frames every half second. Disabling stops the loop.
 */
using UnityEngine;
using System.Collections;

public class TapIndicator : MonoBehaviour
{
	public GameObject artContainer;
	public GameObject tapArt1;
	public GameObject tapArt2;

	public float startDelay = 1f;

	private void OnEnable()
	{
		tapArt1.SetActive(false);
		// tapArt2 is always set to the opposite of tapArt1, so exactly one frame shows.
		tapArt2.SetActive(!tapArt1.activeSelf);
		StartCoroutine(TapRoutine());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator TapRoutine()
	{
		artContainer.SetActive(false);
		
		yield return new WaitForSeconds(startDelay);
		
		artContainer.SetActive(true);
		
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			tapArt1.SetActive(!tapArt1.activeSelf);
			tapArt2.SetActive(!tapArt1.activeSelf);
		}
	}
}
