/*
 * Serializable player save record with currency counts, the endless record, obtained ASP names,
 * inventory counts and a first-start flag.
 */
using System.Collections.Generic;
[System.Serializable]
public class SaveData {

	public int Banana;
	public int Diamond;
	public int ConsumedASP;

	public float EndlessRecord;

	public List<string> ObtainedASPList;
	public Dictionary<int, int> InventoryMap;
	public bool IsFirstStarted;
}
