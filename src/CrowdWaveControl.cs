/*
 * Runs a crowd wave over the active track tiles. AddCharacter files each character under its tile
 * with a column index. SetActiveTiles keeps the current tiles ordered by x and puts dropped tiles
 * back at rest. Update sweeps a wave front over all active columns and gives each column one body
 * and hands rotation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs a crowd wave along the track tiles near the camera; characters in the same column move in unison.
/// </summary>
public class CrowdWaveControl : SingletonMonoBehaviour<CrowdWaveControl>
{
    public float tileLength = 10f;
    public float columnWidth = 1f;
    public float waveSpeed = 8f;
    public float waveWidth = 3f;
    public float bodyAngle = 15f;
    public float handsAngle = 120f;

    Dictionary<GameObject, List<CrowdCharacter>> characters = new Dictionary<GameObject, List<CrowdCharacter>>();
    List<GameObject> activeTiles = new List<GameObject>();

    /// <summary>
    /// Callers pass the tiles in differing slot orders, so they are ordered here by position along the track.
    /// </summary>
    public void SetActiveTiles(GameObject tileA, GameObject tileB, GameObject tileC)
    {
        var tiles = new List<GameObject>();
        foreach (var tile in new[] { tileA, tileB, tileC })
        {
            if (tile) tiles.Add(tile);
        }
        tiles.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));

        // Tiles leaving the wave are put back at rest.
        foreach (var tile in activeTiles)
        {
            if (!tiles.Contains(tile)) Rest(tile);
        }
        activeTiles = tiles;
    }

    public void AddCharacter(CrowdCharacter character, GameObject parentTile)
    {
        List<CrowdCharacter> list;
        if (!characters.TryGetValue(parentTile, out list))
        {
            list = new List<CrowdCharacter>();
            characters.Add(parentTile, list);
        }
        list.Add(character);
        // Column along the tile, counted from its back edge.
        float along = parentTile.transform.InverseTransformPoint(character.transform.position).z + tileLength * 0.5f;
        // Example: tileLength 10 and columnWidth 1 give 10 columns; a local z of 3.4 gives along
        // 8.4, so column 8.
        character.waveIndex = Mathf.Clamp(Mathf.FloorToInt(along / columnWidth), 0, ColumnsPerTile() - 1);
    }

    int ColumnsPerTile()
    {
        // At least one column, so the per-column arrays and the clamp in AddCharacter stay valid
        // when columnWidth exceeds tileLength.
        return Mathf.Max(1, Mathf.RoundToInt(tileLength / columnWidth));
    }

    void Update()
    {
        int columns = ColumnsPerTile();
        // waveWidth is added on both sides so the wave enters and leaves fully off the tiles.
        // Example: 3 tiles of 10 columns give span 36, and the front runs from -3 to 33.
        float span = activeTiles.Count * columns + waveWidth * 2;
        float front = Mathf.Repeat(Time.time * waveSpeed, span) - waveWidth;
        // These arrays are refilled for each tile before that tile's characters read them.
        var body = new Quaternion[columns];
        var hands = new Quaternion[columns];
        for (int t = 0; t < activeTiles.Count; t++)
        {
            for (int i = 0; i < columns; i++)
            {
                // Lift is 1 at the front and falls to 0 at waveWidth columns away. Example: front
                // 12.5 at tile 1, column 1 (global 11) gives 1 - 1.5/3 = 0.5.
                float lift = Mathf.Clamp01(1 - Mathf.Abs(t * columns + i - front) / waveWidth);
                body[i] = Quaternion.Euler(-lift * bodyAngle, 0, 0);
                hands[i] = Quaternion.Euler(-lift * handsAngle, 0, 0);
            }
            List<CrowdCharacter> list;
            if (!characters.TryGetValue(activeTiles[t], out list)) continue;
            foreach (var c in list)
            {
                // Destroyed characters are skipped.
                if (c) c.UpdateWaveUnison(body[c.waveIndex], hands[c.waveIndex]);
            }
        }
    }

    void Rest(GameObject tile)
    {
        List<CrowdCharacter> list;
        if (!characters.TryGetValue(tile, out list)) return;
        foreach (var c in list)
        {
            if (c) c.UpdateWaveUnison(Quaternion.identity, Quaternion.identity);
        }
    }
}
