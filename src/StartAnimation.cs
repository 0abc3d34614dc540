/*
 * On each update of its animator state, with chance PlayChance (0.1 by default, roughly one frame
 * in ten), plays every state in NextStateNames in array order.
 */
using UnityEngine;
using System;

public class StartAnimation : StateMachineBehaviour
{
    public string[] NextStateNames;
    public float PlayChance = 0.1F;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float rand = UnityEngine.Random.Range(0F, 1F);
        if (rand < PlayChance)
        {
            foreach (string name in NextStateNames)
            {
                animator.Play(name);
            }
        }
    }
}
