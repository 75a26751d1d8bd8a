/*
 * Drives an Athlete by setting its input flags on timers. On the ground it presses run every 0.3
 * seconds and, every 0.5 seconds, holds the gun button if a raycast finds a Hitable ahead. In the
 * air it holds the gun button when rotated near 270 degrees, at most once per 0.3 seconds.
 */
using UnityEngine;

public class RunnerAI : MonoBehaviour
{
    Athlete runner;
    float timer;
    float lastTime;

    float lastGunPress;

    public LayerMask hurdleCheckMask;
    void Start()
    {
        runner = GetComponent<Athlete>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!runner)
        {
            return;
        }
        lastTime = timer; 
        timer += Time.deltaTime;
        float runTimer = 0.3f;
        float checkTimer = 0.5f;
        if (runner.onGround)
        {
            // The remainder drops when timer crosses a multiple of the period, so this fires once
            // per period: lastTime 0.29 and timer 0.31 compare 0.01 < 0.29.
            if (timer % runTimer < lastTime % runTimer)
            {
                runner.runButtDown = true;
            }

            RaycastHit hrInfo;
            // The ray starts half a unit above the runner and reaches 3 units along world +x,
            // limited to hurdleCheckMask.
            if (timer % checkTimer < lastTime % checkTimer && Physics.Raycast(runner.transform.position + Vector3.up * 0.5f, Vector3.right, out hrInfo,3, hurdleCheckMask) && hrInfo.transform.GetComponent<Hitable>())
            {

                runner.gunButtHeld = true;
                lastGunPress = Time.time;

            }
        }
        else
        {

            float myAngle = transform.eulerAngles.z;
            // DeltaAngle handles wrap-around, so a z rotation of 260 or 280 both count as within
            // 20 degrees of 270.
            if (Mathf.Abs(Mathf.DeltaAngle(myAngle, 270)) < 20 && Time.time > lastGunPress + 0.3f)
            {
                runner.gunButtHeld = true;
                lastGunPress = Time.time;

            }
        }
    }
}
