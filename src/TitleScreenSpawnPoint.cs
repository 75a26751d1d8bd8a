/*
 * Launch settings copied onto a title-screen athlete that spawns at this point.
 */
using UnityEngine;

public class TitleScreenSpawnPoint : MonoBehaviour
{
    public float shootBelowY;
    public Vector3 moveVelocity;
    public bool ignoreRecoil;
}
