/*
 * Each frame, turns lookTransform toward the first athlete of the running event. It applies an
 * Euler offset, zeroes any disabled axes and eases the turn by lerpSpeed. Without an
 * EventController no athlete is found, and the transform stays as it is.
 */
using UnityEngine;

public class SmoothLookAtAthlete : MonoBehaviour
{
    public Transform lookTransform;
    public Vector3 rotOffset = new Vector3(0, 0, 0);
	public bool useX = true;
	public bool useY = true;
	public bool useZ = true;
	public float lerpSpeed = 10;

    private Athlete athlete;

	void Start()
    {
        if(EventController.instance != null) {
            athlete = EventController.instance.athletes[0];
        }
	}
	
	void Update()
    {
        if(athlete != null)
        {
            var dir = athlete.transform.position - lookTransform.position;
            var lookRot = Quaternion.LookRotation(dir);

            lookRot *= Quaternion.Euler(rotOffset);

            // The axis mask is applied after the offset, so a disabled axis ends at 0 degrees even
            // if the offset set it.
            lookRot = Quaternion.Euler(
                useX ? lookRot.eulerAngles.x : 0,
                useY ? lookRot.eulerAngles.y : 0,
                useZ ? lookRot.eulerAngles.z : 0
            );

            // With lerpSpeed 10 at 60 fps, t is about 0.17, so each frame covers roughly a sixth
            // of the remaining turn.
            lookTransform.rotation = Quaternion.Lerp(lookTransform.rotation, lookRot, Time.deltaTime * lerpSpeed);
        }
	}
}
