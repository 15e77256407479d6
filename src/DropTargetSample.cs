/*
 * Drop target that offers its own GameObject and supplies no animator or drop trigger name.
 */
using UnityEngine;

public class DropTargetSample : MonoBehaviour, Mimenia.SDK.GUI.IDropTarget
{
    public GameObject GetTarget()
    {
        return this.gameObject;
    }

    public Animator GetAnimator()
    {
        return null;
    }

    public string GetAnimatorDropTriggerName()
    {
        return null;
    }
}
