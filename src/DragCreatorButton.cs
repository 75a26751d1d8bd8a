/*
 * A touch spawns a copy of the Draggable and hands the touch to it.
 */
using UnityEngine;

public class DragCreatorButton : TouchReceiver {

	public Draggable _createThis;
	
	public override TouchReceiver GetReceiver()
	{
		Pressed();
		return Instantiate(_createThis);
	}
				
	protected virtual void Pressed()
	{
	}
}
