using System;
using System.Windows.Forms;
using System.Drawing;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Creates a Line between 2 Examples controls. this a complex control that must be done manually in code (so is not configurable in the UI from Visual Studios).
    /// It will draw a line between the 2 Example controls in ANY situation: Above, Horizontal, Below..etc
    /// </summary>
    public class LineConnectorTopicNodeToTopicNode
    {
        #region Public Props
        public TreeNode SourceTreeNode
        {
            get { return sourceTreeNode; }
            set { sourceTreeNode = value; }
        }

        public TreeNode InformationTypeNode
        {
            get { return targetTreeNode; }
            set { targetTreeNode = value; }
        }

        public FormLineControl Line
        {
            get { return line; }
            set { line = value; }
        }
        #endregion

        #region Private Comp
        private TreeNode sourceTreeNode;
        private TopicControl sourceTopicControl;
        private TreeNode targetTreeNode;
        private TopicControl targetTopicControl;
        private Form parentForm;
        private FormLineControl line = new FormLineControl();

        #endregion

        /// <summary>
        /// The line is added to the parent form right away and disabled so it does not take mouse
        /// input over the controls beneath it.
        /// </summary>
        public LineConnectorTopicNodeToTopicNode(TreeNode setSourceTreeNode, TopicControl setSourceTopicControl, TreeNode setTargetTreeNode, TopicControl setTargetTopicControl, Form setParentForm, Color setLineColor)
        {
            sourceTreeNode = setSourceTreeNode;
            sourceTopicControl = setSourceTopicControl;
            targetTreeNode = setTargetTreeNode;
            targetTopicControl = setTargetTopicControl;

            line.Enabled = false;

            parentForm = setParentForm;
            parentForm.Controls.Add(line);

            line.LineColor = setLineColor;
        }

        /// <summary>
        /// The target end is clamped between the two Y limits, so the line stops at the visible
        /// edge when the target node is scrolled out of view.
        /// </summary>
        public void Draw(Int32 upperYBoundry, Int32 lowerYBoundry)
        {
            /* Sample Draw:                         

                                              .
                .___________       D +          _______________________
               |__F__________      _____________/B_________________    |
             G .     
        */

            //Calculate text size manually (must be done on the line type object).. 
            Size txtSize = TextRenderer.MeasureText(sourceTreeNode.Text, sourceTreeNode.NodeFont);
            // Node bounds do not give the text width, so the text is measured to start the line
            // after the label.
            Int32 txtWidth = txtSize.Width;
            //Calculate the parent form x, y manually based off the current parent form of the line.        
            Rectangle rectSourceScreen = sourceTopicControl.GetTreeViewTopics().RectangleToScreen(sourceTreeNode.Bounds);
            // Node bounds are relative to their own tree view and are converted through screen
            // coordinates into the parent form's client space.
            Rectangle rectSource = parentForm.RectangleToClient(rectSourceScreen);

            Rectangle rectTargetScreen = targetTopicControl.GetTreeViewTopics().RectangleToScreen(targetTreeNode.Bounds);
            Rectangle rectTarget = parentForm.RectangleToClient(rectTargetScreen);

            Point newSourceControlScreenToClient = sourceTopicControl.PointToScreen(sourceTopicControl.Location);
            // These conversion results are discarded, and the points are not used afterwards.
            parentForm.PointToClient(newSourceControlScreenToClient);

            Point newTargetIndicatorScreenToClient = targetTopicControl.PointToScreen(targetTopicControl.Location);
            parentForm.PointToClient(newTargetIndicatorScreenToClient);


            // Example: a node at (10, 40) with text 60 wide starts the line at (100, 52); the
            // extra 12 puts it roughly at the text's middle.
            Point pointA = new Point(rectSource.X + txtWidth + /*Hurdle Width*/ 30, rectSource.Y + 12);

            // The line ends 15 pixels to the left of the target node.
            var pointBXPos = rectTarget.Left - 15;
            var pointBYPos = rectTarget.Y + 12;

            if (pointBYPos < upperYBoundry)
                pointBYPos = upperYBoundry;
            else if (pointBYPos > lowerYBoundry)
                pointBYPos = lowerYBoundry;

            Point pointB = new Point(pointBXPos, pointBYPos);

            line.Draw(pointA, pointB);
            // Brought to the front so later-added controls on the form do not cover it.
            line.BringToFront();
        }
    }
}
