/*
 * Shows a "+score" board with a caption and can play the "scoreAnnounce" sound. It then animates
 * the board in, holds it and slides it out before hiding it. Activate cancels any running tweens
 * on the board and the running coroutine first, so a new call restarts the sequence from the
 * beginning.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using ObriLio;

//This script is used when landing big jump 
public class AppearScoreEffect : MonoBehaviour {
	public TextMeshPro scoreNumberText;
	public TextMeshPro scoreNameText;
	public GameObject scoreBoard;

	//These are in seconds
	public float appearTime = 0.670f;
	public float idleTime = 1.33f;
	public float endFadeTime = 0.15f;

	void Start() {
		scoreBoard.SetActive(false);
	}

	public void Activate(int score, string scoreText, float extraIdleTime = 0.0f, bool playSound = true) {
		scoreNumberText.text = "+" + score;
		scoreNameText.text = scoreText;
		scoreBoard.SetActive(true);
		if(playSound) {
			AudioHub.instance.Play("scoreAnnounce", 0.0f);
		}
		LeanTween.cancel(scoreBoard); //Stop all tweening on scoreboard
		StopAllCoroutines();
		StartCoroutine(ScoreRoutine(extraIdleTime));
	}
	IEnumerator ScoreRoutine(float extraIdleTime = 0.0f) {
		// The board starts rotated -90 degrees about Z and 1.5 units along X. Both tween to zero,
		// and the move takes only a fifth of appearTime, so the board arrives early while the
		// elastic rotation keeps settling. With the defaults it waits 0.67 + 1.33 s and then
		// slides out to X 7 over 0.15 s.
		scoreBoard.transform.localRotation = Quaternion.Euler(0.0f, 0.0f , -90.0f);
		scoreBoard.transform.localPosition = new Vector3(1.5f, 0.0f , 0.0f);
		LeanTween.rotateLocal(scoreBoard, Vector3.zero, appearTime).setEase(LeanTweenType.easeOutElastic);
		LeanTween.moveLocal(scoreBoard, Vector3.zero, appearTime / 5.0f).setEase(LeanTweenType.easeInOutQuad);
		yield return new WaitForSeconds(idleTime + extraIdleTime);
		LeanTween.moveLocal(scoreBoard, new Vector3(7.0f, 0.0f , 0.0f), endFadeTime).setEase(LeanTweenType.easeInOutExpo);
		yield return new WaitForSeconds(endFadeTime);
		scoreBoard.SetActive(false);
		yield break;
	}
}
