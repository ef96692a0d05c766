// Stand-in for the VSTO Outlook add-in runtime (Microsoft.Office.Tools.Outlook), the add-in's host side, which can't
// be had here. OutlookAddInBase runs the add-in's generated start-up the way the VSTO runtime does when a host calls
// it through IEntryPoint; OutlookFactory is the factory a host hands to the add-in.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory : Microsoft.Office.Tools.Factory
    {
        RibbonFactory GetRibbonFactory();
    }

    /// <summary>
    /// Host side: the factory the host passes to the add-in's constructor.
    /// </summary>
    public class OutlookFactory : Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory()
        {
            return ribbonFactory;
        }

        /// <summary>
        /// Host side: the add-in's task panes, as Outlook shows them.
        /// </summary>
        public CustomTaskPaneCollection TaskPanes { get; private set; }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            TaskPanes = new CustomTaskPaneCollection();
            return TaskPanes;
        }
    }

    public interface IFormRegionCollection : IEnumerable
    {
        int Count { get; }
    }

    public abstract class FormRegionCollectionManager : IEnumerable
    {
        private readonly IFormRegionCollection list;

        protected FormRegionCollectionManager(IFormRegionCollection list)
        {
            this.list = list;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    internal class FormRegionList : IFormRegionCollection
    {
        private readonly List<object> regions = new List<object>();

        public int Count
        {
            get { return regions.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return regions.GetEnumerator();
        }
    }

    public abstract class OutlookAddInBase : IEntryPoint
    {
        private readonly Factory factory;
        private IServiceProvider serviceProvider;
        private IRibbonExtension[] ribbons = new IRibbonExtension[0];

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.factory = factory;
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        /// <summary>
        /// No document-level data cache in an Outlook add-in.
        /// </summary>
        public ICachedDataProvider DataHost
        {
            get { return null; }
        }

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)serviceProvider.GetService(type);
        }

        public IFormRegionCollection GetFormRegions()
        {
            return new FormRegionList();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual IRibbonExtension[] CreateRibbonObjects()
        {
            return new IRibbonExtension[0];
        }

        protected virtual void OnStartup()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
        }

        void IEntryPoint.Initialize(IServiceProvider hostContext)
        {
            if (hostContext != null)
            {
                serviceProvider = hostContext;
            }
            Initialize();
            ribbons = CreateRibbonObjects() ?? new IRibbonExtension[0];
        }

        void IEntryPoint.InitializeDataBindings()
        {
            InitializeDataBindings();
        }

        /// <summary>
        /// Raises Startup, then shows the add-in's ribbons (their Load events).
        /// </summary>
        void IEntryPoint.FinishInitialization()
        {
            FinishInitialization();
            foreach (IRibbonExtension ribbon in ribbons)
            {
                RibbonBase rb = ribbon as RibbonBase;
                if (rb != null)
                {
                    rb.PerformLoad();
                }
            }
        }

        void IEntryPoint.OnShutdown()
        {
            OnShutdown();
        }
    }
}
