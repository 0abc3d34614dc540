/*
 * Builds an endless course by loading scenes additively and laying their root objects end to end
 * along x. Start loads InitGenCount sections: one random head, then random picks from SectionList.
 * The root object of each loaded scene is found by the scene name, wrapped in an
 * EndlessGroundInfo, placed at the running bound and keyed by its start x. After the initial batch
 * is ready and InitForPlay has found the player, Update retires each section the player has passed
 * and raises the player's max speed for each one. When at most one section remains, it loads
 * PatchGenCount more asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndlessControlCenter : MonoBehaviour {

    public string[] HeadList;
    public string[] SectionList;
    public int InitGenCount;
    public int PatchGenCount;
    public float DisposeTolerance;
    public float MaxSpeedInc;

    /// <summary>
    /// X where the next section will be placed; it grows by each registered section's width.
    /// </summary>
    private float _currBound;
    private bool _isStart;
    /// <summary>
    /// Sections on the course, keyed by the x where each one starts.
    /// </summary>
    private Dictionary<float, EndlessGroundInfo> _activeInfoMap;
    /// <summary>
    /// Loaded sections by scene name; a hit makes LoadGroundObj place the existing object instead
    /// of loading the scene again.
    /// </summary>
    private Dictionary<string, EndlessGroundInfo> _infoMap;
    private List<float> _gcList;
    private GameObject _playerObj;
    private int _finishedCount;

    private List<string> _initQueue;

    private bool _hasInit;
    private bool _isLoadingAsync;
    private bool _hasInitForPlay;

    /// <summary>
    /// Names still to be drawn in this round. Drawn names are removed and the list is refilled from
    /// SectionList once it is empty, so each section comes up once per round.
    /// </summary>
    private List<string> _pendingGroundNameList;
    private GroundObjActivator _activator;

    private bool _isDestroyed;

	// Use this for initialization
	void Awake () {
        _isStart = true;
        Random.seed = Mathf.RoundToInt(Time.realtimeSinceStartup);
        _currBound = 0f;
        _finishedCount = 0;
        _hasInit = false;
        _isLoadingAsync = false;
        _hasInitForPlay = false;

        _activeInfoMap = new Dictionary<float, EndlessGroundInfo>();
        _infoMap = new Dictionary<string, EndlessGroundInfo>();
        _gcList = new List<float>();
        _initQueue = new List<string>();
        _activator = GetComponent<GroundObjActivator>();

        _pendingGroundNameList = new List<string>();
        InitPendingGroundObjList();

        _isDestroyed = false;
	}

    public void InitForPlay()
    {
        _hasInitForPlay = true;
        _playerObj = GameObject.FindGameObjectWithTag("Player");
    }

    private void InitPendingGroundObjList()
    {
        _pendingGroundNameList.Clear();
        for (int i = 0, j = SectionList.Length; i < j; i++)
        {
            _pendingGroundNameList.Add(SectionList[i]);
        }
    }

	// Use this for initialization
	void Start () {
        Generate(InitGenCount, false);
	}

    private void Generate(int genCount, bool isAsync)
    {
        int currGen = 0;
        // Only the first call places a head section, and that head counts toward genCount.
        if (_isStart)
        {
            int randInst = GetRand(HeadList.Length);
            LoadGroundObj(HeadList[randInst], isAsync);
            _isStart = false;
            currGen++;
        }

        for (int i = currGen; i < genCount; i++)
        {
            if (_pendingGroundNameList.Count == 0)
            {
                InitPendingGroundObjList();
            }
            int randInst = -1;
            // Redraws while the pick belongs to a section still on the course, since its single
            // object cannot sit in two places.
            while (randInst == -1)
            {
                randInst = GetRand(_pendingGroundNameList.Count);
                string name = _pendingGroundNameList[randInst];
                if (_infoMap.ContainsKey(name))
                {
                    EndlessGroundInfo info = _infoMap[name];
                    if (info != null && info.IsActive)
                    {
                        randInst = -1;
                    }
                }
            }

            LoadGroundObj(_pendingGroundNameList[randInst], isAsync);
            _pendingGroundNameList.RemoveAt(randInst);
        }
    }

    private void LoadGroundObj(string name, bool isAsync)
    {
        if (_infoMap.ContainsKey(name))
        {
            EndlessGroundInfo info = _infoMap[name];
            registerActiveInfo(info, ref _currBound);

        }else{
            if (!isAsync)
            {
                // The scene's objects are not available yet, so the name is queued and WaitAndInit
                // finishes the setup after its delay.
                Application.LoadLevelAdditive(name);
                _initQueue.Add(name);
                Debug.Log("Loaded " + name);
                StartCoroutine(WaitAndInit());
            }else{
                Debug.Log("Load Async " + name);
                // Stops Update from requesting another batch until WaitAndInit clears this flag.
                _isLoadingAsync = true;
                _initQueue.Add(name);
                StartCoroutine(LoadAsync(name));
            }
        }
    }

    private IEnumerator LoadAsync(string name)
    {
        yield return Application.LoadLevelAdditiveAsync(name);
        StartCoroutine(WaitAndInit());
    }

    /// <summary>
    /// Places the section at currBound and advances the bound. A bound of 20 and a width of 15 put
    /// the section at x 20 under key 20 and move the bound to 35. The key reads the field before
    /// the ref update; both callers pass _currBound, so the two values match.
    /// </summary>
    private void registerActiveInfo(EndlessGroundInfo info, ref float currBound)
    {
        Vector3 pos = info.GameObj.transform.position;
        pos.x = currBound;
        info.GameObj.transform.position = pos;
        info.IsActive = true;
        _activeInfoMap[_currBound] = info;
        currBound += info.GameObj.GetComponent<SectionData>().SectionWidth;
    }

    /// <summary>
    /// Waits 0.1 s so loaded scene objects exist. Each root object must be named like its scene; one
    /// not found yet stays in the queue for the call its own load starts.
    /// </summary>
    private IEnumerator WaitAndInit()
    {
        yield return new WaitForSeconds(0.1f);
        // Iterates a copy because found names are removed from the queue inside the loop.
        foreach (string objName in _initQueue.ToArray())
        {
            Debug.Log("Init " + objName);
            GameObject obj = GameObject.Find(objName);
            if (obj != null)
            {
                EndlessGroundInfo info = new EndlessGroundInfo(objName, obj);
                _infoMap[objName] = info;
                registerActiveInfo(info, ref _currBound);
                _activator.ActivateGroundObject(obj);
                _initQueue.Remove(objName);
            }
        }
        _isLoadingAsync = false;
        // The initial batch counts as ready once exactly InitGenCount sections are active.
        if (!_hasInit && _activeInfoMap.Count == InitGenCount)
        {
            _hasInit = true;
        }
    }

    /// <summary>
    /// Returns 0..range-1.
    /// </summary>
    private int GetRand(int range)
    {
        return Random.Range(0, range);
    }

	// Update is called once per frame
	void Update () {
        if (_isDestroyed) return;
        // Waits for both the initial batch and InitForPlay, which finds the player.
        if (_hasInit && _hasInitForPlay)
        {
            Vector3 playerPos = _playerObj.transform.position;
            foreach (KeyValuePair<float, EndlessGroundInfo> entry in _activeInfoMap)
            {
                float posKey = entry.Key;
                EndlessGroundInfo info = entry.Value;
                // A section counts as passed once the player is beyond its far edge: key 20 and
                // width 15 mean x above 35.
                float cmpX = posKey + info.GameObj.GetComponent<SectionData>().SectionWidth;
                if (playerPos.x > cmpX)
                {
                    _finishedCount++;
                    Debug.Log("Finished Count " + _finishedCount);
                    _playerObj.GetComponent<PlayerMovement>().MaxVelocityX += MaxSpeedInc;
                    // Removal is deferred because the dictionary cannot change while it is being
                    // enumerated.
                    _gcList.Add(posKey);
                }
            }

            foreach (float posKey in _gcList)
            {
                EndlessGroundInfo info = _activeInfoMap[posKey];
                info.GameObj.SetActive(false);
                info.IsActive = false;
                Debug.Log("RemoveKey " + posKey);
                // The object is destroyed here, so dropping the name makes a later pick load the
                // scene afresh.
                _infoMap.Remove(info.Name);
                _activeInfoMap.Remove(posKey);
                Destroy(info.GameObj);
            }
            _gcList.Clear();

            // With at most one section left and no async load running, the next batch is loaded
            // asynchronously.
            if (_activeInfoMap.Count <= 1 && !_isLoadingAsync)
            {
                Generate(PatchGenCount, true);
            }
        }

	}

    public bool HasInit
    {
        get { return _hasInit; }
    }

    void OnDestroy()
    {
        // Stops Update from touching the sections destroyed below.
        _isDestroyed = true;
        Debug.Log("Destroy");
        foreach (KeyValuePair<string, EndlessGroundInfo> entry in _infoMap)
        {
            EndlessGroundInfo info = entry.Value;
            Debug.Log("Destroying " + info.Name);
            Destroy(info.GameObj);
        }

        foreach (string name in _initQueue)
        {
            StopCoroutine(LoadAsync(name));
        }
        _initQueue.Clear();

        _infoMap.Clear();
        _activeInfoMap.Clear();
        _gcList.Clear();
        StopCoroutine(WaitAndInit());
    }
}
