/*
 * Snapping horizontal list built on a draggable bar. Items are laid out spacing apart, and each
 * frame the bar's position is turned into the nearest index. Once the bar is released and slows
 * below a threshold, or an item is clicked, it eases toward a target index. Index changes play a
 * panned switch sound and fire ItemHighlightOnAndOff with the new and previous indices.
 */
using NorreTo;
using UnityEngine;
using System;
using System.Collections.Generic;

public class SliderMenu : NorreTo.DraggableBar {

    public float spacing = 0.0f;

    private int length = 0;
    private List<Transform> items = new List<Transform>();

    private int currentIndex = 0;
    private int targetIndex = 0;
    
    public float minVelocityBeforeCorrecting = 100f;

    private bool isAutoCorrecting = false;
    public float autoCorrectingSpeed = 10;
	private float currentAutoCorrectSpeed = 10; 

	public Action<int, int> ItemHighlightOnAndOff; // int = index of new highlighted item, second int = last highlighted item

	public Action OnFingerUp;
    
    public void AddToList(Transform item)
    {
        item.parent = this.transform;
        item.transform.localPosition = new Vector3(spacing * (float)length, 0, 0);
        // min is the drag limit that brings the last item to the origin; with spacing 10, the
        // third item (length 2) sits at x = 20, so the bar can go to -20.
        min = -length * spacing;
        length++;
        items.Add(item);
    }
    
    protected override void Update()
    {
        base.Update();
        
        int lastIndex = currentIndex;
        
        var pos = -transform.localPosition.x;
        // Adding half a spacing rounds to the nearest item: with spacing 10 and the bar at x =
        // -14, pos is 19 and the index is 1.
        pos += spacing * 0.5f;
        lastIndex = currentIndex;
        currentIndex = Mathf.Clamp((int)(pos / spacing), 0, length - 1);

		// Waiting one second after level load keeps the switch sound quiet while the list first
		// settles.
		if(lastIndex != currentIndex && !isAutoCorrecting && Time.timeSinceLevelLoad > 1)
		{
			SingletonOverScenes<AudioManager>.instance.Play(AudioHub.instance.GetSoundEffect("itemSwitch"),0f,1f, Mathf.Lerp(-0.3f,0.3f, (float)currentIndex / (float)items.Count));
		}

        if(!isBeingDragged)
        {
            if(Mathf.Abs(velocity.x) < minVelocityBeforeCorrecting && !isAutoCorrecting)
            {
                AutoCorrect(currentIndex, this.autoCorrectingSpeed);
			}
                
            if(isAutoCorrecting)
            {
				float targetX = -targetIndex * spacing;
                Vector2 pos2 = transform.localPosition;
                // Lerping by deltaTime times the speed closes a fixed share of the remaining gap
                // each frame, giving an ease-out. Velocity is cleared on every snapping frame.
                pos2.x = Mathf.Lerp(pos2.x, targetX, Time.deltaTime * this.currentAutoCorrectSpeed);
                transform.localPosition = pos2;
                velocity = Vector2.zero;
            }
        }
        else 
        {
            isAutoCorrecting = false;
        }

		if(currentIndex != lastIndex && ItemHighlightOnAndOff != null)
		{
			ItemHighlightOnAndOff(currentIndex, lastIndex);
		}
    }

	public void ClickedOnItem(Transform itemTransform, float customAutoCorrectSpeed)
	{
		AutoCorrect (items.IndexOf (itemTransform), customAutoCorrectSpeed);
	}

	public void ClickedOnItem(Transform itemTransform)
	{
		ClickedOnItem (itemTransform, this.autoCorrectingSpeed);
	}
	
    private void AutoCorrect(int target, float speed)
    {
        isAutoCorrecting = true;
        targetIndex = target;
		currentAutoCorrectSpeed = speed;
    }

	public bool IsBeingDragged()
	{
		return isBeingDragged;
	}

	public override void FingerUp ()
	{
		base.FingerUp ();

		if(OnFingerUp != null)
		{
			OnFingerUp();
		}
	}
}
