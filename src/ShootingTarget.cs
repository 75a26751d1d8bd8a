/*
 * Breakable target that listens to its Hitable while the event is ongoing. A directional hit sends
 * cached shards flying that way. An athlete hit shatters the target outward, knocks the athlete
 * back with an explosion force and destroys the target. Init sets whether the target carries
 * scrap, which also turns the shards gold; on destroy, trick-shooting rules are told about the
 * hit.
 */
using UnityEngine;

public class ShootingTarget : MonoBehaviour
{
    private bool hasScrap;
    protected Hitable hitable;

    [System.NonSerialized]
    public float points = 10;

    virtual protected void Start()
    {
        // The Hitable is looked up lazily here and in Init, whichever runs first.
        if (!hitable)
        {
            hitable = GetComponent<Hitable>();
        }

        hitable.OnHitInDirection += OnHitInDirection;
        hitable.OnHitByAthlete += OnHitByAthlete;
    }

    virtual protected void OnHitInDirection(Vector3 obj)
    {
        if (!EventController.instance.eventRules.IsOngoing()) return;

        BreakInShards(obj);
    }

    public void Init(bool hasScrap)
    {
        if (!hitable)
        {
            hitable = GetComponent<Hitable>();
        }

        hitable.scrap = hasScrap ? 1 : 0;
        this.hasScrap = hasScrap;
    }


    virtual protected void BreakInShards(Vector3 forceVector)
    {
        ShootingTargetShards shards = ObjectCacher.instance.GetObject<ShootingTargetShards>("ShootTargetShards");
        shards.transform.position = transform.position;
        shards.transform.rotation = transform.rotation;
        shards.gameObject.SetActive(true);
        shards.BrakeObject(forceVector, hasScrap);
    }

    virtual protected void OnHitByAthlete(Collision collision, Athlete athlete)
    {
        if (!EventController.instance.eventRules.IsOngoing()) return;

        BreakInShards(Vector3.zero);
        athlete.body.AddExplosionForce(130f, transform.position, 5f);
        Destroy(gameObject);
    }

    virtual protected void OnDestroy()
    {
        TrickShootingRules rules = EventController.instance.eventRules as TrickShootingRules;
        if(rules && rules.TryTargetHit(this))
        {
        }
    }
}
