/*
 * Counts down a time budget that Tick clamps at zero, and is complete when active with no time
 * left.
 */
using UnityEngine;

public class LoseConditionTime : LoseCondition
{
    protected float time;

    public void Init(float t)
    {
        isActive = true;
        time = t;
    }

    public void AddAmount(float t)
    {
        time += t;
    }

    public void Tick(float t)
    {
        time -= t;
        if (time < 0.0f)
        {
            time = 0.0f;
        }
    }

    public override int GetAmountRemaining()
    {
        // Truncates toward zero, so 2.9 seconds left reports 2.
        return (int)time;
    }

    public override bool IsComplete()
    {
        return isActive && (time <= 0.0f);
    }
}
