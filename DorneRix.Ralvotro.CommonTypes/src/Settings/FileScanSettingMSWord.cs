/*
 * Word file scan setting: the base constructor types it FileMSWord, and its six extensions, title
 * and a Word content setting are preset.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class FileScanSettingMSWord : FileScanSetting
    {
        public FileScanSettingMSWord()
            : base(ScanItemTypes.FileMSWord)
        {
            this.FileExtensions = "DOC,DOT,DOCX,DOCM,DOTX,DOTM";
            this.Title = "Word Settings";
            this.ContentScanSettings = new ContentScanSettingMSWord();
        }
    }
}
