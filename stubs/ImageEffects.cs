// Stand-in for the engine's standard-assets image effects (UnityStandardAssets.ImageEffects):
// the motion blur effect, of which the game only switches `enabled`. Nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour { }
}
