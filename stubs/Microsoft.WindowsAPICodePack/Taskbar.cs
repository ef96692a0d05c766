// Stand-in for Microsoft.WindowsAPICodePack.Taskbar (Windows 7 taskbar integration), which can't be had
// under Mono. Only the members the program calls: the platform is reported as not supported.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();

        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public static TaskbarManager Instance
        {
            get { return instance; }
        }

        public string ApplicationId { get; set; }
    }
}
