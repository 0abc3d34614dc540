/// <summary>
/// Holds one item's id, name text and function text, which are fixed at construction, plus a price
/// type and a price that can be set afterwards.
/// </summary>
public class Item
{
    private int _itemId;
    private string _nameStr;
    private string _functionStr;

    /// <summary>
    /// The constructor does not set these two, so both stay 0 until assigned, and the loader in
    /// ItemData never assigns them.
    /// </summary>
    private int _priceType;
    private int _price;

    public Item(int itemId, string nameStr, string functionStr)
    {
        _itemId = itemId;
        _nameStr = nameStr;
        _functionStr = functionStr;
    }

    public int ItemId
    {
        get
        {
            return _itemId;
        }
    }

    public string NameStr
    {
        get
        {
            return _nameStr;
        }
    }

    public string FunctionStr
    {
        get
        {
            return _functionStr;
        }
    }

    public int PriceType
    {
        get
        {
            return _priceType;
        }
        set
        {
            _priceType = value;
        }
    }

    public int Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
        }
    }
}
