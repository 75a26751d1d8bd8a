using UnityEngine;
using TMPro;
using NorreTo;

/// <summary>
/// Pop-up message box that hides after 3 seconds, on a tap, or when its button is pressed.
/// </summary>
public class MessageBox : SingletonMonoBehaviour<MessageBox>
{
	public TextMeshPro messageText;
	public GameObject box;

	public NorreTo.Button button;

	Vector3 initialPos;
	bool isHiding;

	protected override void OnAwake ()
	{
		base.OnAwake ();	

		initialPos = box.transform.localPosition;
	}

	void Start ()
	{
		box.SetActive (false);

		button.OnButton += OnPressed;
	}

	void OnPressed (bool down, Button sender)
	{
		if (down) {
			Hide ();
		}
	}

	void Update()
	{
		// A new press closes the box. Messages are shown from finger-up handlers, a frame after the
		// press, so the tap that opens one does not close it.
		if (!isHiding && Input.GetMouseButtonDown(0)) {
			Hide();
		}
	}

	public void Hide()
	{
		// Ignores repeat calls so the shrink tween does not restart.
		if (isHiding) {
			return;
		}

		isHiding = true;
		LeanTween.cancel(box);
		LeanTween.scale(box, Vector3.zero, 0.24f).setEaseInCirc().setOnComplete(()=>{
			box.SetActive (false);
		});
	}

	public void ShowMessage(string message)
	{
		ShowMessage (message, Vector3.zero);
	}

	public void ShowMessage(string message, Vector3 offset)
	{
		messageText.text = message;
		box.SetActive (true);
		isHiding = false;

		box.transform.localScale = Vector3.zero;
		box.transform.localPosition = initialPos + offset;

		// Cancels the pending hide timer from an earlier message so it does not close this new one
		// early.
		LeanTween.cancel(box);
		LeanTween.scale(box, Vector3.one, 0.3f).setEaseOutBack();

		float showTime = 3f;
		LeanTween.value (box, 0f, 1f, showTime).setOnComplete(Hide);
	}
}
