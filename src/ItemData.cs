/*
 * Loads item definitions from an XML text asset into one lazily created shared instance. Each item
 * is indexed by its id and grouped by its order value. The name and function text come from the
 * localization manager at load time, so items store the returned strings rather than the keys.
 * Callers walk GetOrderKeys in ascending order and fetch each group with GetItemListOfOrder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using SmartLocalization;

public class ItemData
{
    /// <summary>
    /// _itemMap maps an id to its item, _orderMap groups the items that share an order value in
    /// file order, and _orderKeys lists each distinct order once.
    /// </summary>
    private Dictionary<int, Item> _itemMap;
    private Dictionary<int, List<Item>> _orderMap;
    private List<int> _orderKeys;
    private ItemData()
    {
        _itemMap = new Dictionary<int, Item>();
        _orderMap = new Dictionary<int, List<Item>>();
        _orderKeys = new List<int>();
    }

    static ItemData _sInstance = null;
    /// <summary>
    /// The instance is created on the first call, and LoadItemData fills that one shared instance.
    /// </summary>
    public static ItemData GetInstance()
    {
        if(_sInstance == null)
        {
            _sInstance =  new ItemData();
        }
        return _sInstance;
    }

    //xmlAsset contain itemdata xml file
    public void LoadItemData(TextAsset xmlAsset)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlAsset.text);
        // Only the first ItemData element is read, and each of its child nodes must carry itemId,
        // order, nameStrKey and functionStrKey attributes, or parsing throws.
        XmlNode itemDataNode = doc.GetElementsByTagName("ItemData")[0];

        XmlNodeList itemNodeList = itemDataNode.ChildNodes;

        foreach (XmlNode itemNode in itemNodeList)
        {
            XmlAttributeCollection itemAttr = itemNode.Attributes;

            int itemId = int.Parse(itemAttr["itemId"].Value);
            int itemOrder = int.Parse(itemAttr["order"].Value);
            string nameStr = LocalizationManager.GetInstance().GetString(itemAttr["nameStrKey"].Value);            
            string functionStr = LocalizationManager.GetInstance().GetString(itemAttr["functionStrKey"].Value);

            Item item = new Item(itemId, nameStr, functionStr);

            // A repeated itemId replaces the earlier item in _itemMap, but the earlier item still
            // stays in its order group.
            _itemMap[itemId] = item;
            List<Item> itemList = null;
            if (_orderMap.ContainsKey(itemOrder))
            {
                itemList = _orderMap[itemOrder];
            }
            else {
                itemList = new List<Item>();
            }

            itemList.Add(item);
            _orderMap[itemOrder] = itemList;

            if (!_orderKeys.Contains(itemOrder))
            {
                _orderKeys.Add(itemOrder);
            }
        }
        // The keys are sorted once after the whole file is read, so orders 3, 1, 2 in the file
        // give keys 1, 2, 3.
        _orderKeys.Sort();
    }

    public Item GetItem(int itemId)
    {
        if (_itemMap.ContainsKey(itemId))
        {
            return _itemMap[itemId];
        }
        return null;
    }

    public List<int> GetOrderKeys()
    {
        // This returns the internal list itself, so any change a caller makes to it alters later
        // lookups.
        return _orderKeys;
    }

    public List<Item> GetItemListOfOrder(int order)
    {
        // An unknown order gives null rather than an empty list.
        if (_orderMap.ContainsKey(order))
        {
            return _orderMap[order];
        }

        return null;
    }
}
