/*
 * An ammo pickup that is collected either by being shot or by an Athlete touching it. Both paths
 * run the same pick-up routine, which reloads through the EventController singleton, shrinks the
 * object, plays its particles and destroys it after the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmmoTarget : ShootingTarget
{
    public ParticleSystem[] hitParticlSystems;

    Collider col;

    override protected void Start()
    {
        base.Start();
        hitable.dontAutoDestroy = true;
        col = GetComponent<Collider>();
    }

    override protected void OnDestroy()
    {

    }

    override protected void OnHitInDirection(Vector3 obj)
    {
        StartCoroutine(PickUpRoutine(3f));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Athlete>())
        {
            StartCoroutine(PickUpRoutine(3f));
        }
    }

    IEnumerator PickUpRoutine(float waitTime)
    {
        // Disabling the collider first keeps further trigger contacts from starting another
        // pick-up during the wait.
        col.enabled = false;
        SingletonMonoBehaviour<EventController>.instance.Reload();
        LeanTween.scale(this.gameObject, Vector3.zero, 1f).setEase(LeanTweenType.easeOutExpo);

        foreach (ParticleSystem s in hitParticlSystems)
        {
            s.Play();
        }

        yield return new WaitForSeconds(waitTime);

        Destroy(this.gameObject);
    }
}
