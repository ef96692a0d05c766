// Keeps the controls objects can be flung from (and the pinned sticky surfaces) and which of them is active; written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class FlingControlManager
    {
        private const string PinnedStickySurfacesFileName = "PinnedStickySurfaces.txt";
        private const string SurfaceLineTag = "SURFACE|";
        private const string ItemLineTag = "ITEM|";

        private static List<IFlingControlSource> flingControlSources = new List<IFlingControlSource>();
        private static List<StickySurfaceForm> pinnedStickySurfaces = new List<StickySurfaceForm>();
        private static IFlingControlSource activeFlingControlSource;

        /// <summary>
        /// Whether the fling windows (sticky surfaces, fling forms) show in the taskbar, as the main form does.
        /// </summary>
        public static bool ShowInTaskBar { get; set; }

        public static List<IFlingControlSource> FlingControlSources
        {
            get { return flingControlSources; }
        }

        public static List<StickySurfaceForm> PinnedStickySurfaces
        {
            get { return pinnedStickySurfaces; }
        }

        public static void AddFlingControlSource(IFlingControlSource source)
        {
            if (source != null && !flingControlSources.Contains(source))
            {
                flingControlSources.Add(source);
            }
        }

        public static void RemoveFlingControlSource(IFlingControlSource source)
        {
            flingControlSources.Remove(source);

            if (activeFlingControlSource == source)
            {
                activeFlingControlSource = null;
            }
        }

        /// <summary>
        /// The source the user last pressed the mouse on; the global mouse handler flings its clicked objects.
        /// </summary>
        public static void SetActiveFlingControlSource(IFlingControlSource source)
        {
            AddFlingControlSource(source);
            activeFlingControlSource = source;
        }

        public static IFlingControlSource GetActiveFlingControlSource()
        {
            // The sources mark themselves active on a press (an items list without registering), and inactive, with no
            // clicked objects, on a press off their rows and nodes.
            if (activeFlingControlSource != null && activeFlingControlSource.IsActiveSource)
                return activeFlingControlSource;
            return flingControlSources.Find(source => source.IsActiveSource);
        }

        public static void PinStickySurface(StickySurfaceForm surface)
        {
            if (!pinnedStickySurfaces.Contains(surface))
            {
                pinnedStickySurfaces.Add(surface);
            }
        }

        public static void UnpinStickySurface(StickySurfaceForm surface)
        {
            pinnedStickySurfaces.Remove(surface);
        }

        public static void HidePinnedStickySurfaces()
        {
            foreach (StickySurfaceForm surface in pinnedStickySurfaces)
            {
                if (!surface.IsDisposed)
                {
                    surface.Visible = false;
                }
            }
        }

        public static void UnhidePinnedStickySurfaces()
        {
            foreach (StickySurfaceForm surface in pinnedStickySurfaces)
            {
                if (!surface.IsDisposed)
                {
                    surface.Visible = true;
                }
            }
        }
    
        /// <summary>
        /// Writes the pinned sticky surfaces (place, size, docking, title and the context paths of their items) into
        /// the data directory, replacing an earlier file when replaceExisting is set, so OpenPinnedStickySurfaces can
        /// bring them back at the next start.
        /// </summary>
        public static void SerializePinnedStickySurfaces(string dataDirectoryPath, IDataAccess dataAccess, bool replaceExisting)
        {
            StringBuilder text = new StringBuilder();
            foreach (StickySurfaceForm surface in pinnedStickySurfaces)
            {
                if (surface.IsDisposed)
                {
                    continue;
                }

                text.Append(SurfaceLineTag + surface.Left + "|" + surface.Top + "|" + surface.Width + "|" + surface.Height + "|"
                    + surface.IsDocked + "|" + surface.DockPosition + "|" + surface.FormTitle + "\r\n");
                foreach (ListViewItem row in surface.GetItemsListControl().lstItems.Items)
                {
                    InfoObjectRalvotro item = row.Tag as InfoObjectRalvotro;
                    if (item != null)
                    {
                        text.Append(ItemLineTag + item.ContextPath + "\r\n");
                    }
                }
            }

            string filePath = dataDirectoryPath + "\\" + PinnedStickySurfacesFileName;
            if (replaceExisting)
                File.WriteAllText(filePath, text.ToString());
            else
                File.AppendAllText(filePath, text.ToString());
        }

        /// <summary>
        /// Opens and pins again the sticky surfaces SerializePinnedStickySurfaces saved.
        /// </summary>
        public static void OpenPinnedStickySurfaces(string dataDirectoryPath, IDataAccess dataAccess, SetSelectedAkinObjectDelegate setSelectedItemCallback,
            GetRegisteredOpenItemsDelegate getRegisteredOpenItemsCallback, Form mainForm)
        {
            string filePath = dataDirectoryPath + "\\" + PinnedStickySurfacesFileName;
            if (!File.Exists(filePath))
            {
                return;
            }

            StickySurfaceForm surface = null;
            foreach (string line in File.ReadAllLines(filePath))
            {
                if (line.StartsWith(SurfaceLineTag))
                {
                    string[] parts = line.Substring(SurfaceLineTag.Length).Split(new[] { '|' }, 7);
                    surface = new StickySurfaceForm(new Point(int.Parse(parts[0]), int.Parse(parts[1])), dataAccess, setSelectedItemCallback,
                        getRegisteredOpenItemsCallback, ShowInTaskBar);
                    surface.Size = new Size(int.Parse(parts[2]), int.Parse(parts[3]));
                    surface.IsDocked = bool.Parse(parts[4]);
                    surface.DockPosition = (DockStyle)Enum.Parse(typeof(DockStyle), parts[5]);
                    surface.FormTitle = parts[6];
                    surface.MainForm = mainForm;
                    surface.Pinned = true;
                    surface.Show();
                }
                else if (line.StartsWith(ItemLineTag) && surface != null)
                {
                    InfoObjectRalvotro item = dataAccess.GetObjectByContextPath(line.Substring(ItemLineTag.Length), true);
                    if (item != null)
                    {
                        surface.AddItemToList(item);
                    }
                }
            }
        }
    }
}
