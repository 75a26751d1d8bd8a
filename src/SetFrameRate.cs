/*
 * Sets the application's target frame rate once, at Start.
 */
using UnityEngine;

public class SetFrameRate : MonoBehaviour
{
    public int targetFrameRate = 60;

    void Start()
    {
        Application.targetFrameRate = targetFrameRate;
    }
}
