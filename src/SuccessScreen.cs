/*
 * Plays the end-of-course results sequence. Activate turns the run's result factor into a medal
 * level, stores any medal gain and best-score bonus, and starts the Progress coroutine. Progress
 * animates the loading bar up to a point derived from the result. As the bar passes each medal
 * threshold, it tells that medal to light up. It then shows the best score and the scrap results
 * in turn.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class SuccessScreen : MonoBehaviour {
    private float silverLevel = 0.5f;
    private float goldLevel = 1f;

    public LoadingBar loadingBarScript;
    public Transform successScreenButtons;
    private float result;
    /// <summary>
    /// Never assigned here, so it stays 0 and any non-negative result earns at least bronze.
    /// </summary>
    private float bronzeLevel;

    public GameObject bronzeMedal;
    public GameObject silverMedal;
    public GameObject goldMedal;
    public TextMeshPro goldGoalText;
    public Transform goldCriteriaHolder;

    private bool newBest;
    private string bestScoreText;
    public LeaderboardsDisplay leaderboardsDisplay;

    public void Activate(float resultFactor) {
        gameObject.SetActive(true);
        result = resultFactor;

        int earnedLevel = 0;

        // A result of 1 or more earns gold (3), from 0.5 earns silver (2), and from 0 earns bronze
        // (1). Anything lower earns 0.
        if (result >= goldLevel) {
            earnedLevel = 3;
        }
        else if (result >= silverLevel) {
            earnedLevel = 2;
        }
        else if (result >= bronzeLevel) {
            earnedLevel = 1;
        }

        int oldMedalLevel = Course.LoadMedalForCurrentCourse();
        // Only the gain counts. For example, an old bronze (1) upgraded to gold (3) adds 2 to the
        // medal total under "f".
        int medalLevelDifference = earnedLevel - oldMedalLevel;

        if (medalLevelDifference > 0) { //only give medals if player reached a new level for a particular course first time
            int medals = Saving.data.GetValue<int>("f", 0);
            medals += medalLevelDifference;

            Saving.data.AddValue("f", medals);
            // Saved only when it rises, so a worse run keeps the stored medal.
            Course.SaveMedalForCurrentCourse(earnedLevel);
        }

        newBest = SingletonMonoBehaviour<EventController>.instance.GetNewBest(out bestScoreText);

        if (newBest) {
            // A new best adds a flat 10 to the scrap picked up this run.
            SingletonMonoBehaviour<EventController>.instance.scrapPicked += 10;
        }

        successScreenButtons.gameObject.SetActive(false);
        StartCoroutine(Progress());

        SingletonOverScenes<MusicManager>.instance.Stop();
    }

    public void SetMedalGoals(string gold) {
        goldGoalText.text = gold;
    }

    public void SetMedalGoals(GameObject criteriaPrefab) {
        goldGoalText.gameObject.SetActive(false);
        GameObject newObj = Instantiate(criteriaPrefab, goldCriteriaHolder);
        newObj.transform.localPosition = Vector3.zero;
    }

    private IEnumerator Progress() {
        loadingBarScript.Set(0f);
        // The bar starts tipped back 90 degrees on X and swings upright over two seconds with an
        // elastic ease.
        loadingBarScript.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 180f, 0f));

        LeanTween.rotateLocal(loadingBarScript.gameObject, new Vector3(0f, 180f, 0f), 2f).setEase(LeanTweenType.easeOutElastic);

        yield return new WaitForSeconds(0.2f);

        successScreenButtons.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);
        leaderboardsDisplay.Activate();

        float count = 0f;
        // The bar's 0–1 range is remapped so bronze sits at 0.256 and silver halfway to 1, at
        // 0.628. Gold sits at 1.
        float invBronze = 0.256F;
        float invSilver = Mathf.Lerp(invBronze, 1f, 0.5F);

        // Mathf.Lerp clamps the result to 0–1. A result of 0.5 therefore fills exactly to the
        // silver mark, and only a result of 1 or more reaches gold.
        float target = Mathf.Lerp(invBronze, 1f, result);

        while (count < target) {
            float lastCount = count;
            // The bar fills at one unit per second, so a full fill takes about a second.
            count = Mathf.MoveTowards(count, target, Time.deltaTime);
            loadingBarScript.Set(count);

            SuccessScreenMedalBehavior newMedalScirpt = null;
            // A medal fires only on the frame the bar crosses its mark, so each medal fires at
            // most once per fill.
            if (count >= invBronze && lastCount < invBronze) {
                newMedalScirpt = bronzeMedal.GetComponent<SuccessScreenMedalBehavior>();
            }
            if (count >= invSilver && lastCount < invSilver) {
                newMedalScirpt = silverMedal.GetComponent<SuccessScreenMedalBehavior>();
            }
            if (count >= goldLevel && lastCount < goldLevel) {
                newMedalScirpt = goldMedal.GetComponent<SuccessScreenMedalBehavior>();
            }

            if (newMedalScirpt != null) {
                newMedalScirpt.GetMedal();
            }

            yield return null;
        }

        // The best score appears only after the bar stops, and the wait before the scrap results
        // is longer when it is a new best.
        SingletonMonoBehaviour<EventController>.instance.resultsDisplay.ShowBest(bestScoreText, newBest);
        yield return new WaitForSeconds(newBest ? 1f : 0.6f);

        SingletonMonoBehaviour<EventController>.instance.scrapResults.Activate();
        yield return new WaitForSeconds(0.6f);
    }
}
