/*
 * Scan setting that pairs a directory setting with a sync provider; its item type is always
 * SyncFileDir.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class CloudSyncDirSetting : ScanSettingBase
    {
        [System.Runtime.Serialization.DataMemberAttribute]
        public ScanDirSetting DirectorySetting { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute]
        public SyncServiceProviderTypes SyncProvider { get; set; }

        public CloudSyncDirSetting(ScanDirSetting setDir, SyncServiceProviderTypes setSyncProvider)
            : base(ScanItemTypes.SyncFileDir)
        {
            this.DirectorySetting = setDir;
            this.SyncProvider = setSyncProvider;
        }

        /// <summary>
        /// The hash comes from DirectorySetting alone and requires it to be non-null. Two settings
        /// for the same directory with different providers hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DirectorySetting.GetHashCode();
        }
    }
}
