using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the stadium track once at Start and then keeps a fixed ring of running tiles around the
/// camera by moving them instead of creating new ones.
/// </summary>
public class TrackArtGenerator : MonoBehaviour {

	[System.Serializable]
	public class DetailedTilePart
	{
		public GameObject go;
		public float tileSize = 1;
		public float likeliness = 1;

		public bool generateCrowd = false;

		public Vector3[] crowdPositions;
	}

	[System.Serializable]
	public class CourseTrackTiles
	{
		public GameObject trackNoTrackGround;
		public GameObject[] trackStartGrounds;
		public GameObject trackTileGround;
	}

	/// <summary>
	/// Empty tiles placed behind the start grounds, so the track starts at z = -30 with tiles of
	/// 10.
	/// </summary>
	private int tilesBehindStart = 3;
	private int numberOfTiles = 9;

	private float tileLenght = 10;

	/// <summary>
	/// Overwritten in GenerateTrack with the length of trackStartGrounds; LateUpdate uses it to
	/// stop pulling tiles back onto the start area.
	/// </summary>
	private int numberOfStartTiles = 1; // Those are the grounds in the event controller, not the empty ones

	[Header("Track tiles")]
	public CourseTrackTiles defaultCourseTrackTiles;

	public CourseTrackTiles shootingCourseTrackTiles;
	public CourseTrackTiles longjumpCourseTrackTiles;
	public CourseTrackTiles divingCourseTrackTiles;

	private CourseTrackTiles currentCourseTrackTiles;

	[Header("Ground tiles")]
	public GameObject groundFront;
	public GameObject groundBack;
	public GameObject groundBackWall;

	[Header("Background tiles")]
	public DetailedTilePart[] backgroundRow1;
	public DetailedTilePart[] backgroundRow1Platform;
	public DetailedTilePart[] backgroundRoof;

	public enum TileType
	{
		empty = 0,
		start = 1,
		track = 2,
		finish = 3
	}

	private List<GameObject> tilesList;

	// Components
	Transform mainCameraRootTransform;
	BoxCollider levelGroundCollider;

	private CourseVisualsScriptableObject currentCourseVisualsData;

	// This object have to be disabled
	Transform tileParts;

	// TrackLayer will be the empty object where we'll put our tiles
	Transform trackLayerParent;

	// Scripts on the same object
	BackgroundObjectsGenerator backgroundObjectsGeneratorScript;
	TrackColorGenerator trackColorGeneratorScript;
	CourseFlags courseFlagsScript;

	// Use this for initialization
	void Start ()
	{
		tileParts = transform.Find("TileParts");

		tileParts.gameObject.SetActive(false);

		trackLayerParent = transform.Find("TrackLayer");

		// Start depends on these child names; Find returns null and the next call throws if one is
		// renamed.
		levelGroundCollider = transform.Find("GroundCollider").GetComponent<BoxCollider>();

		// disable for diving scene, for now
		if (SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene == GameController.EventName.Diving)
			levelGroundCollider.enabled = false;
		else
		{
			// One long collider under the whole course, so the run never depends on the per-tile
			// colliders while tiles are being moved.
			float colliderSize = 1000;

			levelGroundCollider.size = new Vector3(15, levelGroundCollider.size.y, colliderSize);
			// Centred at z = 495 so it starts 5 before the first tile centre (half a tile) and
			// runs 1000 forward; y is shifted so its top sits at y = 0.
			levelGroundCollider.center = new Vector3(0, levelGroundCollider.size.y * -0.5f, colliderSize/2 - tileLenght/2 );
		}

		backgroundObjectsGeneratorScript = GetComponent<BackgroundObjectsGenerator>();
		trackColorGeneratorScript = GetComponent<TrackColorGenerator>();
		courseFlagsScript = GetComponent<CourseFlags>();

		// Read before GenerateTrack so LateUpdate has a camera as soon as tiles exist.
		mainCameraRootTransform = SingletonMonoBehaviour<EventController>.instance.cam.cameraGroup;

		if (SingletonOverScenes<GameController>.instance != null) {
			GenerateTrack(SingletonOverScenes<GameController>.instance.championship);
		} else {
			GenerateTrack();
		}
	}

	void LateUpdate(){

		// if a new ground tile is hidden behind the camera, this code ensures we rearrange the tiles at the back of the list
		// and place them at the front of the list

		if( tilesList.Count > 0)
		{
			GameObject previousFirstGameObject = tilesList[0];

			GameObject firstGameObject = previousFirstGameObject;

			// Tile position divided by tile length, truncated, e.g. x = 47 gives index 4; it
			// limits how far the backward loop can recycle.
			int iTileIndex = (int)(firstGameObject.transform.position.x / tileLenght);

			Vector3 finalCameraPosition = new Vector3(mainCameraRootTransform.position.x,0,0);

			// Whole tiles between camera and the first running tile; at 2 the ring is in balance,
			// above it tiles move forward, below it back.
			int tilesBehindCamera = (int)((finalCameraPosition.x - firstGameObject.transform.position.x) / tileLenght);

			for(; tilesBehindCamera > 2; tilesBehindCamera--)
			{
				firstGameObject = tilesList[0];
				// The first tile goes one tile length past the current last one, then moves to the
				// end of the list so the list stays ordered by position.
				firstGameObject.transform.localPosition = tilesList[tilesList.Count-1].transform.localPosition + new Vector3(0,0,tileLenght);
				tilesList.Remove(firstGameObject);
				tilesList.Add(firstGameObject);
			}

			// Lower bound on iTileIndex that keeps the backward loop off the start tiles; with one
			// start tile it is 1.
			int minTileIndexOffset = 2 + (numberOfStartTiles - 1) -1;
			// Reduce tiles' pos on the opposite direction
			for(; tilesBehindCamera < 2 && iTileIndex > minTileIndexOffset; tilesBehindCamera++, iTileIndex--)
			{
				GameObject lastFakeGround = tilesList[tilesList.Count-1];
				firstGameObject = tilesList[0];
				// Mirror of the forward loop: the last tile goes one length before the first and
				// is put at the head of the list.
				lastFakeGround.transform.localPosition = firstGameObject.transform.localPosition - new Vector3(0,0,tileLenght);
				tilesList.Remove(lastFakeGround);
				tilesList.Insert(0, lastFakeGround);
			}

			// If After using while tilesArray[0] is different !!!
			if( tilesList[0] != previousFirstGameObject )
			{
				// Only when there was room behind does tilesList[0] count as the back crowd
				// section; otherwise null is passed.
				bool hasCrowdInBack = iTileIndex > minTileIndexOffset;

				// Previous Track tile
				GameObject backCrowdSectionTile = hasCrowdInBack? tilesList[0] : null;
				// First Track tile
				GameObject oldestCrowdSectionTile = tilesList[tilesList.Count - 1];
				// Last Track tile
				GameObject closestCrowdSectionTile = tilesList[tilesList.Count - 2];

				// Called only when the ring changed, not every frame.
				SingletonMonoBehaviour<CrowdWaveControl>.instance.SetActiveTiles( backCrowdSectionTile, oldestCrowdSectionTile, closestCrowdSectionTile);
			}
		}
	}

	/// <summary>
	/// A null championship, or one with no matching resource, uses the "Default" course visuals.
	/// </summary>
	public void GenerateTrack(Championship championship = null){

		currentCourseVisualsData = null;

		if ( championship != null ) {
			string resourcePath = "CourseVisualsData/CourseColors - " + championship.flag;
			currentCourseVisualsData = Resources.Load(resourcePath) as CourseVisualsScriptableObject;
		}

		if (currentCourseVisualsData == null)
		{
			Debug.Log("<color=orange>Failed to load currentCourseVisualsData (fallback to default)</color>");

			currentCourseVisualsData = Resources.Load("CourseVisualsData/CourseColors - " + "Default") as CourseVisualsScriptableObject;
		}

		// Only running tiles are added; empty and start tiles never move once placed.
		tilesList = new List<GameObject>();

		currentCourseTrackTiles = defaultCourseTrackTiles;

		if(SingletonMonoBehaviour<EventController>.instance != null)
		{
			if (SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene == GameController.EventName.Shooting)
				currentCourseTrackTiles = shootingCourseTrackTiles;

			else if (SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene == GameController.EventName.LongJump)
				currentCourseTrackTiles = longjumpCourseTrackTiles;

			else if (SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene == GameController.EventName.Diving)
				currentCourseTrackTiles = divingCourseTrackTiles;
		}

		// Set the number of tiles that will be the game start grounds (ex : in Shooting -> 2)
		numberOfStartTiles = currentCourseTrackTiles.trackStartGrounds.Length;

		// Colours go on the shared material before any tile is built.
		trackColorGeneratorScript.SetTrackColors(currentCourseVisualsData);
		courseFlagsScript.SetCourseFlag( (championship==null)? string.Empty : championship.flag );

		// Empty
		Vector3 instancePosition = new Vector3(0, 0, -(tilesBehindStart * tileLenght));
		// Empty tiles come first and start grounds follow, one tile length apart, each in the
		// order given in trackStartGrounds.
		for( int i = 0; i < tilesBehindStart + currentCourseTrackTiles.trackStartGrounds.Length; i++)
		{
			TileType currentTileType = TileType.empty;

			GameObject instanceGO = currentCourseTrackTiles.trackNoTrackGround;
			int currentTileTypeIndex = 0;

			// Start
			if( i >= tilesBehindStart)
			{
				int adjustedIndex = i- tilesBehindStart;
				currentTileType = TileType.start;
				instanceGO = currentCourseTrackTiles.trackStartGrounds[adjustedIndex];
				currentTileTypeIndex = adjustedIndex;
			}

			BuildTrackTile(instanceGO, instancePosition, currentTileType, currentTileTypeIndex);

			instancePosition = instancePosition + new Vector3(0, 0, tileLenght);

		}

		// Track
		for(int i = 0; i < numberOfTiles; i++)
		{
			GameObject instanceGO = currentCourseTrackTiles.trackTileGround;

			BuildTrackTile(instanceGO, instancePosition, TileType.track);

			instancePosition = instancePosition + new Vector3(0, 0, tileLenght);

		}

		// Set last track tile position for crowd activation
		int tilesListCount = tilesList.Count;
		// Needs at least two running tiles; numberOfTiles = 9 provides them. The last two become
		// the active crowd sections.
		SingletonMonoBehaviour<CrowdWaveControl>.instance.SetActiveTiles( tilesList[tilesListCount-1], tilesList[tilesListCount-2], null );
	}

	/// <summary>
	/// Creates one "Tile" parent with ground, background and crowd layers, then combines the ground
	/// and background meshes into one each.
	/// </summary>
	void BuildTrackTile (
		GameObject instanceGO,
		Vector3 tilePosition,
		TileType currentTileType,
		int currentTileTypeIndex = 0
	)
	{
		// Create sub parents
		GameObject tileParentGO = new GameObject("Tile");
		tileParentGO.transform.parent = trackLayerParent;
		tileParentGO.transform.localPosition = tilePosition;
		tileParentGO.transform.localRotation = Quaternion.identity;
		tileParentGO.layer = LayerMask.NameToLayer("Ground");
		tileParentGO.tag = "Ground";

		// Add to tilesList
		if (currentTileType == TileType.track)
		{
			tileParentGO.name = tileParentGO.name + " (track) " + tilesList.Count;
			tilesList.Add(tileParentGO);
		}

		// Add ground collider
		if (levelGroundCollider.enabled)
		{
			var groundCollider = tileParentGO.AddComponent<BoxCollider>();
			// Slightly longer than the tile length of 10 so neighbouring colliders overlap and
			// there is no seam between them.
			groundCollider.size = new Vector3(10, levelGroundCollider.size.y, 10.2f);
			groundCollider.center = new Vector3(0, levelGroundCollider.size.y * -0.5f, 0);
		}

		// Runs before the layers are created and combined, so the objects it adds are not part of
		// the combined meshes.
		backgroundObjectsGeneratorScript.InstanciateObjectsForTile(currentTileType, currentCourseVisualsData, tileParentGO, currentTileTypeIndex);

		// Create layers for the static batching
		GameObject groundLayer = CreateGameObject(tileParentGO.transform, "GroundLayer");
		GameObject backgroundLayer = CreateGameObject(tileParentGO.transform, "BackgroundLayer");
		GameObject crowdLayer = CreateGameObject(tileParentGO.transform, "CrowdLayer");

		// Instanciate ground prefabs
		if (instanceGO != null)
			InstantiateObject(instanceGO, Vector3.zero, Vector3.one, groundLayer.transform);


		InstantiateObject(groundFront, new Vector3(groundFront.transform.localPosition.x, 0, 0), groundFront.transform.localScale, groundLayer.transform);
		InstantiateObject(groundBack, new Vector3(groundBack.transform.localPosition.x, 0, 0), groundBack.transform.localScale, groundLayer.transform);
		InstantiateObject(groundBackWall, new Vector3(groundBackWall.transform.localPosition.x, 0, 0), groundBackWall.transform.localScale, backgroundLayer.transform);

		FillTrackWithSubTiles(backgroundRow1, backgroundLayer.transform, crowdLayer.transform);
		FillTrackWithSubTiles(backgroundRow1Platform, backgroundLayer.transform, crowdLayer.transform);

		// Second copy of the background rows shifted 11 back in x and raised to the platform
		// height; needs backgroundRow1Platform to have at least one entry.
		Vector3 offsetForBackgroundOutsideTheTrack = new Vector3(- 10 - 1, backgroundRow1Platform[0].go.transform.localPosition.y, 0);

		FillTrackWithSubTiles(backgroundRow1, backgroundLayer.transform, crowdLayer.transform, offsetForBackgroundOutsideTheTrack);
		FillTrackWithSubTiles(backgroundRow1Platform, backgroundLayer.transform, crowdLayer.transform, offsetForBackgroundOutsideTheTrack);
		FillTrackWithSubTiles(backgroundRoof, backgroundLayer.transform, crowdLayer.transform, offsetForBackgroundOutsideTheTrack);

		// Combine meshes for static batching
		CombineChildMeshes(groundLayer, "Default");
		CombineChildMeshes(backgroundLayer, "Background");

	}

	/// <summary>
	/// Fills one tile length with randomly chosen parts laid end to end, each centred within the
	/// tile. A part list with no part of size 10 or less, or a part of size 0, keeps the loop from
	/// ending.
	/// </summary>
	void FillTrackWithSubTiles( DetailedTilePart[] detailedTilePartsArray, Transform parentGo,Transform crowdParentGo, Vector3? subtileOffset = null)
	{
		if (subtileOffset == null)
			subtileOffset = Vector3.zero;

		float positionOffset = 0;

		// The last part can run past the tile end, since only the remaining length limits the
		// choice.
		while (positionOffset < tileLenght)
		{
			DetailedTilePart backgroundTileSelected = GetRandomTile( detailedTilePartsArray, tileLenght - positionOffset );

			// Instanciate
			Vector3 tilePosition = new Vector3(backgroundTileSelected.go.transform.localPosition.x, backgroundTileSelected.go.transform.localPosition.y, positionOffset + backgroundTileSelected.tileSize/2);

			// Center local position
			tilePosition = tilePosition - new Vector3(0,0,tileLenght/2);

			// Adjust local position
			tilePosition = tilePosition + subtileOffset.Value;

			InstantiateObject(backgroundTileSelected.go, tilePosition, Vector3.one, parentGo);

			// Add crowd and move position value
			positionOffset = positionOffset + backgroundTileSelected.tileSize;

			if (backgroundTileSelected.generateCrowd)
			{
				var c = SingletonMonoBehaviour<CrowdWaveControl>.instance;

				var crowdCharacterPrefab = Resources.Load<CrowdCharacter>("BackgroundObjects/Crowd/CrowdCharacter");

				var parentTile = parentGo.parent.gameObject;

				for ( int j = 0; j < backgroundTileSelected.crowdPositions.Length; j++ ) {

					// Draws a number from 0 to 19 and keeps values under 10, so each crowd slot is
					// filled about half the time.
					int percentage = Random.Range( 0, 100 / 5 );
					if ( percentage < ( 100 / 10 ) ) {

						var crowdCharacter = Instantiate( crowdCharacterPrefab );

						crowdCharacter.transform.parent = crowdParentGo;
						crowdCharacter.transform.localPosition = tilePosition + backgroundTileSelected.crowdPositions[j];

						c.AddCharacter(crowdCharacter, parentTile);
					}
				}
			}
		}
	}

	private void InstantiateObject(GameObject instanceGO, Vector3 instanceLocalPosition, Vector3? scale = null, Transform parentTransform = null)
	{
		if (scale == null) scale = Vector3.one;

		// Spawned at this object's position, then re-parented and given its local position, so the
		// final placement uses local coordinates only.
		GameObject background = Instantiate(instanceGO, transform.position, Quaternion.identity);

		if (parentTransform == null)
			background.transform.parent = transform;
		else
			background.transform.parent = parentTransform;

		background.transform.localScale = scale.Value;
		background.transform.localRotation = Quaternion.identity;
		background.transform.localPosition = instanceLocalPosition;

		// Marked static so Unity's static batching can use it, in addition to the manual mesh
		// combine.
		background.isStatic = true;
	}

	/// <summary>
	/// Weighted random choice among the parts no bigger than maxTileSize. Likeliness is truncated
	/// to int, so 0.9 counts as 0. If no part fits or every weight is 0, the final index is out of
	/// range and throws.
	/// </summary>
	DetailedTilePart GetRandomTile(DetailedTilePart[] backgroundTilesArray, float maxTileSize = Mathf.Infinity)
	{
		// Filter only allowed regarding maxSize
		List<DetailedTilePart> newList = new List<DetailedTilePart>();
		for(int i=0; i<backgroundTilesArray.Length; i++)
		{
			if (backgroundTilesArray[i].tileSize <= maxTileSize)
				newList.Add(backgroundTilesArray[i]);
		}
		backgroundTilesArray = newList.ToArray();

		// Condition to pick one from all based on likeliness
		int[] selectRatio = new int[backgroundTilesArray.Length];
		for (int i = 0; i < backgroundTilesArray.Length; i++)
		{
			selectRatio[i] = (int)backgroundTilesArray[i].likeliness;
		}

		// Sum
		int sum = 0;
		foreach (int ratio in selectRatio)
			sum += ratio;

		// select a random number depending of all likeliness sums
		int r = UnityEngine.Random.Range(0, sum);
		int index = 0;

		// Select element regarding likelness
		int tmpIndex = 0;
		for (index = 0; index < selectRatio.Length; ++index)
		{
			tmpIndex += selectRatio[index];
			if (tmpIndex > r)
				break;
		}

		return backgroundTilesArray[index];
	}



	GameObject CreateGameObject (Transform parent, string name)
	{
		return new GameObject (name) {
			transform = {
				parent = parent,
				localPosition = Vector3.zero,
				localRotation = Quaternion.identity
			}
		};
	}

	/// <summary>
	/// Combines all child mesh prefabs into one mesh and creates a static mesh. Add to child prefabs and call on the instantiated parent object.
	/// The parent object cannot move after this call, but has a single mesh filter and renderer making it more efficient
	/// </summary>
	/// <param name="parentObject">Parent object that is created while instantiating a level part</param>
	/// <param name="layerName">Optional layername that is set on the instantiated (and combined) prefab</param>
	void CombineChildMeshes (GameObject parentObject, string layerName = "Default") {

		// All combined meshes get the material of the first child found, so the children of one
		// layer are expected to share a material.
		Material mat = null;
		MeshRenderer meshRenderer = parentObject.AddComponent<MeshRenderer> ();
		MeshFilter[] meshFilters = parentObject.GetComponentsInChildren<MeshFilter> ();

		// Combine all the meshes from children
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		Matrix4x4 myTransform = parentObject.transform.worldToLocalMatrix;

		for (int i = 0; i < meshFilters.Length; i++) {
			combine[i].mesh = meshFilters[i].sharedMesh;
			// Each child matrix is made relative to the parent so the combined mesh lines up in
			// the parent's local space.
			combine[i].transform = myTransform * meshFilters[i].transform.localToWorldMatrix;
			meshFilters[i].gameObject.SetActive(false); //disable

			if (mat == null)
				mat = meshFilters[i].gameObject.GetComponent<Renderer>().sharedMaterial;
		}

		// Create a new mesh on the parent object
		MeshFilter mf = (MeshFilter)parentObject.AddComponent (typeof(MeshFilter));
		mf.mesh = new Mesh ();

		// Add combined meshes on child objects as a single mesh on the parent object
		mf.mesh.CombineMeshes (combine);

		// Set the material
		meshRenderer.material = mat;

		// Ensure the parent is active
		parentObject.gameObject.SetActive (true);

		// Label so we can see that the mesh was combined
		parentObject.name = parentObject.name + " (combined in unity)";

		// Set this prefab layer if a layer name was given
		if (layerName != "Default") {
			parentObject.layer = LayerMask.NameToLayer (layerName);;
		}
	}

}
