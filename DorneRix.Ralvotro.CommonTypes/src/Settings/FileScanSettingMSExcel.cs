/*
 * Excel file scan setting: the base constructor types it FileMSExcel, and its title, six
 * extensions and an Excel content setting are preset.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class FileScanSettingMSExcel : FileScanSetting
    {
        public FileScanSettingMSExcel() : base(ScanItemTypes.FileMSExcel)
        {
            this.Title = "Excel Settings";
            this.FileExtensions = "XLS,XLSX,XLSM,XLTX,XLTM,XLSB";
            this.ContentScanSettings = new ContentScanSettingMSExcel();
        }
    }
}
