using UnityEngine;

/// <summary>
/// A loaded endless section: its scene name, root object and whether it is laid on the course.
/// </summary>
public class EndlessGroundInfo
{
    private string _name;
    private GameObject _gameObj;
    private bool _isActive;

    public EndlessGroundInfo(string name, GameObject obj)
    {
        _name = name;
        _gameObj = obj;
        _isActive = false;
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public GameObject GameObj
    {
        get
        {
            return _gameObj;
        }
    }

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
        }
    }
}
