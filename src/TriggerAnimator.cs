/*
 * Sets triggers on the Animator found on the same object at Awake, ignoring a repeat of the
 * current trigger unless bypass resets it and sets it again.
 */
using UnityEngine;

public class TriggerAnimator : MonoBehaviour
{
	public Animator animator { get; private set; }
	public string currentTrigger { get; private set; }

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void Trigger(string trigger, bool bypass = false)
	{
		if (currentTrigger == trigger)
		{
			if (!bypass)
			{
				return;
			}
			
			animator.ResetTrigger(trigger);
			
		}
		
		currentTrigger = trigger;

		animator.SetTrigger(currentTrigger);
	}
}
