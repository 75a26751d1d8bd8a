/*
 * Each frame, brings four athletes in line with their PlayerSetting. Off deactivates the athlete.
 * On and Bot keep it active, and its RunnerAI is enabled for Bot and disabled for On. Changes
 * apply only when the state differs, and AIs caches each athlete's RunnerAI in Start.
 */
using UnityEngine;

public class PlayerSelector : MonoBehaviour
{
	public Athlete [] athletes = new Athlete[4];
	public PlayerSetting [] settings = new PlayerSetting[4];




	public enum PlayerSetting
	{
		On,
		Off,
		Bot
	}

	RunnerAI [] AIs;


	void Start ()
	{
		AIs = new RunnerAI[athletes.Length];
		for (int i = 0; i < athletes.Length; i++) {
			AIs[i] = athletes[i].GetComponent<RunnerAI>();
		}
	}
	

	void Update ()
	{
		for (int i = 0; i < 4; i++) {
			if (settings[i] == PlayerSetting.Off) {
				if (athletes[i].gameObject.activeSelf) {
					athletes[i].gameObject.SetActive(false);
				}
			} else {
				if (!athletes[i].gameObject.activeSelf) {
					athletes[i].gameObject.SetActive(true);
				}

				if (settings[i] == PlayerSetting.Bot && !AIs[i].enabled) {
					AIs[i].enabled = true;
				} else if (settings[i] == PlayerSetting.On && AIs[i].enabled) {
					AIs[i].enabled = false;
				}
			}
		}
	}
}
