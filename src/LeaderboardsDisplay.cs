/*
 * Shows leaderboard stats for the current event, but only for an authenticated local user.
 * Activate enables the button and checks the extra condition: a positive saved "a" value and an
 * event scene listed in showExtraDisplayIn. When both hold, it loads the all-time and weekly
 * leaderboards for the event's id. Each load writes its top score and the user's rank into fields.
 * Once both succeed the info holder is shown, and Update cycles through four caption/value pairs
 * every two seconds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SocialPlatforms;

public class LeaderboardsDisplay : MonoBehaviour {

    public GameController.EventName[] showExtraDisplayIn;
    public AnimatedButton animButt;
    string id;

    public GameObject infoHolder;
    public TextMeshPro infoCaption;
    public TextMeshPro infoCounter;

    float infoTimer;
    /// <summary>
    /// Starting at -1 makes the first Update's index differ, so the text is filled on the first
    /// frame.
    /// </summary>
    int currentInfoIndex = -1;
    string worldRecord;
    string myRank;
    string weekRecord;
    string myWeeklyRank;
    /// <summary>
    /// Counts leaderboards that returned usable scores; the holder is shown when this reaches 2.
    /// </summary>
    int leaderboardCount;

    public void Activate() {
        if (!Social.localUser.authenticated)
            return;

        id = SingletonMonoBehaviour<EventController>.instance.eventRules.GetLeaderboardId();
        animButt.Activate(0f);

        bool showExtra = false;
        if (Saving.GetValue<int>("a", 0) > 0) {
            GameController.EventName eventName = SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene;
            foreach (var sceneIndex in showExtraDisplayIn) {
                if (sceneIndex == eventName) {
                    showExtra = true;
                    break;
                }
            }
        }

        if (!showExtra)
            return;        

        //all time leaderboard
        ILeaderboard allTimeBoard = Social.CreateLeaderboard();
        allTimeBoard.id = id;
        // The fields are passed by ref so the shared OnSuccess writes into the all-time pair; the
        // weekly call below targets the weekly pair.
        allTimeBoard.LoadScores(success => OnSuccess(success, allTimeBoard, ref worldRecord, ref myRank));

        //weekly leaderboard
        ILeaderboard weekBoard = Social.CreateLeaderboard();
        weekBoard.id = id;
        weekBoard.timeScope = TimeScope.Week;
        weekBoard.LoadScores(success => OnSuccess(success, weekBoard, ref weekRecord, ref myWeeklyRank));
    }

    void OnSuccess(bool success, ILeaderboard leaderboard, ref string topScore, ref string yourRank) {
        if (success) {
            IScore[] scores = leaderboard.scores;
            IScore localUserScore = leaderboard.localUserScore;
            // A board with no scores or no local user score is ignored and never counts toward the
            // two needed.
            if (scores.Length > 0 && localUserScore != null) {
                topScore = scores[0].formattedValue;
                yourRank = localUserScore.rank.ToString();
                OnSuccessfulGetValues();
            }
        }
    }

    void OnSuccessfulGetValues() {
        leaderboardCount++;
        // Compares for exactly 2, so further successes after Activate runs again neither re-show
        // the holder nor reset infoTimer.
        if (leaderboardCount == 2) {
            infoHolder.SetActive(true);
            infoTimer = 0;
        }
    }

    void Update() {
        if (infoHolder.activeSelf) {

            infoTimer += Time.deltaTime;
            float switchIndexAfter = 2;
            float totalDisplayings = 4;
            // Example: infoTimer 5.3 stays 5.3 within the 8 s cycle, and 5.3 / 2 floors to index
            // 2, the weekly record.
            int index = Mathf.FloorToInt(((infoTimer % (switchIndexAfter * totalDisplayings)) / switchIndexAfter));
            if (index != currentInfoIndex) {
                currentInfoIndex = index;
                if(currentInfoIndex == 0) {
                    infoCaption.text = "World record";
                    infoCounter.text = worldRecord;
                } else if (currentInfoIndex == 1) {
                    infoCaption.text = "Your rank";
                    infoCounter.text = myRank;
                }

                // Indices 2 and 3 sit in a separate chain; the index is always 0 to 3, so exactly
                // one branch sets the text.
                if (currentInfoIndex == 2) {
                    infoCaption.text = "WR this week";
                    infoCounter.text = weekRecord;
                } else if (currentInfoIndex == 3) {
                    infoCaption.text = "Your week rank";
                    infoCounter.text = myWeeklyRank;
                }
            }
        }
    }

    public void OnLeaderboardsButton()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Debug.Log("Not authenticated");
        }
    }
}
