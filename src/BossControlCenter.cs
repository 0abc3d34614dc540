using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;


/// <summary>
/// Keeps ground and platform sections chained end to end around the player and hands boss fight
/// screens to the button controller; only one side of each chain is ever extended.
/// </summary>
public class BossControlCenter : MonoBehaviour {

    #region editor fields
    public GameObject BossObj;

    // background sections
    public GameObject CurrGroundObj;
    public GameObject LoopGroundObj;
    public GameObject CurrPlatformObj;
    public GameObject LoopPlatformObj;

    // boss fight objects
    public GameObject BossCloseUpObj;
    public GameObject ATBPatternObj;
    public GameObject ATBNormalResObj;
    public GameObject ATBClimaxResObj;


    // adjustable settings 
    public float DisposeTolerance;
    #endregion

    private GameObject _playerObj;

    private List<GameObject> _groundObjList;
    private List<GameObject> _platformObjList;

    // lists for removing
    private List<GameObject> _groundGCList;
    private List<GameObject> _platformGCList;

    private BtnBehaviour _btnBehaviour;

    private bool _hasStarted;

	// Use this for initialization
	void Awake () {
	    // The scene's starting sections seed each list, so the first removal check already has
	    // something to measure against.
	    _groundObjList = new List<GameObject>();
        _groundObjList.Add(CurrGroundObj);

        _platformObjList = new List<GameObject>();
        _platformObjList.Add(CurrPlatformObj);

        _groundGCList = new List<GameObject>();
        _platformGCList = new List<GameObject>();

        _hasStarted = false;
	}
    void Start() {
        PlayData playData = PlayData.GetInstance();
        _playerObj = playData.GetPlayerObj();

        // Set in Start rather than Awake because the player object is only fetched from PlayData
        // here.
        _playerObj.GetComponent<PlayerAction>().IsBossStage = true;

        // create 2 more sections
        SpawnNewLoopObj(ref CurrGroundObj, LoopGroundObj, ref _groundObjList);
        // Each new section is placed at the current one's x plus its SectionWidth, so the stage
        // begins with two sections per layer.
        SpawnNewLoopObj(ref CurrPlatformObj, LoopPlatformObj, ref _platformObjList);

        _btnBehaviour = GameObject.FindGameObjectWithTag("UIBtnController").GetComponent<BtnBehaviour>();
        _btnBehaviour.CloseUpScreenObj = Instantiate(BossCloseUpObj);
        _btnBehaviour.ATBPatternObj = Instantiate(ATBPatternObj);
        _btnBehaviour.ATBNormalResObj = Instantiate(ATBNormalResObj);
        _btnBehaviour.ATBClimaxResObj = Instantiate(ATBClimaxResObj);
    }
    /// <summary>
    /// Only raises the camera ceiling to 5; the fight proper begins in Update once the warning has
    /// finished.
    /// </summary>
    public void StartBossFight() {
        // call back from btn controller, dim screen completed event

        _btnBehaviour.StartWarning();
        this.BossObj.SetActive(true);
        this.BossObj.GetComponent<BossHulkLemur>().EnterFight();

        PlayData playData = PlayData.GetInstance();
        playData.GetCameraObj().GetComponent<MainCamTrace>().maxCamY = 5.0f;
    }
	// Update is called once per frame
	void Update () {

        // The _hasStarted flag makes StartFight run once, even though IsWarningCompleted stays
        // true on later frames.
        if (!_hasStarted && _btnBehaviour.IsWarningCompleted) {
            // activate fight when the warning is completed in BtnBehaviour
            _hasStarted = true;
            BossObj.GetComponent<BossHulkLemur>().StartFight();
        }


        // check if any of the bg object is out of the right bound, and spawn new ground/platform objects
        UpdateSpawnObj(_playerObj, ref CurrGroundObj, LoopGroundObj, ref _groundObjList, ref _groundGCList, DisposeTolerance);
        UpdateSpawnObj(_playerObj, ref CurrPlatformObj, LoopPlatformObj, ref _platformObjList, ref _platformGCList, DisposeTolerance);
	

       
	}

    /// <summary>
    /// A section is dropped when the player's x passes its left x plus SectionWidth plus tolerance.
    /// Example: x 10, width 20, tolerance 5 means removal once the player is past 35.
    /// </summary>
    void UpdateSpawnObj(GameObject positionObj, ref GameObject currObj, GameObject srcObj, ref List<GameObject> collection, ref List<GameObject> gcList, float tolerance) {
        bool needsSpawn = false;
        foreach (GameObject bgObj in collection) {
            float bgObjPosX = bgObj.transform.position.x;
            SectionData sectionData = bgObj.GetComponent<SectionData>();
            // get the right boundary (in world space) of this bg object
            bgObjPosX += sectionData.SectionWidth;
            // check if the player is dragged ahead of this object's right boundary, we will wait a while before removing this background asset
            if (positionObj.transform.position.x > bgObjPosX + tolerance) {

                // queue to the gc-stay List
                gcList.Add(bgObj);

                // Only one section is added per call, however many were queued for removal on this
                // frame.
                needsSpawn = true;
            }
        }

        // create a new object at the end
        if (needsSpawn) {
            // Spawning happens before removal, so currObj still points at a live section when the
            // next position is read.
            SpawnNewLoopObj(ref currObj, srcObj, ref collection);
        }

        // do remove if the dispose list is not empty
        if (gcList.Count > 0) {
            // Removal waits until after the foreach, because changing the collection while
            // iterating it would throw.
            foreach (GameObject gcObj in gcList) {
                Destroy(gcObj);
                collection.Remove(gcObj);
            }
            // clear the list
            gcList.Clear();
        }
    }

    void SpawnNewLoopObj(ref GameObject currObj, GameObject srcObj, ref List<GameObject> collection) {
        Vector3 originalPos = currObj.transform.position;
        SectionData sectionData = currObj.GetComponent<SectionData>();
        originalPos.x += sectionData.SectionWidth;

        GameObject newBgObj = Instantiate(srcObj);
        newBgObj.transform.position = originalPos;
        // Passing true keeps the world position just set, so the section lines up no matter how
        // the parent is transformed.
        newBgObj.transform.SetParent(this.transform.parent, true);

        currObj = newBgObj;
        collection.Add(newBgObj);
    }
    

}
