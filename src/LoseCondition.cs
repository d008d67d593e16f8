/*
 * Base for lose conditions. Subclasses report complete only while Active is true.
 */
using UnityEngine;

public abstract class LoseCondition
{
    protected bool isActive;

    abstract public int GetAmountRemaining();
    abstract public bool IsComplete();

    public bool Active { get { return isActive; } set { isActive = value; } }
}
