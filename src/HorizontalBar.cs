/*
 * Gives a hang bar a health count that drops each time the athlete lets go of its hang point. At
 * one point left the bar catches fire, with particles and a fading-in overlay. At zero the hang
 * point is removed from the athlete's IK and destroyed, the fire stops, the bar breaks and its
 * shadow shrinks away. The one-hit setting starts the bar at one point, already burning.
 */
using UnityEngine;
using System.Collections;

public class HorizontalBar : MonoBehaviour {
    public HangPoint hangPoint;
    public ParticleSystem[] fireParticles;
    public Renderer barOnFireRenderer;
    public BarSetup barSetup;
    public Transform stencilShadow;
    int health = 3; //default

    void Start ()
    { 
        hangPoint.OnAthleteDetached += OnAthleteLetGo;
        barOnFireRenderer.gameObject.SetActive(false);
        if(GetComponent<HorizontalBarSetting>().oneHit)
        {
            health = 1;
            SetLowHealth();
        }

        // The shadow spans from the ground to just above the bar and is centred halfway down, so a
        // bar at height 2 gets scale y 2.2 and local y -1.1.
        stencilShadow.localScale = new Vector3(stencilShadow.localScale.x, transform.position.y + 0.2f, stencilShadow.localScale.z);
        stencilShadow.localPosition = new Vector3(0f, -(transform.position.y / 2f) - 0.1f, 0f);
    }

    private void SetLowHealth()
    {
        for (int i = 0; i < fireParticles.Length; i++)
        {
            fireParticles[i].Play();
        }

        // Any running fade is stopped before a new one starts, so two fades never fight over the
        // alpha.
        StopAllCoroutines();
        StartCoroutine(FireRendererRoutine(0.9f));
    }

    private void OnAthleteLetGo()
    {
        health--;

        if (health == 1)
        {
            SetLowHealth();
        }
        else if(health <= 0) //if no points left detroy
        {
            // The hang point is unregistered from the first athlete's IK before its object is
            // destroyed.
            EventController.instance.athletes[0].athleteIK.RemoveHangPoint(hangPoint);
            Destroy(hangPoint.gameObject);
            for (int i = 0; i < fireParticles.Length; i++)
            {
                fireParticles[i].Stop();
            }

            StopAllCoroutines();
            barOnFireRenderer.gameObject.SetActive(false);
            barSetup.BreakeBar();
            StartCoroutine(ScaleDownShadowRoutine());
            AudioHub.instance.Play("highjumpBarFail");
        }
    }

    IEnumerator ScaleDownShadowRoutine()
    {
        Vector3 startScale = stencilShadow.localScale;
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 1f;
            stencilShadow.localScale = Vector3.Lerp(startScale, new Vector3(0f, startScale.y, startScale.z), t);
            yield return null;
        }

        stencilShadow.gameObject.SetActive(false);
    }

    IEnumerator FireRendererRoutine(float toAlpha)
    {
        barOnFireRenderer.gameObject.SetActive(true);
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 1f;
            float a = Mathf.Lerp(0f, toAlpha, t);
            barOnFireRenderer.material.SetFloat("_AlphaFade", a);
            yield return null;
        }
    }
}
