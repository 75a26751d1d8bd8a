/*
 * Runs the gift-box screen, where the balance stored under "b" and shown in scrapCounter is spent,
 * GIFT_COST at a time, on a random equipment item. Activate slides the scene in and starts idle
 * poke animations. A press on the box stops them. BuyButton deducts the cost and calls GetGift,
 * which picks and grants the item and then starts PresentRoutine to animate the reveal.
 * Afterwards, either a pay-again, an ad-for-another or an ok button appears. QuickReset clears the
 * previous reveal before each new gift, and CloseButton slides the scene out and deactivates it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using NorreTo;
using System.Collections;
using System.Collections.Generic;

public class GiftView : MonoBehaviour {

	public const int GIFT_COST = 100;

	/// <summary>
	/// Invoked with the chosen item after it has been granted and saved, before the reveal
	/// animation starts.
	/// </summary>
	public Action<EquipmentData> OnBoughtGift;

	public TextMeshPro priceText;
	public TextMeshPro nameTag;

	public Transform nameTagHolder;
	public Vector3 nameTagHolderPosition;
	public Transform giftShadow;
	public float giftShadowSize = 1.8f;

	public ParticleSystem openSparksPS;
	public ParticleSystem openSmokePS;
	public ParticleSystem confettiPS;

	public ViewportRelativePosition upperLeftPosition;
	public ViewportRelativePosition upperRightPosition;

	public AnimatedButton exitButton;
	public AnimatedButton giftButton;

	public Transform equipmentHolder;
	public Transform equipmentAnimator;

	public GameObject backCollider;

	public EquipmentDataManager equipmentManager;
	private Transform currentItem;

	public Animation giftBoxAnimation;

	public Renderer lidRenderer;
	public Color lidDarkColor;

	public TextMeshPro scrapCounter;

	public GameObject duplicateSign;

	public AnimatedButton duplicateAgainButton;

	public AnimatedButton payAgainButton;

	public AnimatedButton okButton;

	public GameObject sceneHolder;

	public SoundEffect startOpenSound;
	public SoundEffect openSound;
	public SoundEffect duplicateSound;

	/// <summary>
	/// Cleared while the box is held down so PokeRoutine skips its animations; the routine itself
	/// keeps running.
	/// </summary>
	private bool allowPokeAnimation = true;

	float submitButtonReadyTime;

	void Start () {
		priceText.text = GIFT_COST.ToString ();
	}

	/// <summary>
	/// Handlers are added on enable and removed on disable, so re-enabling the view never stacks
	/// duplicate subscriptions.
	/// </summary>
	void OnEnable() {
		giftButton.GetComponent<Button>().OnButton += HandleButtonDelegate;
		giftButton.GetComponent<Button>().OnButtonCancel += HandleButtonCanncel;
	}

	void OnDisable() {
		giftButton.GetComponent<Button>().OnButton -= HandleButtonDelegate;
		giftButton.GetComponent<Button>().OnButtonCancel -= HandleButtonCanncel;
	}

	void HandleButtonDelegate (bool down, Button sender)
	{

		if (down) {
			giftBoxAnimation.Play("PressDown");
			// Stopping all coroutines here ends the running PokeRoutine; HandleButtonCanncel
			// starts a fresh one if the press is cancelled.
			StopAllCoroutines();
			allowPokeAnimation = false;
		}
	}

	void HandleButtonCanncel ()
	{
		allowPokeAnimation = true;
		giftBoxAnimation.Play("CancelPressed");
		StartCoroutine (PokeRoutine());
	}
		
	public void Activate(GameObject giftObject = null, Camera cam = null)
	{
		gameObject.SetActive(true);

		QuickReset();
		giftButton.gameObject.SetActive(true);
		giftButton.Activate(0f);
		exitButton.Activate(0f);
		// The balance is read again on every activation, so the counter reflects spending made
		// elsewhere.
		scrapCounter.text = Saving.GetValue<int>("b", 0).ToString();

		transform.localPosition = Vector3.zero;
		// The scene starts 33 units below and eases up to 0 over 0.4 s; CloseButton runs the
		// reverse move.
		sceneHolder.transform.localPosition = Vector3.up * -33f;
		LeanTween.cancel(sceneHolder);
		LeanTween.moveLocalY(sceneHolder, 0f, 0.4f).setEaseOutQuad();

		upperLeftPosition.SetCamera(cam);
		upperRightPosition.SetCamera(cam);

		backCollider.SetActive(true);

		// QuickReset above already destroys the item immediately, and a destroyed Unity object
		// tests false, so this only matters when an item survived some other way.
		if (currentItem){
			Destroy(currentItem.gameObject);
		}
		giftBoxAnimation.Play("Enter");

		lidRenderer.material.color = Color.white;

		allowPokeAnimation = true;
		StopAllCoroutines();
		StartCoroutine(PokeRoutine());
	}

	public void CloseButton(){
		backCollider.SetActive(false);

		LeanTween.cancel(sceneHolder);
		// Deactivation waits for the slide-out to finish, so the view stays visible while it
		// moves.
		LeanTween.moveLocalY(sceneHolder, -33f, 0.4f).setEaseInSine().setOnComplete(()=>{
			gameObject.SetActive(false);
		});
	}

	public void BuyButton()
	{
		submitButtonReadyTime = -1f;

		// The gift collider stays disabled until QuickReset re-enables it, so the box cannot be
		// bought twice during one reveal.
		giftButton.GetComponent<Collider>().enabled = false;

		int amount = Saving.GetValue<int>("b", 0);	

		if (amount < GIFT_COST)
			throw new UnityException("Too few scraps. You shouldn't be here!");

		amount -= GIFT_COST;
		// The new balance is written here but persisted by the Saving.Save call inside GetGift.
		Saving.data.AddValue("b", amount);
		scrapCounter.text = amount.ToString();
		scrapCounter.transform.localScale = Vector3.one * 0.5f;
		LeanTween.scale(scrapCounter.gameObject, Vector3.one, 0.8f).setEaseOutElastic ();		

		GetGift ();
	}

	void GetGift(){
		var equipments = equipmentManager.loadedEquipments;
		var notEquippedEquipments = new List<EquipmentData> ();
		var equippedEquipments = new List<EquipmentData> ();

		int blues = Saving.GetValue<int> ("l", 0);

		foreach (var equipment in equipments) {

			// The item with saveId 41 joins the not-yet-owned pool whenever NoGunKitsUsed holds,
			// before the canBeGift and gun checks, so it can be drawn even if it is already owned
			// or is not giftable.
			if (equipment.saveId == 41 && WeaponLevelUpModule.NoGunKitsUsed ()) {
				notEquippedEquipments.Add (equipment);
				continue;
			}

			if (!equipment.canBeGift) {
				continue;
			}

			// Guns are left out of both pools once the value under "l" is above zero.
			if (equipment.category == EquipmentData.Category.Gun && blues > 0) {
				continue;
			}

			if (equipment.activeStatus == 0) {
				notEquippedEquipments.Add (equipment);
			} else {
				equippedEquipments.Add (equipment);
			}
		}

		int repeats = equippedEquipments.Count;
		int total = repeats + notEquippedEquipments.Count;

		bool randomizeReal = false;

		// With fewer than 3 owned candidates the gift always comes from the unowned pool and the
		// streak under "m" is neither read nor updated.
		randomizeReal = repeats < 3;

		EquipmentData result = null;
		if (randomizeReal) {
			result = notEquippedEquipments [UnityEngine.Random.Range (0, notEquippedEquipments.Count)];
		} else {
			// The repeat ratio allows a longer streak of repeats as more candidates are owned. For
			// example, with 4 owned out of 10 the ratio is 0.4: a streak of 2 forces an unowned
			// item, and a streak of 1 gives a repeat and raises the streak to 2. A ratio of 0.8 or
			// above always repeats.
			float ratioRepeat = (float)repeats / (float)total;
			
			int repeatInARow = Saving.GetValue<int> ("m", 0);
			
			// If we will allow to give a repeat, check how many times it was in a
			// row
			bool isRepeat = true;
			if (ratioRepeat < 0.33f && repeatInARow >= 1) {
				isRepeat = false;
			} else if (ratioRepeat < 0.5f && repeatInARow >= 2) {
				isRepeat = false;
			} else if (ratioRepeat < 0.8f && repeatInARow >= 4) {
				isRepeat = false;
			}
			if (isRepeat) {
				repeatInARow++;
				result = equippedEquipments [UnityEngine.Random.Range (0, equippedEquipments.Count)];;
			} else {
				repeatInARow = 0;
				result = notEquippedEquipments [UnityEngine.Random.Range (0, notEquippedEquipments.Count)];
			}
		
			Saving.data.AddValue ("m", repeatInARow);
			Saving.Save ();
		}		

		// Consumables never count as repeats. Each gift of one adds one to the stored count under
		// "u" plus its saveId.
		bool repeated = result.activeStatus != 0;
		var isConsumable = result.purchaseType == EquipmentData.PurchaseType.Consumable;
		if (isConsumable) {
			repeated = false;
		}

		if (!repeated) {
			if (isConsumable) {
				// increment amount
				int amount = Saving.GetValue<int> ("u" + result.saveId, 0);
				amount++;
				Saving.data.AddValue ("u" + result.saveId, amount);

				if (SingletonMonoBehaviour<EquipmentView>.instance) {
					SingletonMonoBehaviour<EquipmentView>.instance.UpdateConsumable(result.saveId);
				}

			} else {
				equipmentManager.EquipThisCategorizedObject (result, true);
			}
			// Both values are written only for items that are new or consumable, never for
			// repeats.
			Saving.data.AddValue ("p", 1);
			Saving.data.AddValue ("q", result.saveId);
		}

		IAPBuyModule.WeaponBuySettings (result);

		Saving.Save();

		nameTag.text = result.name;

		var resource = Resources.Load<Transform> ("Equipment/" + result.resource);
		// The prefab is loaded from Resources by the item's resource name and placed at the
		// holder's origin on the UI layer.
		currentItem = Instantiate (resource, equipmentHolder) as Transform;
		currentItem.localPosition = Vector3.zero;
		currentItem.gameObject.layer = LayerMask.NameToLayer ("UI");
		var outfitAppearance = currentItem.GetComponent<AthleteOutfitAppearance> ();
		if (outfitAppearance != null) {
			outfitAppearance.LoadOutfit (result.resource);
		}

		if (OnBoughtGift != null) {
			OnBoughtGift (result);
		}

		if (SingletonMonoBehaviour<EquipmentView>.instance) {
			SingletonMonoBehaviour<EquipmentView>.instance.UpdateNewIndication();
		}

		// The repeat flag decides the reveal sound and whether the duplicate sign and its
		// follow-up buttons appear.
		StartCoroutine (PresentRoutine (repeated));
	}
		
	IEnumerator PokeRoutine(){
		// Waits for the full Enter clip before poking, so the first poke does not cut the entry
		// animation.
		yield return new WaitForSeconds (giftBoxAnimation["Enter"].length);
		int animationNumber = 1;
		// Alternates between Poke1 and Poke2 (the first played is Poke2), with a random pause of 1
		// to 2 s between attempts.
		while (true) {
			if (allowPokeAnimation) {
				if (animationNumber == 1) {
					animationNumber = 2;
				} else {
					animationNumber = 1;
				}

				var animationName = "Poke" + animationNumber.ToString();
				giftBoxAnimation.Play (animationName);
			}

			float randomDelay = UnityEngine.Random.Range (1f, 2f);
			yield return new WaitForSeconds (randomDelay);
		}
	}

	IEnumerator PresentRoutine(bool duplicate){
		equipmentAnimator.gameObject.SetActive(false);
		float tweenLength = 0.2f;

		// The closed box flattens on Y over 0.2 s before the Open clip plays and the button object
		// is hidden.
		LeanTween.scale (giftButton.gameObject, new Vector3 (1f, 0f, 1f), tweenLength).setEaseInExpo ();

		SingletonOverScenes<AudioManager>.instance.Play(startOpenSound, 0, 1f, 0f);

		yield return new WaitForSeconds (tweenLength);

		giftBoxAnimation.Play ("Open");
		StartCoroutine (ColorLerpRoutine());

		giftButton.gameObject.SetActive (false);

		yield return new WaitForSeconds (0.07f);

		equipmentAnimator.gameObject.SetActive(true);
		float lerpTime = 2f;
		equipmentAnimator.localScale = Vector3.one * 0.1f;
		// The item grows from 0.1 to full scale while rising from a height of 1 to 5 over 2 s with
		// an elastic overshoot; the shadow grows in step with it.
		LeanTween.scale (equipmentAnimator.gameObject, Vector3.one, lerpTime).setEaseOutExpo ();
		equipmentAnimator.localPosition = new Vector3 (0f, 1f, 0f);
		LeanTween.moveLocal (equipmentAnimator.gameObject, new Vector3 (0f, 5f, 0f), lerpTime).setEaseOutElastic ().setOvershoot (2f);

		giftShadow.gameObject.SetActive(true);
		giftShadow.localScale = Vector3.zero;
		LeanTween.scale(giftShadow.gameObject, Vector3.one * giftShadowSize, lerpTime).setEaseOutElastic().setOvershoot(2f);

		openSparksPS.Play();
		openSmokePS.Play();
		confettiPS.Emit(20);
		confettiPS.Play();

		SingletonOverScenes<AudioManager>.instance.Play( duplicate ? duplicateSound : openSound, 0, 1f, 0f);

		yield return new WaitForSeconds (.5f);

		nameTagHolder.gameObject.SetActive(true);
		nameTagHolder.transform.localPosition = nameTagHolderPosition - new Vector3( 0, 1f, 0);
		LeanTween.moveLocal(nameTagHolder.gameObject, nameTagHolderPosition, 2f).setEaseOutElastic().setOvershoot(1f);
		nameTagHolder.transform.localScale = new Vector3 (1f, 0f, 1f);
		LeanTween.scale (nameTagHolder.gameObject, Vector3.one, 1f).setEaseOutExpo ();

		if (duplicate){
			yield return new WaitForSeconds (.8f);

			duplicateSign.SetActive(true);
			duplicateSign.transform.localScale = new Vector3 (1f, 0f, 1f);
			LeanTween.scaleY (duplicateSign, 1f, .3f).setEaseOutBack ().setOvershoot(2f);

			// When no ad is available, duplicate is cleared so the code below falls through to the
			// normal pay-again or ok choice.
			if ( ShouldShowAds() ){
				duplicateAgainButton.Activate ();
			}else{
				duplicate = false;
			}
		}

		if ( !duplicate ){
			// Pay-again appears only if the balance still covers another gift; otherwise only ok
			// appears. Both appear after a one-second delay.
			if (Saving.GetValue<int> ("b", 0) >= GIFT_COST) {
				payAgainButton.GetComponent<Collider>().enabled = true;
				payAgainButton.Activate(1f);
				submitButtonReadyTime = Time.time + 1f;
			} else {
				okButton.Activate(1f);
				submitButtonReadyTime = Time.time + 1f;
			}
		}
	}

	public bool ShouldShowAds(){
		var numberOfViews = Saving.GetValue<int> ("e" + 40, 0);
		// Returns false once the counter stored under "e40" equals 2; otherwise availability
		// depends on whether an incentivized video is ready.
		if (numberOfViews == 2)
			return false;
		return ShowHeyZap.IsIncentivizedAvailable ();
	}

	public void OnDuplicateAgainButton(){
		Analytics.CustomEvent ("giftAdClicked");
		ShowHeyZap.ShowIncentivizedVideo (OnAdFinished);
	}

	public void OnPayAgainButton(){
		payAgainButton.GetComponent<Collider>().enabled = false;
		LeanTween.scale (payAgainButton.gameObject, new Vector3 (1f, 0f, 1f), 0.2f).setEaseInExpo ();
		Debug.Log ("pay again");

		// QuickReset runs before BuyButton so that the old item, effects and buttons are cleared
		// and the gift collider is re-enabled before the next purchase disables it again.
		QuickReset ();
		BuyButton ();
	}

	void QuickReset()
	{
		okButton.gameObject.SetActive(false);
		duplicateSign.SetActive(false);
		duplicateAgainButton.gameObject.SetActive(false);

		payAgainButton.gameObject.SetActive(false);
		giftButton.GetComponent<Collider>().enabled = true;
		if (currentItem) {
			DestroyImmediate(currentItem.gameObject);
		}

		nameTagHolder.gameObject.SetActive(false);

		giftShadow.gameObject.SetActive(false);

		confettiPS.Stop();
		openSparksPS.Stop();
		openSmokePS.Stop();

		confettiPS.Clear();
	}

	/// <summary>
	/// A finished ad grants another gift through GetGift without touching the balance; a failed one
	/// only logs.
	/// </summary>
	void OnAdFinished(bool success){
		if (success) {
			QuickReset();
			GetGift();	
		} else {
			Debug.Log ("Rewarded video did not succeed");
		}
	}

	IEnumerator ColorLerpRoutine(){
		yield return new WaitForSeconds(.2f);
		float t = 0f;
		while( t <= 1f){
			// After a 0.2 s delay, the lid colour moves from white to lidDarkColor over about 0.5
			// s; t runs slightly past 1 on the last frame, and Lerp clamps it.
			t += Time.deltaTime / 0.5f;
			lidRenderer.material.color = Color.Lerp(Color.white, lidDarkColor, t);
			yield return null;
		}
	}

	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape) && gameObject.activeSelf){
			CloseButton();
		}
	}
}
