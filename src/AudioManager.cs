/*
 * Keeps two pools of AudioSources and hands them out round-robin by priority: a 2D pool on this
 * object and a 3D pool cloned from a template object. A SoundEffect's volume, pitch, priority and
 * clip are applied to the chosen source at once or, when a delay is set, by a coroutine on this
 * manager after the wait. Start must run before any Play call, because it fills both pools.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : SingletonOverScenes<AudioManager> {

	const int DEFAULT_PRIO = 128;

	int sourceIndex;

	AudioSource[] sources;

	public GameObject sourceFor3D;
	public int sourceCount3D;
	AudioSource[] sources3D;

	int sourceIndex3D;

	public int sourceCount = 5;

	void Start () {
		// Existing AudioSource components are reused first, up to sourceCount, and the remaining
		// slots get new components, so the pool holds exactly sourceCount entries.
		AudioSource[] sources = GetComponents<AudioSource>();

		int existingCount = Mathf.Min(sources.Length, sourceCount);

		this.sources = new AudioSource[sourceCount];

		for (int i = 0; i < existingCount; ++i) {
			AudioSource s = sources[i];
			s.playOnAwake = false;
			s.loop = false;
			this.sources[i] = s;
		}

		for (int i = existingCount; i < sourceCount; ++i) {
			AudioSource s = gameObject.AddComponent<AudioSource>();
			s.playOnAwake = false;
			this.sources[i] = s;
		}

		if (sourceCount3D > 0)
		{
			AudioSource s = sourceFor3D.GetComponent<AudioSource>();

			if( s == null)
				Debug.LogError("3D AudioSource missing");

			sources3D = new AudioSource[sourceCount3D];
			// Slot 0 is the template's own source, and the other slots are clones sharing its
			// parent, so each one can be positioned on its own.
			sources3D[0] = s;

			for (int i = 1; i < sourceCount3D; ++i) {
				
				GameObject inst = Instantiate(sourceFor3D) as GameObject;
				inst.transform.parent = sourceFor3D.transform.parent;

				sources3D[i] = inst.GetComponent<AudioSource>();
			}
		}
	}

	AudioSource GetSource(int prio){
		return GetSource(sources, sourceCount, prio, ref sourceIndex);
	}

	public AudioSource GetSource3D(int prio = DEFAULT_PRIO){
		return GetSource(sources3D, sourceCount3D, prio, ref sourceIndex3D);
	}

	AudioSource GetSource(AudioSource[] fromThese, int count, int prio, ref int index)
	{
		// Moving the cursor before the scan makes consecutive requests rotate through the pool;
		// for example, with count 5 and index 4 the cursor becomes 0, then slots 0 to 4 are
		// checked. A playing source whose priority number is lower (more important) than prio is
		// skipped, and the first other source is reset to DEFAULT_PRIO and returned. If every
		// source is skipped, the slot just after the previous cursor is taken anyway.
		index = (index + 1) % count;

		for (int i = 0; i < count; ++i) {
			int checkIndex = (index + i) % count;
			AudioSource s = fromThese[checkIndex];

			if (s.isPlaying && s.priority < prio)
				continue;

			s.priority = DEFAULT_PRIO;
			index = checkIndex;
			return s;
		}

		return fromThese[index];
	}

	public void PlayClip(AudioClip clip, float pitch = 1f, float volume = 1f){

		AudioSource source = GetSource(DEFAULT_PRIO);
		source.pitch = pitch;
		source.volume = volume;

		source.clip = clip;
		source.Play();
	}

	public AudioSource Play(SoundEffect sound, float delay = 0f, float volume = 1f, float pitchOffset = 0){
		AudioSource source = GetSource(sound.prio);
		PlayWithSource(sound, source, delay, false, volume, pitchOffset);
		return source;
	}

	public void PlaySimple(SoundEffect sound){
		AudioSource source = GetSource(sound.prio);
		source.clip = sound.GetClip();
		source.priority = sound.prio;
		source.Play();
	}

	/// <param name="oneShot">Uses AudioSource.PlayOneShot instead of AudioSource.Play</param>
	public void PlayWithSource(SoundEffect sound, AudioSource source, float delay = 0f, bool oneShot = false, float volumeScale = 1f, float pitchOffset = 0){
		delay += sound.delay;

		if (Mathf.Approximately (delay, 0f))
		{
			source.volume = sound.volume * volumeScale;
			source.pitch = sound.GetPitch() + pitchOffset;
			source.priority = sound.prio;

			if (oneShot)
				source.PlayOneShot(sound.GetClip());
			else{
				source.clip = sound.GetClip();
				source.Play();
			}
		}

		else
		{
			// The source is picked now but is configured only when the wait ends.
			StartCoroutine(PlayDelayed(sound, source, delay, oneShot, volumeScale, pitchOffset));
		}
	}

	public void Play3D( SoundEffect sound, Vector3 position, float delay = 0, float volumeScale = 1 ){
		AudioSource source = GetSource3D(sound.prio);
		source.transform.position = position;
		PlayWithSource(sound, source, delay, oneShot:true, volumeScale:volumeScale);
	}

	IEnumerator PlayDelayed(SoundEffect sound, AudioSource source, float delay, bool oneShot, float volumeScale, float pitchOffset) {
		yield return new WaitForSeconds(delay);
		source.volume = sound.volume * volumeScale;
		source.pitch = sound.GetPitch() + pitchOffset;
		source.priority = sound.prio;
		if (oneShot)
			source.PlayOneShot(sound.GetClip());
		else{
			source.clip = sound.GetClip();
			source.Play();
		}
	}
}
