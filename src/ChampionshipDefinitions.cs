using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every championship, grouped by map zone. Ids are "zone.championship"; the level is the zone's
/// position plus one, so the first zone has level 1.
/// </summary>
public class ChampionshipDefinitions : ScriptableObject
{
    public MapZoneData[] Zones;

    public void SetIds()
    {
        for (int z = 0; z < Zones.Length; z++)
        {
            var locations = Zones[z].champLocations;
            for (int c = 0; c < locations.Length; c++)
            {
                locations[c].championship.id = z + "." + c;
                locations[c].championship.level = z + 1;
            }
        }
    }

    /// <summary>
    /// In zone order, so index 0 is championship "0.0".
    /// </summary>
    public Championship[] GetAllChampionships()
    {
        var all = new List<Championship>();
        foreach (var zone in Zones)
        {
            foreach (var location in zone.champLocations)
            {
                all.Add(location.championship);
            }
        }
        return all.ToArray();
    }

    /// <summary>
    /// Clears the loaded medals only; the saved ones are erased by Saving.Clear.
    /// </summary>
    public void ClearAllMedals()
    {
        foreach (var championship in GetAllChampionships())
        {
            championship.medalValue = 0;
            championship.medalValuePro = 0;
            for (int i = 0; i < championship.events.Length; i++)
            {
                championship.events[i].medalValue = 0;
                championship.events[i].medalValueReverse = 0;
            }
        }
    }
}
