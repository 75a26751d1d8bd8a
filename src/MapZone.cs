/*
 * Represents one selectable region of the world map and builds its chain of championship buttons
 * from data held by MapController. Init fills the data, buttons and paths that the other members
 * read. It sets lock and pro state from LevelManager rewards, places one button per championship
 * location on the worldmap plane, links consecutive buttons with ChampionshipPath objects and
 * computes a medal percentage. MapScrolling listens to OnSelected, which is raised on button
 * release for unlocked zones, and calls SetActivated, Appear and Disappear to show or hide the
 * zone's icon group and championships. A championship is locked when the previous one in the array
 * has no medal in the current mode.
 */
using NorreTo;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class MapZone : MonoBehaviour
{
    public Button button;
    public GameObject AppearDisappearGroup;
    public GameObject defaultZoneIcon;
    public ButtonNotification lockNotification;
    public MedalNotification medalNotification;
    public TextMeshPro levelConditionText;
    /// <summary>Got the index from MapController.championshipDefinitions Index on map map has to match THIS ZONE'S index in the array! same goes for level etc</summary>
    [Header("Setup")]
    public int zoneDataIndex = -1;

    /// <summary>Set to the above index in Init.</summary>
    public MapZoneData data { get; private set; }
    /// <summary>1st parent group of championship buttons</summary>
    private Transform championshipHolder;
    /// <summary>
    /// Starts empty, so the loops in SetActivated, SetLockStatuses and the path linking in Init do
    /// nothing for a zone without data.
    /// </summary>
    private ChampionshipButton[] buttons = new ChampionshipButton[0];
    /// <summary>
    /// Holds one path per pair of consecutive buttons; path i joins button i to button i+1.
    /// </summary>
    private ChampionshipPath[] championshipPaths = new ChampionshipPath[0];
    public Renderer[] zoneCountries;
    public Color zoneCountriesColor;
    public GameObject zoneIcon;
    public TextMeshPro medalText;
    /// <summary>
    /// Raised with this zone when its button is released while unlocked; MapScrolling subscribes to
    /// it.
    /// </summary>
    public Action<MapZone> OnSelected;
    /// <summary>If locked</summary>
    public bool isLocked { get; private set; }
    public bool isCleared { get; private set; }
    public GameObject proIndicator;
    public bool proUnlocked { get; private set; }
    public LevelManager.Reward.Type unlockCondition;
    public LevelManager.Reward.Type unlockProCondition;
    /// <summary>
    /// Next free slot in championshipPaths, advanced by CreateChampionshipPath.
    /// </summary>
    private int pathIndex;

    public Vector2 size
    {
        // Reads data, so it works only after Init has loaded a zone data entry.
        get { return data.size; }
    }

    private void HandleButtonDelegate(bool down, NorreTo.Button sender)
    {
        // Acts on release only; a press does nothing.
        if (!down) // on button up
        {
            if (isLocked)
            {
                // A locked zone shows a message ending with the level at which unlockCondition is
                // granted, instead of being selected.
                SingletonMonoBehaviour<MessageBox>.instance.ShowMessage("解锁需要 关卡 ".ToUpper() + SingletonMonoBehaviour<MapController>.instance.levelManager.GetRewardUnlockLevel(unlockCondition));
            }
            else
            {
                if (OnSelected != null)
                {
                    OnSelected(this);
                }
            }
        }
    }

    public void TryUnlock()
    {
        // Only moves toward unlocked: a zone that is already open, or pro that is already set,
        // stays that way.
        if (isLocked)
        {
            // A none condition means the zone never needs unlocking.
            if (unlockCondition == LevelManager.Reward.Type.none || SingletonMonoBehaviour<MapController>.instance.levelManager.IsRewardUnlocked(unlockCondition))
            {
                lockNotification.SetState(false, false);
                isLocked = false;
            }
        }

        if (!proUnlocked)
        {
            if (SingletonMonoBehaviour<MapController>.instance.levelManager.IsRewardUnlocked(unlockProCondition))
            {
                // Shows the pro indicator as soon as pro unlocks; Init instead defers this to the
                // end of its data setup.
                proIndicator.SetActive(true);
                proUnlocked = true;
            }
        }
    }

    public void Init()
    {
        button.OnButton += HandleButtonDelegate;

        // An unlockCondition of none counts as always unlocked.
        if (unlockCondition == LevelManager.Reward.Type.none || SingletonMonoBehaviour<MapController>.instance.levelManager.IsRewardUnlocked(unlockCondition))
        {
            lockNotification.SetState(false, false);
            isLocked = false;
        }
        else
        {
            lockNotification.SetState(true, false);
            isLocked = true;
            // For example, if GetRewardUnlockLevel returns 12, the text reads "Lv. 12".
            levelConditionText.text = "Lv. " + SingletonMonoBehaviour<MapController>.instance.levelManager.GetRewardUnlockLevel(unlockCondition);
        }

        // Pro stays false when unlockProCondition is none.
        if (unlockProCondition != LevelManager.Reward.Type.none)
        {
            if (SingletonMonoBehaviour<MapController>.instance.levelManager.IsRewardUnlocked(unlockProCondition))
            {
                proUnlocked = true;
            }
        }

        medalNotification.SetState(false, false);

        // A configured icon replaces the default one: the default is hidden, and a copy of
        // zoneIcon takes its parent and rotation at the local origin.
        if (zoneIcon != null)
        {
            defaultZoneIcon.SetActive(false);
            GameObject newIcon = Instantiate(zoneIcon, defaultZoneIcon.transform.parent);
            newIcon.transform.localRotation = defaultZoneIcon.transform.localRotation;
            newIcon.transform.localPosition = Vector3.zero;
        }

        // With no data index, buttons stay empty and the zone gets no championships.
        if (zoneDataIndex >= 0)
        {
            // We need to know about the plane as we want the locations to follow the worlmap, 
            // for now we retrieve it like this.
            Transform worldmapPlane = GetComponentInParent<MapScrolling>().worldmapPlane;

            // A new holder under this zone parents every button and path, so the whole set can be
            // shown or hidden together.
            GameObject champHolder = new GameObject("ChampHolder");
            champHolder.transform.SetParent(transform, false);
            championshipHolder = champHolder.transform;

            // The index must point at this zone's entry in Zones.
            data = SingletonMonoBehaviour<MapController>.instance.championshipDefinitions.Zones[zoneDataIndex];
            MapZoneData.ChampionshipLocation[] dataLocs = data.champLocations;
            int champLength = dataLocs.Length;
            ChampionshipButton buttonPrefab = SingletonMonoBehaviour<MapController>.instance.championshipButtonPrefab;
            buttons = new ChampionshipButton[champLength];
            ChampionshipButton previousButton = null;

            // Id of the championship held by GameController, used to report which button the
            // player came from.
            string champIdToLookFor = string.Empty;

            if (SingletonOverScenes<GameController>.instance.championship != null)
            {
                champIdToLookFor = SingletonOverScenes<GameController>.instance.championship.id;
            }

            ChampionshipButton theChampToLookFor = null;

            // Champ location offset.
            Vector3 locationsOffset = data.locationsOffset;

            int medalsEarned = 0;
            int medalsPossible = 0;

            // Becomes false at the first championship that has no normal medal.
            bool everyChampHasBeenPlayed = true;

            // Unlock checks use the pro or the normal medal value according to the current mode.
            bool isPro = SingletonOverScenes<GameController>.instance.proMode;

            for (int i = 0; i < champLength; i++)
            {
                MapZoneData.ChampionshipLocation loc = dataLocs[i];
                // Map coordinates are 2D: zone position plus location plus offset, with y then
                // moved to z and y zeroed. A sum of (1,2,0) becomes the plane-local point (1,0,2)
                // before TransformPoint makes it a world point.
                Vector3 pos = transform.position + (Vector3)loc.position + locationsOffset;
                pos.z = pos.y;
                pos.y = 0;
                pos = worldmapPlane.TransformPoint(pos);

                ChampionshipButton b = Instantiate(buttonPrefab) as ChampionshipButton;
                b.transform.position = pos;
                b.transform.SetParent(championshipHolder);
                // Buttons stand along the plane's up axis.
                b.transform.up = worldmapPlane.up;
                b.championship = loc.championship;
                // Medals are loaded before the sums and unlock checks below read them.
                b.championship.LoadMedals();
                b.Init();
                b.name = loc.championship.id + " " + loc.championship.screenName;

                // Only played championships add to the totals, and pro medals count only where a
                // normal medal exists.
                if (b.championship.medalValue == 0)
                {
                    everyChampHasBeenPlayed = false;
                }
                else
                {
                    medalsEarned += b.championship.medalValue;
                    medalsPossible += b.championship.medalValuePro;
                }

                // need to check previous championship is unlocked to enable this button
                int value = 0;
                if (previousButton)
                {
                    value = isPro ? previousButton.championship.medalValuePro : previousButton.championship.medalValue;
                }
                // A button is locked when the previous one has no medal in the current mode; the
                // first button has no predecessor and skips this test.
                if (previousButton && value == 0)
                {
                    b.isUnlocked = false;
                }
                else if (b.championship == SingletonOverScenes<GameController>.instance.nextChampionshipToBeUnlocked)
                {
                    // The championship that GameController marks as next to unlock stays locked
                    // here and is handed to MapController.UnlockThis.
                    b.isUnlocked = false;
                    SingletonMonoBehaviour<MapController>.instance.UnlockThis(b);
                }
                else
                {
                    b.isUnlocked = true;
                }

                b.SetLockStatus(false, isPro);
                // Creates the path from the previous button, passing the new button's unlock
                // state; nothing is created for the first button.
                CreateChampionshipPath(previousButton, b, b.isUnlocked);
                buttons[i] = b;

                previousButton = b;

                // Reports the button that matches the current championship id to MapController.
                if (champIdToLookFor == b.championship.id)
                {
                    theChampToLookFor = b;
                    SingletonMonoBehaviour<MapController>.instance.CameFromHere(this, theChampToLookFor);
                }
            }

            // just to remove the max - but well weighted value for pro and normal champs
            int maxMedals = champLength * 3;
            // Normal and pro medals share one scale of champLength*3*2. Two championships with
            // normal medals 3 and 2 and pro medals 1 and 0 give 6 of 12, shown as "50%".
            medalsEarned += medalsPossible;
            maxMedals *= 2;

            float medalRatio = (float)medalsEarned / maxMedals;
            // Truncates, so 2 of 3 gives 66%.
            int medalPer = (int)(medalRatio * 100f);
            medalText.text = medalPer.ToString() + "%";
            // The medal badge and percentage appear only when every championship has a normal
            // medal.
            if (everyChampHasBeenPlayed)
            {
                medalNotification.SetState(true, false);

                int medalValue = 1;
                Color medalColor = medalNotification.bronzeColor;
                // Gold needs the combined total to reach maxMedals, silver needs at least half,
                // and anything less is bronze.
                if (medalsEarned == maxMedals)
                {
                    medalValue = 3;
                    medalColor = medalNotification.goldColor;
                }
                else if (medalRatio >= 0.5f)
                {
                    medalValue = 2;
                    medalColor = medalNotification.silverColor;
                }

                medalsEarned = Mathf.Max(medalPer / 25 - 1, 1);

                medalText.color = medalColor;
                medalNotification.SetMedal(medalValue);
                isCleared = true;
            }
            else
            {
                medalText.gameObject.SetActive(false);
            }

            // Applied after all buttons exist; the holder stays hidden until SetActivated shows
            // it.
            proIndicator.SetActive(proUnlocked);
            championshipHolder.gameObject.SetActive(false);

            if (theChampToLookFor != null)
            {
                SingletonMonoBehaviour<MapController>.instance.CameFromHere(this, theChampToLookFor);
            }
        }

        // Links each button after the first to the path leading into it, which is path i-1. With
        // no data, buttons is empty and the loop does nothing.
        for (int i = 1; i < buttons.Length; i++)
        {
            buttons[i].SetChampionshipPath(championshipPaths[i - 1]);
        }
    }

    private void CreateChampionshipPath(ChampionshipButton startChampButton, ChampionshipButton endChampButton, bool isPathLocked)
    {
        // The first button has no incoming path.
        if (startChampButton == null)
        {
            return;
        }

        // Sized on the first path, when buttons already has its final length from Init: n buttons
        // give n-1 paths.
        if (championshipPaths == null || championshipPaths.Length == 0)
        {
            championshipPaths = new ChampionshipPath[buttons.Length - 1];
        }

        GameObject pathGObj = Instantiate(SingletonMonoBehaviour<MapController>.instance.championshipPathPrefab, championshipHolder);
        championshipPaths[pathIndex] = pathGObj.GetComponent<ChampionshipPath>();
        championshipPaths[pathIndex].SetupPath(startChampButton, endChampButton);
        championshipPaths[pathIndex].SetPathState(isPathLocked);
        pathIndex++;
    }

    public void SetActivated(bool activated, bool animated = true, bool delay = true)
    {
        button.GetComponent<Collider>().enabled = !activated;
        // Activating hides the zone's icon group and deactivating brings it back.
        if (!activated)
        {
            Appear();
        }
        else
        {
            Disappear(0.2f);
        }
        float tweenTime = 0.2f;

        if (championshipHolder)
        {
            if (activated)
            {
                // Cancelling drops a pending hide from an earlier deactivation, which would
                // otherwise switch the holder off after it is shown again.
                LeanTween.cancel(championshipHolder.gameObject);
                championshipHolder.gameObject.SetActive(activated);
            }
            else
            {
                // A value tween from 0 to 1 serves only as a timer, so the holder stays active
                // while buttons and paths animate out and then hides.
                LeanTween.value(championshipHolder.gameObject, 0, 1, tweenTime).setOnComplete(() =>
                {
                    championshipHolder.gameObject.SetActive(false);
                });
            }
        }

        // With animated false, buttons and paths are left as they are and only the holder and
        // highlight change.
        if (animated)
        {
            foreach (ChampionshipButton button in buttons)
            {
                if (activated)
                {
                    button.Appear();
                }
                else
                {
                    button.Disappear(tweenTime);
                }
            }

            // With a single championship there are no paths and championshipPaths is empty here.
            foreach (var champPath in championshipPaths)
            {
                champPath.AnimateInOut(activated, tweenTime);
            }
        }

        if (activated)
        {
            // Highlighting depends on the current pro mode and the delay flag passed in.
            SingletonMonoBehaviour<MapController>.instance.mapZoneHighlightHandlerScript.HighlightCountries(zoneCountries, championshipHolder, zoneCountriesColor, animated, SingletonOverScenes<GameController>.instance.proMode, delay);
        }
        else
        {
            SingletonMonoBehaviour<MapController>.instance.mapZoneHighlightHandlerScript.RemoveHighlight(zoneCountries, championshipHolder);
        }
    }

    /// <summary>Get the last unlocked, normally for focus cam zooming</summary>
    public ChampionshipButton GetLatestUnlockedButton()
    {
        // Expects at least one button. The first button is returned even when it is locked, and
        // the scan stops at the first locked button after it.
        ChampionshipButton latest = buttons[0];
        for (int i = 1; i < buttons.Length; i++)
        {
            ChampionshipButton button = buttons[i];
            if (button.isUnlocked)
            {
                latest = button;
            }
            else
            {
                break;
            }
        }
        return latest;
    }

    public Championship GetNextToBeUnlocked()
    {
        // Returns the first locked championship in order, or null when all are unlocked or there
        // are none.
        for (int i = 0; i < buttons.Length; i++)
        {
            ChampionshipButton b = buttons[i];
            if (!b.isUnlocked)
            {
                return b.championship;
            }
        }

        return null;
    }

    public void Appear(float duration = 0.5f, float delayFactor = 1)
    {
        // Starting from zero scale means the group always grows in, even if it was interrupted
        // mid-shrink.
        AppearDisappearGroup.transform.localScale = Vector3.zero;

        LeanTween.cancel(AppearDisappearGroup);

        // A random start of 0 to 0.3 seconds, scaled by delayFactor, staggers the zones; a factor
        // of 0 removes it.
        float delay = UnityEngine.Random.Range(0f, 0.3f) * delayFactor;
        LeanTween.scaleX(AppearDisappearGroup, 1, duration).setDelay(delay).setEaseInOutQuad();
        // Y overshoots before settling while X eases in and out.
        LeanTween.scaleY(AppearDisappearGroup, 1, duration).setDelay(delay).setEaseOutBack();
        LeanTween.scaleZ(AppearDisappearGroup, 1, duration).setDelay(delay);
    }

    public void Disappear(float duration)
    {
        LeanTween.cancel(AppearDisappearGroup);
        LeanTween.cancel(AppearDisappearGroup);
        // Only X and Y shrink; the z scale keeps its value.
        LeanTween.scaleX(AppearDisappearGroup, 0, duration).setEaseOutQuad();
        LeanTween.scaleY(AppearDisappearGroup, 0, duration).setEaseOutQuad();
    }

    public void SetLockStatuses(bool proMode = false)
    {
        int champLength = buttons.Length;
        for (int i = 0; i < champLength; i++)
        {
            ChampionshipButton button = buttons[i];
            // Recomputes locks from medals alone, so the first button is always unlocked here.
            bool isUnlocked = true;

            if (i > 0)
            {
                ChampionshipButton previousChamp = buttons[i - 1];
                Championship previous = previousChamp.championship;
                int prevBestMedal = proMode ? previous.medalValuePro : previous.medalValue;
                // Unlocked when the previous championship has a medal in the chosen mode.
                isUnlocked = prevBestMedal > 0;
            }

            button.isUnlocked = isUnlocked;
            button.SetLockStatus(true, proMode);
            button.SetSelectionState(false);
            Championship championship = button.championship;
            int championsBestMedal = proMode ? championship.medalValuePro : championship.medalValue;
            // The last button has no outgoing path; path i opens when button i has a medal in the
            // chosen mode.
            if (i < champLength - 1)
            {
                championshipPaths[i].SetPathState(championsBestMedal > 0);
            }
        }
    }

    private void OnDrawGizmos()
    {
        MapZoneData thisZoneData = null;
        if (zoneDataIndex >= 0)
        {
            // In play mode the MapController singleton is used; in the editor the scene is
            // searched and the index is range-checked.
            if (Application.isPlaying)
            {
                thisZoneData = SingletonMonoBehaviour<MapController>.instance.championshipDefinitions.Zones[zoneDataIndex];
            }
            else
            {
                var zones = FindObjectOfType<MapController>().championshipDefinitions.Zones;
                if (zoneDataIndex < zones.Length)
                {
                    thisZoneData = zones[zoneDataIndex];
                }
            }

            Transform worldmapPlane = GetComponentInParent<MapScrolling>().worldmapPlane;

            if (thisZoneData != null)
            {
                Gizmos.color = Color.yellow;
                // The yellow box shows the zone extent that MapScrolling uses for clamping and
                // zoom limits.
                Gizmos.DrawWireCube(transform.position, thisZoneData.size);

                Gizmos.color = Color.red;

                // Championship positions are drawn only outside play mode, using the same
                // 2D-to-plane mapping as Init.
                if (!Application.isPlaying)
                {
                    if (thisZoneData.champLocations != null)
                    {
                        if (worldmapPlane)
                        {
                            Vector3 prevPos = Vector3.zero;
                            for (int i = 0; i < thisZoneData.champLocations.Length; i++)
                            {
                                Vector3 pos = transform.position + (Vector3)thisZoneData.champLocations[i].position + (Vector3)thisZoneData.locationsOffset;
                                pos.z = pos.y;
                                pos.y = 0;
                                pos = worldmapPlane.TransformPoint(pos);
                                Gizmos.DrawSphere(pos, 0.1f);
                                if (i > 0)
                                {
                                    Gizmos.DrawLine(prevPos, pos);
                                }
                                prevPos = pos;
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// A serialized zone definition: size sets the camera bounds and zoom limits in MapScrolling,
/// champLocations in array order define the unlock chain, and locationsOffset shifts every
/// location.
/// </summary>
[Serializable]
public class MapZoneData
{
    [Serializable]
    public class ChampionshipLocation
    {
        /// <summary>
        /// 2D map coordinates relative to the zone, later mapped onto the worldmap plane.
        /// </summary>
        public Vector2 position;
        public Championship championship;
    }

    public string name;
    public Vector2 size;
    public ChampionshipLocation[] champLocations;
    public Vector2 locationsOffset;
}
