/*
 * Result types for social callbacks: a friends list, a page of friend profile pictures given by
 * start and end indices and a page number, a level's ranking with the user's position, and a
 * single profile image. The lists are untyped List<object>, so consumers must cast their items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserFriendsDelegateEventArgs : EventArgs
{
    public UserFriendsDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public String Error { get; set; }

    public List<object> FriendsList { get; set; }
}

public class FriendsPictureProfileDelegateEventArgs : EventArgs
{
    public FriendsPictureProfileDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public int StartIndexOfCollection { get; set; }

    public int EndIndexOfCollection { get; set; }

    public int CurrentPage { get; set; }
}

public class LevelRankingDelegateEventArgs : EventArgs
{
    public LevelRankingDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }
    public int Level = 0;
    /// <summary>
    /// Null until filled; check it before reading.
    /// </summary>
    public List<object> Ranking = null;
    public int PositionOfUser;
}

public class PictureProfileDelegateEventArgs : EventArgs
{
    public PictureProfileDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public Texture2D Image { get; set; }
}
