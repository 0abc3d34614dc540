/*
 * A lazily created singleton that caches scene objects found by tag. Each getter searches only
 * when its cached field is null; this includes Unity objects that have been destroyed, which
 * compare equal to null. The two constants getters fill both fields from one Constants-tagged
 * object, so calling either one also primes the other.
 */
using UnityEngine;

public class PlayData  {

	// GameObject related
	GameObject _cameraObj;
	WorldConstants _worldConstants;
	GameObject _playerObj;
	EnemyConstants _enemyConstants;

	// Some flags to be set

	private PlayData() {

	}

	private bool _isInit = false;
	private static PlayData _sInstance = null;
	//-----------------------------------------------------
	//get/set
	//-----------------------------------------------------
	// Remember, all the get() methods are slow, get and stoe!
	public GameObject GetCameraObj() {
		if (_cameraObj == null) {
			// Stays null if no MainCamera-tagged object exists, so the search repeats on the next
			// call.
			_cameraObj = GameObject.FindGameObjectWithTag ("MainCamera");
		}
		return _cameraObj;
	}

	public WorldConstants GetWorldConstants() {
		if (_worldConstants == null) {
			// With no Constants-tagged object, co is null and GetComponent throws.
			GameObject co = GameObject.FindGameObjectWithTag("Constants");
			_worldConstants = co.GetComponent<WorldConstants>();
			_enemyConstants = co.GetComponent<EnemyConstants>();
		}
		return _worldConstants;
	}

	public GameObject GetPlayerObj() {
		if (_playerObj == null) {
			_playerObj = GameObject.FindGameObjectWithTag("Player");
		}
		return _playerObj;
	}

	public EnemyConstants GetEnemyConstants() {
		if (_enemyConstants == null) {
			GameObject co = GameObject.FindGameObjectWithTag("Constants");
			// This mirrors GetWorldConstants, so one search serves both getters.
			_worldConstants = co.GetComponent<WorldConstants>();
			_enemyConstants = co.GetComponent<EnemyConstants>();
		}
		return _enemyConstants;
	}

	
	//-----------------------------------------------------
	//singleton
	//-----------------------------------------------------
	public static PlayData GetInstance()
	{
		// The private constructor leaves this the only way to get an instance; every later call
		// returns the first one.
		if (_sInstance == null) {
			_sInstance = new PlayData();
		}
		
		return _sInstance;
	}
}
