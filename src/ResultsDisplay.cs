/*
 * Show fills the result and status texts, pops the result group in, and after screenDelay
 * real-time seconds asks EventController for the success or fail screen. Round scores pop into
 * their own group after a delay and are hidden whenever a final result is shown. Each pop-in
 * scales its group from zero with an ease-out-back tween that ignores time scale.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Shows the final result, then opens the success or fail screen; also shows round scores and the best result.
/// </summary>
public class ResultsDisplay : MonoBehaviour
{
    public GameObject resultGroup;
    public TextMeshPro resultText;
    public TextMeshPro statusText;
    public GameObject roundScoreGroup;
    public TextMeshPro roundScoreText;
    public TextMeshPro roundLabelText;
    public TextMeshPro bestText;
    public GameObject newBestSign;
    public float screenDelay = 1.5f;

    void Awake()
    {
        resultGroup.SetActive(false);
        bestText.gameObject.SetActive(false);
        newBestSign.SetActive(false);
        HideRoundScore();
    }

    public void Show(string results, bool success, bool isDailyChampionship)
    {
        HideRoundScore();
        resultText.text = results;
        // A daily championship changes only the success wording, and a failure reads the same in
        // both modes.
        statusText.text = success ? (isDailyChampionship ? "CHALLENGE CLEARED" : "QUALIFIED") : "NOT QUALIFIED";
        PopIn(resultGroup, 0f);
        StartCoroutine(OpenScreenRoutine(success));
    }

    IEnumerator OpenScreenRoutine(bool success)
    {
        // Real time, so slow motion at the finish does not stretch the wait.
        yield return new WaitForSecondsRealtime(screenDelay);
        if (success)
        {
            SingletonMonoBehaviour<EventController>.instance.ShowSuccess();
        }
        else
        {
            SingletonMonoBehaviour<EventController>.instance.ShowFail(true);
        }
    }

    public void ShowRoundScore(string score, string label, float delay)
    {
        roundScoreText.text = score;
        roundLabelText.text = label;
        PopIn(roundScoreGroup, delay);
    }

    public void HideRoundScore()
    {
        // The cancel stops a pending delayed pop-in tween from still scaling the group after it is
        // hidden.
        LeanTween.cancel(roundScoreGroup);
        roundScoreGroup.SetActive(false);
    }

    public void UpdateDisplayedResult(string result)
    {
        // Both texts get the value, so the round score and the final result stay the same.
        roundScoreText.text = result;
        resultText.text = result;
    }

    public void ShowBest(string bestText, bool isNewBest)
    {
        this.bestText.text = bestText;
        this.bestText.gameObject.SetActive(true);
        newBestSign.SetActive(isNewBest);
    }

    void PopIn(GameObject group, float delay)
    {
        group.SetActive(true);
        group.transform.localScale = Vector3.zero;
        // An earlier pop-in on this group is dropped, so two scale tweens never fight over it.
        LeanTween.cancel(group);
        LeanTween.scale(group, Vector3.one, 0.5f).setDelay(delay).setEaseOutBack().setIgnoreTimeScale(true);
    }
}
