/*
 * Hides this tutorial trigger on wake when the player already owns the ASP named by ASPID.
 */
using UnityEngine;

public class ASPTutController : TutorialController {

    public string ASPID;
    protected override void Awake()
    {
        base.Awake();

        PlayerData playerData = PlayerData.GetInstance();
        if (playerData.HasObtainedASP(ASPID))
        {
            this.gameObject.SetActive(false);
        }
    }
}
