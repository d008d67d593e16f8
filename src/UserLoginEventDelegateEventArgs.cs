/*
 * Login outcome: success flag, message and error text, with no other payload.
 */
using System;

public class UserLoginEventDelegateEventArgs : EventArgs
{
    public UserLoginEventDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public String Error { get; set; }
}
