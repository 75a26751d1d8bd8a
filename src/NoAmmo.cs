/*
 * Plays a short "no ammo" animation in which a bullet icon and two cross lines pop in, then fade
 * out and hide. Start hides the group, records the cross lines' original x scales and stores the
 * bullet material's colour, plus a transparent copy as the end colour. ShowNoAmmo resets colours,
 * optionally swaps the bullet mesh, restarts the elastic tweens and restarts the fade coroutine,
 * so repeated calls replay from the beginning.
 */
using UnityEngine;
using System.Collections;

public class NoAmmo : MonoBehaviour {

    public GameObject showHideGroup;
    public GameObject bulletGroup;
    public GameObject bullet;
    public GameObject crossLine1;
    public GameObject crossLine2;
    float line1ScaleX, line2ScaleX;
    Color startColor;
    Color endColor;
    Renderer bulletRenderer;
    Renderer line1Renderer;
    Renderer line2Renderer;
    Mesh currentBulletMesh;

	// Use this for initialization
	void Start () {
        showHideGroup.SetActive(false);
        line1ScaleX = crossLine1.transform.localScale.x;
        line2ScaleX = crossLine2.transform.localScale.x;
        bulletRenderer = bullet.GetComponent<Renderer>();
        line1Renderer = crossLine1.GetComponent<Renderer>();
        line2Renderer = crossLine2.GetComponent<Renderer>();
        startColor = bulletRenderer.material.color;
        endColor = startColor;
        endColor.a = 0;
    }

    public void ShowNoAmmo(Mesh bulletMesh) {
        // Restores full opacity in case an earlier fade was cut off partway.
        bulletRenderer.material.color = startColor;
        // Both cross lines take the bullet's start colour, not their own.
        line1Renderer.material.color = startColor;
        line2Renderer.material.color = startColor;

        showHideGroup.SetActive(true);
        
        // The mesh is replaced only when a different non-null mesh is passed.
        if (bulletMesh != null && currentBulletMesh != bulletMesh)	{
            bullet.GetComponent<MeshFilter>().mesh = bulletMesh;
            currentBulletMesh = bulletMesh;
        }
            

        bulletGroup.transform.localScale = new Vector3(0, 0.8f, 0.8f);        
        // A random tilt between -45 and 45 degrees springs back to zero.
        bulletGroup.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-45f, 45f));
        LeanTween.cancel(bulletGroup);
        LeanTween.scale(bulletGroup, Vector3.one, 0.4f).setEaseOutElastic();
        LeanTween.rotateLocal(bulletGroup, Vector3.zero, 0.7f).setEaseOutElastic();

        // Cross lines start at zero width and grow back to the x scales saved in Start.
        crossLine1.transform.localScale = new Vector3(0, crossLine1.transform.localScale.y, crossLine1.transform.localScale.z);
        crossLine2.transform.localScale = new Vector3(0, crossLine2.transform.localScale.y, crossLine2.transform.localScale.z);
        LeanTween.cancel(crossLine1);
        LeanTween.cancel(crossLine2);
        LeanTween.scaleX(crossLine1, line1ScaleX, 0.5f).setEaseOutElastic();
        LeanTween.scaleX(crossLine2, line2ScaleX, 0.5f).setEaseOutElastic();

        // Stopping first keeps an older fade from hiding the group during the new animation.
        StopAllCoroutines();
        StartCoroutine(ShowNoAmmoRoutine());
    }

    IEnumerator ShowNoAmmoRoutine() {
        yield return new WaitForSeconds(0.3f);
        float t = 0;
        while (t <= 1) {
            // With t rising by deltaTime / 0.15, the fade lasts about 0.15 s after the 0.3 s wait
            // and ends once t exceeds 1.
            t += Time.deltaTime / (0.15f);
            bulletRenderer.material.color = Color.Lerp(startColor, endColor, t);
            line1Renderer.material.color = Color.Lerp(startColor, endColor, t);
            line2Renderer.material.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }

        showHideGroup.SetActive(false);
    }
}
