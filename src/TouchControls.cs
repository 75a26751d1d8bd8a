/*
 * Polls Input.touches each frame and routes each finger to one TouchReceiver. A new touch raycasts
 * through the configured cameras in order, and the receiver found is keyed by finger id. That
 * receiver then gets FingerMoved every frame until the touch ends, when it gets FingerUp and is
 * dropped. Moving touches with no receiver feed GetGeneralDrag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchControls : SingletonMonoBehaviour<TouchControls>
{
	[Tooltip("The layer(s) we want to touch")]
	public LayerMask layerMask;
	
	[Tooltip("If null, main camera will be used. If multiple they will be used in falling order until one hits. Can't be changed during runtime!")]
	public Camera[] touchCamerasSetup;

	public float touchRayLength = 15f;
	
	private List<Camera> touchCameras;
	private int cameraCount;
	public bool touchThroughUI;

	private Dictionary<int, TouchReceiver> _receivers;
	
	private Vector2 _generalDrag;
		
	
	private void Start()
	{
		_receivers = new Dictionary<int, TouchReceiver>();
		
		touchCameras = new List<Camera>();
		if (touchCamerasSetup != null)
		{
			cameraCount = touchCamerasSetup.Length;
			for (int i = 0; i < cameraCount; i++)
			{
				Camera cam = touchCamerasSetup[i];

				if (cam != null)
					touchCameras.Add(cam);
			}
		}

		// Null entries are skipped; if none remain, Camera.main is the only camera.
		if (touchCameras.Count == 0)
		{
			touchCameras.Add(Camera.main);
		}
		
		cameraCount = touchCameras.Count;
	}

	public void FingerDown(Vector2 screenPosition, int fingerId = 0)
	{
		if(!touchThroughUI)
		{
			if (EventSystem.current.IsPointerOverGameObject(fingerId))
				return;
		}

		RaycastHit raycastHit;
		Camera hitCamera = Raycast(screenPosition, out raycastHit);

		if (hitCamera)
		{
			TouchReceiver receiver = raycastHit.collider.GetComponent<TouchReceiver>();

			if (receiver != null)
			{
				receiver = receiver.GetReceiver();
				
				// A receiver already held by another finger gets AnotherFingerDown, and the new
				// finger is not tracked. Otherwise touchCamera is set before FingerDown so drags
				// use the camera that hit, and the immediate FingerMoved records the press start.
				if (!_receivers.ContainsValue(receiver))
				{
					_receivers.Add(fingerId, receiver);

					receiver.touchCamera = hitCamera;
					receiver.FingerDown(screenPosition, raycastHit.point);
					
					receiver.FingerMoved(screenPosition);
				}
				else
				{
					receiver.AnotherFingerDown(screenPosition, raycastHit.point);
				}
			}
		}
	}

	public Camera Raycast(Vector2 screenPosition, out RaycastHit hit)
	{
		for (int i = 0; i < cameraCount; i++)
		{
			Camera cam = touchCameras[i];
			
			Ray ray = cam.ScreenPointToRay(screenPosition);

			// The first camera whose ray hits within touchRayLength on layerMask wins; with no
			// hit, the method returns null and an empty hit.
			if (Physics.Raycast(ray, out hit, touchRayLength, layerMask))
			{
				return cam;
			}
		}

		hit = new RaycastHit();
		
		return null;
	}

	private void Update()
	{
		_generalDrag = Vector2.zero;
		
		foreach (var touch in Input.touches)
		{
			if (_receivers.ContainsKey(touch.fingerId))
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					FingerUpOnReceiver(touch.fingerId);
				}
				else
				{
					// Called in every phase except Ended and Canceled, so stationary fingers also
					// get FingerMoved each frame.
					_receivers[touch.fingerId].FingerMoved(touch.position);
				}
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// With several such touches, the last one in the list sets the value.
				_generalDrag = touch.deltaPosition;
			}
			else if (touch.phase == TouchPhase.Began)
			{
				FingerDown(touch.position, touch.fingerId);
			}
		}
	}

	private void FingerUpOnReceiver(int fingerId)
	{
		_receivers[fingerId].FingerUp();
		_receivers.Remove(fingerId);
	}

	public void RemoveReceiver(TouchReceiver receiver)
	{
		if (_receivers != null)
		{
			foreach (var pair in _receivers)
			{
				if (receiver == pair.Value)
				{
					// Leaves the loop at once, since changing the dictionary invalidates the
					// enumeration; the receiver gets no FingerUp or FingerCancel.
					_receivers.Remove(pair.Key);
					break;
				}
			}
		}
	}

	public void CancelAllTouches(bool andDisable = false)
	{
		if (_receivers != null)
		{
			foreach (var pair in _receivers)
			{
				pair.Value.FingerCancel();
			}
			
			_receivers.Clear();
		}

		if (andDisable)
			enabled = false;
	}

	public Vector2 GetGeneralDrag()
	{
		return _generalDrag;
	}
}
