// Window hosting PersonDetailsControl or OrganizationDetailsControl for one person or organization, with a Save button;
// written from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces.Data;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Dialog for one person or organization: the constructor builds the matching detail control,
    /// lays it out above Save and Close, and gives it RefreshOwner so the owner's view can be
    /// refreshed for an object.
    /// </summary>
    public class PersonOrgDetailsForm : Form
    {
        /// <summary>
        /// Same instance as the detail control added to Controls, kept through IDataDetailControl
        /// so Save can be called whichever type was built.
        /// </summary>
        private IDataDetailControl personOrgControl;
        private Control ownerControl;
        private Button btnSave;
        private Button btnClose;

        /// <summary>
        /// setRelatedTo, when given, starts a new person or organization under that topic; else the caller shows an
        /// existing one through PersonOrgControl.ShowDetailForInfoObject. The owner control (topics tree or items list)
        /// refreshes the saved object.
        /// </summary>
        public PersonOrgDetailsForm(IDataAccess dataAccess, InfoObjectTypes objectType, InfoObjectRalvotro setRelatedTo, Control setOwnerControl)
        {
            // The owner is read only by RefreshOwner, which refreshes only ItemsListControl and
            // TopicControl owners.
            this.ownerControl = setOwnerControl;
            this.ClientSize = new Size(520, 420);
            this.StartPosition = FormStartPosition.CenterScreen;

            Control detailControl;
            // Only Organization gets OrganizationDetailsControl; every other InfoObjectTypes
            // value, Person included, gets PersonDetailsControl.
            if (objectType == InfoObjectTypes.Organization)
            {
                // RefreshOwner goes to the control as a callback, so the control can ask this
                // form's owner to refresh an object.
                OrganizationDetailsControl organizationControl = new OrganizationDetailsControl(dataAccess, this.RefreshOwner);
                if (setRelatedTo != null)
                {
                    organizationControl.StartNewOrganization(setRelatedTo);
                }
                this.Text = "Organization";
                detailControl = organizationControl;
            }
            else
            {
                PersonDetailsControl personControl = new PersonDetailsControl(dataAccess, this.RefreshOwner);
                if (setRelatedTo != null)
                {
                    personControl.StartNewPerson(setRelatedTo);
                }
                this.Text = "Person";
                detailControl = personControl;
            }

            // The cast throws InvalidCastException unless both detail control types implement
            // IDataDetailControl.
            this.personOrgControl = (IDataDetailControl)detailControl;
            detailControl.Location = new Point(0, 0);
            // The detail control takes 385 of the 420 client pixels. The buttons at Y 390 fill the
            // 35-pixel strip below it. Anchoring on all four sides makes the control grow with the
            // form, while the bottom-right buttons stay in that strip.
            detailControl.Size = new Size(520, 385);
            detailControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.btnSave = new Button();
            this.btnSave.Text = "Save";
            // Save at X 356 and Close at X 437 are 81 pixels apart, which leaves a 6-pixel gap
            // between the two default 75-pixel-wide buttons.
            this.btnSave.Location = new Point(356, 390);
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnClose = new Button();
            this.btnClose.Text = "Close";
            this.btnClose.Location = new Point(437, 390);
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);

            this.Controls.Add(detailControl);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
        }

        public IDataDetailControl PersonOrgControl
        {
            get { return this.personOrgControl; }
        }

        /// <summary>
        /// An owner of any other type, or a null owner, fails both casts and nothing is refreshed.
        /// </summary>
        private void RefreshOwner(InfoObjectRalvotro itemToRefresh)
        {
            ItemsListControl itemsList = this.ownerControl as ItemsListControl;
            TopicControl topicControl = this.ownerControl as TopicControl;

            if (itemsList != null)
            {
                itemsList.RefreshObjectInView(itemToRefresh);
            }
            else if (topicControl != null)
            {
                topicControl.RefreshObjectInView(itemToRefresh);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Saving leaves the form open; only Close or the window frame closes it.
            this.personOrgControl.Save();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
