/*
 * Scrolls a cloud layer with the map. Init, called by MoveMap, scales the cloud and computes its
 * horizontal bound. AdjustCloud places the cloud at the same fraction of that bound as the map's
 * x.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveCloud : MonoBehaviour {
	private float _xRate;
	private float _mapBoundX;
	private float _cloudBoundX;
	private Vector3 _vec3;

	public void Init(float mapBoundX, Vector3 scale) {
		_mapBoundX = mapBoundX;
		
		CanvasScaler cScaler = transform.parent.GetComponent<CanvasScaler>();
		RectTransform rt = GetComponent<RectTransform>();
		
		// rect.width is unscaled, so the scale is applied here, e.g. width 2000 at scale 1 against
		// a 1280 reference width gives a bound of 360.
		_cloudBoundX = ((rt.rect.width * scale.x) - cScaler.referenceResolution.x)/2;
		transform.localScale = scale;
		
		_vec3 = new Vector3(0, 0, 0);
	}
	
	public void AdjustCloud(float posX) {
		// A map at its right bound gives ratio 1 and puts the cloud at its own right bound.
		float ar = posX / _mapBoundX;
		
		_vec3.x = _cloudBoundX * ar;
		
		transform.localPosition = _vec3;
	}
}
