namespace DorneRix.Akin.CommonTypes
{
    public static class Constants
    {
        public const string Space = " "; //space character.
        public const string ImageFileExtensionsKnown = "BMP,PNG,JPG,JPEG,JPE,JFIF,GIF,TIFF,PNG,TNG,DDS,ICO,PSD,PSPIMAGE,THM,TIF,YUV,AI,DRW,EPS,PS,SVG,3DM,MAX,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string VideoFileExtensionsKnown = "MP4,AVI,MOV,3G2,3GP,ASF,ASX,FLV,MPG,RM,SWF,VOB,WMV,MTS,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string MusicFileExtensionsKnown = "WAV,MP3,AIF,IFF,M3U,M4A,MID,MPA,RA,WMA,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string DocumentFileExtensionsKnown = "DOC,DOCX,TXT,PDF,ODT,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string PresentationFileExtensionsKnown = "PPT,PPTX,ODP,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string SpreadsheetFileExtensionsKnown = "XLSX,XLS,ODS,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string WebPageFileExtensionsKnown = "HTML,HTM,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string MSWordFileExtensions = "DOCX,DOC,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string PdfFileExtensions = "PDF,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string OpenSourceDocumentFileExtensions = "ODS,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string MSPowerPointFileExtensions = "PPTX,PPT,"; // a comma has been appended to make it consistent with the other extensions strings.
        public const string MSExcelFileExtensions = "XLSX,XLS";
    }
}
