/*
 * Builds the inventory popup's list on Start. For each order key from the item data singleton, it
 * creates one InventoryBox per item, parents it to the container and stacks the boxes downward
 * from StartY. It then sets the container's size to fit the total height of the boxes.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections.Generic;

public class InventoryMenuScript : Popup {
	public GameObject InventoryObj;
	public GameObject InventoryContainerObj;
	public float StartY;

	private float _currY;
	
	// Use this for initialization
	#region implemented abstract members of Popup

	protected override void  Start ()
	{
		base.Start();
		_currY = StartY;
		float totalGap = 0.0f;
		ItemData mData = ItemData.GetInstance();
		List<int> mKeys = mData.GetOrderKeys();
		bool isFirst = true;
		
		foreach(int key in mKeys) {
			Debug.Log("Order = " + key);
			List<Item> mList = mData.GetItemListOfOrder(key); 
			// An order key with no item list is skipped and adds no height.
			if(mList != null ) {
				foreach(Item item in mList) {
					GameObject gObj = GameObject.Instantiate(InventoryObj);
					RectTransform rt = gObj.GetComponent<RectTransform>();
					// Passing false keeps the prefab's local layout instead of preserving its
					// world position.
					rt.SetParent(InventoryContainerObj.transform, false);
					if(isFirst) {
						isFirst = false;
						// Only the first box moves down by half its height, so its top edge rather
						// than its centre sits at StartY.
						_currY -= rt.rect.height/2;
					}
					Vector3 v3 = rt.localPosition;
					v3.y = _currY;
					rt.localPosition = v3;
					gObj.GetComponent<InventoryBox>().SetItem(item);
					// Each box steps down by its own height, e.g. StartY 0 with 80-high boxes puts
					// centres at -40, -120, -200.
					_currY = _currY - rt.rect.height;
					totalGap += rt.rect.height;
				}
			}
		}

		RectTransform crt = InventoryContainerObj.GetComponent<RectTransform>();
		// Width is fixed at 100 and sizeDelta.y is the summed box heights, e.g. three 80-high
		// boxes give 240.
		crt.sizeDelta = new Vector2(100, totalGap);
	}
	

	#endregion
}
