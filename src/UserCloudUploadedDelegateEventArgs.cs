/*
 * Outcome handed to SaveInCloud's callback; SaveInCloud leaves SaveIn unset, so it stays
 * Compressed, the enum's zero value.
 */
using System;


public class UserCloudUploadedDelegateEventArgs : EventArgs
{
    public UserCloudUploadedDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public String Error { get; set; }

    public ResultSave SaveIn { get; set; }

}

public enum ResultSave
{
    Compressed = 0,
    SplitCompressed = 1,
}
