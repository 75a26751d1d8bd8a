/*
 * A bumper that idles with a ring pulse and a cap wobble every second until an Athlete collides
 * with it. It then bounces the athlete, reports the hit when BarsRules are the active rules, and
 * plays a pop-and-shrink before destroying itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bumper : MonoBehaviour
{
    public GameObject capObject, ringObject, numberObject;
    public ParticleSystem[] psSystems;

    Collider objectCollider;

    private void Start()
    {
        objectCollider = GetComponent<Collider>() ;

        StartCoroutine(IdleRoutine());
    }

    IEnumerator IdleRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(1f);
            ringObject.transform.localScale = Vector3.one * 0.9f;
            LeanTween.scale(ringObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setOvershoot(2f);

            capObject.transform.localRotation = Quaternion.Euler(0f, 0f, 10f);
            LeanTween.rotateLocal(capObject, Vector3.zero, 1f).setEase(LeanTweenType.easeOutElastic);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        Athlete a = collision.collider.GetComponent<Athlete>();
        if (a)
        {
            Vector3 forceDirection = (a.centerJoint.position - transform.position).normalized;
            // Clamping x keeps the bounce mostly vertical, and with the athlete at or above the
            // bumper y is forced to 1. For example, (0.8, 0.6, 0) becomes (0.5, 1, 0), normalized
            // to about (0.45, 0.89, 0) before the impulse of 10.
            forceDirection.x = Mathf.Clamp(forceDirection.x, -0.5f, 0.5f);

            if (a.centerJoint.position.y >= transform.position.y)
            {
                forceDirection.y = 1f;
            }

            forceDirection.Normalize();

            a.AddForce(forceDirection * 10, ForceMode.Impulse, true);

            BarsRules barsRules = SingletonMonoBehaviour<EventController>.instance.eventRules as BarsRules;
            if (barsRules)
            {
                barsRules.BumperHit();
            }

            Hit();
        }
    }

    void Hit()
    {
        // The collider is disabled so only one bounce is given, and StopAllCoroutines ends the
        // idle loop so it cannot restart the ring and cap tweens during the pop.
        objectCollider.enabled = false;
        StopAllCoroutines();
        StartCoroutine(DestroyRoutine());
        SingletonMonoBehaviour<AudioHub>.instance.Play("bumperHit");
    }

    IEnumerator DestroyRoutine()
    {
        foreach(ParticleSystem ps in psSystems)
        {
            ps.Play();
        }
        LeanTween.scale(capObject, Vector3.zero, 0.8f).setEase(LeanTweenType.easeInExpo);

        LeanTween.scale(ringObject, Vector3.one * 1.3f, 0.5f).setEase(LeanTweenType.easeOutElastic).setOvershoot(5f);
        LeanTween.scale(numberObject, Vector3.one * 1.3f, 0.7f).setEase(LeanTweenType.easeOutElastic).setOvershoot(5f);
        yield return new WaitForSeconds(0.5f);

        // Cancelling removes anything left of the elastic pop before the ring is set to 1.3 and
        // shrunk to zero.
        LeanTween.cancel(ringObject);
        ringObject.transform.localScale = Vector3.one * 1.3f;
        LeanTween.scale(ringObject, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInExpo);
        yield return new WaitForSeconds(1f);

        Destroy(this.gameObject);
    }
}
