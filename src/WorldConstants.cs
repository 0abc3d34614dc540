using UnityEngine;

/// <summary>
/// Stage-wide settings, on the object tagged Constants.
/// </summary>
public class WorldConstants : MonoBehaviour {
    public float StageWidth;
    public float StageHeight;
    public float DeadHeight;
    public int WinBlowHeartBonus;
    public AudioClip BtnClickedSfx;
    public string FacebookUID;
    public string WordpressPageURL;
}
