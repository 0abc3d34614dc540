using StandIn;
using UnityEngine;

/// <summary>
/// Endless mode: the stage rig and the control center that lays section scenes end to end; each
/// section scene is one root named like it, its content off until the section is placed.
/// </summary>
public static partial class Scenes
{
    static readonly string[] EndlessSections = { "EndlessA", "EndlessB", "EndlessC", "EndlessD" };

    static void Endless()
    {
        Rig rig = StageRig();
        GameObject center = Obj("EndlessControlCenter", rig.Stage, "EndlessControlCenter");
        center.AddComponent<GroundObjActivator>();
        EndlessControlCenter ecc = center.AddComponent<EndlessControlCenter>();
        ecc.HeadList = new[] { "EndlessHead" };
        ecc.SectionList = EndlessSections;
        ecc.InitGenCount = 3;
        ecc.PatchGenCount = 2;
        ecc.DisposeTolerance = 10;
        ecc.MaxSpeedInc = 0.5f;
    }

    static partial void RegisterSections()
    {
        Engine.RegisterScene("EndlessHead", () => Section("EndlessHead", 30, false));
        foreach (string name in EndlessSections)
        {
            string scene = name;
            Engine.RegisterScene(scene, () => Section(scene, 40, true));
        }
    }

    /// <summary>
    /// A section: ground over its width and, unless it is the head, two bananas and a lemur.
    /// </summary>
    static void Section(string name, float width, bool filled)
    {
        GameObject root = Obj(name);
        root.AddComponent<SectionData>().SectionWidth = width;
        Off(Ground(root, "Ground", 0, width));
        if (!filled) return;
        Off(Eatable<EatableItemBase>(root, "Banana1", "Banana", 10, 1).gameObject);
        Off(Eatable<EatableItemBase>(root, "Banana2", "Banana", 12, 1).gameObject);
        Off(SectionLemur(root, 25));
    }

    static GameObject SectionLemur(GameObject section, float x)
    {
        GameObject lemur = At(Obj("Lemur", section, "Enemy"), x, 0.5f);
        Box(lemur, 1, 1, true);
        lemur.AddComponent<Rigidbody2D>().gravityScale = 0;
        Obj("Mesh", lemur).AddComponent<MeshRenderer>();
        Obj("Anime", lemur).AddComponent<SkeletonAnimation>();
        lemur.AddComponent<EnemyStupidLemur>();
        return lemur;
    }
}
