/*
 * Merges a downloaded savegame file into the local user data. Awake records persistentDataPath in
 * the static DataPath and then destroys its own GameObject, so DataPath outlives the component.
 */
using System;
using UnityEngine;

public class UserManagerCloud : Singleton<UserManagerCloud>
{
    public static string DataPath = string.Empty;
    public const string FILE_NAME_CLOUD = "savegame";
    protected static bool DisableCloud = false;
    protected static bool dontReload = false;

    #region Unity's life cycle
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        DataPath = Application.persistentDataPath + "/";

        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Load the file "savegame" from local storage and merge with local game
    /// </summary>
    public void MergeSaves(bool bSaveInCloud)
    {
        // If Awake never ran, DataPath is empty and the path is just savegame. The file is deleted
        // after merging and before saving, so a later call finds nothing to merge again.
        string fullPath = DataPath + FILE_NAME_CLOUD;

        if (StorageUtility.FileExists(fullPath))
        {
            Debug.Log("- LoadUserFromCloud OK");

            UserData userDataRemote = UserData.LoadSavefile(FILE_NAME_CLOUD);
            UserData.Instance.MergeWithRemoteData(userDataRemote);

            StorageUtility.FileDelete(fullPath);

            UserData.Instance.Save(bSaveInCloud);
        }
    }

    public void LoadUserFromCloud(Action<UserCloudDownloadDelegateEventArgs> onResult = null)
    {
    }

    public void SaveUserInCloud(Action<UserCloudUploadedDelegateEventArgs> onResultSave = null)
    {
    }
}
