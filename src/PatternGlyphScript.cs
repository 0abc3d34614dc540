/*
 * Shows one queue glyph as either its current image or its waiting image, each on a child object,
 * with exactly one of the two active. IsCurrent switches between them. Width measures whichever
 * child is active, so a glyph's width changes when it is promoted.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatternGlyphScript : MonoBehaviour {
    public GameObject CurrentObj;
    public GameObject AwaitObj;

    private int _id;
    private bool _isCurr;

    public int Id { 
        get {
            return _id;
        }
    }

    public bool IsCurrent {
        get {
            return _isCurr;
        }
        set {
            // Goes through UpdateImage so that the flag and the visible child stay in step.
            UpdateImage(value);
        }
    }

    public float Width {
        get {
            return GetWidth();
        }
    }

    // Use this for initialization
    public void Init(int id, Sprite currImg, Sprite waitImg, bool isCurrent) {
        _id = id;
        CurrentObj.GetComponent<Image>().sprite = currImg;
        AwaitObj.GetComponent<Image>().sprite = waitImg;
        UpdateImage(isCurrent);
    }
    
    void UpdateImage(bool isCurr) {
        _isCurr = isCurr;
        CurrentObj.SetActive(isCurr);
        AwaitObj.SetActive(!isCurr);
    }

    float GetWidth() {
        if (_isCurr) {
            return CurrentObj.GetComponent<Image>().rectTransform.rect.width;
        }
        else {
            return AwaitObj.GetComponent<Image>().rectTransform.rect.width;
        }
    }
}
