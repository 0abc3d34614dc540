using StandIn;
using UnityEngine;

public static partial class Scenes
{
    static void Stage3()
    {
    }
}
