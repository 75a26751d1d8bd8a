/*
 * Pooled shattering effect for targets. The first use records each child shard's rigidbody, start
 * position, mesh transform and material. Every BrakeObject call resets those, may swap in the gold
 * material, and gives the shards random velocity and spin. The coroutine then waits half a second,
 * shrinks each shard to nothing at its own random pace and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class ShootingTargetShards : MonoBehaviour {

    Rigidbody[] shardsRb;
    Transform[] shardsMeshTransform;
    Vector3[] startPositions;
    Material[] startMaterials;

    void Init()
    {
        // Fills the caches once; each child needs a rigidbody and a first child carrying the
        // renderer.
        if(shardsRb == null || shardsRb.Length == 0)
        {
            shardsRb = new Rigidbody[transform.childCount];
            startPositions = new Vector3[shardsRb.Length];
            shardsMeshTransform = new Transform[shardsRb.Length];
            startMaterials = new Material[shardsRb.Length];
            for (int i = 0; i < shardsRb.Length; i++)
            {
                shardsRb[i] = transform.GetChild(i).GetComponent<Rigidbody>();
                startPositions[i] = transform.GetChild(i).localPosition;
                shardsMeshTransform[i] = transform.GetChild(i).GetChild(0).transform;
                startMaterials[i] = shardsMeshTransform[i].GetComponent<Renderer>().sharedMaterial;
            }
        }
    }

    void ResetObject()
    {
        Init();
        // Stops any shrink still running from a previous use, so it cannot deactivate the object
        // mid-flight.
        StopCoroutine("BrakeCoroutine");
        for (int i = 0; i < shardsRb.Length; i++)
        {
            shardsRb[i].isKinematic = true;
            shardsRb[i].transform.localPosition = startPositions[i];
            shardsRb[i].transform.localRotation = Quaternion.identity;
            shardsMeshTransform[i].localScale = Vector3.one;
            shardsMeshTransform[i].GetComponent<Renderer>().sharedMaterial = startMaterials[i];
        }
    }

    public void BrakeObject(Vector3 forceVector, bool is10PointTarget = false)
    {
        ResetObject();

        if(is10PointTarget)
        {
            // Assumes trick-shooting rules; ResetObject puts the shards' own material back for
            // later uses of this pool.
            SetShardsSharedMaterial((EventController.instance.eventRules as TrickShootingRules).goldTargetMaterial);
        }

        Vector3 originForce = forceVector;

        for (int i = 0; i < shardsRb.Length; i++)
        {
            shardsRb[i].isKinematic = false;
            // Range is given integers here, so the result is 5 to 9.
            float forceMag = UnityEngine.Random.Range(5, 10);

            // A zero force, as passed for an athlete hit, gives each shard its own random
            // direction at half strength.
            if (originForce == Vector3.zero)
            {
                forceVector = UnityEngine.Random.insideUnitSphere;
                forceMag /= 2f;
            }

            shardsRb[i].velocity = forceVector * forceMag;
            shardsRb[i].velocity += new Vector3(0f, 1f, 0f) * UnityEngine.Random.Range(0f, 5f);
            // An upward boost of 0 to 5 and a random scatter of 3 to 10 keep shards spreading even
            // along a set direction.
            shardsRb[i].velocity += UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(3f, 10f);

            shardsRb[i].angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0f, 50f);
        }

        StartCoroutine("BrakeCoroutine");
    }

    private void SetShardsSharedMaterial(Material mat)
    {
        for (int i = 0; i < shardsMeshTransform.Length; i++)
        {
            shardsMeshTransform[i].GetComponent<Renderer>().sharedMaterial = mat;
        }
    }

    IEnumerator BrakeCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        float[] randTimeMultiplyer = new float[shardsRb.Length];
        for (int i = 0; i < randTimeMultiplyer.Length; i++)
        {
            randTimeMultiplyer[i] = UnityEngine.Random.Range(1f, 4f);
        }

        float t = 0f;
        while(t <= 1f)
        {
            // t runs from 0 to 1 over about two seconds; a multiplier of 4 finishes its shard in
            // half a second, while a multiplier of 1 takes the full two.
            t += Time.deltaTime / 2f;

            for (int i = 0; i < shardsRb.Length; i++)
            {
                Vector3 scale = Vector3.Lerp(Vector3.one, Vector3.zero, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(t * randTimeMultiplyer[i])));
                shardsMeshTransform[i].localScale = scale;
            }

            yield return null;
        }

        transform.gameObject.SetActive(false);
    }
}
