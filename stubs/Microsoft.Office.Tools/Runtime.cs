// Stand-in for the VSTO runtime (Microsoft.Office.Tools and Microsoft.VisualStudio.Tools.Applications.Runtime), the
// add-in's host side, which can't be had here. Only the types the add-in names, plus IEntryPoint, through which a
// host starts and stops an add-in as the VSTO runtime does.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }

    /// <summary>
    /// The calls a host makes to load an add-in: Initialize, InitializeDataBindings, FinishInitialization (which
    /// raises Startup), and OnShutdown when the host closes.
    /// </summary>
    public interface IEntryPoint
    {
        void Initialize(IServiceProvider hostContext);

        void InitializeDataBindings();

        void FinishInitialization();

        void OnShutdown();
    }
}

namespace Microsoft.Office.Tools
{
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }

        void FillCachedData(object hostItem);

        void StartCaching(object hostItem, string memberName);

        void StopCaching(object hostItem, string memberName);

        bool IsCached(object hostItem, string memberName);

        bool NeedsFill(object hostItem, string memberName);
    }

    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent);
    }
}
