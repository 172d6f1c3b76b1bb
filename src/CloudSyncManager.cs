/*
 * Keeps one MonoBehaviour that lasts across scene loads as the global access point for cloud save
 * sync, and tracks whether data counts as in sync. Each sync method first checks
 * GamePrefManager.iCloudEnabled and does nothing when it is off, except SyncData, which then marks
 * the data as synced at once. Otherwise the call goes to a CloudSyncInterface, here an EmptyCloud.
 */
using System;
using com.veldefen.cloud.sync;
using VeldeFen.Debug;
using UnityEngine;

public class CloudSyncManager : MonoBehaviour
{
    public static CloudSyncManager instance;

    public event Action onCouldSyncedChange;
    public bool dataInSync { get; private set; }

    private CloudSyncInterface cloudSync;

    void Awake()
    {
        // Only the first instance to wake registers itself and survives scene loads.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            dataInSync = false;
            dataInSync = true;
            cloudSync = new EmptyCloud();
            VeldeFen.Debug.Log.D("Awake " + cloudSync?.ToString());
        }
    }

    public void SetAsSynced()
    {
        VeldeFen.Debug.Log.D("SetAsSynced");

        dataInSync = true;
    }

    public void SyncData()
    {
        VeldeFen.Debug.Log.D("SyncData");

        if (!GamePrefManager.iCloudEnabled())
        {
            SetAsSynced();
            return;
        }

        // SetAsSynced is passed as the completion callback, so dataInSync is set by the cloud
        // interface rather than here.
        cloudSync.syncAllData(SetAsSynced, onCouldSyncedChange);
    }

    public void SetLastLevel(int level)
    {
        VeldeFen.Debug.Log.D("SetLastLevel");

        if (!GamePrefManager.iCloudEnabled())
        {
            return;
        }

        cloudSync.setLastLevel();
    }

    public void SetAllLevesToCloud()
    {
        VeldeFen.Debug.Log.D("SetAllLevesToCloud");

        if (!GamePrefManager.iCloudEnabled())
        {
            return;
        }

        cloudSync.sendAllLevelsToCloud();
    }

    public void SyncLevelScore()
    {
        VeldeFen.Debug.Log.D("SyncLevelScore");

        if (!GamePrefManager.iCloudEnabled())
        {
            return;
        }

        cloudSync.syncLevelScore(onCouldSyncedChange);
    }
}
