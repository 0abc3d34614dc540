/*
 * Shows one inventory entry as a UI box. Awake caches four named child objects. SetItem then fills
 * the name, the function text and the owned count from the given item and the player data
 * singleton, so it must run after Awake. GetItemId returns -1 while no item is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryBox : MonoBehaviour
{
	private GameObject _iconImg;
	private GameObject _nameText;
	private GameObject _descText;
	private GameObject _countText;
	private Item _item;

	public string CountFormat = "<size=15>x</size>{0}";
	
	// Use this for initialization
	void Awake () {
		_iconImg = transform.FindChild("ItemSpr").gameObject;
		_nameText = transform.FindChild("NameText").gameObject;
		_descText = transform.FindChild("DescText").gameObject;
		_countText = transform.FindChild("CountText").gameObject;
	}

	public void SetItem(Item item) {
		// Setting the same item again skips Refresh, so the count is not re-read in that case.
		if(_item != item) {
			_item = item;
			Refresh();
		}
	}

	private void Refresh() {
		_nameText.GetComponent<Text>().text = _item.NameStr;
		_descText.GetComponent<Text>().text = _item.FunctionStr;
		PlayerData mData = PlayerData.GetInstance();
		// CountFormat's {0} receives the owned count, e.g. a count of 3 gives the small-sized x
		// followed by 3.
		_countText.GetComponent<Text>().text = string.Format(CountFormat, mData.getInventoryCount(_item.ItemId));
	}

	public int GetItemId() {
		if(_item != null) {
			return _item.ItemId;
		}
		else {
			return -1;
		}
	}
}
