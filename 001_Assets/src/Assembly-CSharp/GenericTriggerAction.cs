/*
 * Base trigger action whose DoAction does nothing; subclasses override it with their behaviour.
 */
using UnityEngine;

public class GenericTriggerAction : MonoBehaviour
{
    public bool OneTimeExecute = false;
    [HideInInspector]
    public bool HasBeenExecuted = false;
    public bool ExecuteOnBlocked =false;

    public int Stage = -1;
    public ExecuteOnLinkedType ExecuteOnLinked = ExecuteOnLinkedType.EXECUTE_ALL;

    public enum ExecuteOnLinkedType
    {
        EXECUTE_ALL,
        /// <summary>
        /// EXECUTE_ANYTIME shares EXECUTE_ALL's value, so the two compare equal.
        /// </summary>
        EXECUTE_ANYTIME = EXECUTE_ALL,
        EXECUTE_ONLY_LINKED,
        EXECUTE_NEVER_LINKED,
    }


    public virtual void DoAction(TriggerBase b)
    {
    }
}
