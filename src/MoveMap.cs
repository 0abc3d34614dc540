/*
 * Lets the player drag the map horizontally, with a glide after release. Awake scales the map so
 * its height fills the canvas reference height, derives the horizontal bound from the scaled
 * width, and hands the same bound and scale to the cloud. A drag moves the map by the pointer
 * delta. On release, the last delta keeps moving it each frame, shrinking by TraceDiminish until
 * both axes fall inside TraceTolerance. Every move goes through BoundMap, which clamps x, pins y
 * to 0 and moves the cloud.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoveMap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {
	public float TraceDiminish;
	public float TraceTolerance;
	public GameObject CloudObj;
	public GameObject ParentCanvas;
	private bool _isTracing;
	private Vector3 _lastDelta;
	private Vector3 _boundVec;

	private RectTransform _rt;
	private float _boundX;
	private float _scale;
	
	// Use this for initialization
	void Awake () {
		_isTracing = false;
		_lastDelta = new Vector3();
		_boundVec = new Vector3();
		CanvasScaler cScaler = transform.parent.GetComponent<CanvasScaler>();
		Vector2 resRes = cScaler.referenceResolution;
		_rt = GetComponent<RectTransform>();
		float orgWidth = _rt.rect.width;
		float orgHeight = _rt.rect.height;

		//scale the map
		_scale = resRes.y / orgHeight;
		
		Vector3 v3 = new Vector3(_scale, _scale, 1);
		_rt.transform.localScale = v3;

		//use the original width to scale the map
		_boundX = ((orgWidth * _scale) - cScaler.referenceResolution.x)/2;
		CloudObj.GetComponent<MoveCloud>().Init(_boundX, v3);
		
		_boundVec.Set(1000f, 0f,0f);
		// The start position of x 1000 is clamped at once by BoundMap if the bound is smaller.
		transform.localPosition = _boundVec;

		BoundMap();
	}
	
	#region IBeginDragHandler implementation
	
	public void OnBeginDrag (PointerEventData eventData)
	{
		// A new drag cancels any glide still running.
		_isTracing = false;
	}
	
	#endregion
	#region IDragHandler implementation
	
	public void OnDrag (PointerEventData eventData)
	{
		Vector3 delta = eventData.delta;
		transform.localPosition += delta;
		BoundMap();
	}
	
	#endregion
	#region IDropHandler implementation
	
	public void OnDrop (PointerEventData eventData)
	{
	}
	
	#endregion
	#region IEndDragHandler implementation
	
	public void OnEndDrag (PointerEventData eventData)
	{
		_isTracing = true;
		
		// Only the pointer delta of the final drag frame seeds the glide, and z is zeroed.
		_lastDelta.Set(eventData.delta.x, eventData.delta.y, 0);
	}
	
	#endregion

	void Update() {
		
		if(_isTracing) {
			transform.localPosition += _lastDelta;
			// A factor below 1 shrinks the glide geometrically, e.g. 0.9 turns a delta of 10 into
			// 9, then 8.1.
			_lastDelta *= TraceDiminish;
			
			if(_lastDelta.x > -TraceTolerance && _lastDelta.x < TraceTolerance
			   && _lastDelta.y > -TraceTolerance && _lastDelta.y < TraceTolerance) {
				_lastDelta.Set(0,0,0);
				_isTracing = false;
			}
			BoundMap();
		}
	}

	private void BoundMap() {
		_boundVec.Set(transform.localPosition.x, transform.localPosition.y, 0f);

		if(_boundVec.x < (-_boundX)) {
			_boundVec.x = -_boundX;
		}
		else if(_boundVec.x > _boundX) {
			_boundVec.x = _boundX;
		}

		// Both branches set y to 0, so the map never moves vertically.
		if(_boundVec.y < 0) {
			_boundVec.y = 0;
		}
		else if(_boundVec.y > 0) {
			_boundVec.y = 0;
		}

		transform.localPosition = _boundVec;

		// The cloud always follows the clamped x, not the raw drag position.
		CloudObj.GetComponent<MoveCloud>().AdjustCloud(_boundVec.x);
	}
}
