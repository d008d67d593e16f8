/*
 * Routes cloud save, download and login requests to static delegate hooks that platform code must
 * assign, and reports outcomes through optional callbacks. SaveInCloud and DownloadFromCloud are
 * iterators, so nothing runs until they are enumerated, for example by StartCoroutine; all their
 * work then happens on the first step, and they finish without yielding. When a hook is unassigned
 * the call degrades instead of throwing: Login does nothing and FinishedProcessing reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkyDriveUtility
{

    public delegate void SaveInCloudCallBack();
    public static SaveInCloudCallBack SaveFileToSkyDrive;

    public delegate void DownloadFromCloudCallBackType();
    public static DownloadFromCloudCallBackType DownloadFromCloudCallback;

    public delegate void LoginToSkyDriveCallBack();
    public static LoginToSkyDriveCallBack LoginToSkyDrive;

    public delegate bool SkyDriveFinishedProcessingCallBack();
    public static SkyDriveFinishedProcessingCallBack SkyDriveFinishedProcessing;

    IEnumerator DeleteFromCloud()
    {
        yield break;
    }

    public static IEnumerator SaveInCloud(Action<UserCloudUploadedDelegateEventArgs> onResultSave = null)
    {
        UserCloudUploadedDelegateEventArgs args = new UserCloudUploadedDelegateEventArgs();
        args.Result = false;
        args.Message = "There was an error saving user data to SkyDrive";
        if (SaveFileToSkyDrive != null)
        {
            SaveFileToSkyDrive();
            // Result only means the hook returned without throwing; it is set right after the
            // call, so any asynchronous work the hook starts is not awaited.
            args.Result = true;
            args.Message = "User data saved to SkyDrive";
        }
        else
        {
            // A missing hook still invokes onResultSave, with Result false and Error set to null
            // handler.
            args.Error = "null handler";
            args.Message = "SaveFileToSkyDrive implementation missing";
        }

        if (onResultSave != null)
            onResultSave(args);

        yield break;
    }

    public static IEnumerator DownloadFromCloud(Action<UserCloudDownloadDelegateEventArgs> onResult = null)
    {
        UserCloudDownloadDelegateEventArgs args = new UserCloudDownloadDelegateEventArgs();
        args.Result = false;
        args.Message = "There was an error downloading user data to SkyDrive";

        if (DownloadFromCloudCallback != null)
        {
            DownloadFromCloudCallback();
            args.Result = true;
            args.Message = "User data downloaded from SkyDrive";
        }
        else
        {
            args.Error = "null handler";
            args.Message = "DownloadFromCloud implementation missing";
        }

        if (onResult != null)
            onResult(args);

        yield break;
    }

    public static void Login()
    {
        if (LoginToSkyDrive != null)
        {
            LoginToSkyDrive();
        }
    }

    public static bool FinishedProcessing()
    {
        if (SkyDriveFinishedProcessing != null)
        {
            return SkyDriveFinishedProcessing();
        }
        return true;
    }
}
