/*
 * Starts a tutorial step when anything enters this trigger by passing TutorialID and
 * FingerAnimation to the BtnBehaviour. It then deactivates itself, so it fires once per
 * activation.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {


    public int TutorialID;
    public string FingerAnimation;
    protected virtual void Awake()
    {
        // Requires an object tagged "UIBtnController" with a BtnBehaviour component.
        _btnBehaviour = GameObject.FindGameObjectWithTag("UIBtnController").GetComponent<BtnBehaviour>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("On Trigger Enter " + TutorialID );
        _btnBehaviour.ActivateTutorial(TutorialID, FingerAnimation);
        this.gameObject.SetActive(false);
    }

    private BtnBehaviour _btnBehaviour;
}
