/*
 * Wins once the score added through AddScore reaches the target. Reaching it exactly counts, so a
 * target of 100 is complete at 100 points.
 */
using UnityEngine;

public class WinConditionScore : WinCondition
{
	public int targetScore;
	public int currentScore;
	
	public  WinConditionScore(int target)
	{
		targetScore = target;
		currentScore = 0;
        
        displayPriority = 1;
	}
	
	public override bool IsComplete()
	{
		return currentScore >= targetScore;
	}

    public override int AmountRequired()
    {
        return this.targetScore;
    }

    public override int AmountCompleted()
    {
        return this.currentScore;
    }

    public void AddScore(int amount)
    {
        currentScore += amount;
    }
}
