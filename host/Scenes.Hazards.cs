using UnityEngine;

/// <summary>
/// Stage2's pick-ups and obstacles between x 40 and 95: bananas, a special item and its tutorial
/// trigger, a medium and a small tunnel, breakable grass, wood and rock terrain, a wood and a
/// rock barrier (walls for the forward rays) and a mushroom.
/// </summary>
public static partial class Scenes
{
    public const string Stage2ASPID = "Stage2_ASP1";

    /// <summary>
    /// A trigger box the player runs into.
    /// </summary>
    static GameObject Piece(GameObject parent, string name, string tag, float x, float y, float width, float height)
    {
        GameObject piece = At(Obj(name, parent, tag), x, y);
        Box(piece, width, height, true);
        return piece;
    }

    /// <summary>
    /// Something that collapses: its skeleton child and the script turning its colliders off.
    /// </summary>
    static GameObject Collapsible(GameObject go)
    {
        Obj("Anime", go).AddComponent<SkeletonAnimation>();
        go.AddComponent<InteractiveObjScript>();
        return go;
    }

    static partial void Stage2Hazards(GameObject stage)
    {
        Eatable<EatableItemBase>(stage, "Banana1", "Banana", 40, 1);
        Eatable<EatableItemBase>(stage, "Banana2", "Banana", 41, 1);
        Piece(stage, "ASPTutorial", null, 43, 1, 1, 4).AddComponent<ASPTutController>().ASPID = Stage2ASPID;
        Eatable<ASPItem>(stage, "ASP", "ASP", 44, 1).ItemID = Stage2ASPID;

        Piece(stage, "TunnelMedium", "TunnelMedium", 54, 1, 2, 1.2f);
        Piece(stage, "TunnelSmall", "TunnelSmall", 58, 1, 2, 1.2f);

        GameObject grass = Ground(stage, "Grass", 62, 4);
        grass.tag = "BreakableGrass";
        Collapsible(Piece(grass, "Patch1", "BreakableGrass", -1, 0.5f, 2, 1));
        Collapsible(Piece(grass, "Patch2", "BreakableGrass", 1, 0.5f, 2, 1));

        Piece(stage, "Wood", "BreakableWood", 69, 0.5f, 2, 1);
        Piece(stage, "Rock", "RockTerrain", 72, 0.5f, 2, 1);

        Collapsible(Piece(stage, "WoodBarrier", "WoodBarrier", 80, 1.5f, 1, 3)).layer = WallLayer;
        Piece(stage, "RockBarrier", "RockBarrier", 88, 1.5f, 1, 3).layer = WallLayer;

        GameObject mushroom = Piece(stage, "Mushroom", null, 92, 0.5f, 1, 1);
        mushroom.transform.rotation = Quaternion.Euler(0, 0, -30);
        MushroomScript ms = mushroom.AddComponent<MushroomScript>();
        ms.PropulsionStr = 15;
        ms.MaxPropelVelocityX = 12;
        ms.BreakGroupList = new[] { At(Ground(stage, "Ledge1", 93, 1), 93.5f, 2), At(Ground(stage, "Ledge2", 94, 1), 94.5f, 2) };
    }
}
