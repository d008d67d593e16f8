/*
 * Outcome passed to DownloadFromCloud's callback: success flag, message and error text.
 */
using System;

public class UserCloudDownloadDelegateEventArgs : EventArgs
{
    public UserCloudDownloadDelegateEventArgs() { }

    public bool Result { get; set; }

    public String Message { get; set; }

    public String Error { get; set; }
}
