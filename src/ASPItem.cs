/*
 * Deactivates this eatable pickup at load if player data already records its ItemID as obtained.
 */
using UnityEngine;

public class ASPItem : EatableItemBase
{
    public string ItemID;

    protected override void Awake()
    {
        base.Awake();

        PlayerData playerData = PlayerData.GetInstance();

        if (playerData.HasObtainedASP(ItemID))
        {
            gameObject.SetActive(false);
        }
    }
}
