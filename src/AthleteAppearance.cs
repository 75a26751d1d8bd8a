/*
 * Loads the outfit and head by resource name, substituting default names for null or empty ones.
 * The last names are kept in static fields shared by every instance, so an autoLoad instance
 * reapplies in Start whatever any instance last loaded.
 */
using UnityEngine;

public class AthleteAppearance : MonoBehaviour
{
    public AthleteOutfitAppearance athleteOutfitAppearance;
    public LoadAthleteHeadAppearance loadAthleteHeadAppearance;
    public bool autoLoad;
    /// <summary>
    /// These starting values mean autoLoad uses the default names until something is loaded.
    /// </summary>
    static string loadedOutfit = "Default";
    static string loadedHead = "Head-Default";

    public void LoadOutfit(string outfitResource = "")
    {
        if (string.IsNullOrEmpty(outfitResource))
        {
            outfitResource = "Default";
        }

        loadedOutfit = outfitResource;
        // Falls back to the component on the same GameObject when none is assigned.
        if (!athleteOutfitAppearance)
        {
            athleteOutfitAppearance = GetComponent<AthleteOutfitAppearance>();
        }
        athleteOutfitAppearance.LoadOutfit(outfitResource);
    }

    public void LoadHead(string headResource = "")
    {
        if (string.IsNullOrEmpty(headResource))
        {
            headResource = "Head-Default";
        }

        loadedHead = headResource;

        if (!loadAthleteHeadAppearance)
        {
            loadAthleteHeadAppearance = GetComponent<LoadAthleteHeadAppearance>();
        }
        loadAthleteHeadAppearance.LoadHead(headResource);
    }

    void Start()
    {
        if (autoLoad)
        {
            if (!string.IsNullOrEmpty(loadedOutfit))
            {
                LoadOutfit(loadedOutfit);
            }
            if (!string.IsNullOrEmpty(loadedHead))
            {
                LoadHead(loadedHead);
            }
        }
    }
}
