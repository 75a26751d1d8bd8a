/*
 * Looks up a named explosion preset in the serialized explosions array and plays it at a world
 * position. It emits the preset's particles and shakes the camera, then, unless noForce is set,
 * finds colliders on explosionMask within the preset's radius. Those colliders can receive a
 * physics push and a directional hit.
 */
using UnityEngine;
using System;
 
public class ExplosionManager : SingletonMonoBehaviour<ExplosionManager>
{
    [Serializable]
    public struct Explosion
    {
        /// <summary>
        /// Doubles as the lookup key for Explode and as the effect name passed to ParticlesManager.
        /// </summary>
        public string particlesName;
        public int numberOfParticles;
        public float radius;
        public float force;
        public float cameraShakeForce;
        public bool hitHitable;
    }
 
    public Explosion[] explosions;
    public LayerMask explosionMask;
    public void Explode(string name, Vector3 position, bool noForce = false, bool spawnParticleFX = true)
    {
        // Linear search: the first entry whose name matches wins, so later entries with the same
        // name are never used. If none matches, the loop ends and the error below is logged.
        for (int i = 0; i < explosions.Length; i++)
        {
            var exp = explosions[i];
            if(name == exp.particlesName)
            {
                if (spawnParticleFX)
                {
                    ParticlesManager.instance.EmitAtPosition(name, position, exp.numberOfParticles);
                }
                // The shake runs before the noForce check, so it happens even when no force is
                // applied.
                EventController.instance.cameraShake.Shake(0.3f, exp.cameraShakeForce);
 
                if (noForce)
                    return;
 
                // A zero-length cast, so it only returns colliders overlapping the sphere at the
                // explosion position.
                var hits = Physics.SphereCastAll(position, exp.radius, Vector3.up, 0f, explosionMask);
                if(hits != null)
                {
                    for (int j = 0; j < hits.Length; j++)
                    {
                        var hit = hits[j];
                        // Force and the hit reaction are checked separately, so one object can get
                        // both.
                        if(exp.force > 0f && hit.rigidbody)
                            hit.rigidbody.AddExplosionForce(exp.force, position, exp.radius);
 
                        var hitable = hit.transform.GetComponent<Hitable>();
                        if (exp.hitHitable && hitable)
                        {
                            hitable.HitInDirection((hitable.transform.position - position).normalized);
                        }
                    }
                }
                return;
            }
        }
        Debug.LogError("No explosion called: " + name);
    }
}
