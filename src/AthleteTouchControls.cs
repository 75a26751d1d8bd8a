/*
 * Links a touch button to the first Athlete found in the scene: a press sets gunButtHeld and, if
 * controls are unlocked, buttonsOccupied; a release clears gunButtHeld only.
 */
using UnityEngine;
using NorreTo;

public class AthleteTouchControls : MonoBehaviour
{
    private Athlete athlete;


    public Button button;


    private void Start()
    {
        athlete = FindObjectOfType<Athlete>();

        if (button)
            button.OnButton += Button_OnButton;
    }


    private void Button_OnButton(bool down, Button sender)
	{
        if (down)
            OnGunButtDown();
        else
            OnGunButtUp();
	}
	
	
	public void OnGunButtDown()
    {
        athlete.gunButtHeld = true;
        
		// buttonsOccupied is never cleared here, so releasing the button leaves it set.
		if (!athlete.controlsLocked)
	        athlete.buttonsOccupied = true;
     }


    public void OnGunButtUp()
    {
        athlete.gunButtHeld = false;
    }
}
