using System;

namespace DorneRix.Akin.Engine.ProductManagement
{
    public class ServerSettings
    {
        public DateTime SystemTime
        {
            get;
            set;
        }

        public Version UpdateVersion
        {
            get;
            set;
        }

        public string DownloadLocation
        {
            get;
            set;
        }

        public string NewDocumentLocation
        {
            get;
            set;
        }
    }
}
