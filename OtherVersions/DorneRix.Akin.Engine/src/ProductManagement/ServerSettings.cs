/*
 * Plain mutable holder for a time, a typed Version and two location strings; nothing is checked,
 * and Version and both strings stay null until assigned.
 */
using System;

namespace DorneRix.Ralvotro.Engine.ProductManagement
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
