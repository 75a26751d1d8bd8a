/*
 * Sets the shared flag material's main texture to whatever FlagManager returns for a resource
 * name, and restores the default texture on application quit, since edits to a shared material
 * made during play carry over in the editor.
 */
using UnityEngine;

public class CourseFlags : MonoBehaviour
{
    public Material flagMaterial;
    public Texture defaultTexture;

    public void SetCourseFlag(string flagResourceName)
    {
        flagMaterial.mainTexture = FlagManager.GetFlagTexture(flagResourceName);
    }

    private void OnApplicationQuit()
    {
        ResetMaterial();
    }

    private void ResetMaterial()
    {
        flagMaterial.mainTexture = defaultTexture;
    }
}
