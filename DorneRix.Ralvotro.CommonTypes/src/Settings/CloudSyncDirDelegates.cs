/*
 * Callback types raised when a cloud sync directory setting is added or removed.
 */
using DorneRix.DynamicProcessing;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    public delegate void AddNewCloudSyncDirDelegate(CloudSyncDirSetting cloudSyncDir);
    public delegate void RemoveCloudSyncDirDelegate(CloudSyncDirSetting cloudSyncDir);
}
