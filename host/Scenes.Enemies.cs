using UnityEngine;

/// <summary>
/// Stage2's lemurs at x 100..145, nine apart so each is met on its own: a normal, a brave that
/// climbs, swings and jumps down before it throws stones, a fly lemur on land and one gliding in,
/// a sly lemur with its banana and a stupid lemur.
/// </summary>
public static partial class Scenes
{
    static partial void Stage2Enemies(GameObject stage)
    {
        Lemur<EnemyNormalLemur>(stage, "NormalLemur", 100);

        GameObject braveParent = At(Obj("BraveLemur", stage, "Enemy"), 109, 0);
        EnemyBraveLemur brave = Lemur<EnemyBraveLemur>(braveParent, "Lemur", 0);
        brave.StonePrefab = Stone();
        brave.StoneOffsetX = -0.5f;
        brave.StoneOffsetY = 1;
        brave.IsTracing = true;
        brave.gameObject.AddComponent<EnemyBraveLemurPreAnim>();
        Anim(brave.gameObject, "BraveLemurIn").Clip("BraveLemurIn", 6)
            .Sets(0, "EnemyBraveLemurPreAnim", "Climb", true)
            .Sets(1.5f, "EnemyBraveLemurPreAnim", "Climb", false).Sets(1.5f, "EnemyBraveLemurPreAnim", "IsSwing", true)
            .Sets(3, "EnemyBraveLemurPreAnim", "IsSwing", false).Sets(3, "EnemyBraveLemurPreAnim", "IsSwingThrow", true)
            .Sets(4, "EnemyBraveLemurPreAnim", "IsSwingThrow", false).Sets(4, "EnemyBraveLemurPreAnim", "IsJumpUp", true)
            .Sets(5, "EnemyBraveLemurPreAnim", "IsJumpUp", false).Sets(5, "EnemyBraveLemurPreAnim", "IsJumpDown", true)
            .Sets(6, "EnemyBraveLemurPreAnim", "IsJumpDown", false).Sets(6, "EnemyBraveLemurPreAnim", "IsLand", true);

        EnemyFlyLemur fly = Lemur<EnemyFlyLemur>(At(Obj("FlyLemur", stage), 118, 0), "Lemur", 0);
        fly.AnimationIsLanded = true;
        fly.AnimeName = "FlyLemurStand";
        Anim(fly.gameObject).Clip("FlyLemurStand", 1, true);

        EnemyFlyLemur glide = Lemur<EnemyFlyLemur>(At(Obj("GlideLemur", stage), 127, 0), "Lemur", 0);
        glide.IsTypeLand = false;
        glide.CheckCulling = true;
        glide.IsFlyUp = false;
        glide.AnimeName = "FlyLemurGlideIn";
        Anim(glide.gameObject).Clip("FlyLemurGlideIn", 6)
            .Sets(0, "EnemyFlyLemur", "IsFlyUp", true).Sets(1.5f, "EnemyFlyLemur", "IsFlyUp", false)
            .Sets(3, "EnemyFlyLemur", "IsFlyUp", true).Sets(4.5f, "EnemyFlyLemur", "IsFlyUp", false)
            .Sets(6, "EnemyFlyLemur", "AnimationIsLanded", true);

        EnemySlyLemur sly = Lemur<EnemySlyLemur>(stage, "SlyLemur", 136);
        sly.ThrowForceX = -150;
        sly.ThrowForceY = 300;
        sly._bananaPrefab = ThrownBanana();

        Lemur<EnemyStupidLemur>(stage, "StupidLemur", 145);
    }

    /// <summary>
    /// A lemur standing on the ground: tagged Enemy, its box and body, and a skeleton child with
    /// its mesh.
    /// </summary>
    static T Lemur<T>(GameObject parent, string name, float x) where T : EnemyBase
    {
        GameObject lemur = At(Obj(name, parent, "Enemy"), x, 0.5f);
        Box(lemur, 1, 1);
        lemur.AddComponent<Rigidbody2D>().gravityScale = 0;
        GameObject anime = Obj("Anime", lemur);
        anime.AddComponent<MeshRenderer>();
        anime.AddComponent<SkeletonAnimation>();
        return lemur.AddComponent<T>();
    }

    static GameObject Stone()
    {
        GameObject stone = Obj("Stone");
        stone.AddComponent<SpriteRenderer>().sprite = Sprite("Stone");
        stone.AddComponent<Rigidbody2D>();
        Box(stone, 0.4f, 0.4f);
        stone.AddComponent<StoneFlight>();
        return Prefab(stone);
    }

    static GameObject ThrownBanana()
    {
        GameObject banana = Obj("Banana");
        banana.AddComponent<SpriteRenderer>().sprite = Sprite("BananaFlight");
        banana.AddComponent<Rigidbody2D>();
        Box(banana, 0.4f, 0.4f);
        banana.AddComponent<AudioSource>();
        BananaFlight flight = banana.AddComponent<BananaFlight>();
        flight.BananaFlightSprite = banana.GetComponent<SpriteRenderer>().sprite;
        flight.BananaGroundSprite = Sprite("BananaGround");
        flight.BananaDropClip = Clip("BananaDrop");
        return Prefab(banana);
    }
}
