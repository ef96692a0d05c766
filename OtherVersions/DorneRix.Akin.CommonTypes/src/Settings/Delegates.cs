/*
 * Callback signatures for adding or removing a cloud sync directory setting.
 */
namespace DorneRix.Akin.CommonTypes.Settings
{
    public delegate void AddNewCloudSyncDirDelegate(CloudSyncDirSetting cloudSyncDir);
    public delegate void RemoveCloudSyncDirDelegate(CloudSyncDirSetting cloudSyncDir);
}
