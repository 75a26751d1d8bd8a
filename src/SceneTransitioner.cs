/*
 * Fades the screen out, may show an interstitial ad, then loads the requested scene by name or
 * build index. The target and the ad choice are kept in fields because the fade completion
 * callback takes no arguments, so a second request overwrites them. OnAdClosed loads the scene
 * whether or not an ad ran or succeeded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitioner : SingletonMonoBehaviour<SceneTransitioner>
{
    public int transitionsBetweenAdsOften = 3;
    public int transitionsBetweenAdsSeldom = 5;
    public int shownAdsBeforeOften = 6;
    int adsShown = 0;

    /// <summary>
    /// Static, so the count carries across scene loads.
    /// </summary>
    static int transitionsSinceLastAd; 

    string toThisScene;
    int toThisSceneIndex;
    bool useSceneName, showAd;

    public void FadeOutToScene(string scene, bool showAd = true)
    {
        useSceneName = true;
        toThisScene = scene;
        this.showAd = showAd;
        FadeTransition.instance.FadeOut (OnFadeComplete);
        TouchControls.instance.CancelAllTouches(true);
    }

    public void FadeOutToScene(int scene, bool showAd = true)
    {
        useSceneName = false;
        toThisSceneIndex = scene;
        this.showAd = showAd;
        FadeTransition.instance.FadeOut (OnFadeComplete);
        TouchControls.instance.CancelAllTouches(true);
    }

    void OnFadeComplete( )
    {
        transitionsSinceLastAd++;
        // A saved value of 2 under the EQUIPMENT_ID + 40 key turns ads off for every transition.
        if (Saving.GetValue<int>(SaveIDs.EQUIPMENT_ID + 40, 0) == 2)
        {
            showAd = false;
        }
        else
        {
            //if the championship is awards the player with 0 medals and only done game refeference normally, don't show the ad
            DontShowAdsInTheseChampionships();
        }
        // Example with the defaults: until more than 6 ads have been shown, an ad needs more than
        // 5 transitions since the last one, so every 6th; afterwards it needs more than 3, so
        // every 4th.
        int adEveryNTransition = adsShown > shownAdsBeforeOften ? transitionsBetweenAdsOften : transitionsBetweenAdsSeldom;
        if (showAd && transitionsSinceLastAd > adEveryNTransition)
        {
            transitionsSinceLastAd = 0;
            ShowAd();
        }
        else
        {
            OnAdClosed(false);
        }
    }

    void DontShowAdsInTheseChampionships()
    {
        if (!showAd)
        {
            return;
        }

        if (GameController.IsInChampionship())
        {
            string champId = GameController.instance.championship.id;
            if (champId == "0.0" && GameController.instance.championship.medalValue <= 0)
            {
                showAd = false;
            }
        }

    }

    void ShowAd()
    {
        ShowHeyZap.ShowInterstitial(OnAdClosed);
        adsShown++;
    }

    void OnAdClosed(bool success)
    {
        if (useSceneName)
        {
            SceneManager.LoadScene(toThisScene);
        }else
        {
            SceneManager.LoadScene(toThisSceneIndex);
        }
    }
}
