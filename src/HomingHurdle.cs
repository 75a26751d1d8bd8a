/*
 * Moves a hurdle toward the first athlete once that athlete's centre comes within the start
 * distance. For introLength seconds it holds an offset from the athlete, eased from start to end
 * distance along the curve. After that it drifts at a speed that drains by 5 per second. Its
 * height follows the athlete but never drops below 1.
 */
using UnityEngine;

public class HomingHurdle : MonoBehaviour
{
    Athlete target;
    bool isActive;
    float timer;
    public AnimationCurve introCurve;
    public float introLength;
    public float introStartDistance;
    public float introEndDistance;

    float speed;

    void Start()
    {
        target = EventController.instance.athletes[0];
    }

    void Update()
    {
        if (!isActive)
        {
            if (target.centerJoint.position.x > transform.position.x - introStartDistance)
            {
                isActive = true;
            }
        }

        if (isActive)
        {
            if (timer < introLength)
            {
                timer += Time.deltaTime;
                Vector3 pos = transform.position;
                pos.x = target.centerJoint.position.x + Mathf.LerpUnclamped(introStartDistance, introEndDistance, introCurve.Evaluate(timer / introLength));
                transform.position = pos;

                if (timer >= introLength)
                {
                    // Set once, on the frame the intro ends: an athlete moving at 10 gives 6,
                    // which reaches zero after 1.2 seconds and then turns negative.
                    speed = target.body.velocity.x * 0.6f;
                }
            }
            else
            {
                speed -= Time.deltaTime * 5f;
                transform.position += Vector3.right * speed * Time.deltaTime;
            }

            Vector3 p = transform.position;
            p.y = Mathf.MoveTowards(p.y, target.centerJoint.position.y, Time.deltaTime * 2f);
            p.y = Mathf.Max(1f, p.y);
            transform.position = p;
        }
    }
}
