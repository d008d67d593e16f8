/*
 * Base for win conditions. displayPriority is 1 for score and 2 for tiles.
 */
using UnityEngine;

public abstract class WinCondition
{
    public int displayPriority;
    
	abstract public bool IsComplete();
    abstract public int AmountRequired();
    abstract public int AmountCompleted();
}
