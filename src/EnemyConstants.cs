/*
 * Holds enemy tuning numbers and sound clips as public fields, which Unity serializes and lets the
 * Inspector set; the class has no logic of its own.
 */
using UnityEngine;

/// <summary>
/// Enemy settings shared by every lemur, on the object tagged Constants beside WorldConstants.
/// </summary>
public class EnemyConstants : MonoBehaviour {
    /// <summary>
    /// The death fly force is split into x and y parts. The fields after it are grouped by lemur
    /// kind, each with its own range and clips.
    /// </summary>
    public float EnemyDeadFlyForceX;
    public float EnemyDeadFlyForceY;
    public AudioClip EnemyLemurDie;

    public float NormalLemurAlertSqrRange;
    public float NormalLemurAttackCD;
    public AudioClip EnemyNormalLemurAttack1;
    public AudioClip EnemyNormalLemurAttack2;

    public float BraveLemurAlertSqrRange;
    public float BraveLemurAttackCD;
    public float BraveLemurProjectileAssumption;
    public float BraveLemurProjectileSpd;
    public AudioClip EnemyBraveLemurThrow;

    public float FlyLemurAlertSqrRange;
    public float FlyLemurAttackCD;
    public AudioClip EnemyFlyLemurAttack;

    public float SlyLemurAlertSqrRange;
    public AudioClip EnemySlyLemurThrow;

    public float StupidLemurAlertSqrRange;
    public AudioClip EnemyStupidLemurAlert;
}
