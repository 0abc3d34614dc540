/*
 * Holds the player's currencies, collected ASP names, item inventory and flags in a lazily created
 * singleton. Every mutating method writes the whole state to CEMonkey.dat in the persistent data
 * folder through BinaryFormatter, then tells each registered listener, so UI such as the currency
 * bar refreshes after each change. Load reads the same file back into the fields but notifies no
 * one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class PlayerData {
    private int _banana;
    private int _diamond;
    private int _consumedASP;
    private List<string> _obtainedASPList;
    private Dictionary<int, int> _inventoryMap;
    private bool _isFirstStarted;
    private float _endlessRecord;

    /// <summary>
    /// RegisterListener keeps listeners unique, and they are called in registration order after
    /// each Save.
    /// </summary>
    public List<IPlayerDataListener> _playerDataListener;

    private PlayerData() {
        // Set in the constructor, so it is in place on iOS before the first Save or Load can
        // serialize anything.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            //Serializer for iOS Device
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");  
        }   

        _playerDataListener = new List<IPlayerDataListener>();

        SetStartingValues();
    }

    private void SetStartingValues() {
        _obtainedASPList = new List<string>();
        _inventoryMap = new Dictionary<int, int>();

        _isFirstStarted = true;

        _banana = 0;
        _diamond = 0;
        _consumedASP = 0;
        _endlessRecord = 0;
    }

    /// <summary>
    /// Puts the progress back to its starting values and saves.
    /// </summary>
    public void Reset() {
        // Starts fresh with a new list and dictionary before writing, so the file ends up holding
        // the initial values.
        SetStartingValues();
        Save();
    }

    private static PlayerData _sInstance = null;
    public static PlayerData GetInstance() {
        if (_sInstance == null) {
            _sInstance = new PlayerData();
        }

        return _sInstance;
    }
        
    public void AddBanana(int count) {
        _banana += count;
        Save();
    }

    public int GetBanana() {
        return _banana;
    }

    public void AddDiamond(int count) {
        _diamond += count;
        Save();
    }

    public int GetDiamond() {
        return _diamond;
    }

    /// <summary>
    /// Duplicate names are ignored and do not trigger a save.
    /// </summary>
    public void ObtainASP(string aspName) {
        if (!_obtainedASPList.Contains(aspName)) {
            _obtainedASPList.Add(aspName);
            Save();
        }
    }

    /// <summary>
    /// Counts every obtained ASP name; consumed ASP are not subtracted here.
    /// </summary>
    public int GetASPCount() {
        return _obtainedASPList.Count;
    }

    public bool consumeASP(int asp) {
        // Consumption may use up to the number obtained: with 3 obtained and 2 consumed, consuming
        // 1 succeeds (3 ≤ 3), but consuming 2 returns false and nothing is saved.
        if (_consumedASP + asp <= _obtainedASPList.Count) {
            _consumedASP += asp;
            Save();
            return true;        
        }

        return false;       
    }

    public int getInventoryCount(int itemId) {
        if (_inventoryMap.ContainsKey(itemId)) {
            return _inventoryMap[itemId];
        }
        
        return 0;
    }

    /// <summary>
    /// Adds to the stored count, or starts from zero for an unseen id: 2 held plus 3 gives 5.
    /// </summary>
    public void addInventory(int itemId, int c) {
        int count = c;
        if (_inventoryMap.ContainsKey(itemId)) {
            count += _inventoryMap[itemId];
        }
            
        _inventoryMap[itemId] = count;
        Save();
    }

    public bool HasObtainedASP(string aspName) {
        return _obtainedASPList.Contains(aspName);
    }

    public void Save() {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites any existing save, so each save replaces the whole file.
        FileStream fs = File.Create(Application.persistentDataPath + "/CEMonkey.dat");

        SaveData data = new SaveData();
        data.Banana = _banana;
        data.ConsumedASP = _consumedASP;
        data.Diamond = _diamond;
        data.EndlessRecord = _endlessRecord;
        // The live list and dictionary are assigned by reference.
        data.ObtainedASPList = _obtainedASPList;
        data.InventoryMap = _inventoryMap;
        data.IsFirstStarted = _isFirstStarted;

        bf.Serialize(fs, data);
        fs.Close();

        RefreshListener();
    }

    public void Load() {
        string savedFile = Application.persistentDataPath + "/CEMonkey.dat";
        // With no save file, the current fields stay as they are.
        if (File.Exists(savedFile)) {
            BinaryFormatter bf = new BinaryFormatter();
            SaveData data;
            using (FileStream file = File.Open(savedFile, FileMode.Open)) {
                data = (SaveData) bf.Deserialize(file);
            }

            _banana = data.Banana;
            _consumedASP = data.ConsumedASP;
            _diamond = data.Diamond;
            _endlessRecord = data.EndlessRecord;
            _obtainedASPList = data.ObtainedASPList;
            _inventoryMap = data.InventoryMap;
            _isFirstStarted = data.IsFirstStarted;
        }
    }

    public void RegisterListener(IPlayerDataListener listener) {
        if (!_playerDataListener.Contains(listener)) {
            _playerDataListener.Add(listener);
        }
    }

    public void DeregisterListener(IPlayerDataListener listener) {
        if (_playerDataListener.Contains(listener)) {
            _playerDataListener.Remove(listener);
        }
    }

    private void RefreshListener() {
        foreach (IPlayerDataListener listener in _playerDataListener) {
            listener.OnPlayerDataUpdated();
        }
    }

    /// <summary>
    /// Neither this setter nor EndlessRecord's setter calls Save, so changes reach disk only with
    /// the next Save.
    /// </summary>
    public bool IsFirstStarted {
        set {
            _isFirstStarted = value;
        }
        get {
            return _isFirstStarted;
        }
    }

    public float EndlessRecord {
        get {
            return _endlessRecord;
        }

        set {
            _endlessRecord = value;
        }
    }


}
