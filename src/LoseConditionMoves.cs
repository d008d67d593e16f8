/*
 * Counts down a move budget and is complete when active with no moves left.
 */
using UnityEngine;

public class LoseConditionMoves : LoseCondition
{
	protected int moves;
    public float magnified_time;
    public bool few_moves;

    public void Init( int m )
	{
        isActive = true;
		moves = m;
        magnified_time = 0.0f;
        few_moves = false;
	}

    public void RegisterMove()
    {
        moves--;
        // For example, Init(5) followed by two moves leaves 3 and raises both warning flags, and
        // adding back up to 4 or more clears them.
        if (moves <= 3)
        {
            magnified_time = 1.0f;
            few_moves = true;
        }
    }

    public void AddAmount(int m)
    {
        moves += m;
        if (moves >= 4)
        {
            magnified_time = 0.0f;
            few_moves = false;
        }
    }

    public override int GetAmountRemaining()
    {
        return moves;
    }

	public override bool IsComplete()
	{
        return isActive && (moves <= 0);
	}
}
