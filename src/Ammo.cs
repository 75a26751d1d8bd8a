/*
 * Draws and animates an on-screen ammo row for each gun type. Start builds a row of bullet objects
 * for every AmmoData entry, and Shoot, Reload, Show and ChangeGunType then work on the entry at
 * currentAmmoDataIndex. In each row, a bullet's index in the list matches a slot in
 * initBulletLocalPositions. Firing moves the front bullet to the back of the list, hides it in the
 * last slot and slides the rest one slot forward. Reloading reactivates hidden bullets and slides
 * them from that last slot into place. Firing with no bullets left instead flashes a no-ammo
 * overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ammo : MonoBehaviour
{
    public enum GunType { handgun, machinegun, bazooka, shotgun, flamethrower, lasergun}
    public GunType currentGuntyp = GunType.handgun;
    private int currentAmmoDataIndex = 0;

    [System.Serializable]
    public class AmmoData
    {
        public int bulletsLeft;
        public int defaultMaxBullets;
        /// <summary>
        /// Changing isLeveledUp changes this count at once, but the bullet objects and slots only
        /// match it after SetupBulletData runs again, as Show does.
        /// </summary>
        public int maxBullets
        {
            get
            {
                return isLeveledUp ? levelUpBullets : defaultMaxBullets;
            }
        }
        /// <summary>
        /// Not serialized, so every load starts at defaultMaxBullets.
        /// </summary>
        [System.NonSerialized]
        public bool isLeveledUp = false;   // this is a flagger var
        /// <summary>
        /// A total, not an extra: with defaultMaxBullets 4 and this 6, SetupBulletData marks two
        /// bullets as LevelUpBullet.
        /// </summary>
        public int levelUpBullets = 6;
        public GameObject bulletGO;
        [HideInInspector]
        public Transform bulletGroup;
        public Renderer bulletSilhouetteRenderer;
        [HideInInspector]
        public List<GameObject> bullets;
        [HideInInspector]
        public Vector3[] initBulletLocalPositions;
        [HideInInspector]
        public float bulletSpacing;
    }
    /// <summary>
    /// ChangeGunType casts the enum to an index, so entries must follow GunType's order.
    /// </summary>
    public AmmoData[] gunsAmmaData;

    public AnimationCurve reloadMotionX;
    /// <summary>
    /// Cycles through 1..maxBullets and then 0, and is handed to each spawned casing.
    /// </summary>
    private int depthIndex;
    /// <summary>
    /// Set by the first SetupBulletData call; Shoot and Reload return early until then.
    /// </summary>
    private bool setupDone = false;

    public ReloadIndicator reloadIndicator;

    public Renderer noAmmoFlashRenderer;

    public NoAmmo noAmmoScript;
    public bool showEmptyBulletSilhouette;
    /// <summary>
    /// Silhouette of the gun that last fired empty, kept so it can be hidden when a different gun
    /// fires empty.
    /// </summary>
    private Renderer currentBulletSilhouetteRenderer;


    /// <summary>
    /// Set by every Reload; ReloadLerpCoroutine reads it to know how many hidden bullets to bring
    /// in.
    /// </summary>
    private int lastNumberOfBulletsToReload = 0;
    /// <summary>
    /// Width of a full row in local units: slot spacing is this divided by maxBullets - 1, and the
    /// reload lerp scales its timing by it.
    /// </summary>
    private float offsetToLeftBullet = 5.5f;

    /// <summary>
    /// Stored by Reload so that ReloadLerpCoroutine, which takes a single argument, can read it.
    /// </summary>
    private float reloadSpeedFactor = 1f;

    [Header("GUI aspect scale down")]
    public float ammoGuiDownScale = .9f;
    public float ammoGuiDownPosX = -7.1f;

    void Start()
    {
        for (int i = 0; i < gunsAmmaData.Length; i++)
        {
            SetupBulletData(ref gunsAmmaData[i]);
        }

        // The flash stays hidden until ShootEmptyCoroutine turns it on.
        noAmmoFlashRenderer.gameObject.SetActive(false);
    }

    public void ScaleDownGui() {
        transform.localScale = Vector3.one * ammoGuiDownScale;
        transform.localPosition = new Vector3(ammoGuiDownPosX, transform.localPosition.y, transform.localPosition.z);
    }

    public void ChangeGunType(GunType toGunType, bool isLeveledUp = false) {
        if (currentGuntyp != toGunType) {
            currentGuntyp = toGunType;
            gunsAmmaData[currentAmmoDataIndex].bulletGroup.gameObject.SetActive(false);
            // The enum value doubles as the array index.
            currentAmmoDataIndex = (int)toGunType;
            gunsAmmaData[currentAmmoDataIndex].bulletGroup.gameObject.SetActive(true);
        }
    }

    public int GetBulletsLeft() {
        return gunsAmmaData[currentAmmoDataIndex].bulletsLeft;
    }

    public void Shoot() {
        if (!setupDone)
            return;

        Shoot(ref gunsAmmaData[currentAmmoDataIndex]);
    }
    /// <summary>
    /// Returns early on a full gun. The indicator shows only when sound is also requested. The
    /// default count asks for every missing bullet; the private overload clamps it.
    /// </summary>
    public void Reload(bool sound = false, float reloadSpeedFactor = 1f, bool showIndicator = true, int numberOfBulletsToReload = int.MaxValue) {
        if (!setupDone || GetBulletsLeft() == gunsAmmaData[currentAmmoDataIndex].maxBullets)
            return;

        if (sound) {
            SingletonMonoBehaviour<AudioHub>.instance.Play("reloadGunFillup", 0f); 
            if (showIndicator) {
                reloadIndicator.Show();
            }
        }
        Reload(ref gunsAmmaData[currentAmmoDataIndex], numberOfBulletsToReload, reloadSpeedFactor);
    }

    /// <summary>
    /// UseBullet only hides and reorders, so the count is zeroed here afterwards.
    /// </summary>
    void Empty() {
        AmmoData data = gunsAmmaData[currentAmmoDataIndex];
        int amount = data.bulletsLeft;
        for (int i = 0; i < amount; i++)
        {
            UseBullet(data);
        }
        data.bulletsLeft = 0;
    }

    /// <summary>
    /// Rotating the list keeps visible bullets at its front in slot order and hidden ones behind
    /// them.
    /// </summary>
    void UseBullet(AmmoData currentAmmoData) {
        //Find first bullet (done using bulletGO because easy to find the current first bullet) and move it to the end of list
        GameObject currentBullet = currentAmmoData.bullets[0];
        currentAmmoData.bullets.RemoveAt(0);
        currentAmmoData.bullets.Add(currentBullet);

        //Then hide it
        currentBullet.SetActive(false);
        // Hidden bullets wait in the last slot, which ReloadLerpCoroutine uses as its start point.
        currentBullet.transform.localPosition = currentAmmoData.initBulletLocalPositions[currentAmmoData.initBulletLocalPositions.Length - 1];
    }

    void Shoot(ref AmmoData currentAmmoData)
    {
        if (currentAmmoData.bulletsLeft > 0)
        {
            {
                int amount = currentAmmoData.bulletsLeft;
                string sound = string.Empty;
                // Only the last three rounds get a sound: at 3, 2 or 1 bullets left before this
                // shot.
                if (amount == 1) {
                    sound = "lastShot1";
                } else if (amount == 2) {
                    sound = "lastShot2";
                } else if (amount == 3) {
                    sound = "lastShot3";
                }

                if (!string.IsNullOrEmpty(sound)) {
                    SingletonMonoBehaviour<AudioHub>.instance.Play(sound, 0f);
                }

                
                currentAmmoData.bulletsLeft--;

                // Stops a running reload slide and snaps visible bullets to their own slots, so
                // the shift below starts from settled positions.
                StopCoroutine("ReloadLerpCoroutine");
                for (int i = 0; i < currentAmmoData.bullets.Count; i++)
                {
                    if (currentAmmoData.bullets[i].activeSelf)
                    {
                        currentAmmoData.bullets[i].transform.localPosition = currentAmmoData.initBulletLocalPositions[i];
                    }
                }

                UseBullet(currentAmmoData);

                StopCoroutine("ShootLerpCoroutine");
                // Started by name so the StopCoroutine calls by name can find it.
                StartCoroutine("ShootLerpCoroutine", currentAmmoData);

                

                //Spawn casings
                if (gunsAmmaData[currentAmmoDataIndex].bulletGroup.gameObject.activeSelf)
                {
                    AmmoBulletShellEX shell = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<AmmoBulletShellEX>("AmmoBulletShellEX");
                    // The casing starts at the front slot, converted from local to world space.
                    shell.transform.position = transform.TransformPoint(currentAmmoData.initBulletLocalPositions[0]);
                    depthIndex += 1;
                    // With maxBullets 6, depthIndex runs 1, 2, ... 6, then 0.
                    if (depthIndex > currentAmmoData.maxBullets)
                    {
                        depthIndex = 0;
                    }
                    shell.SpawnShell(shell.bulletsData[currentAmmoDataIndex], depthIndex, transform.localScale.x);
                }
            }
        }
        else
        {
            // Hides the previous gun's silhouette before the reference moves to this gun's.
            if (currentBulletSilhouetteRenderer != null)
            {
                currentBulletSilhouetteRenderer.gameObject.SetActive(false);
            }
            currentBulletSilhouetteRenderer = currentAmmoData.bulletSilhouetteRenderer;

            StopCoroutine("ShootEmptyCoroutine");
            StartCoroutine("ShootEmptyCoroutine");
        }
    }


    /// <summary>
    /// Rebuilds the row when the level-up state changes, which also refills it to the new
    /// maxBullets. With emptyReload it drains the row first and then refills it animated.
    /// </summary>
    public void Show(bool emptyReload = false, bool isLeveledUp = false) {
        AmmoData currentAmmoData = gunsAmmaData[currentAmmoDataIndex];
        if (currentAmmoData.isLeveledUp != isLeveledUp) {
            currentAmmoData.isLeveledUp = isLeveledUp;
            StopCoroutine("ShootLerpCoroutine");
            StopCoroutine("ReloadLerpCoroutine");
            SetupBulletData(ref currentAmmoData);
        }

        if (emptyReload) {
            Empty();
        }
        // SetupBulletData leaves the group inactive, so it is turned on here after any rebuild.
        gunsAmmaData[currentAmmoDataIndex].bulletGroup.gameObject.SetActive(true);

        if (emptyReload) {
            // Half speed: t grows by 2.5 × deltaTime, so the slide takes about 0.4 s.
            Reload(true, .5f, false);
        }
    }

    /// <summary>
    /// Visible bullet k moves to slot k. The front bullet was just removed, so each one moves one
    /// slot forward. t grows by deltaTime / 0.1, giving about 0.1 s eased by SmoothStep.
    /// </summary>
    IEnumerator ShootLerpCoroutine(AmmoData currentAmmoData)
    {
        //get active bullets and cache its positions
        GameObject[] visibleBulletsArray = GetBulletArrayWithActiveStatus(true, currentAmmoData.bullets.ToArray());
        Vector3[] startPosArray = new Vector3[visibleBulletsArray.Length];
        for (int i = 0; i < startPosArray.Length; i++)
        {
            startPosArray[i] = visibleBulletsArray[i].transform.localPosition;
        }

        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 0.1f;

            for (int i = 0; i < visibleBulletsArray.Length; i++)
            {
                visibleBulletsArray[i].transform.localPosition = Vector3.Lerp(startPosArray[i], currentAmmoData.initBulletLocalPositions[i], Mathf.SmoothStep(0f, 1f, t));
            }

            yield return null;
        }
    }

    /// <summary>
    /// Fades the flash from alpha 1 and the optional silhouette from 0.5 down to 0 over about 0.5
    /// s, then hides them.
    /// </summary>
    IEnumerator ShootEmptyCoroutine()
    {
        noAmmoScript.ShowNoAmmo(currentBulletSilhouetteRenderer.gameObject.GetComponent<MeshFilter>().mesh);
        noAmmoFlashRenderer.gameObject.SetActive(true);
        if (showEmptyBulletSilhouette)
        {
            currentBulletSilhouetteRenderer.gameObject.SetActive(true);
        }
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 0.5f;
            if (showEmptyBulletSilhouette)
            {
                currentBulletSilhouetteRenderer.material.SetFloat("_AlphaFade", Mathf.Lerp(.5f, 0f, t));
            }
            noAmmoFlashRenderer.material.SetFloat("_AlphaFade", Mathf.Lerp(1f, 0f, t));
            yield return null;
        }
        if (showEmptyBulletSilhouette)
        {
            currentBulletSilhouetteRenderer.gameObject.SetActive(false);
        }
        noAmmoFlashRenderer.gameObject.SetActive(false);
    }

    private void Reload(ref AmmoData currentAmmoData, int numberOfBulletsToReload = int.MaxValue, float reloadSpeedFactor = 1f)
    {
        this.reloadSpeedFactor = reloadSpeedFactor;
        // E.g. maxBullets 6 and 2 left: the default int.MaxValue clamps to 4. A negative request
        // clamps to 0, which changes nothing.
        numberOfBulletsToReload = Mathf.Clamp(numberOfBulletsToReload, 0, currentAmmoData.maxBullets - currentAmmoData.bulletsLeft);
        lastNumberOfBulletsToReload = numberOfBulletsToReload;
        currentAmmoData.bulletsLeft += numberOfBulletsToReload;

        if (numberOfBulletsToReload > 0)
        {
            // Uses the same snap as Shoot, so bullets stopped mid-slide restart from their slots.
            StopCoroutine("ReloadLerpCoroutine");
            for (int i = 0; i < currentAmmoData.bullets.Count; i++)
            {
                if (currentAmmoData.bullets[i].activeSelf)
                {
                    currentAmmoData.bullets[i].transform.localPosition = currentAmmoData.initBulletLocalPositions[i];
                }
            }
            StartCoroutine("ReloadLerpCoroutine", currentAmmoData);
        }
    }

    public void Hide() {
        // Slides the whole row to local y -15 over 0.3 s.
        LeanTween.moveLocalY(gameObject, -15f, .3f).setEaseInCubic();
    }

    /// <summary>
    /// Brings in the first lastNumberOfBulletsToReload hidden bullets. In list order these are the
    /// ones right behind the visible bullets, so they fill the next empty slots.
    /// </summary>
    IEnumerator ReloadLerpCoroutine(AmmoData currentAmmoData)
    {
        //get dormant bullets array and their targets positions
        GameObject[] invisibleBulletsArray = GetBulletArrayWithActiveStatus(false, currentAmmoData.bullets.ToArray());
        // UseBullet parks every hidden bullet in the last slot, so the first one's position serves
        // as the common start.
        Vector3 startPos = invisibleBulletsArray[0].transform.localPosition;
        float[] distanceToTarget = new float[invisibleBulletsArray.Length];
        int[] bulletListIndexArray = new int[invisibleBulletsArray.Length];
        for (int i = 0; i < lastNumberOfBulletsToReload; i++)
        {
            invisibleBulletsArray[i].SetActive(true);
            // The list index is also the target slot.
            bulletListIndexArray[i] = currentAmmoData.bullets.IndexOf(invisibleBulletsArray[i]);
            distanceToTarget[i] = Vector3.Distance(startPos, currentAmmoData.initBulletLocalPositions[bulletListIndexArray[i]]);
        }

        float t = 0f;
        while (t <= 1f)
        {
            // At reloadSpeedFactor 1, t passes 1 after about 0.2 s.
            t += Time.deltaTime * 5f * reloadSpeedFactor;

            for (int i = 0; i < lastNumberOfBulletsToReload; i++)
            {
                // Scaling by width over distance evens out speed. At 5.5 units the factor is 1; at
                // 1.1 it is 5, so that bullet's curve input reaches 1 at t = 0.2. With a linear
                // curve, every bullet covers the same distance per frame.
                float progress = reloadMotionX.Evaluate(Mathf.Clamp01(t * (offsetToLeftBullet / distanceToTarget[i])));

                Vector3 nextPos = Vector3.Lerp(startPos, currentAmmoData.initBulletLocalPositions[bulletListIndexArray[i]], progress);
                invisibleBulletsArray[i].transform.localPosition = nextPos;
            }

            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Keeps the input order, which the lerps rely on to match slots.
    /// </summary>
    private GameObject[] GetBulletArrayWithActiveStatus(bool activeStatus, GameObject[] goArray)
    {
        List<GameObject> visibleBulletsList = new List<GameObject>();
        for (int i = 0; i < goArray.Length; i++)
        {
            if (goArray[i].activeSelf == activeStatus)
            {
                visibleBulletsList.Add(goArray[i]);
            }
        }

        return visibleBulletsList.ToArray();
    }

    /// <summary>
    /// On a rebuild it first destroys every clone and moves bulletGO back to local zero. It then
    /// lays out maxBullets slots, stepping bulletGO left by the spacing after each one. Clones fill
    /// every slot but the last, which bulletGO itself takes, and bulletsLeft is set to full.
    /// </summary>
    void SetupBulletData(ref AmmoData currentAmmoData)
    {
        if (currentAmmoData.bullets.Count > 0) {
            GameObject mainGO = currentAmmoData.bulletGO;
            List<GameObject> siblings = currentAmmoData.bullets;
            foreach (GameObject go in siblings) {
                if (go != mainGO) {
                    Destroy(go);
                }
            }
            mainGO.transform.localPosition = Vector3.zero;
            siblings.Clear();
        }
        currentAmmoData.bulletsLeft = currentAmmoData.maxBullets;
        // E.g. 6 bullets: 5.5 / 5 = 1.1 units between slots.
        currentAmmoData.bulletSpacing = offsetToLeftBullet / (currentAmmoData.maxBullets - 1f);

        currentAmmoData.initBulletLocalPositions = new Vector3[currentAmmoData.maxBullets];
        int howManyLevelUpBullets = currentAmmoData.isLeveledUp ? (currentAmmoData.levelUpBullets - currentAmmoData.defaultMaxBullets) : 0;
        for (int i = 0; i < currentAmmoData.maxBullets; i++)
        {
            currentAmmoData.initBulletLocalPositions[i] = currentAmmoData.bulletGO.transform.localPosition;
            if (i < currentAmmoData.maxBullets - 1)
            {
                // Each clone appears at bulletGO's current place and is moved under bulletGO's
                // parent.
                currentAmmoData.bullets.Add(Instantiate(currentAmmoData.bulletGO, transform));
                currentAmmoData.bullets[i].transform.parent = currentAmmoData.bulletGO.transform.parent;
                currentAmmoData.bulletGO.transform.localPosition -= currentAmmoData.bulletGO.transform.right * currentAmmoData.bulletSpacing;
                // Only the first clones, the front slots, get LevelUpBullet.
                if (howManyLevelUpBullets > 0) {
                    currentAmmoData.bullets[i].AddComponent<LevelUpBullet>();
                    howManyLevelUpBullets--;
                }
            }
            else
            {
                currentAmmoData.bullets.Add(currentAmmoData.bulletGO);
            }
        }
        
        currentAmmoData.bulletGroup = currentAmmoData.bulletGO.transform.parent;
        currentAmmoData.bulletGroup.gameObject.SetActive(false);
        currentAmmoData.bulletSilhouetteRenderer.gameObject.SetActive(false);
        setupDone = true;
    }

    /// <summary>
    /// Marks both ends of a full row in the editor: this object's position and offsetToLeftBullet
    /// to its left.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 z = new Vector3(0, 1f, 0);
        Gizmos.DrawLine(transform.position - z, transform.position + z);
        Gizmos.DrawLine(transform.position - transform.right * offsetToLeftBullet - z, transform.position - transform.right * offsetToLeftBullet + z);
    }


    
}
