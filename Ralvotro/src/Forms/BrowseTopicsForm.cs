/*
 * Browse all topics: the root topics of the data in a topic tree, each opening into its subtopics
 * and items as the tree control does it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    public class BrowseTopicsForm : Form
    {
        public TopicControl TopicControl;

        public BrowseTopicsForm()
        {
            this.ClientSize = new Size(400, 500);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Browse Topics";
            this.TopicControl = FactoryFormsAndControls.CreateTopicControl("BrowseTopics", new Rectangle(0, 0, 400, 500), this,
                frmMain.MainForm != null ? (SetSelectedAkinObjectDelegate)frmMain.MainForm.SetSelectedTopic : null,
                frmMain.MainForm != null ? (SetSelectedAkinObjectDelegate)frmMain.MainForm.SetSelectedItem : null,
                GlobalsAkin.InfoTypesMap, DataAccess.Instance);
            this.TopicControl.Dock = DockStyle.Fill;
            foreach (InfoObjectRalvotro rootTopic in DataAccess.Instance.GetTopicsFiltered(null, true, true).OrderBy(t => t.CurrentValue))
            {
                this.TopicControl.AddInfoObjectToRootView(rootTopic);
            }
        }
    }
}
