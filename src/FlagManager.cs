/*
 * Loads a flag texture from Resources at "Flags/" plus the nation name, and falls back to
 * "Flags/Default" when that load fails.
 */
using UnityEngine;

public class FlagManager
{
    private const string FLAG_TEXTURE_FOLDER = "Flags/";
    private const string DEFAULT_TEXTURE = "Default";

    //Weird way of accepting that resources sometimes fail to load while keeping things simple...
    public static Texture GetFlagTexture(string nation)
    {
        Texture2D loadedResource = Resources.Load<Texture2D>(FLAG_TEXTURE_FOLDER + nation);

        if (loadedResource == null)
        {
            loadedResource = Resources.Load<Texture2D>(FLAG_TEXTURE_FOLDER + DEFAULT_TEXTURE);
            // An empty nation is logged as info, and any other miss as a warning with the name in
            // red rich text. The result is still null if Default is also missing.
            if (string.IsNullOrEmpty(nation))
            {
                Debug.Log("Flag nation not specified. Using default flag");
            }
            else
            {
                Debug.LogWarning("Flag not found: " + string.Format("<color='red'>{0}</color>", nation) + ". Using default flag");
            }
        }

        return loadedResource;
    }
}
