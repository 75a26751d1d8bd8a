/*
 * Launches a set of child shards with trails each time the object is enabled. Shard data is cached
 * from the children, and the shards are reset to their start positions with random spread,
 * rotation and size. A coroutine then cuts the trails, gives each shard a random velocity and
 * spin, restores the trail lengths, and narrows and fades each trail over duration seconds.
 * ScaleEffect stretches the spread, force and size ranges relative to the values seen on its first
 * call. Every child is indexed for a Rigidbody and a TrailRenderer without null checks.
 */
using UnityEngine;

public class ExplotionTrails : MonoBehaviour {
	public float duration = 2.0f;
	public float trailWidth = 0.2f;
	public float startSpread;
	public Vector2 upForceRange;
	public Vector2 forwardForceRange;
	public Vector2 depthForceRange;
	public Vector2 shardsScale;

	private Rigidbody[] rbs;
	private Vector3[] startPos;
	private float[] trailTime;
	private TrailRenderer[] trails;

	private float initStartSpread;
	private Vector2 initupForceRange;
	private Vector2 initForwardForceRange;
	private Vector2 initDepthForceRange;
	private Vector2 initShardsScale;
	private bool initsHasBeenSat;

	void OnEnable () {
		Init();
		Reset();
		StartTrails();
	}

	void OnDisable() {
		StopCoroutine("TrailCoroutine");
		for(int i = 0; i < trails.Length; i++) {
			// A trail time of zero keeps no trail points, so nothing stays drawn while the object
			// is off.
			trails[i].time = 0.0f;
		}
	}

	void Init() {
		//Try to save some performance
		if(rbs == null || rbs.Length == 0 || startPos == null || startPos.Length == 0) {
			rbs = new Rigidbody[transform.childCount];
			startPos = new Vector3[rbs.Length];
			trailTime = new float[(transform.childCount)];
			trails = new TrailRenderer[(transform.childCount)];
			for (int i = 0; i < rbs.Length; i++) {
				rbs[i] = transform.GetChild(i).GetComponent<Rigidbody>();
				startPos[i] = transform.GetChild(i).localPosition;
				trails[i] = transform.GetChild(i).GetComponent<TrailRenderer>();
				// Each trail's length is set to the effect duration and remembered in trailTime,
				// so it can be restored after being zeroed.
				trails[i].time = duration;
				trailTime[i] = trails[i].time;
			}
		}
	}

	public void ScaleEffect(float scale = 1.0f) {
		// Only a quarter of the part above 1 counts: scale 3 becomes 1.5, and any scale at or
		// below 1 becomes 1.
		scale = 1.0f + Mathf.Clamp(scale - 1.0f, 0.0f, Mathf.Infinity) / 4.0f;
		if(initsHasBeenSat == false) {
			initsHasBeenSat = true;
			initStartSpread = startSpread;
			initupForceRange = upForceRange;
			initForwardForceRange = forwardForceRange;
			initDepthForceRange = depthForceRange;
			initShardsScale = shardsScale;
		}

		//Scale the shards spread propertie
		startSpread = initStartSpread * scale;
		//Scale the shards force properties
		upForceRange = initupForceRange * scale;
		forwardForceRange = initForwardForceRange * scale;
		depthForceRange = initDepthForceRange * scale;
		//Scale the shards size as well as the force
		shardsScale = initShardsScale * scale;
	}

	void Reset() {
		StopCoroutine("TrailCoroutine");

		for(int i = 0; i < rbs.Length; i++) {
			// The random spread is applied on X and Z only; Y keeps the start position.
			rbs [i].transform.localPosition = startPos[i] + new Vector3(Random.Range(-startSpread, startSpread), 0, Random.Range(-startSpread, startSpread));
			rbs [i].transform.rotation = Quaternion.Euler (Random.Range (0f, 360f), Random.Range (0f, 360f), Random.Range (0f, 360f));
			float scale = Random.Range (shardsScale.x, shardsScale.y);
			rbs[i].transform.localScale = new Vector3(scale, scale, scale);
		}

		for(int i = 0; i < trails.Length; i++) {
			trails[i].time = 0.0f;
		}
	}

	void StartTrails() {
		StartCoroutine("TrailCoroutine");
	}
	
	System.Collections.IEnumerator TrailCoroutine() {
		float[] widthMultiplierRandomizer = new float[rbs.Length];
		for(int i = 0; i < widthMultiplierRandomizer.Length; i++) {
			// A factor between 1 and 2 makes a trail reach zero width at t = 1/factor. For
			// example, a factor of 2 reaches zero halfway through.
			widthMultiplierRandomizer[i] = Random.Range(1, 2.0f);
		}
		yield return null;
		
		//Turn off all the trails
		for(int i = 0; i < trails.Length; i++) {
			// With time at zero the trails keep no points, so the moves made in Reset are not
			// drawn as streaks once the trails come back.
			trails[i].time = 0f;
		}
		yield return null;

		for(int i = 0; i < rbs.Length; i++) {
			// The velocity is built on the world up, right and Z axes, each from its own scaled
			// range.
			rbs[i].velocity = Vector3.up * Random.Range(upForceRange.x, upForceRange.y) + Vector3.right * Random.Range(forwardForceRange.x, forwardForceRange.y)+ new Vector3(0, 0, 1) * Random.Range(depthForceRange.x, depthForceRange.y);
			rbs[i].angularVelocity = Random.onUnitSphere * Random.Range(0f, 50f);
		}

		//Enable trail after velocity values have been set
		for(int i = 0; i < trails.Length; i++) {
			trails[i].time = trailTime[i];
		}
		
		//Trail shrinking
		float t = 0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / duration;
			for(int i = 0; i < trails.Length; i++) {
				//Each trail should shrink with a slight offset
				float lerpVal = Mathf.Clamp01(t * widthMultiplierRandomizer[i]);
				trails [i].widthMultiplier = Mathf.Lerp(trailWidth, 0f, lerpVal);
				//This is done so that when shards reach certan point of existance they also fade out with shards
				trails[i].material.SetFloat("_AlphaFade", 1.0f - lerpVal);
			}
			yield return null;
		}
		
		for(int i = 0; i < trails.Length; i++) {
			trails [i].time = 0f;
		}
		yield break;
	}
}
