/*
 * Record event data: Result is a RecordType rather than a success flag and defaults to NONE;
 * level, score and stars come with it.
 */
using System;

public enum RecordType
{
    NONE,
    LevelCompleted,
    LevelRecordAchieved,
    LevelStarMoreAchieved
}

public class UserHasReachedNewRecordDelegateEventArgs : EventArgs
{
    public UserHasReachedNewRecordDelegateEventArgs() { }

    public RecordType Result { get; set; }

    public String Message { get; set; }

    public int Level { get; set; }

    public int Score { get; set; }

    public int Stars { get; set; }
}
