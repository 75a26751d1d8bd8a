/*
 * Sets up the title screen. Start resets the GameController's decathlon and championship state,
 * loads the save data, and uses it to set the music preference and to queue a sponsorship
 * notification for a fresh save. It then assigns championship ids and animates the menu buttons
 * and the logo in. The button handlers load scenes, start a decathlon, show leaderboards or a
 * rating popup, or erase all progress.
 */
using System;
using UnityEngine;
using NorreTo;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MainMenu : SingletonMonoBehaviour<MainMenu>
{
	public ChampionshipDefinitions championships;

	public EquipmentDataManager equipmentManager;

	public AnimatedButton leaderboardsButton;

	public AnimatedButton [] buttonsToActivate;

	public TitleLogoAnimation animatedTitleLogo;

	[Header("Debug")]
	public GameObject debugUI;

	[NonSerialized] public bool isShowing = true;

	void Start ()
	{
		SingletonOverScenes<GameController>.instance.isDecathlon = false;
		SingletonOverScenes<GameController>.instance.championship = null;

		// The leaderboards button starts hidden and is only activated by a successful social
		// sign-in while the menu is still showing.
		leaderboardsButton.gameObject.SetActive(false);

		// Loading has to come before the reads of "g" and "j" below, or they would see defaults.
		Saving.Load();

		if (Saving.data.GetValue<string>("g", "na") == "na"){
			DailySponsorship.AddNewToNotifications();
		}

		// Music is on unless the value under "j" is something other than its default of 1.
		MusicManager.musicPlayback = Saving.GetValue<int>("j", 1) == 1;

		championships.SetIds();

		foreach (AnimatedButton button in buttonsToActivate){
			button.Activate(0f);
		}
		animatedTitleLogo.Activate();

		SingletonOverScenes<MusicManager>.instance.PlayIntro();
	}


	void OnSocialAuthenticated(bool success)
	{
		if (success && isShowing) {
			leaderboardsButton.Activate(0f);
		} else {
			Debug.Log ("Social authentification failed");
		}
	}

	public void OnButton(int sceneNumber)
	{
		SceneManager.LoadScene(sceneNumber);
	}

	public void OnStartButton()
	{
		SingletonMonoBehaviour<FadeTransition>.instance.FadeOut(()=>{
			SceneManager.LoadScene("map");
		});
	}
		
	public void OnEraseButton ()
	{
		// Medals and equipment statuses are cleared before Saving.Clear and Save run, and the
		// weapon manager reloads from the cleared data with selection reset to 0. The sponsorship
		// notification is queued again, as Start does for a fresh save.
		championships.ClearAllMedals();
		equipmentManager.Load();
		equipmentManager.ClearStatuses();
		Saving.Clear();
		SingletonOverScenes<WeaponManager>.instance.Load();
		SingletonOverScenes<WeaponManager>.instance.currentlySelectedWeapon = 0;
		DailySponsorship.AddNewToNotifications();
		Saving.Save();
	}

	public void OnDecathlonButton()
	{
		SingletonOverScenes<GameController>.instance.StartDecathlon();
	}
		
	public void OnLeaderboardsButton ()
	{
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI ();
		} else {
			Debug.Log ("Not authenticated");
		}
	}

	public void OnRateButton(){
		string title = "\u4f60\u559c\u6b22\u5417?";
		string message = "\u8bf7\u8bc4\u7ea7\u4ee5\u652f\u6301\u672a\u6765\u7684\u66f4\u65b0!";
		string rateButton = "\u8bc4\u4ef7";
		string closeButton = "\u4e0d\u662f\u73b0\u5728";
		string delayButton = "\u7a0d\u540e\u8bc4\u4ef7";
		string link = "market://details?id=com.dalteria.rungunsports";
		// Passes the fixed title, message, three button labels and store link to the Android
		// rating popup.
		AndroidRateUsPopUp.Create(title, message, link, rateButton, closeButton, delayButton);
	}
}
