/*
 * One entry in the weapon selection slider. Init loads the equipment's prefab from Resources under
 * Equipment, places it in the weapon art group, and keeps its renderer's material so
 * SetLoadedVisual can swap between it and the locked material. An item built from WeaponData
 * counts as a gun; guns show locked, loaded or needs-reload states through notifications and a
 * tilt. Consumables instead show how many are owned, read from save data. Every frame the art
 * wobbles on sine offsets, and unhighlighted items also turn with their horizontal screen
 * position. Selected detaches the item, spins and shrinks it, then deactivates it.
 */
using UnityEngine;
using System;

public class WeaponSelectItem : SliderMenuItem
{
	[NonSerialized]
	public WeaponData blueprint;

	public ButtonNotification lockedNotification;
	public ButtonNotification reloadNotification;

	public TMPro.TextMeshPro consumableCounter;
	public Material lockedWeaponMaterail;
	Material stdWeaponMaterail;

	public Transform weaponArtGroup;
	public EquipmentData equipmentData {get;private set;}
	Renderer weaponRenderer;

	Camera guiCamera;

	GameObject loadedResourceObject;

	public void Init(EquipmentData equipData, Camera cam)
	{
		this.equipmentData = equipData;

		string resource = this.equipmentData.resource;

		Transform weaponRes = Resources.Load<Transform>("Equipment/"+resource);
		// The prefab is instantiated under iconHolder, then reparented to weaponArtGroup with its
		// position reset to the group's origin.
		Transform weaponTransform = (Transform)Instantiate(weaponRes, iconHolder.transform);
		weaponTransform.transform.parent = weaponArtGroup;
		weaponTransform.localPosition = Vector3.zero;

		loadedResourceObject = weaponTransform.gameObject;

		weaponRenderer = weaponTransform.GetComponent<Renderer> ();
		if(weaponRenderer == null)
		{
			weaponRenderer = weaponTransform.GetComponentInChildren<Renderer>();
		}
		// Reading .material gives this renderer its own material instance, which is kept as the
		// normal look to restore later.
		stdWeaponMaterail = weaponRenderer.material;

		guiCamera = cam;
		SetLoadedVisual(false);
	}

	public void Init(WeaponData blueprint, Camera cam)
	{
		this.blueprint = blueprint;
		EquipmentData equipData = WeaponSelector.instance.equipmentManager.GetItemFromCategory(blueprint.equipmentSaveId, EquipmentData.Category.Gun);
        
		// Non-IAP guns are always unlocked, and IAP guns only when their saved status is not
		// LOCKED. This must be set before Init, because Init calls SetLoadedVisual, which reads
		// isUnlocked.
		blueprint.isUnlocked = !blueprint.isIAP || equipData.activeStatus != EquipmentData.LOCKED;


		Init (equipData, cam);
	}

	public string GetName()
	{
		return this.equipmentData.name;
	}

	public void SetLoadedVisual(bool animateNotification = true)
	{
		consumableCounter.gameObject.SetActive(false);

		if(!IsGun())
		{
			reloadNotification.SetState (false, false);

			bool isConsumable = this.equipmentData.purchaseType == EquipmentData.PurchaseType.Consumable;
			if(isConsumable)
			{
				// The count is stored under "u" plus the save id, defaulting to 0. With none
				// owned, the lock shows, the locked material is used and the counter stays hidden.
				int count = Saving.GetValue<int> ("u" + this.equipmentData.saveId, 0);
				lockedNotification.SetState (count <= 0, false);
				weaponRenderer.material = count > 0 ? stdWeaponMaterail : lockedWeaponMaterail;
				consumableCounter.gameObject.SetActive(count > 0);
				consumableCounter.text = "x " + count.ToString();

			}
		}
		else if(!blueprint.isUnlocked)
		{
			lockedNotification.SetState (true, false);
			reloadNotification.SetState (false, false);
			TiltWeaponToOn (true);
			weaponRenderer.material = lockedWeaponMaterail;
		}
		else if(blueprint.isLoaded)
		{
			weaponRenderer.material = stdWeaponMaterail;
			lockedNotification.SetState (false, animateNotification);
			reloadNotification.SetState (false, animateNotification);
			TiltWeaponToOn (true);
		}
		else // Not loaded
		{
			weaponRenderer.material = stdWeaponMaterail;
			lockedNotification.SetState (false, animateNotification);
			reloadNotification.SetState (true, animateNotification);
			TiltWeaponToOn (false);
		}

	}

	void TiltWeaponToOn(bool toOn)
	{
		LeanTween.cancel (loadedResourceObject);
		var euler = loadedResourceObject.transform.localEulerAngles;
		if (toOn) {
			euler.z = 0;
		} else {
			euler.z = 45;
		}
		
		LeanTween.rotateLocal (loadedResourceObject, euler, 2f).setEase (LeanTweenType.easeOutElastic);
	}
	
	public void OnPressed()
	{
		WeaponSelector.instance.PressItem(this);
	}

	protected override void OnHighlighted (bool isHighlighted)
	{
		
	}

	protected override void OnHighlightedUpdate (bool isHighlighted)
	{
		float speedMultiplier = 2f;
		// All three offsets share one phase, advancing 2 radians a second with small shifts, so
		// the wobble repeats about every 3.14 seconds.
		float zOffset = 2f * Mathf.Sin(Time.time * speedMultiplier);
		float xOffset = 10f * Mathf.Sin(Time.time * speedMultiplier - 0.5f);
		float yOffset = 0.3f * Mathf.Sin(Time.time * speedMultiplier + 0.5f);

		if(isHighlighted)
		{
			weaponArtGroup.transform.localRotation = Quaternion.Euler(0, 0, zOffset) * Quaternion.Euler(xOffset, 0, 0) * Quaternion.Euler(-20, 0, 0) * Quaternion.Euler(0, 20, 0);
			weaponArtGroup.transform.localPosition = new Vector3(0, yOffset, 0);
		}
		else
		{
			float yPitch = 0;
			if(guiCamera != null)
			{
				// Viewport x maps to a yaw: the left edge (0) gives +90, the centre gives 0, and
				// the right edge (1) gives -90.
				yPitch = 90f * ((guiCamera.WorldToViewportPoint(iconHolder.transform.position).x - 0.5f) * 2f);
				yPitch *= -1f;
			}

			weaponArtGroup.transform.localRotation = Quaternion.Euler(0, 0, zOffset / 2f) * Quaternion.Euler(xOffset / 2f, 0, 0) * Quaternion.Euler(0, yPitch, 0);
		}
	}

	public bool IsGun()
	{
		return blueprint != null;
	}
	
	public void Selected()
	{
		transform.parent = WeaponSelector.instance.transform.parent;
		transform.localPosition = Vector3.zero;
		
		// The collider is disabled so the item can't be pressed again while it spins 800 degrees
		// and shrinks to nothing over 0.4 s.
		GetComponent<Collider>().enabled = false;
		LeanTween.rotateY(iconHolder, 800, 0.4f);
		LeanTween.scale(iconHolder, Vector3.zero, 0.4f).setEaseInBack().setOvershoot(3).setOnComplete(() => {
			
			gameObject.SetActive(false);
		});
	}
}
