/*
 * Builds a side-by-side comparison of two objects in two topic trees and links similar entries by
 * name. When the form loads, it creates the two tree controls and then runs RunCompareAnalysis.
 * That method collects each side's descendants, or their context topics, through
 * GetAllDescendantsOrContextsObjects. It scores every source entry against every target entry by
 * string similarity and stores the pairs that pass in correspondingObjects. It then inserts the
 * matched entries into both trees through AddInfoObjectToTreeView. Clicking a source node reads
 * correspondingObjects and draws a colored connector to each matching target node.
 */
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
	public partial class CompareObjectRelationsForm : Form
	{
		private InfoObjectRalvotro sourceObj;
		private InfoObjectRalvotro targetObj;
		private IDataAccess dataAccess;
		/// <summary>
		/// Each source entry paired with its target matches. It is filled by RunCompareAnalysis and
		/// read by the click handler, and it holds only source entries that have at least one
		/// match.
		/// </summary>
		private List<KeyValuePair<InfoObjectRalvotro, List<InfoObjectSearchCompareResult>>> correspondingObjects;
		private UserControl originatingControl;
		private bool originatingFormWasTopMost;
		private TopicControl sourceTopicControl;
		private TopicControl targetTopicControl;
		/// <summary>
		/// Connectors drawn for the last clicked source node. They are removed and the list is
		/// replaced on each click.
		/// </summary>
		private List<LineConnectorTopicNodeToTopicNode> lineConnectors = new List<LineConnectorTopicNodeToTopicNode>();

		/// <summary>
		/// Only stores its arguments; no data is read until the Load event, because the tree
		/// controls are created there.
		/// </summary>
		public CompareObjectRelationsForm(InfoObjectRalvotro setSourceObj, InfoObjectRalvotro setTargetObj, UserControl setOriginatingControl,
			bool setOriginFormIsTopMost, IDataAccess setDataAccess)
		{
			this.InitializeComponent();
			this.sourceObj = setSourceObj;
			this.targetObj = setTargetObj;
			this.dataAccess = setDataAccess;

			this.originatingControl = setOriginatingControl;
			this.originatingFormWasTopMost = setOriginFormIsTopMost;
		}

		private void CompareObjectRelationsForm_Load(object sender, EventArgs e)
		{
			// The order matters: RunCompareAnalysis reads both tree views, so the controls must
			// exist first.
			this.LoadCustomControls();
			this.RunCompareAnalysis();
		}

		private void LoadCustomControls()
		{
			this.sourceTopicControl = FactoryFormsAndControls.CreateTopicControl("sourceTopicControl", new Rectangle(5, 15, 292, 282), this.splitContainer.Panel1,
				null, null, null, this.dataAccess);
			this.sourceTopicControl.Visible = true;
			// Only the source tree gets the click handler, so connectors are started only from the
			// left side.
			this.sourceTopicControl.GetTreeViewTopics().NodeMouseClick += new TreeNodeMouseClickEventHandler(this.CompareObjectRelationsForm_NodeMouseClick);
			this.sourceTopicControl.Dock = DockStyle.Fill;
			this.sourceTopicControl.PreviewHoverEnabled = false;
			this.sourceTopicControl.InfoHoverEnabled = false;

			this.targetTopicControl = FactoryFormsAndControls.CreateTopicControl("targetTopicControl", new Rectangle(302, 15, 292, 282), this.splitContainer.Panel2,
				null, null, null, this.dataAccess);
			this.targetTopicControl.Visible = true;
			this.targetTopicControl.Dock = DockStyle.Fill;
			this.targetTopicControl.PreviewHoverEnabled = false;
			this.targetTopicControl.InfoHoverEnabled = false;
		}

		private void CompareObjectRelationsForm_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// The clicked node's Tag holds a copy made in RunCompareAnalysis. It keeps the
			// InfoObjectId and ContextRelationId needed to find the original entry in
			// correspondingObjects.
			InfoObjectRalvotro clickedObj = (InfoObjectRalvotro)e.Node.Tag;

			if (this.lineConnectors != null && this.lineConnectors.Count > 0)
			{
				foreach (LineConnectorTopicNodeToTopicNode lineConnector in this.lineConnectors)
				{
					this.Controls.Remove(lineConnector.Line);
					lineConnector.Line.Dispose();
				}
			}
			// Old connectors are taken off the form and disposed before the new list is created. A
			// click on a node with no matches therefore just clears the lines.
			this.lineConnectors = new List<LineConnectorTopicNodeToTopicNode>(4);

			if (this.correspondingObjects != null)
			{
				// List.Find returns default(KeyValuePair) when nothing matches, and its Key is
				// null, so the next check is what detects "no match".
				KeyValuePair<InfoObjectRalvotro, List<InfoObjectSearchCompareResult>> sourceCorresp = this.correspondingObjects.Find(item =>
					item.Key.InfoObjectId == clickedObj.InfoObjectId && item.Key.ContextRelationId == clickedObj.ContextRelationId);

				if (sourceCorresp.Key != null)
				{
					TreeNode sourceTreeNode = this.GetNodeInTreeBasedOnObjectContext(sourceCorresp.Key, this.sourceTopicControl.GetTreeViewTopics());

					if (sourceTreeNode != null)
					{
						foreach (InfoObjectSearchCompareResult targetCorrespComparer in sourceCorresp.Value)
						{
							TreeNode targetTreeNode = this.GetNodeInTreeBasedOnObjectContext(targetCorrespComparer.ResultInfoObject,
								this.targetTopicControl.GetTreeViewTopics());

							if (targetTreeNode != null)
							{
								Color lineColor = Color.FromArgb(218, 241, 192);

								// The thresholds are strict and matches start at 0.45. A score of
								// 0.9 gives bright green, 0.85 or 0.7 gives the middle color, and
								// 0.5 keeps the pale default.
								if (targetCorrespComparer.SimilarityScore > .85)
								{
									lineColor = Color.FromArgb(0, 192, 0);
								}
								else if (targetCorrespComparer.SimilarityScore > .60)
								{
									lineColor = Color.FromArgb(220, 228, 139);
								}

								// Panel1's bounds are mapped to screen coordinates and then into
								// this form's client coordinates, and their top and bottom are
								// handed to Draw.
								Rectangle panelRectangle1 = this.splitContainer.Panel1.RectangleToScreen(this.splitContainer.Panel1.Bounds);
								Rectangle clientRectangle1 = this.RectangleToClient(panelRectangle1);

								LineConnectorTopicNodeToTopicNode lineConnector = new LineConnectorTopicNodeToTopicNode(sourceTreeNode, this.sourceTopicControl,
									targetTreeNode, this.targetTopicControl, this, lineColor);

								lineConnector.Draw(clientRectangle1.Top, clientRectangle1.Bottom);
								this.lineConnectors.Add(lineConnector);
							}
						}
					}
				}
			}
		}

		private TreeNode GetNodeInTreeBasedOnObjectContext(InfoObjectRalvotro infoObject, TreeView tree)
		{
			// Nodes.Find matches on the node Name, which AddInfoObjectToTreeView sets to
			// CurrentValue. Several nodes can share a name, so the first one with the same
			// ContextRelationId is returned, or null if there is none.
			TreeNode[] nodes = tree.Nodes.Find(infoObject.CurrentValue, searchAllChildren: true);

			if (nodes.Length > 0)
			{
				foreach (TreeNode cNode in nodes)
				{
					InfoObjectRalvotro cInfoObj = (InfoObjectRalvotro)cNode.Tag;

					if (cInfoObj.ContextRelationId == infoObject.ContextRelationId)
					{
						return cNode;
					}
				}
			}

			return null;
		}

		private void RunCompareAnalysis()
		{
			TreeView sourceTree = this.sourceTopicControl.GetTreeViewTopics();
			TreeView targetTree = this.targetTopicControl.GetTreeViewTopics();

			// Each tree starts with its compared object as the first root. Later inserts attach to
			// Nodes[0], so this step has to come first.
			this.AddInfoObjectToTreeView(this.sourceObj, sourceTree, false);
			this.AddInfoObjectToTreeView(this.targetObj, targetTree, false);

			List<InfoObjectRalvotro> sourceChildList = new List<InfoObjectRalvotro>(10);
			List<InfoObjectRalvotro> targetChildList = new List<InfoObjectRalvotro>(10);
			this.correspondingObjects = new List<KeyValuePair<InfoObjectRalvotro, List<InfoObjectSearchCompareResult>>>(10);

			bool getSourceContexts = false;
			HashSet<string> objectsAlreadyAddedSource = new HashSet<string>();
			// Objects that have inversions, and items, are gathered through their relations' root
			// topics instead of their own members.
			if (this.sourceObj.HasInversions || this.sourceObj.IsItem)
			{
				getSourceContexts = true;
			}

			this.GetAllDescendantsOrContextsObjects(this.sourceObj, getSourceContexts, sourceChildList, null, false, objectsAlreadyAddedSource);

			bool getTargetContexts = false;
			HashSet<string> objectsAlreadyAddedTarget = new HashSet<string>();
			if (this.targetObj.HasInversions || this.targetObj.IsItem)
			{
				getTargetContexts = true;
			}

			this.GetAllDescendantsOrContextsObjects(this.targetObj, getTargetContexts, targetChildList, null, false, objectsAlreadyAddedTarget);

			// Every pair is scored after stripping punctuation, so 10 source entries and 8 target
			// entries cost 80 comparisons.
			foreach (InfoObjectRalvotro sourceChild in sourceChildList)
			{
				List<InfoObjectSearchCompareResult> similarObjects = null;

				//we use the source child list here to preserve the order in which they are displayed
				foreach (InfoObjectRalvotro targetChild in targetChildList)
				{
					GenericStringCompareResult compareResult =
						RalvotroStringComparer.GetGenericStringSimilarity(
							new CompareReferenceSetAttributeValueString(false)
							{
								Source = { StartOrPreviousValue = this.StripExtraneousCharacters(sourceChild.CurrentValue) },
								Target = { StartOrPreviousValue = this.StripExtraneousCharacters(targetChild.CurrentValue) },
							},
							//Similarity Override
							null);

					// A pair is kept at a similarity of 0.45 or more, so 0.45 is kept and 0.44 is
					// dropped.
					if (compareResult.Similarity >= .45)
					{
						InfoObjectSearchCompareResult infoObjectMatchResult = new InfoObjectSearchCompareResult(targetChild,
							compareResult.Similarity);

						// The list is created only at the first match, so unmatched source entries
						// never enter correspondingObjects. Later matches are added to the same
						// list the pair already refers to.
						if (similarObjects == null)
						{
							similarObjects = new List<InfoObjectSearchCompareResult> { infoObjectMatchResult };
							this.correspondingObjects.Add(new KeyValuePair<InfoObjectRalvotro, List<InfoObjectSearchCompareResult>>(sourceChild, similarObjects));
						}
						else
						{
							similarObjects.Add(infoObjectMatchResult);
						}
					}
				}
			}

			// A target matched by several source entries is listed once. The key is the id and the
			// context relation id, for example "42-7".
			HashSet<string> relationKeysUnique = new HashSet<string>();
			List<InfoObjectRalvotro> fullTopicListSource = new List<InfoObjectRalvotro>();
			List<InfoObjectRalvotro> fullTopicListTarget = new List<InfoObjectRalvotro>();

			foreach (KeyValuePair<InfoObjectRalvotro, List<InfoObjectSearchCompareResult>> matchSet in this.correspondingObjects)
			{
				fullTopicListSource.Add(matchSet.Key);

				foreach (InfoObjectSearchCompareResult matches in matchSet.Value)
				{
					//look for duplicate relations first
					string relationKey = matches.ResultInfoObject.InfoObjectId.ToString() + "-" + matches.ResultInfoObject.ContextRelationId.ToString();

					if (!relationKeysUnique.Contains(relationKey))
					{
						relationKeysUnique.Add(relationKey);
						fullTopicListTarget.Add(matches.ResultInfoObject);
					}
				}
			}

			//we sort these uniquely first
			fullTopicListSource.Sort(new SortInfoObjectByContextRelationIdAndAssociationDateAsc());
			// Both lists are ordered with the same comparer before insertion.
			// AddInfoObjectToTreeView attaches a node under its parent only if that parent is
			// already in the tree, so the insertion order affects where nodes land.
			fullTopicListTarget.Sort(new SortInfoObjectByContextRelationIdAndAssociationDateAsc());

			foreach (InfoObjectRalvotro item in fullTopicListSource)
			{
				// The result of CopyInfoObject is changed and inserted, and the item itself is
				// left alone. AddInfoObjectToTreeView can set the ContextRelationId of what it
				// receives to zero, and the click lookup compares against the entries held in
				// correspondingObjects.
				InfoObjectRalvotro itemCloned = ObjectCloning.CopyInfoObject(item);

				if (this.sourceObj.HasInversions)
				{
					itemCloned.IsInversion = true;
				}

				// For an inverted compared object, entries with no parent context go under the
				// root added at the start. All other entries take the general placement path.
				if (this.sourceObj.HasInversions && itemCloned.ParentContextRelationId == 0)
				{
					this.AddInfoObjectToTreeView(itemCloned, sourceTree, true);
				}
				else
				{
					this.AddInfoObjectToTreeView(itemCloned, sourceTree, false);
				}
			}

			foreach (InfoObjectRalvotro item in fullTopicListTarget)
			{
				InfoObjectRalvotro itemCloned = ObjectCloning.CopyInfoObject(item);

				if (this.targetObj.HasInversions)
				{
					itemCloned.IsInversion = true;
				}

				if (this.targetObj.HasInversions && itemCloned.ParentContextRelationId == 0)
				{
					this.AddInfoObjectToTreeView(itemCloned, targetTree, true);
				}
				else
				{
					this.AddInfoObjectToTreeView(itemCloned, targetTree, false);
				}
			}
		}

		/// <summary>
		/// Drops every character in the set and keeps spaces and letters, so "Q&amp;A: Notes (v.2)"
		/// becomes "QA Notes v2". name must not be null, because its Length is read first.
		/// </summary>
		private string StripExtraneousCharacters(string name)
		{
			StringBuilder sb = new StringBuilder(name.Length);
			string charsToStrip = "()\\/-*][|',:;^&*#@!%=+}{><.?";

			foreach (char c in name)
			{
				if (!charsToStrip.Contains(c))
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		//using sets guarantees that there will be no duplicate results
		public void GetAllDescendantsOrContextsObjects(InfoObjectRalvotro sourceObj, bool getContexts, ICollection<InfoObjectRalvotro> results,
			ICollection<InfoObjectRalvotro> contextObjList, bool limitToContext, HashSet<string> objectsAlreadyAdded)
		{
			// Works in one of two modes. Without contexts, it walks the topic's members
			// depth-first, adds each one that passes the context filters and recurses into
			// sub-topics. With contexts, it records each relation in which sourceObj is the source
			// as a context, adds that relation's root topic, and walks the root topic limited to
			// those contexts. Results are added only once per "id-contextRelationId" key in
			// objectsAlreadyAdded.
			InfoObjectRalvotro newSourceObj = null;

			if (!getContexts)
			{
				ICollection<InfoObjectRalvotro> childList = this.dataAccess.GetAllMembersOfTopic(sourceObj, false, false,
					false, out newSourceObj, true);

				if (newSourceObj != null)
				{
					sourceObj = newSourceObj;
				}

				foreach (InfoObjectRalvotro item in childList)
				{
					bool goodToAdd = false;
					//this stops potential loops
					if (contextObjList != null)
					{
						// An item passes if its ContextPath and some context's path contain one
						// another in either direction. It does not pass on a context that has the
						// same CurrentValue but a different InfoObjectId; in that case the loop
						// goes on to the next context.
						foreach (InfoObjectRalvotro contextObj in contextObjList)
						{
							if (contextObj.ContextPath.Contains(item.ContextPath) || item.ContextPath.Contains(contextObj.ContextPath))
							{
								//special case
								bool doNotAdd = false;
								if (item.CurrentValue == contextObj.CurrentValue && item.InfoObjectId != contextObj.InfoObjectId)
								{
									doNotAdd = true;
								}

								if (!doNotAdd)
								{
									goodToAdd = true;
									break;
								}
							}
						}
					}
					else
					{
						goodToAdd = true;
					}

					if (goodToAdd)
					{
						goodToAdd = false;
						// A stricter second test: the item's path must contain a context's path.
						// limitToContext therefore needs a non-null contextObjList, or the foreach
						// throws.
						if (limitToContext)
						{
							foreach (InfoObjectRalvotro contextObj in contextObjList)
							{
								if (item.ContextPath.Contains(contextObj.ContextPath))
								{
									goodToAdd = true;
									break;
								}
							}
						}
						else
						{
							goodToAdd = true;
						}

						if (goodToAdd)
						{
							// Duplicates are kept out by key. The descent into a topic still
							// happens whether or not the item was new.
							string uniqueRelationKey = item.InfoObjectId.ToString() + "-" + item.ContextRelationId.ToString();

							if (!objectsAlreadyAdded.Contains(uniqueRelationKey))
							{
								results.Add(item);
								objectsAlreadyAdded.Add(uniqueRelationKey);
							}

							if (item.IsTopic)
							{
								this.GetAllDescendantsOrContextsObjects(item, false, results, contextObjList, limitToContext, objectsAlreadyAdded);
							}
						}
					}
				}
			}
			else
			{
				List<Relation> sourceRelations = this.dataAccess.GetAllRelationsForObject(sourceObj.InfoObjectId, true).ToList();

				// Any list passed in is replaced. This one list keeps growing over the loop and is
				// shared with every recursive call, so later walks are filtered by all contexts
				// recorded so far.
				contextObjList = new List<InfoObjectRalvotro>(3);

				foreach (Relation relation in sourceRelations)
				{
					// Only relations in which this object is the Source count, and that Source
					// object becomes the context.
					if (relation.Source.InfoObjectId == sourceObj.InfoObjectId)
					{
						contextObjList.Add(relation.Source);
						InfoObjectRalvotro topRelationObj = this.dataAccess.GetRootTopic(relation, true);

						string uniqueRelationKey = topRelationObj.InfoObjectId.ToString() + "-" + topRelationObj.ContextRelationId.ToString();

						if (!objectsAlreadyAdded.Contains(uniqueRelationKey))
						{
							results.Add(topRelationObj);
							objectsAlreadyAdded.Add(uniqueRelationKey);
						}

						// The root topic's subtree is walked in member mode and kept only where
						// paths fall under a recorded context.
						this.GetAllDescendantsOrContextsObjects(topRelationObj, false, results, contextObjList, limitToContext: true,
							objectsAlreadyAdded: objectsAlreadyAdded);
					}
				}
			}
		}

		/// <summary>
		/// A node is placed under its direct parent if that parent is in the tree; failing that, a
		/// grey chain of its ancestors is built under the first root; otherwise it becomes the root
		/// when the tree is empty, an inversion first losing its context fields.
		/// </summary>
		public void AddInfoObjectToTreeView(InfoObjectRalvotro objToAdd, TreeView treeView, bool addAsChildOfFirstRootNode)
		{
			InfoObjectRalvotro parentObj = null;
			TreeNode foundParent = null;

			// Name is set to CurrentValue so that Nodes.Find can locate the node later. Tag and
			// VisualObject link the node and the object in both directions.
			TreeNode node = new TreeNode(objToAdd.CurrentValue);
			node.Name = objToAdd.CurrentValue;
			node.Tag = objToAdd;
			objToAdd.VisualObject = node;

			if (objToAdd.ParentContextRelationId > 0)
			{
				// The first relation is taken as the link to the parent, and its Target is the
				// parent. Objects with a ParentContextRelationId above zero must therefore have at
				// least one relation.
				Relation relationToParent = objToAdd.Relations.ToList()[0];
				InfoObjectRalvotro parentSource = relationToParent.Target;

				parentObj = this.dataAccess.GetTopicById(parentSource.InfoObjectId, parentSource.ContextRelationId,
					0, false, true, true);

				// Same-named nodes are narrowed to the one in the parent's context, the same rule
				// used by GetNodeInTreeBasedOnObjectContext.
				TreeNode[] parentNodes = treeView.Nodes.Find(parentObj.CurrentValue, searchAllChildren: true);

				//try to find the correct source
				foreach (TreeNode cParent in parentNodes)
				{
					if (((InfoObjectRalvotro)cParent.Tag).ContextRelationId == parentObj.ContextRelationId)
					{
						foundParent = cParent;
						break;
					}
				}

				if (foundParent != null)
				{
					if (!foundParent.Nodes.Contains(node))
					{
						node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)node.Tag, isRoot: false);

						foundParent.Nodes.Add(node);

						if (!foundParent.IsExpanded)
						{
							foundParent.Expand();
						}
					}

					return;
				}

				// The ancestor chain is built only when a root exists and the node's name differs
				// from that root's name. Ancestors are nested in the order GetAncestorsOfObject
				// returns them, and the first one is hung under the root.
				if (treeView.Nodes.Count > 0 && node.Name != treeView.Nodes[0].Name)
				{
					//we need to find the ancestor cluster
					List<InfoObjectRalvotro> ancestorsOfObject = this.dataAccess.GetAncestorsOfObject(objToAdd).ToList();
					TreeNode prevAncestorNode = null;

					foreach (InfoObjectRalvotro ancestor in ancestorsOfObject)
					{
						TreeNode foundAncestor = null;

						if (prevAncestorNode == null)
						{
							// The first ancestor is looked up anywhere in the tree by name and
							// context. If it is missing, it is created as a dark-gray placeholder
							// under the root.
							parentNodes = treeView.Nodes.Find(ancestor.CurrentValue, searchAllChildren: true);

							//try to find the correct source
							foreach (TreeNode cParent in parentNodes)
							{
								if (((InfoObjectRalvotro)cParent.Tag).ContextRelationId == ancestor.ContextRelationId)
								{
									foundAncestor = cParent;
									break;
								}
							}

							if (foundAncestor == null)
							{
								TreeNode ancestorNode = new TreeNode(ancestor.CurrentValue);
								ancestorNode.Name = ancestor.CurrentValue;
								ancestorNode.Tag = ancestor;
								ancestor.VisualObject = ancestorNode;
								ancestorNode.ForeColor = Color.DarkGray;
								ancestorNode.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)ancestorNode.Tag, isRoot: false);

								treeView.Nodes[0].Nodes.Add(ancestorNode);
								treeView.Nodes[0].Expand();

								foundAncestor = ancestorNode;
							}

							prevAncestorNode = foundAncestor;
						}
						else
						{
							if (prevAncestorNode == null)
							{
								FileOperationsCommon.TraceException(
									new Exception("prevAncestorNode should never be null since we should be connected at some root level"),
									contextInfo: "CompareObjectRelationsForm.AddInfoObjectToTreeView", friendlyMessage: null,
									productVersion: GlobalsAkin.ProductVersion);
							}

							// Each later ancestor is looked up only among the previous node's
							// direct children, by name alone. An existing node is reused, and
							// otherwise a gray placeholder is added.
							TreeNode[] existingAncestorNodes = prevAncestorNode.Nodes.Find(ancestor.CurrentValue, searchAllChildren: false);

							if (existingAncestorNodes.Length < 1)
							{
								TreeNode ancestorNode = new TreeNode(ancestor.CurrentValue);
								ancestorNode.Name = ancestor.CurrentValue;
								ancestorNode.Tag = ancestor;
								ancestor.VisualObject = ancestorNode;
								ancestorNode.ForeColor = Color.DarkGray;
								ancestorNode.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)ancestorNode.Tag, isRoot: false);

								prevAncestorNode.Nodes.Add(ancestorNode);
								prevAncestorNode.Expand();

								prevAncestorNode = ancestorNode;
							}
							else
							{
								prevAncestorNode = existingAncestorNodes[0];
							}
						}
					}

					Trace.Flush();

					// This throws when the ancestor list is empty, because the loop then never
					// sets prevAncestorNode.
					if (prevAncestorNode == null)
					{
						throw new Exception("prevAncestorNode should never be null if we are inside this condition!");
					}

					node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)node.Tag, isRoot: false);

					prevAncestorNode.Nodes.Add(node);
					prevAncestorNode.Expand();

					return;
				}

				//this is an inversion
				if (objToAdd.HasInversions)
				{
					// The context fields are cleared so the object can stand as a root. If the
					// tree already has nodes, control falls through to the check below, which adds
					// nothing.
					objToAdd.IsInversion = true;

					objToAdd.ContextPath = string.Empty;
					objToAdd.ContextRelationId = 0;
					objToAdd.ParentContextRelationId = 0;
					objToAdd.FileExtension = null;
					objToAdd.FilePath = null;

					node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode(objToAdd, isRoot: true);

					if (treeView.Nodes.Count < 1)
					{
						treeView.Nodes.Add(node);

						return;
					}
				}

				// A node whose parent was not found and that took no ancestor path is added only
				// to an empty tree, as its root. Otherwise it is not added at all.
				if (treeView.Nodes.Count < 1)
				{
					node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode(objToAdd, isRoot: true);

					treeView.Nodes.Add(node);
				}
			}
			else
			{
				if (addAsChildOfFirstRootNode)
				{
					node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)node.Tag, isRoot: false);

					// Nodes[0] must exist. RunCompareAnalysis ensures this by adding the compared
					// object before any child.
					treeView.Nodes[0].Nodes.Add(node);
					treeView.Nodes[0].Expand();
				}
				else
				{
					node.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode((InfoObjectRalvotro)node.Tag, isRoot: true);

					treeView.Nodes.Add(node);
				}
			}
		}

		private void CompareObjectRelationsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// If the caller's form was topmost, it is restored to topmost and brought forward when
			// this window closes. originatingControl must then have a ParentForm.
			if (this.originatingControl != null && this.originatingFormWasTopMost)
			{
				this.originatingControl.ParentForm.TopMost = true;
				this.originatingControl.ParentForm.BringToFront();
			}
		}
	}
}
