using StandIn;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Each tutorial step's finger animation, by step; empty where the step has none.
    /// </summary>
    static readonly string[] TutorialFingers =
    {
        "FingerTapJump", "FingerTapJump", "FingerTapJump", "FingerTapSpecial", "FingerTapBlue",
        "FingerHoldSpecial", "", "FingerTapYellow", "FingerTapSpecial", "FingerTapSpecial",
        "FingerTapPurple", "FingerTapSpecial", "FingerTapSpecial"
    };

    public const string TutorialASP = "ASP_Tutorial";

    /// <summary>
    /// The tutorial: thirteen triggers along the ground, each showing its overlay under the HUD's
    /// Tutorial child; the one at step 2 teaches the special item floating behind it.
    /// </summary>
    static void Stage1()
    {
        Rig rig = StageRig();
        Ground(rig.Stage, "Ground", -20, 200);
        Obj("Tutorial", rig.Stage, "Tutorial");

        GameObject container = rig.HUD.transform.FindChild("Tutorial").gameObject;
        rig.HUD.TutorialOrder = new GameObject[TutorialFingers.Length];
        for (int i = 0; i < TutorialFingers.Length; i++)
        {
            GameObject step = Off(UI("Step" + i, container, 1280, 720));
            if (TutorialFingers[i] != "") Anim(UI("Finger", step)).Clip(TutorialFingers[i], 1, true);
            rig.HUD.TutorialOrder[i] = step;

            GameObject trigger = At(Obj("TutorialTrigger" + i, rig.Stage), 10 + 10 * i, 1);
            Box(trigger, 1, 20, true);
            TutorialController tc = i == 2 ? trigger.AddComponent<ASPTutController>() : trigger.AddComponent<TutorialController>();
            tc.TutorialID = i;
            tc.FingerAnimation = TutorialFingers[i];
            if (i == 2) ((ASPTutController)tc).ASPID = TutorialASP;
        }
        Eatable<ASPItem>(rig.Stage, "ASP", "ASP", 33, 3).ItemID = TutorialASP;
        EndPoint(rig.Stage, 150);
    }
}
