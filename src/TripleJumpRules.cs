/*
 * Rules for a shooting jump event scored by how far the athlete gets past startBoard: the world-x
 * distance multiplied by METER_CONVERSION. OnInit records the board position, subscribes to the
 * athlete's landing and ground-shot events, and appends a seeded random run of obstacles and scrap
 * past the last loaded obstacle. ProCourse mirrors the course horizontally and adds spinning
 * cannons and crosswinds. OnUpdate watches takeoff and distance every frame and ends the attempt
 * once the athlete is grounded and nearly still.
 */
using UnityEngine;
 using System.Collections.Generic;
 using UnityEngine.UI;
 
 public class TripleJumpRules : EventRules 
 {
     /// <summary>
     /// One world unit counts as 0.2 m, so 10 units past the board reads 2 m.
     /// </summary>
     public const float METER_CONVERSION = 0.2f;
     public Transform startBoard;
     private float startX;
     private float jumpLength;
     private bool hasJumped;
     private int numOfJumps;
     private float jumpStepFailTime;
     private bool jumpStepActive;
 
     public Text shootAgainIndication;
     public NextObstacleIndicator nextObstacleIndicator;
     private bool onGroundButNotStopped;
     private Vector3 lastCourseObjectPosition;
 
     [Header("Randomize objects")]
     public GameObject scrapPickupPrefab;
     public GameObject obstaclePrefab;
 
     protected override void OnInit()
     {
         startX = startBoard.position.x;
         athlete0.OnSuccessfulLanding += OnSuccessfulLanding;
         athlete0.OnShootWasOnGround += OnShootWasOnGround;
         EventController.instance.SetDistanceMeter(0);
 
         nextObstacleIndicator.Init(athlete0, METER_CONVERSION);
 
         // Runs after the indicator's Init because it reads the indicator's loaded obstacles and
         // then adds new ones to it.
         RandomizeEndOfCourse();
     }
 
     protected override void ProCourse()
     {
         var courseHolder = EventController.instance.course.transform;
         var count = courseHolder.childCount;
 
         var allTransforms = new List<Transform>();
         var lowestX = float.MaxValue;
         var highestX = float.MinValue;
         for (int i = 0; i < count; i++)
         {
             var child = courseHolder.GetChild(i);
             var pos = child.position;
             if (pos.x < lowestX)
                 lowestX = pos.x;
 
             if (pos.x > highestX)
                 highestX = pos.x;
 
             allTransforms.Add(child);
         }
 
         var startX = startBoard.position.x;
         var buffer = 0f;
 
         // Shifts the whole course right so its leftmost object sits at least 3 units past the
         // board. Example: startX 10 and lowestX 8 give buffer 5, so the leftmost object lands at
         // 13.
         if (lowestX < startX + 3)
         {
             buffer = (startX + 3) - lowestX;
         }
 
         for (int i = 0; i < count; i++)
         {
             var child = allTransforms[i];
             var pos = child.position;
             // Mirrors positions within the course span. With lowestX 10 and highestX 50, an
             // object at 20 has lerp 0.25 and moves to 40 plus buffer.
             var currentLerp = Mathf.InverseLerp(lowestX, highestX, pos.x);
             pos.x = Mathf.Lerp(lowestX, highestX, 1f - currentLerp) + buffer;
             child.position = pos;
 
             // Each cannon gets a rotation animator spinning about z, unless it already has one.
             if (child.GetComponent<Cannon>() && !child.GetComponent<RotationAnimator_RunGun>())
             {
                 var animator = child.gameObject.AddComponent<RotationAnimator_RunGun>();
                 animator.speed = Vector3.forward * 300f;
             }
 
             var pingPong = child.GetComponent<PingPongMovement>();
             if (pingPong)
             {
                 // Awake is called by hand after the object has been moved, so the component's
                 // setup runs again with its new position.
                 pingPong.Awake();
             }
         }
         //Enable triple jump crosswinds
         var scrapSpawnPoints = new List<ScrapSpawnPoint>(courseHolder.GetComponentsInChildren<ScrapSpawnPoint>());
         var spawnCount = scrapSpawnPoints.Count;
         var crosswindPrefab = Resources.Load<GameObject>("CourseObjects/Obstacles/FlyingObstacle");
         for (int i = 0; i < spawnCount; i++)
         {
             var spawnPoint = scrapSpawnPoints[i];
             //Make obstacle and parent it to the spawn point, reset its transform to match it exactly
             var crosswind = GameObject.Instantiate(crosswindPrefab, spawnPoint.transform);
             crosswind.transform.localScale *= 0.8f; //No large crosswinds
             crosswind.transform.localPosition = Vector3.zero;
         }
     }
 
     private void RandomizeEndOfCourse()
     {
         // The new run starts from the last obstacle the indicator already knows about, or from x
         // = 20 when it has none.
         var loadedObstacles = nextObstacleIndicator.GetLoadedObstacles();
         if (loadedObstacles.Count > 0)
         {
             var lastLoadedObstacle = loadedObstacles[loadedObstacles.Count - 1];
             lastCourseObjectPosition = lastLoadedObstacle.position;
         }
         else
         {
             lastCourseObjectPosition = Vector3.right * 20;
         }
         //Randomize a sequence based on the course name used (it is used as the seed really)
         var seed = string.Empty;
         if (GameController.IsInChampionship())
         {
             seed += SingletonOverScenes<GameController>.instance.championship.id;
         }
         seed += eventDefinition.course;
         // The seed combines the championship id with the course name, so the same course in the
         // same championship gets the same layout every time.
         UnityEngine.Random.InitState(seed.GetHashCode());
 
 
         var courseHolder = EventController.instance.course.transform;
         var loadedObjects = new List<Transform>();
         // The first slot sits 14 units past the anchor.
         var curPos = lastCourseObjectPosition.x + 14f;
         var maxObjects = 5;
         var maxStacks = 3;
         for (int i = 0; i < maxObjects; i++)
         {
             // Integer Range excludes the upper bound, so each of the 5 slots stacks 0 to 2
             // obstacles. Obstacles in a stack are 2 units apart, starting at a height between 1
             // and 6.
             var objectAmount = UnityEngine.Random.Range(0, maxStacks);
             var height = 1 + UnityEngine.Random.Range(0f, 5f);
 
             for (int j = 0; j < objectAmount; j++)
             {
                 var newObject = GameObject.Instantiate(obstaclePrefab, courseHolder);
                 newObject.transform.position = new Vector3(curPos, height + j * 2, 0);
                 loadedObjects.Add(newObject.transform);
             }
 
             var newScrap = GameObject.Instantiate(scrapPickupPrefab, courseHolder);
             // Each slot gets one scrap pickup 7 units ahead of it, at a height between 2 and 12.
             newScrap.transform.position = new Vector3(curPos + 7, UnityEngine.Random.Range(2f, 12f), 0);
             loadedObjects.Add(newScrap.transform);
             // Slots end up 14 to 18 units apart.
             curPos += 14f + UnityEngine.Random.Range(0f, 4f);
         }
 
         nextObstacleIndicator.AddToObstacles(loadedObjects);
     }
 
     public override string GetFormattedQualification()
     {
         return GetFormattedResult(qualifyGoal);
     }
     public override string GetFormattedResult(float result)
     {
         // Example: 12.345 shows as "12.35m" and 12 as "12m".
         return result.ToString("0.##") + "m";
     }
 
     private void OnShootWasOnGround(bool wasOnGround, Bullet bullet)
     {
         // Only shots fired from the ground during a live, unfailed attempt count as jumps.
         if (wasOnGround && !hasFailed && hasStarted)
         {
             numOfJumps++;
             athlete0.dontLandOnFeet = true;
         }
     }
 
     private void OnSuccessfulLanding(bool isSuccess)
     {
         // Landings while controls are locked are ignored. The flag clears once the athlete is
         // airborne again.
         if (!athlete0.controlsLocked)
         {
             onGroundButNotStopped = true;
         }
     }
 
     private void LandStep()
     {
         athlete0.ammoMeter.Reload(false, 1f, true);
         jumpStepActive = true;
         jumpStepFailTime = Time.realtimeSinceStartup + 6;
         shootAgainIndication.gameObject.SetActive(true);
         shootAgainIndication.text = "JUMP " + numOfJumps;
     }
 
     public override void OnUpdate()
     {
         if (!hasStarted)
             return;
 
         foreach (var athlete in athletes)
         {
             if (athlete.groundStatus == Athlete.GroundStatus.InAir && !hasJumped)
             {
                 // Latched once, at the first frame any athlete is airborne.
                 hasJumped = true;
                 if (numOfJumps == 0)
                 {
                     numOfJumps = Mathf.Min(numOfJumps, 1);
                     athlete0.dontLandOnFeet = true;
                 }
                 if (jumpStepActive)
                 {
                     jumpStepActive = false;
                     TimeScaler.instance.ChangeTimeScale(1, 0.2f);
                     EventController.instance.cam.ExitZoomOffset();
                     shootAgainIndication.gameObject.SetActive(false);
                 }
             }
 
             if (athlete.transform.position.x > startX)
             {
                 // Crossing the board x while still on the ground without jumping makes the
                 // athlete fall, and this counts as the jump.
                 if (numOfJumps == 0 && athlete.onGround && !hasJumped)
                 {
                     athlete.FallDown(false);
                     athlete0.dontLandOnFeet = true;
                     hasJumped = true;
                     AudioHub.instance.Play("letGoBar");
                 }
             }
 
             var diff = athlete.transform.position.x - startX;
             // Distance only updates while the attempt is undecided and the athlete is past the
             // board, so moving back behind the board never lowers it.
             if(!hasFailed && !hasSuccess && diff >= 0f)
                 jumpLength = Mathf.Max(0, diff * METER_CONVERSION);
         }
 
 
         // Realtime is used, so slow motion does not stretch this deadline.
         if (jumpStepActive && Time.realtimeSinceStartup > jumpStepFailTime)
         {
             if(!TryEvaluateQualification(jumpLength, true))
             {
                 Fail();
             }
             
             TimeScaler.instance.ChangeTimeScale(1, 0.2f);
             EventController.instance.cam.ExitZoomOffset();
 
             shootAgainIndication.gameObject.SetActive(false);
             jumpStepActive = false;
         }
 
         if(onGroundButNotStopped && athlete0.groundStatus == Athlete.GroundStatus.InAir)
         {
             onGroundButNotStopped = false;
         }
 
         if(!hasFailed && !hasSuccess)
         {
             EventController.instance.SetDistanceMeter(jumpLength);
         
             // Detect when grounded again and stopped
             if (hasJumped && athlete0.groundStatus != Athlete.GroundStatus.InAir)
             {
                 // "Stopped" means horizontal speed below 0.1 while not kinematic. Only then is
                 // the attempt evaluated.
                 if(Mathf.Abs(athlete0.body.velocity.x) < 0.1f && athlete0.groundStatus != Athlete.GroundStatus.Kinematic)
                 {
                     onGroundButNotStopped = false;
                     nextObstacleIndicator.RemoveAndDisable();
 
                     if (!TryEvaluateQualification(jumpLength, true))
                     {
                         Success(false);
                     }
                 }
             }
         }
     }
 
     protected override void SetQualifyGoal()
     {
         base.SetQualifyGoal();
         // Each level above 1 adds 5 m, and gold is twice the qualifying mark. Example: base 10 at
         // level 3 gives qualify 20 and gold 40.
         qualifyGoal += (GameController.GetLevelModifier() * 5f);
         goldGoal = qualifyGoal * 2f;
     }
 
     public override float GetResultFactor()
     {
         EventController.instance.successScreen.SetMedalGoals(goldGoal.ToString() + "m");
         
         // Reaching the qualifying mark scores 0.1 because of the clamp. Halfway to gold scores
         // 0.5, and reaching gold or beyond scores 1.
         return Mathf.Clamp(Mathf.InverseLerp(qualifyGoal, goldGoal, jumpLength), 0.1f, 1f);
     }
 
     private void OnDrawGizmos()
     {
         var pos = lastCourseObjectPosition;
         Gizmos.color = Color.black;
         if (Application.isPlaying)
         {
             // Draws a vertical line, 20 units high, where the random run was anchored. It shows
             // only in play mode.
             Gizmos.DrawLine(new Vector3(pos.x, 0, 0), new Vector3(pos.x, 20, 0));
         }
     }
 }
