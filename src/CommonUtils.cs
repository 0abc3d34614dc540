using UnityEngine;

public class CommonUtils {

    /// <summary>
    /// Adds the frame's unscaled time, so it also runs while timeScale is 0, and answers true once
    /// duration is reached; with reset the time starts again from 0.
    /// </summary>
    public static bool IncrementTime(ref float time, float duration, bool reset) {
        time += Time.unscaledDeltaTime;
        if (time >= duration) {
            if (reset) {
                time = 0;
            }
            return true;
        }
        return false;
    }

    public static float GetCurrentClipDuration(Animator animator, int layer) {
        return animator.GetCurrentAnimatorStateInfo(layer).length;
    }

    /// <summary>
    /// Turns the vector by the angles in radians: about z, then x, then y.
    /// </summary>
    public static void Rotate(ref Vector3 vec, float x, float y, float z) {
        float cz = Mathf.Cos(z), sz = Mathf.Sin(z);
        vec.Set(vec.x * cz - vec.y * sz, vec.x * sz + vec.y * cz, vec.z);

        float cx = Mathf.Cos(x), sx = Mathf.Sin(x);
        vec.Set(vec.x, vec.y * cx - vec.z * sx, vec.y * sx + vec.z * cx);

        float cy = Mathf.Cos(y), sy = Mathf.Sin(y);
        vec.Set(vec.x * cy + vec.z * sy, vec.y, -vec.x * sy + vec.z * cy);
    }
}
