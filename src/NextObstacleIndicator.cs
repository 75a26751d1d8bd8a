/*
 * Points a GUI marker and a preview camera at the next obstacle ahead of an athlete. By default,
 * Init collects the course's children sorted by x, leaving out ScrapSpawnPoint and
 * BlockCubeVisuals objects. LateUpdate starts once the athlete leaves the ground during an ongoing
 * event and moves past obstacles the athlete has nearly reached. The marker shows only while the
 * obstacle is off screen. It is clamped to the GUI camera's viewport, shows the distance in
 * converted units and turns its pointer toward the obstacle.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class NextObstacleIndicator : MonoBehaviour {

    public TextMeshPro distanceCounter;
    public Camera cam;
    public Camera guiCamera;
    List<Transform> nextObstacles;
    int currentObstacleIndex;
    Athlete athlete;
    bool isShowing;
    public Transform pointer;
    bool isActive;
    bool vertical;
    float unitConversion;

    public void Init(Athlete athlete, float unitConversion = 1f, bool vertical = false, List<Transform> obstacles = null) {
        this.athlete = athlete;
        gameObject.SetActive(true);
        // Starts at zero scale; Appear tweens it to full size.
        transform.localScale = Vector3.zero;
        // Detaching the preview camera lets LateUpdate place it in world space independently of
        // this object.
        cam.transform.parent = null;
        this.vertical = vertical;
        this.unitConversion = unitConversion;

        if (obstacles==null) {
            nextObstacles = new List<Transform>();
            Transform course = SingletonMonoBehaviour<EventController>.instance.course.transform;
            int count = course.childCount;
            for (int i = 0; i < count; i++) {
                Transform currentChild = course.GetChild(i);

                //ignore limit scraps
                if (currentChild.GetComponent<ScrapSpawnPoint>()) continue;
                if (currentChild.GetComponent<BlockCubeVisuals>()) continue;

                //find where to put the object in the list of obstacles
                int nextObstaclesCount = nextObstacles.Count;
                // Insertion sort by x: the extra pass j == count appends a child lying beyond
                // every stored obstacle, and equal x values go after existing ones.
                for (int j = 0; j < nextObstaclesCount + 1; j++) {
                    if (j == nextObstaclesCount) {
                        nextObstacles.Add(currentChild);
                    } else if (currentChild.position.x < nextObstacles[j].position.x) {
                        nextObstacles.Insert(j, currentChild);
                        break;
                    }
                }
            }
        } else
            nextObstacles = obstacles;
    }

    public void AddToObstacles(List<Transform> obstacles) {
        // Appended obstacles are not sorted in, so they are reached only after the existing ones.
        nextObstacles.AddRange(obstacles);
    }

    public List<Transform> GetLoadedObstacles() {
        return nextObstacles;
    }

    public void RemoveAndDisable() {
        Remove();
        this.enabled = false;
    }

    void Remove() {
        isShowing = false;
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, 0.15f).setEase(LeanTweenType.easeOutQuad);
    }

    void Appear() {
        isShowing = true;
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.one, 0.3f).setEaseOutBack();        
    }

    bool IsCloseToObstacle(Transform obstacle) {
        if (vertical) {
            // Vertical mode treats obstacles above athlete y - 2 as reached; horizontal mode
            // treats those left of athlete x + 4 as reached.
            return obstacle.position.y > athlete.transform.position.y - 2;
        } else {
            return obstacle.position.x < athlete.transform.position.x + 4;
        }        
    }

    void LateUpdate() {
        if (!isActive) {
            // Nothing happens until the athlete is airborne in an ongoing event; once set,
            // isActive never clears.
            if (!athlete.onGround && SingletonMonoBehaviour<EventController>.instance.eventRules.IsOngoing()) {
                isActive = true;
            } else {
                return;
            }
        }

        //progress obstacle index
        if (currentObstacleIndex >= nextObstacles.Count) {
            Remove();
            return;
        }

        Transform nextObstacle = nextObstacles[currentObstacleIndex];
        // Skips destroyed or reached obstacles: with the athlete at x 10 and obstacles at 12 and
        // 80, 12 is within 4, and 80 is over 50 ahead, so the index steps back and nothing is
        // shown.
        while (nextObstacle == null || IsCloseToObstacle(nextObstacle)) {
            currentObstacleIndex++;
            nextObstacle = null;

            //if no next obstacle, end
            if (currentObstacleIndex >= nextObstacles.Count) break;

            //set current obstacle
            nextObstacle = nextObstacles[currentObstacleIndex];

            if (nextObstacle == null) continue;

            //if obstacle is too far don't show it
            float criticalDistance = 50;
            // The 50-unit limit is measured along x in both modes.
            if (nextObstacle.position.x > athlete.transform.position.x + criticalDistance) {
                nextObstacle = null;                
                currentObstacleIndex--;
                break;
            }
        }

        if (nextObstacle) {
            //show if not showing
            if (!isShowing) {
                Appear();
            }

            Vector3 pos = nextObstacle.position;
            // The preview camera sits 10 above the obstacle at z = -30 and looks at it.
            pos.y += 10;
            pos.z = -30;

            cam.transform.position = pos;
            cam.transform.LookAt(nextObstacle);

            if (distanceCounter != null) {
                float meters = 0;
                if (vertical) {
                    meters = athlete.transform.position.y - nextObstacle.position.y;
                } else {
                    meters = nextObstacle.position.x - athlete.transform.position.x;
                }
                // Converted distance is truncated toward zero, so 12.7 units at conversion 1 shows
                // "12m".
                distanceCounter.text = ((int)(meters * unitConversion)) + "m";
            }

            //determine if obsacle is not visible on screen
            Vector3 id = Camera.main.WorldToViewportPoint(nextObstacle.position);
            bool outSide = id.x > 1 || id.x < 0 || id.y > 1 || id.y < 0;

            // This overrides the Appear above: for an obstacle on screen the marker is hidden
            // again in the same frame.
            if (outSide && !isShowing) {
                Appear();
            } else if (!outSide && isShowing) {
                Remove();
            }

            if (id.x > 1) {
                float extra = 10;
                // Pulls markers for obstacles off the right edge inward: id.x 1 maps to 0.9, 6 to
                // 0.6, and 11 or more to 0.3.
                float distance = Mathf.Min(id.x - 1, extra) / extra;
                id.x = Mathf.Lerp(0.3f, 0.9f, 1 - distance);
            }

            //Position
            id.x = Mathf.Clamp(id.x, 0.1f, 0.9f);
            float bottomLimit = 0.1f;
            // Vertical mode raises the lowest allowed marker position from 0.1 to 0.23 of the
            // viewport.
            if (vertical) bottomLimit = 0.23f;
            id.y = Mathf.Clamp(id.y, bottomLimit, 0.9f);

            transform.position = new Vector3(guiCamera.ViewportToWorldPoint(id).x, guiCamera.ViewportToWorldPoint(id).y, transform.position.z);
            

            //Rotation
            Vector3 i = guiCamera.WorldToScreenPoint(transform.position);
            i = Camera.main.ScreenToWorldPoint(new Vector3(i.x, i.y, -Camera.main.transform.position.z));            

            Vector3 newVec = new Vector3(nextObstacle.position.x, nextObstacle.position.y, 0) - new Vector3(i.x,i.y,0);
            // Signed about z, so left and right targets turn the pointer to opposite sides.
            float rot = Vector3.SignedAngle(transform.up, newVec, Vector3.forward);
            pointer.localRotation = Quaternion.Euler(0, 0, rot);
        }
    }
}
