/*
 * Declares the callback shape for handing over one CloudSyncDirSetting to add.
 */
namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    public delegate void AddNewCloudSyncDirDelegate(CloudSyncDirSetting cloudSyncDir);
}
