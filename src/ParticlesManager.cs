using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds reference to all particle systems at initialization, with unique names
/// </summary>
public class ParticlesManager : SingletonMonoBehaviour<ParticlesManager>
{
    /// <summary>
    /// Use this to get access to the particle systems
    /// </summary>
    public ParticleSystem[] particleSystems;

    Dictionary<string, ParticleSystem> idToParticleSystem;
    [Tooltip("Will be instantiated into the main array at awake")]
    public ParticleSystem[] prefabs;

    /// <summary>
    /// Instantiates prefabs into particleSystems once, then indexes every system by name.
    /// </summary>
    protected override void OnAwake()
    {
        idToParticleSystem = new Dictionary<string, ParticleSystem>();
        if (prefabs != null && prefabs.Length > 0)
        {
            // Scene-assigned systems come first, instantiated prefabs are appended after them.
            List<ParticleSystem> all = new List<ParticleSystem>(particleSystems);
            foreach (ParticleSystem p in prefabs)
            {
                if(p == null)
                {
                    Debug.LogWarning("A prefab in ParticlesManager was null, consider removing this");
                    continue;
                }
                ParticleSystem particle = Instantiate(p, transform);
                // Drops the clone suffix so prefab instances can be looked up by the prefab's
                // name.
                particle.name = p.name;
                // Instances are stopped so they only play when asked.
                particle.Stop();
                all.Add(particle);
            }
            particleSystems = all.ToArray();
            // Clearing prefabs keeps a repeated OnAwake from instantiating them again.
            prefabs = null;
        }
        // Two systems with the same name make Add throw, so names must be unique.
        foreach (ParticleSystem p in particleSystems)
        {
            idToParticleSystem.Add(p.name, p.GetComponent<ParticleSystem>());
        }
    }

    /// <summary>
    /// Gets a particle system with the given name
    /// </summary>
    public ParticleSystem GetParticleSystem(string name)
    {
        if (idToParticleSystem.ContainsKey(name))
            return idToParticleSystem[name];
        // Callers of PlayAtPosition and EmitAtPosition do not check for null, so an unknown name
        // throws there after this log.
        Debug.LogError("ParticleSystem with name " + name + " does not exist! Returning null.");
        return null;
    }

    /// <summary>
    /// Plays a particle system with the given name at the given position
    /// </summary>
    public void PlayAtPosition(string name, Vector3 position)
    {
        ParticleSystem particle = GetParticleSystem(name);
        particle.transform.position = position;
        particle.Play();
    }

    /// <summary>
    /// Emits <paramref name="count"/> amount of particles of a particle system with the given name at the given position.
    /// </summary>
    public void EmitAtPosition(string name, Vector3 position, int count)
    {
        ParticleSystem particle = GetParticleSystem(name);
        particle.transform.position = position;
        particle.Emit(count);
    }

    /// <summary>
    /// Emits <paramref name="count"/> amount of particles of a particle system with the given name at the given position.
    /// </summary>
    /// <param name="color">Starting color gets changed to the given color</param>
    public void EmitAtPosition(string name, Vector3 position, int count, Color color)
    {
        ParticleSystem particle = GetParticleSystem(name);
        ParticleSystem.MainModule main = particle.main;
        // The start colour change persists for later emissions from this system.
        main.startColor = color;
        particle.transform.position = position;
        particle.Emit(count);
    }
}
