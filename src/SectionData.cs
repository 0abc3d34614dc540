using UnityEngine;

/// <summary>
/// A ground or platform section; the next one is laid SectionWidth to the right of its x.
/// </summary>
public class SectionData : MonoBehaviour {
    public float SectionWidth;
}
