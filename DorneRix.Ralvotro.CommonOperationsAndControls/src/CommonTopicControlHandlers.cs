/*
 * Static helpers that fill and drive a WinForms TreeView of topics and items for any control
 * implementing ITopicControl. Each tree node carries its InfoObjectRalvotro in Tag, and the object
 * points back to the node through VisualObject. The LoadTopicIdsIntoTree overloads fetch and order
 * a topic list into the control's TopicsSet. LoadTopicsIntoTree then adds it one page at a time
 * through LoadTopicIntoTree, ending the page with a "Get next page of topics..." link node. Nodes
 * start with a "placeholder" child that treeViewTopics_BeforeExpand replaces with children loaded
 * from IDataAccess on first expansion, and treeViewTopics_AfterSelect fills the paired items list
 * or starts an email query. The new-topic handlers store topics through CreateNewTopics and then
 * graft them into the tree with AddNewTopicNodes, sharing state such as SelectingNodes,
 * ClickedInfoObjects and SelectedTreeNodes on the topic control.
 */
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using System.Threading;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// used for handlers for TopicControls that are embedded into other forms and controls
    /// </summary>
    public static class CommonTopicControlHandlers
    {        

        private const char BlankSpaceChar = ' ';
        /// <summary>
        /// shared underlined font for the next page link node
        /// </summary>
        private static Font nextPageUnderlineFont;
        /// <summary>
        /// new topic label at top and that gets added as necessary
        /// </summary>
        private const string NewTopicLabel = "New Topic";
        /// <summary>
        /// Builds an unsaved topic (id 0) whose context path is the parent's path plus a backslash
        /// and the name, or just the name when there is no parent; for example parent path
        /// "Everything\People" and name "Friends" give "Everything\People\Friends". With a parent,
        /// one Simple member-of relation to that parent is attached, carrying the parent's
        /// ContextRelationId as its parent context; without one, Relations is left as the
        /// constructor created it. Nothing is stored through IDataAccess here.
        /// </summary>
        public static InfoObjectRalvotro CreateNewTopicObject(string topicName, InfoObjectRalvotro topicParent)
        {
            string contextPath = topicParent != null ? topicParent.ContextPath + "\\" + topicName : topicName;
            InfoObjectRalvotro newTopic = new InfoObjectRalvotro(0, topicName, string.Empty, string.Empty, contextPath, InfoObjectTypes.Topic);
            if (topicParent != null)
            {
                RelationMemberOfTopic rel = new RelationMemberOfTopic(0, RelationTypes.Simple, newTopic, topicParent, topicParent.ContextPath + "\\" + topicName, false, true, topicParent.ContextRelationId);
                newTopic.Relations.Add(rel);
            }
            return newTopic;
        }
        /// <summary>
        /// Shows a single item as a root node whose expansion lists the root topics that contain
        /// it. The tree is either cleared first or appended to, depending on appendToTree. The
        /// caller's object only gets its Relations filled in; all tree-specific changes go onto the
        /// object returned by ObjectCloning.CopyItem.
        /// </summary>
        public static void LoadItemParentsIntoTree(ITopicControl topicControl, InfoObjectRalvotro itemToLoad, IDataAccess dataAccess, bool appendToTree, bool grayOutNode)
        {
            TreeView tree = topicControl.GetTreeViewTopics();
            // Relations are filled lazily with just the object's context relation, fetched by id
            // and ContextRelationId, so later code can read at least one relation.
            if (itemToLoad.Relations == null)
            {
                itemToLoad.Relations = new List<Relation>();
                itemToLoad.Relations.Add(
                    dataAccess.GetContextRelationForObject(itemToLoad.InfoObjectId, itemToLoad.ContextRelationId, true));
            }
            
            InfoObjectRalvotro ino = ObjectCloning.CopyItem((Item)itemToLoad);
            // HasInversions true makes treeViewTopics_BeforeExpand take its root-with-inversions
            // branch for this node, because a root node's Tag is also the root object there; that
            // branch lists the root topic of every relation of the object.
            ino.HasInversions = true;
            //have to reset this context related stuff when we copy in case of multiple selects on the island ... or we could just clear context stuff in our own copy
            ino.ContextPath = string.Empty;
            ino.ContextRelationId = 0;
            // treeViewTopics_MouseDown looks up non-topic objects by FilePath, so this node is
            // later looked up with a null value and its id.
            ino.FileExtension = null;
            ino.FilePath = null;

            // Without appending, the whole tree is cleared, so this item becomes the only root.
            if (!appendToTree)
            {
                tree.Nodes.Clear();
            }

            TreeNode newNode = new TreeNode(ino.CurrentValue);
            // Name mirrors the text so TreeNodeCollection.Find by value, used elsewhere in this
            // class, can locate the node; image index 8 is mapped to itself on selection in
            // GetItemsForNode.
            newNode.Name = ino.CurrentValue;
            newNode.ImageIndex = 8;
            newNode.Tag = ino;
            ino.VisualObject = newNode;
            tree.Nodes.Add(newNode);
            // The "placeholder" child gives the node an expand glyph; treeViewTopics_BeforeExpand
            // recognizes that text and swaps it for real children on the first expansion.
            tree.Nodes[tree.Nodes.Count-1].Nodes.Add("placeholder");            
            if (!grayOutNode)
            {
                // Expanding here raises BeforeExpand at once, so a non-gray node is loaded and
                // opened immediately, while a gray node stays collapsed until the user opens it.
                tree.Nodes[tree.Nodes.Count - 1].Expand();
            }
            else
            {
                tree.Nodes[tree.Nodes.Count - 1].ForeColor = Color.Gray;
            }
           

        }
        /// <summary>
        /// Adds an email item as a root node and hangs query nodes under it for related emails,
        /// each tagged with a SearchFacet object whose value is "[EmailQuery]" and whose
        /// description holds the search text. RunNewEmailContextQuery reads that description.
        /// Unlike LoadItemParentsIntoTree, no placeholder is added, so the children are only these
        /// query nodes.
        /// </summary>
        public static void LoadEmailItemIntoTree(ITopicControl topicControl, InfoObjectRalvotro itemToLoad, IDataAccess dataAccess, bool appendToTree, bool grayOutNode)
        {
            TreeView tree = topicControl.GetTreeViewTopics();
            if (itemToLoad.Relations == null)
            {
                itemToLoad.Relations = new List<Relation>();
                itemToLoad.Relations.Add(
                    dataAccess.GetContextRelationForObject(itemToLoad.InfoObjectId, itemToLoad.ContextRelationId, true));
            }

            InfoObjectRalvotro ino = ObjectCloning.CopyItem((Item)itemToLoad);
            ino.HasInversions = true;
            //have to reset this context related stuff when we copy in case of multiple selects on the island ... or we could just clear context stuff in our own copy
            ino.ContextPath = string.Empty;
            ino.ContextRelationId = 0;
            ino.FileExtension = null;
            ino.FilePath = null;

            if (!appendToTree)
            {
                tree.Nodes.Clear();
            }

            TreeNode newNode = new TreeNode(ino.CurrentValue);
            newNode.Name = ino.CurrentValue;
            newNode.ImageIndex = 8;
            newNode.Tag = ino;
            ino.VisualObject = newNode;
            tree.Nodes.Add(newNode);
            
            //here find other email related items and allow display of those
            string itemValue = ino.CurrentValue;
            // After the email tokens are stripped, the subject is trimmed and its hyphens and
            // slashes are removed, the same characters that start the " -email", " /r " and " /s "
            // parts appended below.
            itemValue = StringNormalization.StripEmailItemRelatedTokensFromString(itemValue);
            itemValue = itemValue.Trim();
            itemValue = itemValue.Replace("-", string.Empty);
            itemValue = itemValue.Replace("/", string.Empty);
            // Split keeps empty entries, for example "a,,b" yields three parts, which is why every
            // loop below skips entries that are blank after trimming.
            string[] keyWords = itemToLoad.KeyWords.Split(new char[]{',', ';'});
            // The first query node finds emails on the same subject, for example cleaned subject
            // "Budget Plan" gives the description "Budget Plan -email".
            InfoObjectRalvotro emailContextSubject = new InfoObjectRalvotro(0, "[EmailQuery]", itemValue + " -email", string.Empty, string.Empty, InfoObjectTypes.SearchFacet);            
            newNode = new TreeNode("Emails having same/similar topic(s):");
            newNode.Name = "NewEmailQuery:WithSameTopic";
            newNode.ImageIndex = 31;
            newNode.SelectedImageIndex = 32;
            newNode.Tag = emailContextSubject;
            emailContextSubject.VisualObject = newNode;
            // The item node was appended last, so Count - 1 addresses it even when earlier roots
            // were kept by appendToTree.
            tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newNode);
            // The item's own value decides the case: "[R:" builds sender queries, "[S:" builds
            // recipient queries, and a value with neither gets only the same-subject node.
            if (itemToLoad.CurrentValue.Contains("[R:"))
            {
                //we're receiving
                //so we need to send query to each recipient sent by with "/r " + longestKeyword/leftParenthetical + " -email"
                //and then other emails sent by person with /s leftParenthetical of sender + " -email"
                string searchText = itemValue + " /r ";
                string searchText2 = string.Empty;
                string longestKeyword = null;
                // Picks the longest non-blank keyword, then shortens it when it splits into more
                // than two parts on space, comma or period, keeping only parts longer than two
                // characters; for example "ab cde fghi" becomes "cde fghi". Later keywords are
                // compared against this shortened value, and if every keyword is blank
                // longestKeyword stays null, which concatenates as an empty string.
                if (keyWords.Length > 0)
                {
                    foreach (string kw in keyWords)
                    {
                        if (string.IsNullOrEmpty(longestKeyword) || kw.Length > longestKeyword.Length)
                        {
                            if (!string.IsNullOrEmpty(kw.Trim()))
                            {
                                longestKeyword = kw.Trim();
                                string[] kwtokens = longestKeyword.Split(new char[]{' ', ',', '.'});
                                if (kwtokens.Length > 2)
                                {
                                    longestKeyword = string.Empty;
                                    foreach (string kwtoken in kwtokens)
                                    {
                                        if (kwtoken.Length > 2)
                                        {
                                            longestKeyword += kwtoken + " ";
                                        }
                                    }
                                    longestKeyword = longestKeyword.Trim();
                                }
                            }
                        }
                    }
                }

                // For example "Budget Plan /r cde fghi -email" becomes the description of the
                // FROM-sender node.
                searchText2 = searchText + longestKeyword + " -email";
                emailContextSubject = new InfoObjectRalvotro(0, "[EmailQuery]",
                    searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                newNode = new TreeNode("Other emails FROM sender name:");
                newNode.Name = "NewEmailQuery:EmailsFromSender";
                newNode.ImageIndex = 31;
                newNode.SelectedImageIndex = 32;
                newNode.Tag = emailContextSubject;
                emailContextSubject.VisualObject = newNode;
                tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newNode);
                //then other emails sent by person with /s leftParenthetical of sender + " -email"
                searchText = itemValue + " /s ";
                searchText2 = string.Empty;                
                searchText2 = searchText + longestKeyword + " -email";
                InfoObjectRalvotro emailContextSubject2 = new InfoObjectRalvotro(0, "[EmailQuery]",
                    searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                newNode = new TreeNode("Other emails TO sender name:");
                newNode.Name = "NewEmailQuery:EmailsFromSender";
                newNode.ImageIndex = 31;
                newNode.SelectedImageIndex = 32;
                newNode.Tag = emailContextSubject2;
                emailContextSubject2.VisualObject = newNode;
                tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newNode);
            }
            else if (itemToLoad.CurrentValue.Contains("[S:"))
            {
                // Sent emails are handled in two passes, first with " /s " for TO queries and then
                // with " /r " for FROM queries, each either as one node for a single keyword or as
                // a group of per-keyword nodes.
                string searchText, searchText2;
                //we're sending
                //each sendTo
                //other from sender
                //send to/from person .. beginning of email address ... if it's not already big names/organization names
                searchText = itemValue + " /s ";
                searchText2 = string.Empty;
                string longestKeyword = null;
                // With exactly one keyword a single query node is added even when the keyword is
                // blank; its description is then empty and RunNewEmailContextQuery does nothing
                // for it.
                if (keyWords.Length == 1)
                {
                    //it might be a person/organization
                    if (!string.IsNullOrEmpty(keyWords[0].Trim()))
                    {
                        longestKeyword = keyWords[0].Trim();
                        string[] kwtokens = longestKeyword.Split(new char[]{' ', ',', '.'});
                        if (kwtokens.Length > 2)
                        {
                            longestKeyword = string.Empty;
                            foreach (string kwtoken in kwtokens)
                            {
                                if (kwtoken.Length > 2)
                                {
                                    longestKeyword += kwtoken + " ";
                                }
                            }
                            longestKeyword = longestKeyword.Trim();
                        }
                        searchText2 = searchText + longestKeyword + " -email";
                    }
                    InfoObjectRalvotro emailContextSubject2 = new InfoObjectRalvotro(0, "[EmailQuery]", searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                    newNode = new TreeNode("Other emails TO recipient name:");
                    newNode.Name = "NewEmailQuery:EmailsToRecipient";
                    newNode.ImageIndex = 31;
                    newNode.SelectedImageIndex = 32;
                    newNode.Tag = emailContextSubject2;
                    emailContextSubject2.VisualObject = newNode;
                    tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newNode);
                    
                }
                else if (keyWords.Length > 1)
                {
                    //it's multiple recipients
                    TreeNode newRecipientsNode = new TreeNode("Other emails sent TO recipients:");
                    newRecipientsNode.Name = "NewEmailQuery:EmailsToRecipient";
                    newRecipientsNode.ImageIndex = 0;
                    tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newRecipientsNode);

                    foreach (string kw in keyWords)
                    {
                        if (!string.IsNullOrEmpty(kw.Trim()))
                        {
                            longestKeyword = kw.Trim();
                            string[] kwtokens = longestKeyword.Split(new char[]{' ', ',', '.'});
                            if (kwtokens.Length > 2)
                            {
                                longestKeyword = string.Empty;
                                foreach (string kwtoken in kwtokens)
                                {
                                    if (kwtoken.Length > 2)
                                    {
                                        longestKeyword += kwtoken + " ";
                                    }
                                }
                                longestKeyword = longestKeyword.Trim();
                            }
                            searchText2 = searchText + longestKeyword + " -email";
                            InfoObjectRalvotro emailContextSubject2 = new InfoObjectRalvotro(0, "[EmailQuery]",
                                                            searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                            newNode = new TreeNode(longestKeyword);
                            // Appending the keyword gives each recipient child a distinct Name
                            // under the shared grouping node.
                            newNode.Name = "NewEmailQuery:EmailsTo" + longestKeyword;
                            newNode.ImageIndex = 31;
                            newNode.SelectedImageIndex = 32;
                            newNode.Tag = emailContextSubject2;
                            emailContextSubject2.VisualObject = newNode;
                            newRecipientsNode.Nodes.Add(newNode);
                        }
                    }
                }
                //then other emails sent by beginning of email address from address to person ... to another specific person
                searchText = itemValue + " /r ";
                searchText2 = string.Empty;
                string longestKeyword2 = null;
                if (keyWords.Length == 1)
                {
                    //it might be a person/organization
                    if (!string.IsNullOrEmpty(keyWords[0].Trim()))
                    {
                        longestKeyword2 = keyWords[0].Trim();
                        string[] kwtokens = longestKeyword2.Split(new char[]{' ', ',', '.'});
                        if (kwtokens.Length > 2)
                        {
                            longestKeyword2 = string.Empty;
                            foreach (string kwtoken in kwtokens)
                            {
                                if (kwtoken.Length > 2)
                                {
                                    longestKeyword2 += kwtoken + " ";
                                }
                            }
                            longestKeyword2 = longestKeyword2.Trim();
                        }
                        searchText2 = searchText + longestKeyword2 + " -email";
                    }
                    InfoObjectRalvotro emailContextSubject4 = new InfoObjectRalvotro(0, "[EmailQuery]", searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                    newNode = new TreeNode("Other emails FROM recipient name:");
                    newNode.Name = "NewEmailQuery:EmailsFromSender";
                    newNode.ImageIndex = 31;
                    newNode.SelectedImageIndex = 32;
                    newNode.Tag = emailContextSubject4;
                    emailContextSubject4.VisualObject = newNode;
                    tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newNode);                        
                }
                else if (keyWords.Length > 1)
                {
                    //it's multiple recipients
                    TreeNode newRecipients2Node = new TreeNode("Other emails FROM recipients:");
                    newRecipients2Node.Name = "NewEmailQuery:EmailsFromSender";
                    newRecipients2Node.ImageIndex = 0;
                    tree.Nodes[tree.Nodes.Count - 1].Nodes.Add(newRecipients2Node);

                    foreach (string kw in keyWords)
                    {
                        if (!string.IsNullOrEmpty(kw.Trim()))
                        {
                            longestKeyword2 = kw.Trim();
                            string[] kwtokens = longestKeyword2.Split(new char[]{' ', ',', '.'});
                            if (kwtokens.Length > 2)
                            {
                                longestKeyword2 = string.Empty;
                                foreach (string kwtoken in kwtokens)
                                {
                                    if (kwtoken.Length > 2)
                                    {
                                        longestKeyword2 += kwtoken + " ";
                                    }
                                }
                                longestKeyword2 = longestKeyword2.Trim();
                            }
                            searchText2 = searchText + longestKeyword2 + " -email";
                            InfoObjectRalvotro emailContextSubject2 = new InfoObjectRalvotro(0, "[EmailQuery]",
                                                            searchText2, string.Empty, string.Empty, InfoObjectTypes.SearchFacet);
                            newNode = new TreeNode(longestKeyword2);
                            newNode.Name = "NewEmailQuery:EmailsFromSender" + longestKeyword2;
                            newNode.ImageIndex = 31;
                            newNode.SelectedImageIndex = 32;
                            newNode.Tag = emailContextSubject2;
                            emailContextSubject2.VisualObject = newNode;
                            newRecipients2Node.Nodes.Add(newNode);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads topics ranked by search scores given as id and score pairs. Without appending, the
        /// tree and the record of added roots are reset. A null idFilterList marks the load as
        /// unfiltered, which adds the "Non-Categorized Items" node. With appendFromInitialSet the
        /// existing TopicsSet is reused for the next page instead of being fetched again.
        /// </summary>
        public static void LoadTopicIdsIntoTree(ITopicControl topicControl, ICollection<uint> idFilterList, ICollection<InfoObjectRalvotro> expandPathTopics, InfoObjectRalvotro selectedTopic, int selectedNodeLevel, 
            ICollection<KeyValuePair<uint, double?>> topicSearchResults, IDataAccess dataAccess, bool suppressSpecialItemInversionRoots, bool rootTopicsOnly, bool suppressItemsAsInversionRoots, bool useFilterIdOrdering, bool appendToTree, bool appendFromInitialSet)
        {
            TreeView tree = topicControl.GetTreeViewTopics();
            if(!appendToTree)
            {
                topicControl.ClearNodes(false);
                topicControl.RootTopicsAddedToTree = new HashSet<string>();
            }
            bool isNonFiltered = false;
            if (idFilterList == null)
            {
                isNonFiltered = true;
            }

            if (!appendFromInitialSet)
            {
                topicControl.TopicsSet = GetTopicsToLoadInTree(idFilterList, rootTopicsOnly, topicSearchResults, appendFromInitialSet,
                    useFilterIdOrdering, dataAccess);
            }
            LoadTopicsIntoTree(topicControl, isNonFiltered, appendToTree, tree, appendFromInitialSet, suppressSpecialItemInversionRoots,
                        rootTopicsOnly, suppressItemsAsInversionRoots, selectedTopic, selectedNodeLevel, expandPathTopics, dataAccess);
            

            
        }
        /// <summary>
        /// Same flow without search results, so topics are sorted by name unless
        /// useFilterIdOrdering or appendFromInitialSet is set. Here idFilterList only decides
        /// whether the Non-Categorized node appears, because this GetTopicsToLoadInTree overload
        /// fetches with a null filter.
        /// </summary>
        public static void LoadTopicIdsIntoTree(ITopicControl topicControl, ICollection<uint> idFilterList, ICollection<InfoObjectRalvotro> expandPathTopics, InfoObjectRalvotro selectedTopic, int selectedNodeLevel, IDataAccess dataAccess, bool suppressSpecialItemInversionRoots, bool rootTopicsOnly, bool suppressItemsAsInversionRoots, bool useFilterIdOrdering, bool appendToTree, bool appendFromInitialSet)
        {
            TreeView tree = topicControl.GetTreeViewTopics();
            if (!appendToTree)
            {
                topicControl.ClearNodes(false);
                topicControl.RootTopicsAddedToTree = new HashSet<string>();
            }
            bool isNonFiltered = false;
            if (idFilterList == null)
            {
                isNonFiltered = true;
            }
            if (!appendFromInitialSet)
            {
                topicControl.TopicsSet = GetTopicsToLoadInTree(rootTopicsOnly, appendFromInitialSet, useFilterIdOrdering, dataAccess);
            }
            LoadTopicsIntoTree(topicControl, isNonFiltered, appendToTree, tree, appendFromInitialSet, suppressSpecialItemInversionRoots,
                                    rootTopicsOnly, suppressItemsAsInversionRoots, selectedTopic, selectedNodeLevel, expandPathTopics, dataAccess);

        }
        /// <summary>
        /// Cluster-result variant that runs its whole body through Invoke on the control, so it can
        /// be called from a worker thread. The ITopicControl passed must be a TopicControl or the
        /// cast throws. LoadTopicsIntoTree invokes on the tree again, which on the owning thread
        /// runs directly.
        /// </summary>
        public static void LoadTopicIdsIntoTree(ITopicControl topicControl, ICollection<uint> idFilterList, ICollection<InfoObjectRalvotro> expandPathTopics, InfoObjectRalvotro selectedTopic, int selectedNodeLevel, 
            ICollection<ClusterItemGenericEvaluation> topicSearchResults, IDataAccess dataAccess, bool suppressSpecialItemInversionRoots, bool rootTopicsOnly, bool suppressItemsAsInversionRoots, bool useFilterIdOrdering, bool appendToTree, bool appendFromInitialSet)
        {
            ((TopicControl)topicControl).Invoke(new MethodInvoker(delegate
            {
                TreeView tree = topicControl.GetTreeViewTopics();
                if (!appendToTree)
                {
                    topicControl.ClearNodes(false);
                    topicControl.RootTopicsAddedToTree = new HashSet<string>();
                }
                bool isNonFiltered = false;
                if (idFilterList == null)
                {
                    isNonFiltered = true;
                }
                if (!appendFromInitialSet)
                {
                    topicControl.TopicsSet = GetTopicsToLoadInTree(idFilterList, rootTopicsOnly, topicSearchResults, appendFromInitialSet,
                        useFilterIdOrdering, dataAccess);
                }
                LoadTopicsIntoTree(topicControl, isNonFiltered, appendToTree, tree, appendFromInitialSet, suppressSpecialItemInversionRoots,
                    rootTopicsOnly, suppressItemsAsInversionRoots, selectedTopic, selectedNodeLevel, expandPathTopics, dataAccess);
            }));
        }
        /// <summary>
        /// Adds one page of TopicsSet as root nodes, starting after IndexOfLastTopicAdded when
        /// appending from the same set. It then auto-expands along expandPathTopics when the tree
        /// holds at most two roots. The paging state lives on the topic control, so the set, the
        /// index and RootTopicsAddedToTree must stay in step between calls.
        /// </summary>
        public static void LoadTopicsIntoTree(ITopicControl topicControl, bool isNonFiltered, bool appendToTree, TreeView tree, bool appendFromInitialSet, bool suppressSpecialItemInversionRoots, bool rootTopicsOnly,
            bool suppressItemsAsInversionRoots, InfoObjectRalvotro selectedTopic, int selectedNodeLevel, ICollection<InfoObjectRalvotro> expandPathTopics, IDataAccess dataAccess)
        {
            TreeNode newNode = null;
            
            // When the tree is being replaced but still has nodes, topics matching a pinned node
            // by id, HasInversions and IsRootTopic are taken out of TopicsSet; Find returns one
            // match, so at most one entry is removed per pinned node.
            if(!appendToTree && tree.Nodes.Count > 0)
            {
                //check to see if any of our pinned nodes are in the root topics we're going to display now                    
                     foreach (TreeNode n in topicControl.PinnedNodes)
                     {
                         InfoObjectRalvotro pinNodeObj = (InfoObjectRalvotro)n.Tag;

                         InfoObjectRalvotro o = topicControl.TopicsSet.Find(item => item.InfoObjectId == pinNodeObj.InfoObjectId && item.HasInversions == pinNodeObj.HasInversions && item.IsRootTopic == pinNodeObj.IsRootTopic);
                         if (o != null)
                         {
                             //topic set has this pinned node item in it
                             topicControl.TopicsSet.Remove(o);
                         }
                     }
            }
            List<InfoObjectRalvotro> expandPathList = null;
            // Appending a freshly fetched set drops topics whose "id contextRelationId" key is
            // already recorded, for example "42 7"; iterating a ToList snapshot is needed because
            // removing from the list inside its own foreach would throw InvalidOperationException.
            if (appendToTree && !appendFromInitialSet)
            {
                //go through topicsSet add removing any topics that are already in
                foreach (InfoObjectRalvotro i in topicControl.TopicsSet.ToList())
                {
                    if (topicControl.RootTopicsAddedToTree.Contains(i.InfoObjectId + " " + i.ContextRelationId))
                    {
                        topicControl.TopicsSet.Remove(i);
                    }
                }
            }

            if (expandPathTopics != null)
            {
                expandPathList = expandPathTopics.ToList();
                
            }
            // The node work runs on the thread that owns the tree; from that thread Invoke runs
            // the delegate directly.
            tree.Invoke(new MethodInvoker(delegate
            {

                if (!appendFromInitialSet)
                {
                    if (isNonFiltered)
                    {
                        // The Non-Categorized node gets a Tag object with id 0; GetItemsForNode
                        // recognizes it by its CurrentValue and loads GetNonCategorizedItems
                        // instead of topic members.
                        InfoObjectRalvotro nonCategorizedTopic = new InfoObjectRalvotro(0, "Non-Categorized Items", null, null, "Non-Categorized Items", InfoObjectTypes.Topic);
                        newNode = new TreeNode(nonCategorizedTopic.CurrentValue);
                        newNode.Name = nonCategorizedTopic.CurrentValue;
                        newNode.Tag = nonCategorizedTopic;
                        nonCategorizedTopic.VisualObject = newNode;
                        tree.Nodes.Add(newNode);
                    }
                }

                bool selectedNodeFound = false;
                int startIndex = 0;
                int topicCount = 0;
                // Continuing a page requires the last root to be the next-page link; it is removed
                // so the new page follows the earlier roots, and anything else there throws.
                if (appendFromInitialSet)
                {
                    //get the next set of topics to the requested 
                    startIndex = topicControl.IndexOfLastTopicAdded + 1;
                    TreeNode lastNode = tree.Nodes[tree.Nodes.Count - 1];
                    //make sure the last node is the placeholder
                    if (lastNode.Text == "Get next page of topics...")
                    {
                        tree.Nodes.Remove(lastNode);
                    }
                    else
                    {
                        throw new Exception("Last node should be Get Next Topics Page Link");
                    }

                }
                // BeginUpdate and EndUpdate hold off repainting while a page of nodes is added.
                tree.BeginUpdate();
                // Each call adds PageSize topics and then a link if more remain; for example
                // PageSize 50 and 120 topics add indices 0–49 then a link, then 50–99 and a link,
                // then 100–119 with no link. With exactly 50 topics the loop ends before reaching
                // the else branch, so no link is added.
                for (int i = startIndex; i < topicControl.TopicsSet.Count; i++)
                {
                    if (topicCount < topicControl.PageSize)
                    {
                        InfoObjectRalvotro topic = topicControl.TopicsSet[i];
                        // The key is recorded and the page slot counted even when the topic is
                        // suppressed below, so suppressed topics use up page space and are also
                        // skipped by later appends.
                        topicControl.RootTopicsAddedToTree.Add(topic.InfoObjectId + " " + topic.ContextRelationId);
                        // Special items (person, organization, phone, address, location, email
                        // address) are skipped only when suppressSpecialItemInversionRoots is set,
                        // and items only when suppressItemsAsInversionRoots is set.
                        if (!GetIsSpecialItem(topic) || !suppressSpecialItemInversionRoots)
                        {
                            if (!topic.IsItem || !suppressItemsAsInversionRoots)
                            {
                                selectedNodeFound = LoadTopicIntoTree(topic, tree, selectedTopic, selectedNodeLevel, expandPathTopics, selectedNodeFound, rootTopicsOnly, dataAccess, false);
                            }
                        }
                        topicControl.IndexOfLastTopicAdded = i;
                        topicCount++;
                    }
                    else
                    {
                        const string getNextPageOfTopicsLabel = "Get next page of topics...";
                        InfoObjectRalvotro nextPageTopic = new InfoObjectRalvotro(0, getNextPageOfTopicsLabel, null, null, getNextPageOfTopicsLabel, InfoObjectTypes.Topic);

                        // The link topic has id 0 and the exact label LoadTopicIntoTree checks
                        // for, which makes it build the underlined link node; its return value is
                        // not needed.
                        LoadTopicIntoTree(nextPageTopic, tree, selectedTopic, selectedNodeLevel, expandPathTopics, selectedNodeFound, rootTopicsOnly, dataAccess, false);                        
                        
                        break;
                    }
                }
                tree.EndUpdate();
                // Auto-expansion applies only to small trees; with exactly two roots and an expand
                // path of more than one entry, the second root (index 1) is used, since the first
                // is then the Non-Categorized node or a query root.
                if (tree.Nodes.Count <= 2)
                {
                    int treeNum = 0;
                    if (tree.Nodes.Count == 2 && expandPathList != null && expandPathList.Count > 1)
                    {
                        //one of the first topics was the query and one was all topics which is our not categorized topic ... such an ugly implementation here
                        treeNum = 1;
                    }
                    // A single root is always opened; otherwise a non-empty expand path is
                    // required; Expand raises BeforeExpand, so the children being scanned are
                    // already the loaded ones rather than the placeholder.
                    if (tree.Nodes.Count > treeNum && (tree.Nodes.Count == 1 || (expandPathList != null && expandPathList.Count > 0)))
                    {
                        tree.Nodes[treeNum].Expand();
                        foreach (TreeNode childNode in tree.Nodes[treeNum].Nodes)
                        {
                            InfoObjectRalvotro childTopic = (InfoObjectRalvotro)childNode.Tag;
                            // A child matches the first path entry on both ContextRelationId and
                            // CurrentValue; expandPathList is null exactly when expandPathTopics
                            // is null, which the first test guards.
                            if ((expandPathTopics != null) && (expandPathList.Count > 0) && (childTopic.ContextRelationId == expandPathList[0].ContextRelationId) && (childTopic.CurrentValue == expandPathList[0].CurrentValue))
                            {
                                tree.SelectedNode = childNode;
                                // Passing true for selectedNodeFound only skips EnsureVisible for
                                // deeper nodes; ExpandNode still moves the selection to each node
                                // on the path.
                                ExpandNode(childNode, expandPathList, tree, true, childTopic);
                                break;
                            }
                        }
                    }
                }

            }));
        }

        
        
      


        /// <summary>
        /// Fetches topics through GetTopicsFiltered and, when cluster results are given, reorders
        /// them by those results, which also drops topics the results do not mention. Otherwise,
        /// unless appending or keeping the filter-id order, it sorts by name ascending.
        /// </summary>
        private static List<InfoObjectRalvotro> GetTopicsToLoadInTree(ICollection<uint> idFilterList, bool rootTopicsOnly, ICollection<ClusterItemGenericEvaluation> topicSearchResults, bool appendFromInitialSet, 
            bool useFilterIdOrdering, IDataAccess dataAccess)
        {
            List<InfoObjectRalvotro> retTopics = dataAccess.GetTopicsFiltered(idFilterList, rootTopicsOnly, true).ToList();
            if (topicSearchResults != null)
            {
                retTopics = SortTopicsBySearchItemScore(retTopics, topicSearchResults).ToList();
            } else if (!appendFromInitialSet && !useFilterIdOrdering)
            {
                retTopics.Sort(new SortInfoObjectByNameAsc());
            }
            return retTopics;
        }


        /// <summary>
        /// Same as the cluster version, ordering by the keys of the id and score pairs in the order
        /// the collection yields them.
        /// </summary>
        private static List<InfoObjectRalvotro> GetTopicsToLoadInTree(ICollection<uint> idFilterList, bool rootTopicsOnly, ICollection<KeyValuePair<uint, double?>> topicSearchResults
            , bool appendFromInitialSet, bool useFilterIdOrdering, IDataAccess dataAccess)
        {
            List<InfoObjectRalvotro> retTopics = dataAccess.GetTopicsFiltered(idFilterList, rootTopicsOnly, true).ToList();
            if (topicSearchResults != null)
            {
                retTopics = SortTopicsBySearchItemScore(retTopics, topicSearchResults).ToList();
            }
            else if (!appendFromInitialSet && !useFilterIdOrdering)
            {
                retTopics.Sort(new SortInfoObjectByNameAsc());
            }            
            return retTopics;
        }

        /// <summary>
        /// Unfiltered fetch (null id list) sorted by name unless appending or keeping the filter-id
        /// order.
        /// </summary>
        private static List<InfoObjectRalvotro> GetTopicsToLoadInTree(bool rootTopicsOnly
            , bool appendFromInitialSet, bool useFilterIdOrdering, IDataAccess dataAccess)
        {
            List<InfoObjectRalvotro> retTopics = dataAccess.GetTopicsFiltered(null, rootTopicsOnly, true).ToList();           
            if (!appendFromInitialSet && !useFilterIdOrdering)
            {
                retTopics.Sort(new SortInfoObjectByNameAsc());
            }
            return retTopics;
        }




        /// <summary>
        /// Adds one topic as root-level nodes and returns the updated selectedNodeFound flag. A
        /// root topic gets a plain node, and a topic with inversions (when rootTopicsOnly is false)
        /// also gets a second node from an inversion copy with its context cleared. A non-root
        /// topic without inversions adds nothing, and a null or disposed tree leaves everything
        /// unchanged.
        /// </summary>
        public static bool LoadTopicIntoTree(InfoObjectRalvotro topic, TreeView tree, InfoObjectRalvotro selectedTopic, int selectedNodeLevel, ICollection<InfoObjectRalvotro> expandPathTopics, bool selectedNodeFound, bool rootTopicsOnly, IDataAccess dataAccess, bool getLatestTopicInfo)
        {            
            TreeNode newNode = null;          
            InfoObjectRalvotro inversionTopicResult = null;

            List<InfoObjectRalvotro> expandPathList = null;
            if ((tree != null) && !tree.IsDisposed)
            {                
                // The next-page link is recognized by id 0 and its exact label; it gets no Tag, so
                // the MouseDown and AfterSelect handlers in this class return early on it, and the
                // method returns true without touching any selection.
                if (topic.InfoObjectId == 0 && topic.CurrentValue == "Get next page of topics...")
                {   
                    //this is done on one topic not all when many are available to show                    
                    newNode = new TreeNode(topic.CurrentValue);
                    newNode.Name = topic.CurrentValue;
                    newNode.ImageIndex = 30;                    
                    newNode.ForeColor = GlobalFormOperations.NextTopicPageForeColor;
                    Font defaultFont = tree.Font;
                    // The shared underline font is rebuilt only when the tree's font family or
                    // size differ from the cached one, so trees with the same font reuse one
                    // instance.
                    if (nextPageUnderlineFont == null || nextPageUnderlineFont.FontFamily.Name != defaultFont.FontFamily.Name || nextPageUnderlineFont.Size != defaultFont.Size)
                    {
                        nextPageUnderlineFont = new Font(defaultFont.FontFamily, defaultFont.Size, FontStyle.Underline);
                    }
                    Font underlineFont = nextPageUnderlineFont;
                    newNode.NodeFont = underlineFont;
                    topic.HasInversions = false;                    
                    tree.Nodes.Add(newNode);
                    return true;
                }

                // Root topics whose path is just their own name are reloaded when deserialized
                // relations exist, or any topic when getLatestTopicInfo is set; a root is then
                // fetched a second time with context 0 so it uses its root context. If the first
                // fetch returns null, the passed topic is kept.
                if (getLatestTopicInfo || ((topic.IsRootTopic) && (topic.ContextPath == topic.CurrentValue)
                    && dataAccess.GetDeserializedRelationsExist()))
                {
                    //ex: when url jump and come from bookmark animation
                    //make sure we got the child subtopic relation stuff for this deserialized memory stuff
                    InfoObjectRalvotro topicTest = null;
                    topicTest = dataAccess.GetTopicById(topic.InfoObjectId, topic.ContextRelationId, 0, false, true, true);
                    if (topicTest != null)
                    {
                        topic = topicTest;

                        uint newContextRelationId = topic.ContextRelationId;
                        if (topic.IsRootTopic)
                        {
                            newContextRelationId = 0; //force use of root context if this item is being used as a root
                        }
                        topic = dataAccess.GetTopicById(topic.InfoObjectId, newContextRelationId, 0, false, true, true);
                    }
                }

                // Relations are filled lazily with only the context relation, as elsewhere in this
                // class.
                if (topic.Relations == null)
                {
                    topic.Relations = new List<Relation>();
                    topic.Relations.Add(
                        dataAccess.GetContextRelationForObject(topic.InfoObjectId, topic.ContextRelationId, true));
                }

                if(expandPathTopics != null)
                {
                    expandPathList = expandPathTopics.ToList();
                }
                //if topic has inversions and the topic is first level then add it again as an inversion similar to how we add items as an inversion
                if (topic.HasInversions && !rootTopicsOnly)
                {
                    inversionTopicResult = ObjectCloning.CopyTopic(topic);
                    inversionTopicResult.IsInversion = true;                    
                    
                }

                // The plain root node has HasInversions cleared, so in BeforeExpand it takes the
                // child-topics branch and not the inversion branch.
                if (topic.IsRootTopic && tree != null && !tree.IsDisposed)
                {
                    newNode = new TreeNode(topic.CurrentValue);
                    newNode.Name = topic.CurrentValue;
                    topic.HasInversions = false;                    
                    newNode.Tag = topic;
                    topic.VisualObject = newNode;
                    newNode.Nodes.Add("placeholder");                    
                    tree.Nodes.Add(newNode);

                    // Only level-0 selections match here, by ContextRelationId; EnsureVisible
                    // scrolls the new node into view.
                    if (selectedTopic != null && selectedNodeLevel == 0 && topic.ContextRelationId == selectedTopic.ContextRelationId)
                    {
                        tree.SelectedNode = newNode;
                        selectedNodeFound = true;
                        if (tree.SelectedNode != null)
                        {
                            tree.SelectedNode.EnsureVisible();
                        }
                    }

                    // A root matching the first expand-path entry by ContextRelationId and
                    // CurrentValue is opened down the rest of the path by ExpandNode.
                    if ((expandPathTopics != null) && (expandPathList.Count > 0) && (topic.ContextRelationId == expandPathList[0].ContextRelationId) && (topic.CurrentValue == expandPathList[0].CurrentValue))
                    {
                        ExpandNode(newNode, expandPathList, tree, selectedNodeFound, selectedTopic);
                    }
                }

                if (inversionTopicResult != null && tree != null && !tree.IsDisposed)
                {
                    // The inversion node's object is not tied to any context: path, context
                    // relation and parent context relation are all reset, which
                    // EvaluateShouldShowChildTopic relies on through ParentContextRelationId 0.
                    inversionTopicResult.ContextPath = string.Empty;
                    inversionTopicResult.ContextRelationId = 0;
                    inversionTopicResult.ParentContextRelationId = 0;
                    newNode = new TreeNode(inversionTopicResult.CurrentValue);
                    newNode.Name = inversionTopicResult.CurrentValue;
                    // Icon checks run in order and later matches overwrite earlier ones, so for
                    // example an item that is also an email ends with 15 and a person that is also
                    // an organization ends with 11.
                    if (inversionTopicResult.IsItem)
                    {
                        newNode.ImageIndex = 8;
                    }
                    else
                    {
                        newNode.ImageIndex = 1;
                    }
                    if (inversionTopicResult.IsOrganization)
                    {
                        newNode.ImageIndex = 17;
                    }
                    if (inversionTopicResult.IsPerson)
                    {
                        newNode.ImageIndex = 11;
                    }
                    if (inversionTopicResult.IsEmail)
                    {
                        newNode.ImageIndex = 15;
                    }

                    newNode.Tag = inversionTopicResult;
                    inversionTopicResult.VisualObject = newNode;
                    newNode.Nodes.Add("placeholder");
                    if (tree != null && !tree.IsDisposed)
                    {
                        tree.Nodes.Add(newNode);
                    }

                    // The inversion node is selected only if the plain node was not, comparing the
                    // original topic's ContextRelationId because the copy's was just set to 0.
                    if (selectedTopic != null && !selectedNodeFound && selectedNodeLevel == 0 && topic.ContextRelationId == selectedTopic.ContextRelationId && tree != null && !tree.IsDisposed)
                    {
                        tree.SelectedNode = newNode;
                        selectedNodeFound = true;
                        if (tree.SelectedNode != null)
                        {
                            tree.SelectedNode.EnsureVisible();
                        }
                    }
                }

            }
            return selectedNodeFound;
        }



        private static bool GetIsSpecialItem(InfoObjectRalvotro topic)
        {
            //  if on a root with extra columns show those as top level topics
            // then if we're doing it then figure out how to hide the columns for retrieved items of those types from those columns
            bool isSpecialItem = false;

            // An object counts as special when any one of these six flags is set.
            if (topic.IsPerson || topic.IsOrganization || topic.IsPhoneNumber || topic.IsAddress || topic.IsLocation || topic.IsEmailAddress)
            {
                isSpecialItem = true;

            }
           return isSpecialItem;
        }

        /// <summary>
        /// Grafts newly created topics into the tree as a chain: each topic becomes a child of the
        /// previous one, starting under the selected node, or as a new root when nothing is
        /// selected. Only the first topic may reuse an existing node with the same name and context
        /// path; that node's children are cleared. Selection is moved to each new node while
        /// SelectingNodes is held true.
        /// </summary>
        public static void AddNewTopicNodes(ITopicControl topicControl, ICollection<InfoObjectRalvotro> newTopics, IDataAccess dataAccess)
        {
            TreeView treeViewTopics = topicControl.GetTreeViewTopics();
            TreeNode currentTopicNode = treeViewTopics.SelectedNode;
            //WARNING: if new topic name is directly under an old topic name it will not create after the initial stuff
            //because it thinks the inversion already exists ... so maybe it should check if there are child relations and if there aren't then 
            //recreate as it goes on ... this whole direction of adding new nodes is ugly in general and need to find a better way
            TreeNode newTopicNode = null;
            bool nodeExists = false;
            topicControl.SelectingNodes = true;                            
            if (newTopics.Count > 0)
            {
                // Find searches the whole tree by Name, which is why nodes elsewhere carry their
                // value as Name; a match must also have the same ContextPath to be reused.
                TreeNode[] existingTopicNodes = treeViewTopics.Nodes.Find(newTopics.ToList()[0].CurrentValue, true);
                if (existingTopicNodes.Length > 0)
                {
                    foreach (TreeNode x in existingTopicNodes)
                    {
                        InfoObjectRalvotro newTopicObject = (InfoObjectRalvotro)x.Tag;
                        if (newTopicObject.ContextPath == newTopics.ToList()[0].ContextPath)
                        {
                            newTopicNode = x;
                            nodeExists = true;
                            //WARNING: if manual editing of functionality change in topic control second click add refresh children of root node need to delete
                            //children of this node so we don't get cyclic firing ... might be better in refresh stuff to just remove updating children of node
                            newTopicNode.Nodes.Clear();
                            break;
                        }
                    }
                }
            }
            
            if(newTopicNode == null)
            {
                if(currentTopicNode != null)
                {
                    // A lone placeholder under the selected node is removed so the new child is
                    // not shown beside it; with the first child no longer named "placeholder",
                    // BeforeExpand will not reload this node and the grafted child stays.
                    if(currentTopicNode.Nodes.Count == 1)
                    {
                        if(currentTopicNode.Nodes[0].Text == "placeholder")
                        {

                            currentTopicNode.Nodes.Clear();
                        }
                    }
                }
            }
            ICollection<InfoObjectRalvotro> lastPotParents = null;
            // Iterating a snapshot keeps the loop independent of the passed collection.
            foreach (InfoObjectRalvotro t in newTopics.ToList())
            {
                if (newTopicNode == null)
                {
                    newTopicNode = new TreeNode(t.CurrentValue);
                    
                }
                newTopicNode.Name = t.CurrentValue;            
                newTopicNode.Tag = t;               
                t.VisualObject = newTopicNode;
                bool isItem = false;
                
                // With no current node the topic is added as a root and its image is chosen as an
                // item; it then becomes the current node so the following topics nest beneath it.
                if (currentTopicNode == null)
                {
                    isItem = true;
                }
                newTopicNode.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode(t, isItem, false);
                
                if (currentTopicNode == null)
                {
                    // A reused node is already in the tree, so it is only selected, not added
                    // again.
                    if(!nodeExists)
                    {
                        treeViewTopics.Nodes.Add(newTopicNode);
                    }
                    newTopicNode.EnsureVisible();
                    treeViewTopics.SelectedNode = newTopicNode;
                    topicControl.ClickedInfoObjects = new List<InfoObjectRalvotro> { t };
                    currentTopicNode = newTopicNode;
                    
                }
                else
                {
                    currentTopicNode.Nodes.Add(newTopicNode);
                    // The previous topic's existing children (fetched at the end of the last pass)
                    // are added beside the new node, skipping the one with the same context path,
                    // so the expanded parent shows its other children too; these extra nodes get
                    // no placeholder or image.
                    if (lastPotParents != null && lastPotParents.Count > 0)
                    {
                        foreach (InfoObjectRalvotro potItem in lastPotParents)
                        {
                            if (potItem.ContextPath != t.ContextPath)
                            {
                                TreeNode newSubNode = new TreeNode(potItem.CurrentValue);  
                                newSubNode.Name = potItem.CurrentValue;
                                newSubNode.Tag = potItem;
                                potItem.VisualObject = newSubNode;
                                currentTopicNode.Nodes.Add(newSubNode);
                            }
                        }
                    }
                    newTopicNode.EnsureVisible();
                    topicControl.SelectingNodes = true;
                    treeViewTopics.SelectedNode = newTopicNode;
                    topicControl.ClickedInfoObjects = new List<InfoObjectRalvotro> { t };
                    currentTopicNode.Expand();
                    currentTopicNode = newTopicNode;
                }

                // Children of the topic just added are fetched now for the next pass; newTopicNode
                // and nodeExists are reset so only the first topic can reuse an existing node.
                lastPotParents = dataAccess.GetChildTopics(t.ContextRelationId, false, t.ContextPath, true);                
                newTopicNode = null;
                nodeExists = false;
               
            }
            topicControl.SelectingNodes = false;
        }

        /// <summary>
        /// Walks down from nodeToExpand along expandPathList starting at index 1, expanding each
        /// node (which loads its children through BeforeExpand) and moving to the child whose
        /// ContextRelationId matches the next entry. It stops when the path is used up or no child
        /// matches, leaving the last matched node selected and expanded. For path [A, B, C]
        /// starting at A's node: B's child is found, then C's, then index 3 reaches Count and the
        /// walk ends after C has been expanded.
        /// </summary>
        public static void ExpandNode(TreeNode nodeToExpand, List<InfoObjectRalvotro> expandPathList, TreeView tree, bool selectedNodeFound, InfoObjectRalvotro selectedTopic)
        {
            
            int nextIndex = 1;
            TreeNode currNode = nodeToExpand;
            tree.SelectedNode = nodeToExpand;
            nodeToExpand.EnsureVisible();
            while (currNode != null)
            {
                bool treeNodeLevelExpanded = false;
                currNode.Expand();                
                foreach (TreeNode childNode in currNode.Nodes)
                {                    
                    InfoObjectRalvotro childTopic = (InfoObjectRalvotro)childNode.Tag;
                    // Reaching the end of the path breaks without marking the level expanded,
                    // which sets currNode to null and ends the outer loop.
                    if (nextIndex >= expandPathList.Count)
                    {
                        break;
                    }                    
                    if (childTopic.ContextRelationId == expandPathList[nextIndex].ContextRelationId)
                    {
                        currNode = childNode;
                        // selectedNodeFound only controls EnsureVisible and becomes true once the
                        // child matching selectedTopic is reached; the selection itself moves at
                        // every level.
                        if (!selectedNodeFound)
                        {
                            tree.SelectedNode = childNode;
                            if (selectedTopic != null && childTopic.ContextRelationId == selectedTopic.ContextRelationId)
                            { 
                                selectedNodeFound = true;
                            }
                            childNode.EnsureVisible();                            
                        }
                        tree.SelectedNode = childNode;
                        treeNodeLevelExpanded = true;
                        break;
                    }                    

                }
                if (!treeNodeLevelExpanded)
                { //if the next path item is not in child nodes then stop expanding ie {\Abstract Concepts\Environmental Sciences} child contexts: \Abstract Concepts\Commerce; \Abstract Concepts\Environmental Sciences\Governance
                  //we expected to find the next topic on a path but something didn't match (probably due to new context id's)
                    currNode = null;
                }
                nextIndex++;
            }


        }
        /// <summary>
        /// Reloads a node's children by resetting them to a single placeholder and collapsing then
        /// expanding, which makes BeforeExpand fetch them again. For inversion nodes,
        /// explicitAddObjects not found among the reloaded children by Name are added as plain
        /// nodes. The node is then reselected with SelectingNodes raised around the assignment.
        /// </summary>
        public static void RefreshTreeNodeChildren(ITopicControl topicControl, TreeNode node, IDataAccess dataAccess, ICollection<InfoObjectRalvotro> explicitAddObjects)
        {
            if (node != null)
            {
                InfoObjectRalvotro t = (InfoObjectRalvotro)node.Tag;
                //this changed to major structured search result topic of many items that wes already built is resulting in the topic getting doubled when show containing topics is triggered because extra child nodes are created ... we need topic internal items built or make sure they didn't get built
                node.Nodes.Clear();                                
                TreeNode tn = new TreeNode("placeholder");                
                node.Nodes.Add(tn);
                node.Collapse();
                node.Expand();
                if (t.IsInversion)
                {
                    if (explicitAddObjects != null)
                    {
                        foreach (InfoObjectRalvotro i in explicitAddObjects)
                        {
                            TreeNode[] newNodes = node.Nodes.Find(i.CurrentValue, false);
                            if (newNodes == null || newNodes.Length == 0)
                            {
                                TreeNode x = new TreeNode(i.CurrentValue);
                                x.Name = i.CurrentValue;                                
                                i.VisualObject = x;
                                x.Tag = i;
                                node.Nodes.Add(x);
                            }                          
                        }
                    }
                }
                topicControl.SelectingNodes = true;
                node.TreeView.SelectedNode = node;
                topicControl.SelectingNodes = false;
            }
        }

        
        /// <summary>
        /// Orders topics by the sequence of ids in the cluster results and drops topics that are
        /// not mentioned. Consecutive repeats of an id are skipped through prevId, and foundIds
        /// keeps any topic id from being added twice. For example topics {5, 7, 9} and ids [7, 7,
        /// 5, 3] give [7, 5]. Each id scans the whole topic list, so the cost grows with results
        /// times topics.
        /// </summary>
        public static ICollection<InfoObjectRalvotro> SortTopicsBySearchItemScore(ICollection<InfoObjectRalvotro> topics, ICollection<ClusterItemGenericEvaluation> topicSearchCluster)
        {
            List<InfoObjectRalvotro> retTopics = new List<InfoObjectRalvotro>(topics.Count());
            long prevId = 0;
            HashSet<uint> foundIds = new HashSet<uint>();
            foreach (ClusterItemGenericEvaluation c in topicSearchCluster)
            {
                foreach (uint sId in c.InstanceIdsOfTextualValue)
                {
                    var searchId = (int)sId;
                    if (searchId != prevId)
                    {
                        foreach (InfoObjectRalvotro i in topics)
                        {
                            if (!foundIds.Contains(i.InfoObjectId) && i.InfoObjectId == searchId)
                            {
                                retTopics.Add(i);
                                foundIds.Add(i.InfoObjectId);
                            }
                        }
                    }
                    prevId = searchId;
                }
            }
            return retTopics;
        }

        /// <summary>
        /// Same ordering for id and score pairs; only the keys and their order are used, not the
        /// scores.
        /// </summary>
        public static ICollection<InfoObjectRalvotro> SortTopicsBySearchItemScore(ICollection<InfoObjectRalvotro> topics, ICollection<KeyValuePair<uint, double?>> topicSearchResults)
        {
            List<InfoObjectRalvotro> retTopics = new List<InfoObjectRalvotro>(topics.Count());
            long prevId = 0;
            HashSet<uint> foundIds = new HashSet<uint>();
            foreach (KeyValuePair<uint, double?> sr in topicSearchResults)
            {
                long searchId = sr.Key;
                if (searchId != prevId)
                {
                    foreach (InfoObjectRalvotro i in topics)
                    {
                        if (!foundIds.Contains(i.InfoObjectId) && i.InfoObjectId == searchId)
                        {
                            retTopics.Add(i);
                            foundIds.Add(i.InfoObjectId);
                        }
                    }
                }
                prevId = searchId;
            }
            return retTopics;
        }

        /// <summary>
        /// Tracks whether the pointer is over a node's label by setting MouseInTreeNode, but only
        /// while NodeSelected is false; NodeMouseClick sets that flag and MouseLeave clears it, so
        /// tracking pauses between a left click and leaving the tree.
        /// </summary>
        public static void treeViewTopics_MouseMove(object sender, MouseEventArgs e, TreeView treeViewTopics, ITopicControl topicControl)
        {
            if (!topicControl.NodeSelected)
            {
                TreeNode node = treeViewTopics.GetNodeAt(e.Location);
                if(node != null)
                {
                    // GetNodeAt finds the node on the row under the pointer, and Bounds narrows
                    // the test to its label rectangle.
                    if(node.Bounds.Contains(e.X, e.Y))
                    {                        
                        topicControl.MouseInTreeNode = true;                       
                        return;
                    }
                }
                topicControl.MouseInTreeNode = false;                      
            }
        }

        /// <summary>
        /// Handles three mouse-down cases. A hit on a node's label selects it and records it in
        /// ClickedInfoObjects and SelectedTreeNodes. A click on a row outside the label clears the
        /// selection. A click on empty space fully resets selection, closes previews and restores
        /// the paired items list. SelectingNodes is raised on entry and lowered at the end.
        /// </summary>
        public static void treeViewTopics_MouseDown(object sender, MouseEventArgs e, TreeView treeViewTopics, ITopicControl topicControl, IDataAccess dataAccess)
        {
            //mouse is down      
           topicControl.SelectingNodes = true;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                topicControl.LeftMouseButtonIsDown = true;
                // The left-button start position is kept on the control for later mouse handling.
                topicControl.LeftDownStartPos = e.Location;
            }
            TreeView tree = (TreeView)sender;
            
            TreeNode clickedNode = tree.GetNodeAt(e.Location);
            bool nodeHit = false;
            if (clickedNode != null)
            {
                // Tagless nodes, such as email grouping nodes and the next-page link, are ignored
                // here.
                if (clickedNode.Tag == null)
                {
                    //must be the non-categorized items node
                    return;
                }
                nodeHit = clickedNode.Bounds.Contains(e.Location);
                if (nodeHit) //checks for controls and weirdos
                {
                    topicControl.NodeSelectedAfterSearch = true;
                    tree.SelectedNode = clickedNode;
                
                    topicControl.IsActiveSource = true;
                    //add to list of active sources                    
                    FlingControlManager.SetActiveFlingControlSource(topicControl);
                                        
                    if (topicControl.ClickedInfoObjects == null)
                    {
                        topicControl.ClickedInfoObjects = new List<InfoObjectRalvotro>();

                    }
                    // The clicked object is re-read from the data: topics that are not items by id
                    // only, other objects by FilePath as the key.
                    InfoObjectRalvotro objToAdd = (InfoObjectRalvotro)tree.SelectedNode.Tag;
                    bool idOnly = false;
                    string value = objToAdd.CurrentValue;
                    if (objToAdd.IsTopic && !objToAdd.IsItem)
                    {
                        idOnly = true;
                    }
                    else
                    {
                        value = objToAdd.FilePath;
                    }
                    InfoObjectRalvotro ionew = dataAccess.GetObjectByKeyOrId(objToAdd.InfoObjectId, value, objToAdd.ContextRelationId, idOnly, true);
                    // A node whose object no longer exists is removed, except the Non-Categorized
                    // node and email query nodes, whose objects are not stored.
                    if (ionew == null && clickedNode.Text != "Non-Categorized Items" && !clickedNode.Name.Contains("NewEmailQuery"))
                    {
                        clickedNode.Remove();
                    }
                    else
                    {
                        // ClickedInfoObjects is deduplicated by id, while SelectedTreeNodes is
                        // deduplicated by id and ContextRelationId, so the same topic in two
                        // contexts can be selected twice.
                        if(topicControl.ClickedInfoObjects.Count == 0 || topicControl.ClickedInfoObjects.ToList().Find(item => item.InfoObjectId == objToAdd.InfoObjectId)==null)
                        {
                            topicControl.ClickedInfoObjects.Add(objToAdd);
                        }

                        if (topicControl.SelectedTreeNodes.Count == 0 || topicControl.SelectedTreeNodes.Find(item => ((InfoObjectRalvotro)item.Tag).InfoObjectId == ((InfoObjectRalvotro)tree.SelectedNode.Tag).InfoObjectId && ((InfoObjectRalvotro)item.Tag).ContextRelationId == ((InfoObjectRalvotro)tree.SelectedNode.Tag).ContextRelationId) == null)//we need check for inversions too
                        {
                            topicControl.SelectedTreeNodes.Add(tree.SelectedNode);
                        }
                        topicControl.SetSelectedTreeNodesBackColor(true); //needed even here for right-click jump after value was already selected
                    }
                }
                else
                { //this is the case where we've clicked a node that's not currently highlighted as selected
                    // A click beside a node's label is treated as deselection: previews are
                    // closed, highlights cleared, the topic handler told of no selection and the
                    // paired list returned to its search results.
                    topicControl.NodeSelectedAfterSearch = false;
                    topicControl.CntrlOrShiftKeyIsDown = false;
                    //clear selected items and close any Preview Hovers 
                    if (GlobalFormOperations.OpenedPreviewHovers.Count > 0)
                    {
                        // Only preview hovers that still exist are asked to close; null and
                        // disposed entries are passed over.
                        for (int i = 0; i < GlobalFormOperations.OpenedPreviewHovers.Count; i++)
                        {
                            if (GlobalFormOperations.OpenedPreviewHovers[i] != null && !GlobalFormOperations.OpenedPreviewHovers[i].IsDisposed)
                            {
                                GlobalFormOperations.OpenedPreviewHovers[i].StartClose();
                            }
                        }
                    }
                    if (!topicControl.CntrlOrShiftKeyIsDown)
                    {
                        topicControl.SetSelectedTreeNodesBackColor(false);
                        topicControl.SelectedTreeNodes = new List<TreeNode>(5);
                        if (topicControl.SetSelectedTopicHandler != null)
                        {
                            topicControl.SetSelectedTopicHandler.Invoke(null);
                        }
                        treeViewTopics.SelectedNode = null;
                        topicControl.IsActiveSource = false;
                        topicControl.ClickedInfoObjects = null;

                        if (topicControl.PairedItemsListControl != null)
                        {
                            // Filters are switched on for the paired list only when the control is
                            // set to use them for search results.
                            if (topicControl.UseFiltersForListViewSearchResults)//thi was on but might cause flicker when going from topic clicked to previous search results ... might still be issue in general with preview topics because it calls ShowCurrentSearchResults for the search results could store last control to swap out to search results for ...
                            {
                                topicControl.PairedItemsListControl.UsesFilters = true; 
                            }
                            if (GlobalFormOperations.ActivePreviewHoverForm != null)
                            {
                                GlobalFormOperations.ActivePreviewHoverForm.Close();
                            }
                            topicControl.PairedItemsListControl.ShowCurrentSearchResults();
                        }
                        // The paired label is reset through the callback when the list has rows,
                        // otherwise set to "Items".
                        if (topicControl.PairedItemsListLabel != null && topicControl.PairedItemsListControl != null && topicControl.PairedItemsListControl.lstItems.Items.Count > 0)
                        {
                            if (topicControl.ResetPairedListLabelText != null)
                            {
                                topicControl.ResetPairedListLabelText();
                            }
                        }
                        else if (topicControl.PairedItemsListLabel != null)
                        {
                            topicControl.PairedItemsListLabel.Text = "Items";
                        }
                    }
                }
            }
            else
            {
                // A click on empty space resets more than the off-label case: the list background
                // is reset to white and ShowItemsForTopic(null) is called; stored search results
                // are shown again, or, when none exist, the last searched text is run again
                // through RunSearchHandler.
                topicControl.NodeSelectedAfterSearch = false; //same as nodeHit except null
                topicControl.CntrlOrShiftKeyIsDown = false;
                //clear selected items and close any Preview Hovers 
                topicControl.SetSelectedTreeNodesBackColor(false);                 
                topicControl.SelectedTreeNodes = new List<TreeNode>(5);
                if (GlobalFormOperations.OpenedPreviewHovers.Count > 0)
                {
                    for (int i = 0; i < GlobalFormOperations.OpenedPreviewHovers.Count; i++)
                    {
                        if (GlobalFormOperations.OpenedPreviewHovers[i] != null && !GlobalFormOperations.OpenedPreviewHovers[i].IsDisposed)
                        {
                            GlobalFormOperations.OpenedPreviewHovers[i].StartClose();
                        }
                    }
                }
                if (topicControl.PairedItemsListControl != null)
                {
                    topicControl.PairedItemsListControl.lstItems.BackColor = Color.White;
                }
                if (topicControl.SetSelectedTopicHandler != null)
                {
                    topicControl.SetSelectedTopicHandler.Invoke(null);
                }
                topicControl.IsActiveSource = false;
                topicControl.ClickedInfoObjects = null;
                treeViewTopics.SelectedNode = null;
                topicControl.ShowItemsForTopic(null);
                if (topicControl.PairedItemsListControl != null)
                {
                    if (topicControl.PairedItemsListControl.ItemSearchResults != null && topicControl.PairedItemsListControl.ItemSearchResults.Count > 0)
                    {
                        if (topicControl.UseFiltersForListViewSearchResults) //this also was on, might cause flicker as described above
                        {
                            topicControl.PairedItemsListControl.UsesFilters = true;
                        }
                        if (GlobalFormOperations.ActivePreviewHoverForm != null)
                        {
                            GlobalFormOperations.ActivePreviewHoverForm.Close();
                        }
                        topicControl.PairedItemsListControl.ShowCurrentSearchResults();
                    }
                    else if (topicControl.RunSearchHandler != null && !string.IsNullOrEmpty(topicControl.PairedItemsListControl.SearchedText))
                    {
                        topicControl.RunSearchHandler(topicControl.PairedItemsListControl.SearchedText, false, true);
                    }
                    if (topicControl.PairedItemsListControl.lstItems.Items.Count > 0)
                    {
                        if (topicControl.ResetPairedListLabelText != null)
                        {
                            topicControl.ResetPairedListLabelText();
                        }
                    }
                    else if (topicControl.PairedItemsListLabel != null)
                    {
                        topicControl.PairedItemsListLabel.Text = "Items";
                    }
                }
                // An empty tree also resets the topics label.
                if (topicControl.GetTreeViewTopics().Nodes.Count == 0 && topicControl.TopicsLabel != null)
                {
                    topicControl.TopicsLabel.Text = "Topics";
                }
            }            
            topicControl.SelectingNodes = false;
        }

        public static void treeViewTopics_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e, ITopicControl topicControl)
        {
            // Only a left click marks a node as selected, which pauses hover tracking in
            // MouseMove.
            if (e.Button == MouseButtons.Left)
            {
                topicControl.NodeSelected = true;
            }
        }


        private static Color SelectedBackColor = Color.SlateBlue;

        public static void treeViewTopics_MouseLeave(object sender, EventArgs e, ITopicControl topicControl)
        {
            topicControl.NodeSelected = false;
        }

        /// <summary>
        /// Loads a node's children on its first expansion, recognized by a first child with the
        /// text "placeholder". A root whose object has inversions lists the root topic of each of
        /// its relations, deduplicated by name and sorted. Any other node lists its child topics,
        /// filtered by EvaluateShouldShowChildTopic. Each child gets its own placeholder and an
        /// icon chosen from its inversion state relative to the root object.
        /// </summary>
        public static void treeViewTopics_BeforeExpand(object sender, TreeViewCancelEventArgs e, ITopicControl topicControl, IDataAccess dataAccess)
        {
            topicControl.SelectingNodes = true;

            TreeView tree = (TreeView)sender;
            InfoObjectRalvotro io;
            List<InfoObjectRalvotro> aChildTopics = new List<InfoObjectRalvotro>(5);

            TreeNode node = e.Node;

            if (node.Tag != null)
            {
                io = (InfoObjectRalvotro)node.Tag;
                bool isRootTopic = io.IsRootTopic;
                bool hasInversions = io.HasInversions;
                bool wasInversion = io.IsInversion;
                // The root object is shared by every child added below: it collects inversion
                // context paths and decides icons and visibility.
                TreeNode rootNode = GetRootNodeOfTreeNode(node);
                InfoObjectRalvotro rootObject = (InfoObjectRalvotro) rootNode.Tag;
                
                // Inversion children are deduplicated by CurrentValue, so two root topics with the
                // same name under different contexts show as one child.
                HashSet<string> storedInversionTopicNames = new HashSet<string>(); //optimization removal of doubled names storing here for name compare vs. having to go through the list with cbase comparison of inversion strings
                bool hasDeeperInversions = false;

                if (node.Nodes[0].Text == "placeholder")
                {
                    // A root node's Tag is the root object itself, so this branch runs only for a
                    // root node whose object has inversions.
                    if (io == rootObject && io.HasInversions)
                    {
                        List<Relation> invR = null;
                        ICollection<Relation> inv = dataAccess.GetAllRelationsForObject(io.InfoObjectId, true);
                        if (inv != null)
                        {
                            invR = inv.ToList();
                        }
                        if (invR != null)
                        {
                            foreach (Relation rel in invR)
                            {
                                InfoObjectRalvotro topicToUse = dataAccess.GetRootTopic(rel, true);
                                if (topicToUse != null)
                                {
                                    // Because && binds tighter than ||, this reads (A and B) or C.
                                    // A: the root topic is another object, or the relation has a
                                    // parent context that differs from the root topic's. B: the
                                    // relation points from this object to another. C: the
                                    // relation's source is the root topic under a different
                                    // context relation.
                                    if ((topicToUse.InfoObjectId != io.InfoObjectId || (rel.ParentContextRelationId > 0 && topicToUse.ContextRelationId != rel.ParentContextRelationId)) //this eliminates an inversion relation that's identical (to current root relation) inversion but only if current root relations is not a root root but a deeper child root
                                        && (rel.Source.InfoObjectId == io.InfoObjectId && rel.Target.InfoObjectId != io.InfoObjectId) //right direction to context of current root
                                       || (rel.Source.InfoObjectId == topicToUse.InfoObjectId && rel.Source.ContextRelationId != topicToUse.ContextRelationId)) //need this only if the relation is the same relation object reference as parent
                                    {
                                        // Every accepted relation's path is recorded, even when
                                        // its name is a duplicate and adds no child;
                                        // GetItemsForNode clears the list when a level-0 inversion
                                        // root holds more than one such path.
                                        rootObject.InversionContextPaths.Add(rel.ContextPath);
                                        
                                        if (!storedInversionTopicNames.Contains(topicToUse.CurrentValue))
                                        {
                                            InfoObjectRalvotro newTopic = topicToUse;
                                            if (newTopic != null)
                                            {
                                                newTopic.IsInversion = true;
                                                aChildTopics.Add(newTopic);
                                            }
                                            else
                                            {
                                                FileOperationsCommon.TraceException(new Exception("null topic!"), "CommonTopicControlHandlers.treeViewTopics_BeforeExpand", null, true, GlobalsAkin.ProductVersion);
                                            }
                                            storedInversionTopicNames.Add(topicToUse.CurrentValue);
                                        }
                                    }
                                }
                            }



                            if (aChildTopics.Count > 0)
                            {
                                aChildTopics.Sort(new SortInfoObjectByNameAsc());                                
                            }
                        }
                        else 
                        {
                            FileOperationsCommon.TraceException(new Exception("null relations!"), "CommonTopicControlHandlers.treeViewTopics_BeforeExpand", null, true, GlobalsAkin.ProductVersion);
                        }
                    }
                    else
                    {
                        // Relations are populated here only when the node is opened, and the
                        // refreshed object replaces the Tag; the three flags are captured before
                        // and reapplied so the tree-specific state survives the swap.
                        if (!io.RelationsArePopulated) //if this was not loaded in FillInInfoObjectFromDatabase better to do here so we don't have to do for every topic in general but only when in use
                        {
                            dataAccess.PopulateRelationsForObject(io.InfoObjectId, io.ContextPath, io.ContextRelationId, true, true); 
                            io = (InfoObjectRalvotro)dataAccess.GetObjectByKeyOrId(io.InfoObjectId, null, io.ContextRelationId, true, true);
                            io.IsRootTopic = isRootTopic;
                            io.HasInversions = hasInversions;
                            io.IsInversion = wasInversion;
                            node.Tag = io;
                        }
                        aChildTopics = dataAccess.GetChildTopics(io.ContextRelationId, io.UseCustomChildOrdering, io.ContextPath, true).ToList();                                                
                    }
                    // The placeholder is removed only after the children have been fetched, so a
                    // node whose fetch throws keeps its placeholder.
                    if(node.Nodes.Count == 1 && node.Nodes[0].Text == "placeholder")
                    {
                        node.Nodes[0].Remove();
                    }
                    for (int i = 0; i < aChildTopics.Count; i++)
                    {
                        InfoObjectRalvotro newTopic = aChildTopics[i];
                        bool showParentChildTopic = EvaluateShouldShowChildTopic(io, newTopic, rootObject);
                        if (showParentChildTopic)
                        {
                            if (newTopic.Relations == null)
                            {
                                newTopic.Relations = new List<Relation>();
                                newTopic.Relations.Add(
                                    dataAccess.GetContextRelationForObject(newTopic.InfoObjectId, newTopic.ContextRelationId, true));
                            }
                            TreeNode newNode = new TreeNode(newTopic.CurrentValue);
                            newNode.Name = newTopic.CurrentValue;
                            TreeNode tn = new TreeNode("placeholder");
                            newNode.Nodes.Add(tn);
                            newNode.Tag = newTopic;
                            newTopic.VisualObject = newNode;
                            
                            // The icon from GetImageIndexForTreeNode is a default that the
                            // inversion checks below can overwrite.
                            newNode.ImageIndex = GlobalFormOperations.GetImageIndexForTreeNode(newTopic, false, false);
                               
                            bool isInversion = false;
                            bool isInversionWithIconOverlay = false;
                            bool isInversionWithSelectionSensitiveOverlay = false;

                            // Under an item root, an inversion child is checked for membership:
                            // its members are loaded and, if the root item is among them, the
                            // child is an inversion, with icon 28 when that membership is the
                            // first relation and 26 otherwise.
                            if (rootObject.IsItem && !rootObject.IsTopic && newTopic.IsInversion)
                            {
                                InfoObjectRalvotro ionew;
                                bool childHasInversions = newTopic.HasInversions;
                                bool isInversion1 = newTopic.IsInversion;
                                List<InfoObjectRalvotro> chs = dataAccess.GetAllMembersOfTopic(newTopic, false, true, true, out ionew, true).ToList();
                            
                                // The refreshed topic returned through ionew replaces the child in
                                // the list and keeps the child's inversion flags.
                                if (ionew != null)
                                {
                                    ionew.HasInversions = childHasInversions;
                                    ionew.IsInversion = isInversion1;
                                    newTopic = ionew;
                                    aChildTopics[i] = ionew;                                                                       
                                }
                               
                                InfoObjectRalvotro childItem = chs.Find(item => item.InfoObjectId == rootObject.InfoObjectId);
                                if (childItem != null)
                                {
                                    isInversion = true;
                                    if (childItem.IsFirstRelation)
                                    {
                                        isInversionWithIconOverlay = true;
                                    }
                                }
                                // When the root item is not a direct member, the child still gets
                                // index 0 if its path contains the root item's path with the last
                                // name removed.
                                if (!isInversion)
                                {                                       
                                    InfoObjectRalvotro rootItem = dataAccess.GetItemById(rootObject.InfoObjectId, 0, true);
                                    string rootContextSubTopicPath = StringTransformation.RemoveLastNameFromContextOrFilePath(rootItem.ContextPath);
                                       
                                    if (newTopic.ContextPath.Contains(rootContextSubTopicPath))
                                    {
                                        isInversionWithSelectionSensitiveOverlay = true;
                                    }                                       
                                }
                                
                            }

                            if (isInversion)
                            {
                                if (isInversionWithIconOverlay)
                                {
                                    newNode.ImageIndex = 28;
                                }
                                else
                                {
                                    newNode.ImageIndex = 26;
                                }
                            }
                            else if (isInversionWithSelectionSensitiveOverlay)
                            {
                                newNode.ImageIndex = 0;
                                
                            }
                            else if (newTopic.IsInversion && newTopic.InfoObjectId == rootObject.InfoObjectId)
                            {
                                if (newTopic.IsItem)
                                {
                                    if (newTopic.IsFirstRelation)
                                    {
                                        newNode.ImageIndex = 28;
                                    }
                                    else
                                    {
                                        newNode.ImageIndex = 26;
                                    }
                                }
                                else
                                {
                                    newNode.ImageIndex = 6;
                                }
                            }
                            else if (!hasDeeperInversions && newTopic.IsInversion && newTopic.InfoObjectId != rootObject.InfoObjectId)
                            {
                                newNode.ImageIndex = 4;
                                
                            }
                            // A "Summary Items" child gets index 9 whatever was chosen above.
                            if (newTopic.CurrentValue == "Summary Items")
                            {
                                newNode.ImageIndex = 9;
                            }                        
                            node.Nodes.Add(newNode);
                            // Selecting the child that is the root object raises AfterSelect,
                            // which loads its items into the paired list.
                            if (newTopic.InfoObjectId == rootObject.InfoObjectId)
                            {
                                tree.SelectedNode = newNode;
                            }
                        }
                    }
                    //Item guessing only on one branch:
                    if (node.Nodes.Count == 1)
                    {
                            node.Nodes[0].Expand();
                    }
                    //special: one leftover to respond to
                    else if (node.Nodes.Count == 2 && node.Nodes[0].Text == "Summary Items")
                    {
                            node.Nodes[1].Expand();
                    }
                }
            }

            topicControl.SelectingNodes = false; 
        }

        public static TreeNode GetRootNodeOfTreeNode(TreeNode treeNode)
        {
            // Climbs parents until a node with no parent, so a root node returns itself.
            while (treeNode.Parent != null)
            {
                treeNode = treeNode.Parent;
            }
            return treeNode;
        }

        /// <summary>
        /// sometimes context paths have been changed to a sim context node, to represent inversions
        /// </summary>
        public static TreeNode GetActualContextRootNode(TreeNode treeNode)
        {
            // Stops one level below a level-0 parent whose object has inversions; for example,
            // from B in Root→A→B with Root having inversions, A is returned, and without
            // inversions Root is returned.
            while (treeNode.Parent != null)
            {
                if (treeNode.Parent.Level == 0 && ((InfoObjectRalvotro)treeNode.Parent.Tag).HasInversions)
                {
                    break;
                }
                treeNode = treeNode.Parent;
            }
            return treeNode;
        }

        public static void treeViewTopics_AfterSelect(object sender, TreeViewEventArgs e, ITopicControl topicControl, IDataAccess dataAccess, InformationTypesMap infoTypesMap)
        {
            TreeView treeViewTopics = (TreeView)sender;
            TreeNode selectedNode = treeViewTopics.SelectedNode;
            // Nodes without a Tag (grouping nodes and the next-page link) load nothing.
            if (selectedNode.Tag == null)
            {
                //can't do this on the non-categorized node right now due to topic null ...
                return;
            }
            InfoObjectRalvotro selectedNodeObject = (InfoObjectRalvotro)selectedNode.Tag;
            // An email item whose value is "[EmailQuery]" runs its stored query; every other node
            // loads its members through GetItemsForNode.
            if (selectedNodeObject.IsItem && selectedNodeObject.IsEmail && selectedNodeObject.CurrentValue == "[EmailQuery]")
            {
                RunNewEmailContextQuery(selectedNodeObject, topicControl, dataAccess, selectedNode.Name, infoTypesMap);
            }
            else
            {
                GetItemsForNode(selectedNode, topicControl, dataAccess);
            }
        }

        public static void RunNewEmailContextQuery(InfoObjectRalvotro queryObject, ITopicControl topicControl, IDataAccess dataAccess, string nodeName, InformationTypesMap infoTypesMap)
        {
            // An empty description, as on a single-recipient node built from a blank keyword, runs
            // no query.
            if (!string.IsNullOrEmpty(queryObject.Description))
            {
                string searchText = null;
                // The search runs on a background thread, and the results are passed to the paired
                // items list directly from that thread.
                new Thread(delegate()
                {
                    // Parsing splits the description into the search text, include and exclude
                    // filters, the relevant keywords and the received or sent specifier.
                    SearchFilterRelevanceParsed sfrp = SearchFilterParsing.ParseSearchTextFilterAndRelevantPartsFromSearchString(queryObject.Description, infoTypesMap);                     
                    searchText = sfrp.SearchText;
                    string nameKeyWords = null;
                    string[] nameKeyWordsArray = null;
                    if (sfrp.RelevantKeyWords != null && sfrp.RelevantKeyWords.Count > 0)
                    {
                        // Only the first relevant keyword string is used, split on spaces into the
                        // words that each result's keywords must all contain.
                        nameKeyWords = sfrp.RelevantKeyWords.ToList()[0];
                        nameKeyWordsArray = nameKeyWords.Split(' ');
                    } 
                    ICollection<SearchResultGeneric> rawSearchResults = dataAccess.SearchTopicsAndItems(searchText, false, sfrp.ExcludeFilter, sfrp.IncludeFilter, false, false, true);
                    List<SearchResultGeneric> srgListRaw = rawSearchResults.ToList();
                    // From the lists of ids returned, the second one (index 1) is used as the item
                    // ids for both passes.
                    List<List<uint>> srgList = GlobalFormOperations.GetTopicItemSearchResponseIds(rawSearchResults, 100).ToList();
                    List<Item> itemsForPass2 = dataAccess.GetItemsBasedOnIdList(srgList[1], 0, new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), false, true).ToList();

                    string nameWorking = null;
                    ICollection<SearchResultGeneric> firstNameRawResults = null;
                    List<SearchResultGeneric> firstNameResults = null;
                    List<List<uint>> firstNameList = null;
                    List<Item> itemsForPass2FirstName = null;
                    List<Item> filteredFirstNameItems = null;
                    List<Item> filteredResultsClean = new List<Item>(itemsForPass2.Count);
                    bool noNameKeyWords = false;
                    if (string.IsNullOrEmpty(nameKeyWords))
                    {
                        noNameKeyWords = true;
                    }
                    else
                    {
                        // For an "[EmailQuery]" object the name comes from the keywords; otherwise
                        // the node's Name is used.
                        if (queryObject.CurrentValue == "[EmailQuery]")
                        {
                            if (!string.IsNullOrEmpty(nameKeyWords))
                            {
                                nameWorking = nameKeyWords;
                            }
                        }
                        else
                        {
                            nameWorking = nodeName;
                        }
                        if (!string.IsNullOrEmpty(nameWorking))
                        {
                            //First name context query:
                            InformationTypesSpecification infoSpec = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                            infoSpec.SetType(GlobalsAkin.Email);
                            SearchFilter searchFilter = new SearchFilter(infoSpec, string.Empty, infoTypesMap);

                            firstNameRawResults = dataAccess.SearchTopicsAndItems(nameWorking, true, null, searchFilter, false, false, true);
                            firstNameResults = firstNameRawResults.ToList();
                            firstNameList = GlobalFormOperations.GetTopicItemSearchResponseIds(firstNameRawResults, 100).ToList();

                            List<uint> ownFirstNameList = new List<uint>(firstNameList.Count);
                            // The main id list is sorted so BinarySearch can test membership; a
                            // negative result means the id is missing, and only those ids are kept
                            // for the name pass.
                            srgList[1].Sort();
                            foreach (uint id in firstNameList[1])
                            {
                                if (srgList[1].BinarySearch(id) < 0)
                                {
                                    ownFirstNameList.Add(id);
                                }
                            }
                            itemsForPass2FirstName = dataAccess.GetItemsBasedOnIdList(ownFirstNameList, 0, new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), false, true).ToList();
                            filteredFirstNameItems = new List<Item>(itemsForPass2FirstName.Count);
                        }
                    }
                    
                    // With no name keywords every email from the main pass is kept; otherwise an
                    // email must contain every name word in its keywords, compared
                    // case-insensitively, and its value must contain "[" plus the received or sent
                    // specifier plus ":".
                    foreach (Item item in itemsForPass2)
                    {
                        if (item.IsEmail)
                        {
                            if (noNameKeyWords)
                            {
                                filteredResultsClean.Add(item);
                            }
                            else if (!string.IsNullOrEmpty(nameKeyWords))
                            {
                                bool allKeyWordsFound = true;
                                string keyWordsItem = item.KeyWords.ToUpperInvariant();
                                foreach (string w in nameKeyWordsArray)
                                {
                                    if (!keyWordsItem.Contains(w.ToUpperInvariant()))
                                    {
                                        allKeyWordsFound = false;
                                        break;
                                    }
                                }
                                if (allKeyWordsFound && item.CurrentValue.Contains("[" + sfrp.EmailReceivedOrSentSpecifier + ":"))
                                {
                                    filteredResultsClean.Add(item);
                                }
                            }
                        }
                    }

                    List<InfoObjectSearchCompareResult> finalResults = null;
                    List<InfoObjectSearchCompareResult> firstNameSortedResults = null;
                    if (!noNameKeyWords)
                    {
                        // Emails from the name pass are filtered the same way and appended after
                        // the main results, each group ordered by its own cluster positions.
                        foreach (Item item in itemsForPass2FirstName)
                        {
                            bool allKeyWordsFound = true;
                            string keyWordsItem = item.KeyWords.ToUpperInvariant();
                            foreach (string w in nameKeyWordsArray)
                            {
                                if (!keyWordsItem.Contains(w.ToUpperInvariant()))
                                {
                                    allKeyWordsFound = false;
                                    break;
                                }
                            }
                            if (allKeyWordsFound && item.CurrentValue.Contains("[" + sfrp.EmailReceivedOrSentSpecifier + ":"))
                            {
                                filteredFirstNameItems.Add(item);
                            }
                        }
                        // Both groups are ordered by position in the result items of the second
                        // raw result.
                        finalResults = GlobalFormOperations.SortItemsBySearchClusterPosition(filteredResultsClean, srgListRaw[1].ResultItems);
                        firstNameSortedResults = GlobalFormOperations.SortItemsBySearchClusterPosition(filteredFirstNameItems, firstNameResults[1].ResultItems);
                        foreach (InfoObjectSearchCompareResult compared in firstNameSortedResults)
                        {
                            finalResults.Add(compared);
                        }
                    }
                    else
                    {
                        finalResults = GlobalFormOperations.SortItemsBySearchClusterPosition(filteredResultsClean, srgListRaw[1].ResultItems);
                    }

                    topicControl.PairedItemsListControl.ShowSearchResultItems(finalResults, searchText, true, true, 0);
                }
            ){IsBackground = true}.Start();
            }
        }
        /// <summary>
        /// Loads the members of the selected node into the paired items list and tells the
        /// selected-topic and selected-item handlers about the selection. It chooses the selected
        /// icon, then resolves which object's members to show: the single context of a level-0
        /// inversion root, the Non-Categorized set, or the node's own object. Whenever the data
        /// layer returns a refreshed object, it replaces the node's Tag with the node's inversion
        /// flags and paths reapplied.
        /// </summary>
        public static void GetItemsForNode(TreeNode selectedNode, ITopicControl topicControl, IDataAccess dataAccess)
        {
            List<InfoObjectRalvotro> topics = new List<InfoObjectRalvotro>(10);
            InfoObjectRalvotro selectedNodeItem = (InfoObjectRalvotro)selectedNode.Tag;
            InfoObjectRalvotro refreshedNodeItem = null;
            bool isRoot = selectedNodeItem.IsRootTopic;            
            bool hasInversions = selectedNodeItem.HasInversions;
            bool isInversion = selectedNodeItem.IsInversion;
            List<string> inversionContextPaths = selectedNodeItem.InversionContextPaths;
            
            // Nodes drawn gray, such as those from LoadItemParentsIntoTree, turn black once
            // selected.
            if (selectedNode.ForeColor != Color.Black)
            {
                selectedNode.ForeColor = Color.Black; //so inversion selected topics colors go away
            }

            // Only objects with a context path are passed to the handlers; otherwise both handlers
            // are cleared, the item handler only if the previous selection was an item.
            if (topicControl.SetSelectedTopicHandler != null && !string.IsNullOrEmpty(selectedNodeItem.ContextPath))
            {
                topicControl.SetSelectedTopicHandler.Invoke(selectedNodeItem);
                if (selectedNodeItem.IsItem && topicControl.SetSelectedItemHandler != null)
                {
                    topicControl.SetSelectedItemHandler.Invoke(selectedNodeItem);
                }
                topicControl.PreviousSelectedObject = selectedNodeItem;
            }
            else if (topicControl.SetSelectedTopicHandler != null)
            {
                //we're clearing a column deeper on the right when we didn't select anything on the left
                if (topicControl.PreviousSelectedObject != null && topicControl.PreviousSelectedObject.IsItem && topicControl.SetSelectedItemHandler != null)
                {
                    topicControl.SetSelectedItemHandler.Invoke(null);
                }
                topicControl.SetSelectedTopicHandler.Invoke(null); //wipes out filters to excl for image ... etc ...
                topicControl.PreviousSelectedObject = null;
            }

            if (topicControl.SetSelectedItemHandler != null && selectedNodeItem.IsItem)
            {
                topicControl.SetSelectedItemHandler.Invoke(selectedNodeItem);
            }

            // Maps each unselected icon index to its selected counterpart, for example 4 to 5 and
            // 26 to 27; 8 and 17 map to themselves, and indices not listed, such as 30 and 31,
            // keep their current SelectedImageIndex.
            switch (selectedNode.ImageIndex)
            {
                case 0:
                    selectedNode.SelectedImageIndex = 2;
                    break;
                case 1:
                    selectedNode.SelectedImageIndex = 3;
                    break;
                case 4:
                    selectedNode.SelectedImageIndex = 5;
                    break;
                case 6:
                    selectedNode.SelectedImageIndex = 7;
                    break;
                case 8:
                    selectedNode.SelectedImageIndex = 8;
                    break;
                case 9:
                    selectedNode.SelectedImageIndex = 10;
                    break;
                case 11:
                    selectedNode.SelectedImageIndex = 12;
                    break;
                case 13:
                    selectedNode.SelectedImageIndex = 14;
                    break;
                case 15:
                    selectedNode.SelectedImageIndex = 16;
                    break;
                case 17:
                    selectedNode.SelectedImageIndex = 17;
                    break;
                case 18:
                    selectedNode.SelectedImageIndex = 19;
                    break;
                case 20:
                    selectedNode.SelectedImageIndex = 21;
                    break;
                case 22:
                    selectedNode.SelectedImageIndex = 23;
                    break;
                case 24:
                    selectedNode.SelectedImageIndex = 25;
                    break;


                    //these only happen in child guess topics

                case 26:
                    selectedNode.SelectedImageIndex = 27;
                    break;
                case 28:
                    selectedNode.SelectedImageIndex = 29;
                    break;
            }

            if (selectedNodeItem != null)
            {
                //this might screw up item layout and editing ... otherwise above get members gives only root context subtopic relation id and if item i've added later has topic relation ids the row edit is going to update to the wrong object...
                if (selectedNode.Level == 0 && selectedNodeItem.HasInversions && selectedNodeItem.IsInversion)
                {
                    if (selectedNodeItem.InversionContextPaths.Count > 1)
                    {
                        if (topicControl.PairedItemsListControl != null && !topicControl.IsStickyWorkSurfaceTopicControl)
                        {
                            topicControl.PairedItemsListControl.ClearList(false);
                        }
                        return;
                    }

                    if (selectedNodeItem.InversionContextPaths.Count > 0 && !topicControl.IsStickyWorkSurfaceTopicControl)
                    {
                        // With exactly one path the real object at that context is loaded and its
                        // members are shown; sticky work surface controls skip this.
                        InfoObjectRalvotro real = dataAccess.GetObjectByContextPath(selectedNodeItem.InfoObjectId, selectedNodeItem.InversionContextPaths[0], true);
                        // With subtopics shown, members are requested with the third argument
                        // false and topic members are filtered through
                        // EvaluateShouldShowChildTopic; otherwise the members are taken as
                        // returned with that argument true.
                        if (topicControl.ShowSubTopicsInItemsList)
                        {
                            List<InfoObjectRalvotro> chs = dataAccess.GetAllMembersOfTopic(real, real.UseCustomChildOrdering, false, true, out refreshedNodeItem, true).ToList();
                            if (refreshedNodeItem != null)
                            {
                                refreshedNodeItem.IsRootItem = isRoot;
                                refreshedNodeItem.HasInversions = hasInversions;
                                refreshedNodeItem.IsInversion = isInversion;
                                refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                                selectedNode.Tag = refreshedNodeItem;
                            }

                            TreeNode selectedNodeRootNode = GetRootNodeOfTreeNode(selectedNode);
                            InfoObjectRalvotro rootObject = (InfoObjectRalvotro)selectedNodeRootNode.Tag;
                            bool showParentChildTopic = false;

                            foreach (InfoObjectRalvotro newTopic in chs)
                            {
                                showParentChildTopic = true;
                                if (newTopic.IsTopic)
                                {
                                    showParentChildTopic = EvaluateShouldShowChildTopic(real, newTopic, rootObject);
                                }

                                if (showParentChildTopic)
                                {
                                    topics.Add(newTopic);
                                }
                            }
                        }
                        else
                        {
                            topics = dataAccess.GetAllMembersOfTopic(real, real.UseCustomChildOrdering, true, true, out refreshedNodeItem, true).ToList();
                            if (refreshedNodeItem != null)
                            {
                                refreshedNodeItem.IsRootItem = isRoot;
                                refreshedNodeItem.HasInversions = hasInversions;
                                refreshedNodeItem.IsInversion = isInversion;
                                refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                                selectedNode.Tag = refreshedNodeItem;
                            }

                        }
                    }
                }


                // The Non-Categorized node loads GetNonCategorizedItems; other nodes load their
                // own members only if the inversion branch found none.
                if (selectedNodeItem.CurrentValue == "Non-Categorized Items" && !topicControl.IsStickyWorkSurfaceTopicControl)
                {
                    topics = dataAccess.GetNonCategorizedItems().ToList();
                }
                else if (topics.Count < 1 && !topicControl.IsStickyWorkSurfaceTopicControl)
                {
                    if (topicControl.ShowSubTopicsInItemsList)
                    {
                        List<InfoObjectRalvotro> chs = dataAccess.GetAllMembersOfTopic(selectedNodeItem, selectedNodeItem.UseCustomChildOrdering, false, true, out refreshedNodeItem, true).ToList();
                        if (refreshedNodeItem != null)
                        {
                            refreshedNodeItem.IsRootItem = isRoot;
                            refreshedNodeItem.HasInversions = hasInversions;
                            refreshedNodeItem.IsInversion = isInversion;
                            refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                            selectedNode.Tag = refreshedNodeItem;
                        }

                        TreeNode selectedNodeRootNode = GetRootNodeOfTreeNode(selectedNode);
                        InfoObjectRalvotro rootObject = (InfoObjectRalvotro)selectedNodeRootNode.Tag;
                        bool showParentChildTopic = false;
                        foreach (InfoObjectRalvotro newTopic in chs)
                        {
                         
                            showParentChildTopic = true;
                            if (newTopic.IsTopic)
                            {
                                showParentChildTopic = EvaluateShouldShowChildTopic(selectedNodeItem, newTopic, rootObject);
                            }

                            if (showParentChildTopic)
                            {
                                topics.Add(newTopic);
                            }

                        }
                    }
                    else
                    {
                        topics = dataAccess.GetAllMembersOfTopic(selectedNodeItem, selectedNodeItem.UseCustomChildOrdering, true, true, out refreshedNodeItem, true).ToList();
                        if (refreshedNodeItem != null)
                        {
                            refreshedNodeItem.IsRootItem = isRoot;
                            refreshedNodeItem.HasInversions = hasInversions;
                            refreshedNodeItem.IsInversion = isInversion;
                            refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                            selectedNode.Tag = refreshedNodeItem;
                        }

                    }
                }

                // The paired list's ParentTopic is the object read from the Tag at entry, not the
                // refreshed one.
                if (topicControl.PairedItemsListControl != null && !topicControl.IsStickyWorkSurfaceTopicControl)
                {
                    topicControl.PairedItemsListControl.ParentTopic = selectedNodeItem;
                }
            }
            else if (selectedNode.Text == "Summary Items" && !topicControl.IsStickyWorkSurfaceTopicControl)
            {
                selectedNodeItem = (InfoObjectRalvotro)selectedNode.Parent.Tag;
                if (topicControl.ShowSubTopicsInItemsList)
                {
                    topics = dataAccess.GetAllMembersOfTopic(selectedNodeItem, selectedNodeItem.UseCustomChildOrdering, false, true, out refreshedNodeItem, true).ToList();
                    if (refreshedNodeItem != null)
                    {
                        refreshedNodeItem.IsRootItem = isRoot;
                        refreshedNodeItem.HasInversions = hasInversions;
                        refreshedNodeItem.IsInversion = isInversion;
                        refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                        selectedNode.Tag = refreshedNodeItem;
                    }

                }
                else
                {
                    topics = dataAccess.GetAllMembersOfTopic(selectedNodeItem, selectedNodeItem.UseCustomChildOrdering, true, true, out refreshedNodeItem, true).ToList();
                    if (refreshedNodeItem != null)
                    {
                        refreshedNodeItem.IsRootItem = isRoot;
                        refreshedNodeItem.HasInversions = hasInversions;
                        refreshedNodeItem.IsInversion = isInversion;
                        refreshedNodeItem.InversionContextPaths = inversionContextPaths;
                        selectedNode.Tag = refreshedNodeItem;
                    }
                }
            }

            Relation rel;
            // Only the first member is checked; if it lacks relations, every member gets its
            // context relation fetched.
            if (topics.Count > 0 && topics[0].Relations == null)
            {
                foreach (InfoObjectRalvotro topic in topics)
                {
                    rel = dataAccess.GetContextRelationForObject(topic.InfoObjectId, topic.ContextRelationId, true);
                    topic.Relations = new List<Relation>();
                    topic.Relations.Add(rel);
                }
            }

            // Sticky work surface controls never show or clear items here; others clear the list
            // when there are no members.
            if (topics.Count > 0)
            {
                if (!topicControl.IsStickyWorkSurfaceTopicControl)
                {
                    topicControl.ShowItemsForTopic(topics);
                }
            }
            else
            {
                if (topicControl.PairedItemsListControl != null && !topicControl.IsStickyWorkSurfaceTopicControl)
                {
                    topicControl.PairedItemsListControl.ClearList(false);
                }
            }
            if (topicControl.PairedItemsListLabel != null)
            {
                // Topics label the list with their name, for example "Items in Projects", while
                // items show "Supporting Items".
                if (!selectedNodeItem.IsItem)
                {
                    topicControl.PairedItemsListLabel.Text = "Items in " + selectedNodeItem.CurrentValue;
                }
                else
                {
                    topicControl.PairedItemsListLabel.Text = "Supporting Items";
                }
            }        
        }
        /// <summary>
        /// Decides whether childTopic is shown under parentTopic in a tree rooted at rootObject.
        /// Under an inversion parent it also marks the child as an inversion, unless the parent is
        /// the root object itself with a non-zero parent context. A child is shown when the parent
        /// shares the root's context path, or the child is not an inversion, or its path is one of
        /// the root's inversion contexts (unless it has the root's name with another id). It is
        /// also shown when the root is an item and the child's path contains one of the root's
        /// inversion paths with the last name removed and the child is neither person nor
        /// organization.
        /// </summary>
        public static bool EvaluateShouldShowChildTopic(InfoObjectRalvotro parentTopic, InfoObjectRalvotro childTopic, InfoObjectRalvotro rootObject)
        {
            bool showParentChildTopic = false;
            if (parentTopic.IsInversion)
            {
                //if the current topic has got kicked out by the inversion dupe removal list we have to set on it to have it show
                //there. Only kick out the ones that have a parent relation id (or is it a root context) ... this is going to happen for real topics
                if (parentTopic.ParentContextRelationId == 0 || parentTopic.InfoObjectId != rootObject.InfoObjectId)
                {                                           
                    childTopic.IsInversion = true;
                }
            }

            if (rootObject.IsItem)
            {
                string rootContextParentTopicPath = null;
                foreach (string rootObjectInversionContextPath in rootObject.InversionContextPaths)
                {
                    rootContextParentTopicPath = StringTransformation.RemoveLastNameFromContextOrFilePath(rootObjectInversionContextPath);
                    if (childTopic.ContextPath.Contains(rootContextParentTopicPath) && !childTopic.IsPerson && !childTopic.IsOrganization)
                    {
                        showParentChildTopic = true;
                        break;
                    }
                }
            }

            bool isShowableChildTopic = rootObject.InversionContextPathsContainContext(childTopic.ContextPath);

            //if we deleted a context relation id that was a child of a top level inversion relation we have to make sure 
            //that that topic gets shown in context
            bool zeroChildRelationId = false;
            if (parentTopic.IsInversion)
            {
                // A child with the root's name but another id, under an inversion parent, is not
                // shown merely because its path is one of the root's inversion contexts.
                if ((rootObject.CurrentValue == childTopic.CurrentValue) && (rootObject.InfoObjectId != childTopic.InfoObjectId))
                {
                    zeroChildRelationId = true;
                }
            }

            if (parentTopic.ContextPath == rootObject.ContextPath || !childTopic.IsInversion
                || (isShowableChildTopic && (!zeroChildRelationId)) || showParentChildTopic)
            {
                return true;
            }
            return false;
        }

        public static void toolStripNewTopicTextBox_KeyDown(object sender, KeyEventArgs e, ITopicControl topicControl, ContextMenuStrip contextMenuTopics, IDataAccess dataAccess)
        {
            // add new topic based on what was last selected ie \Everything\People\CurrentValueKeyed
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            // Return creates topics from the text; Space title-cases the text and moves the caret
            // to its end, and since the key is not marked handled the space is still typed after
            // the normalized text.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    CreateNewTopicsFromTextBoxText(textBox, topicControl, contextMenuTopics, dataAccess);
                    if (topicControl.TopicsLabel != null)
                    {
                        topicControl.TopicsLabel.Text = "Topics";
                    }
                    break;
                case Keys.Space:
                    textBox.Text = StringNormalization.NormalizeToTitleCaseLongString(textBox.Text);
                    textBox.Select(textBox.Text.Length, textBox.Text.Length);
                    break;
            }
        }

        /// <summary>
        /// Creates a topic named with the current date ("d", short date) or date and time ("G"),
        /// formatted for the current culture, under the selected node.
        /// </summary>
        public static void GenerateNewTopicAsDate(ITopicControl topicControl, ContextMenuStrip contextMenuTopics, bool includeTime, IDataAccess dataAccess)
        {
            string newTopicName = string.Empty;
            if (!includeTime)
            {
                DateTime now = DateTime.Now;
                newTopicName = now.ToString("d");
            }
            else
            {
                newTopicName = DateTime.Now.ToString("G");
            }
            CreateNewTopics(newTopicName, topicControl, contextMenuTopics, topicControl.GetTreeViewTopics(), dataAccess);
        }
        /// <summary>
        /// Creates the next numbered topic under the selected node, which must have a non-zero
        /// ContextRelationId. The last child's width decides padding: 10 characters means normal
        /// and 19 means large, overriding the argument. For example "0000000041" gives
        /// "0000000042", and with no children the first is "0000000001". A last child that does not
        /// parse as a number cancels with a message.
        /// </summary>
        public static void GenerateNewTopicAsNumber(ITopicControl topicControl, ContextMenuStrip contextMenuTopics, bool largeNumber, IDataAccess dataAccess)
        {
            TreeView tree = topicControl.GetTreeViewTopics();
            if (tree.SelectedNode != null)
            {
                InfoObjectRalvotro t = (InfoObjectRalvotro) tree.SelectedNode.Tag;
                if (t.ContextRelationId > 0)
                {
                    List<InfoObjectRalvotro> children = dataAccess.GetChildTopics(t.ContextRelationId, false, t.ContextPath, true).ToList();
                    if (children != null && children.Count > 0)
                    {
                        InfoObjectRalvotro lastChild = children[children.Count - 1];
                        if (lastChild != null)
                        {
                            if (lastChild.CurrentValue.Length == 10)
                            {
                                largeNumber = false;
                            }
                            else if (lastChild.CurrentValue.Length == 19)
                            {
                                largeNumber = true;
                            }
                            long number = 0;
                            try
                            {
                                number = Convert.ToInt64(lastChild.CurrentValue);
                            }
                            catch
                            {
                                new UserMessage("Operation Cancelled", "You can only create unique number id's when there are only numeric siblings.", true, false);
                                return;
                            }
                            number++;
                            string newTopicName = ConvertNumberToLongString(number, largeNumber);
                            CreateNewTopics(newTopicName, topicControl, contextMenuTopics, topicControl.GetTreeViewTopics(), dataAccess);
                        }
                    }
                    else
                    {
                        string newTopicName = ConvertNumberToLongString(1, largeNumber);
                        CreateNewTopics(newTopicName, topicControl, contextMenuTopics, topicControl.GetTreeViewTopics(), dataAccess);
                    }
                }
            }
        }

        /// <summary>
        /// Left-pads the number with zeros to 10 characters, or to 19 when largeNumber is set; for
        /// example 42 becomes "0000000042". Numbers already that long are returned unchanged, since
        /// diff is then zero or negative and Math.Max keeps the builder capacity from going
        /// negative.
        /// </summary>
        public static string ConvertNumberToLongString(long number, bool largeNumber)
        {
            int numLength = 10;
            if (largeNumber)
            {
                numLength = 19;
            }
            string newTopicName = number.ToString();
            int diff = numLength - newTopicName.Length;            
            StringBuilder sb = new StringBuilder(Math.Max(diff, 0));
            for (int i = 0; i < diff; i++)
            {
                sb.Append("0");                
            }
            newTopicName = sb.ToString() + newTopicName;
            return newTopicName;
        }

        /// <summary>
        /// Creates topics from non-blank text and always empties the box afterwards. The context
        /// menu is then moved to twice the selected node's right edge, capped at the tree's right
        /// bound and converted to screen coordinates; for example Right 120 gives X 240, and a tree
        /// whose Bounds.Right is 200 caps it at 200.
        /// </summary>
        public static void CreateNewTopicsFromTextBoxText(ToolStripTextBox textBox, ITopicControl topicControl, ContextMenuStrip contextMenuTopics, IDataAccess dataAccess)
        {
            TreeView treeViewTopics = topicControl.GetTreeViewTopics();
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = textBox.Text.Trim();
                CreateNewTopics(textBox.Text, topicControl, contextMenuTopics, treeViewTopics, dataAccess);
            }
            textBox.Text = string.Empty;
            if (treeViewTopics.SelectedNode != null)
            {
                Rectangle selectedNodeBounds = treeViewTopics.SelectedNode.Bounds;
                Point p = new Point((selectedNodeBounds.Right*2), treeViewTopics.SelectedNode.Bounds.Top);
                if (p.X > treeViewTopics.Bounds.Right)
                {
                    p.X = treeViewTopics.Bounds.Right;
                }
                Point ps = treeViewTopics.PointToScreen(p);
                contextMenuTopics.Left = ps.X;
                contextMenuTopics.Top = ps.Y;
            }
        }

        /// <summary>
        /// Creates topics from backslash-separated text as a chain under the selected node, or as a
        /// new root chain when nothing is selected. When a hover suggestion is active, that object
        /// is attached to the selected node instead. Results not already present as children of the
        /// selected node (or as roots) are passed to AddNewTopicNodes.
        /// </summary>
        public static void CreateNewTopics(string topicsText, ITopicControl topicControl, ContextMenuStrip contextMenuTopics, TreeView treeViewTopics, IDataAccess dataAccess)
        {            
            AddInfoObjectResult result = null;
            List<InfoObjectRalvotro> newTopics = new List<InfoObjectRalvotro>(5);
            List<InfoObjectRalvotro> returnTopics = new List<InfoObjectRalvotro>();
            TreeNode selectedNode = treeViewTopics.SelectedNode;
            InfoObjectRalvotro selectedNodeObject = null;
            TreeNode rootNodeOfTree = null;
            if (selectedNode != null)
            {
                selectedNodeObject = (InfoObjectRalvotro)selectedNode.Tag;
                rootNodeOfTree = GetRootNodeOfTreeNode(selectedNode);
                // Pushing from the selected node up to the root and then popping gives the path in
                // root-first order.
                Stack<InfoObjectRalvotro> stack = new Stack<InfoObjectRalvotro>(5);
                stack.Push(selectedNodeObject);
                TreeNode nodeParent = selectedNode.Parent;
                while (nodeParent != null)
                {
                    InfoObjectRalvotro infoValues = (InfoObjectRalvotro)nodeParent.Tag;
                    stack.Push(infoValues);
                    nodeParent = nodeParent.Parent;
                }
                while (stack.Count > 0)
                {
                    newTopics.Add(stack.Pop());
                }
            }

            // Typed text is normalized and split on backslashes, each part extending the previous
            // path; for example selected path "Everything\People" and text "Friends\School" give
            // "Everything\People\Friends" and then "Everything\People\Friends\School".
            if (GlobalFormOperations.HoverSuggestSelectedObject == null)
            {
                topicsText = StringNormalization.NormalizeToTitleCaseLongString(topicsText);
                topicsText = StringTransformation.RemoveUnacceptableChars(topicsText);
                string[] topicsFromTextSplit = topicsText.Split(new char[]{'\\'});
                InfoObjectRalvotro parentTopic = null;
                string contextPath = string.Empty;
                if (treeViewTopics.SelectedNode != null)
                {
                    parentTopic = (InfoObjectRalvotro) treeViewTopics.SelectedNode.Tag;
                    contextPath = parentTopic.ContextPath;
                }
                InfoObjectRalvotro newObject = null;
                for (int i = 0; i < topicsFromTextSplit.Length; i++)
                {
                    string newTopicString = topicsFromTextSplit[i];
                    if (string.IsNullOrEmpty(contextPath))
                    {
                        contextPath = newTopicString;
                    }
                    else
                    {
                        contextPath = contextPath + "\\" + newTopicString;
                    }
                    InfoObjectRalvotro newTopicInfoObj = new InfoObjectRalvotro(0, newTopicString, string.Empty, string.Empty, contextPath, InfoObjectTypes.Topic);
                    // A part whose path is only its own name (first part with nothing selected)
                    // becomes a root without inversions; every deeper part is marked non-root with
                    // inversions.
                    if (contextPath == newTopicString)
                    {
                        newTopicInfoObj.HasInversions = false;
                        newTopicInfoObj.IsRootTopic = true;
                    }
                    else
                    {
                        newTopicInfoObj.HasInversions = true;
                        newTopicInfoObj.IsRootTopic = false;
                    }

                    // The first part relates to the selected topic, later parts to the previously
                    // stored part, and a new root relates to itself with parent context 0.
                    if (newObject == null && parentTopic != null)
                    {
                        RelationMemberOfTopic rel = new RelationMemberOfTopic(0, RelationTypes.Simple, newTopicInfoObj, parentTopic, contextPath, false, true, parentTopic.ContextRelationId);
                        newTopicInfoObj.Relations.Add(rel);
                    }
                    else if (newObject != null)
                    {
                        RelationMemberOfTopic rel = new RelationMemberOfTopic(0, RelationTypes.Simple, newTopicInfoObj, newObject, contextPath, false, true, newObject.ContextRelationId);
                        newTopicInfoObj.Relations.Add(rel);
                    }
                    else
                    {
                        RelationMemberOfTopic rel = new RelationMemberOfTopic(0, RelationTypes.Simple, newTopicInfoObj, newTopicInfoObj, contextPath, false, true, 0);
                        newTopicInfoObj.Relations.Add(rel);
                    }
                    result = dataAccess.AddInfoObject(newTopicInfoObj);
                    newTopicInfoObj = result.InfoObject;
                    // A null result cancels only that part with a message; newObject keeps the
                    // last stored part, so following parts attach to it while their paths still
                    // include the rejected name.
                    if (newTopicInfoObj != null)
                    {
                        // The stored copy keeps only the first relation of the stored object.
                        InfoObjectRalvotro newStoredTopic = ObjectCloning.CopyTopic(newTopicInfoObj);
                        //copied stored relations only maybe? reduces size?:
                        newStoredTopic.Relations = new List<Relation>();
                        newStoredTopic.Relations.Add(newTopicInfoObj.Relations.ToList()[0]); //since only one rel for now
                        newObject = newStoredTopic;
                        newTopics.Add(newStoredTopic);
                        returnTopics.Add(newStoredTopic);
                    }
                    else
                    {
                        new UserMessage("Action Cancelled", "You cannot create a root topic with the same name as a built-in topic", true, false);
                    }
                }
            }
            else
            {
                InfoObjectRalvotro contextRoot = null;
                if (selectedNodeObject != null)
                {
                    // The suggested object is associated with the selected topic and then reloaded
                    // at the selected path plus its own name.
                    dataAccess.AssociateObject(GlobalFormOperations.HoverSuggestSelectedObject, selectedNodeObject, false, true, false, true);
                    contextRoot = dataAccess.GetObjectByContextPath(GlobalFormOperations.HoverSuggestSelectedObject.InfoObjectId, selectedNodeObject.ContextPath + "\\" + GlobalFormOperations.HoverSuggestSelectedObject.CurrentValue, true);
                    returnTopics.Add(contextRoot);
                }
                else if(GlobalFormOperations.HoverSuggestSelectedObject.ParentContextRelationId == 0)
                {
                    returnTopics.Add(GlobalFormOperations.HoverSuggestSelectedObject);
                }
            }
            List <InfoObjectRalvotro> returnTopicsFiltered = new List<InfoObjectRalvotro>(returnTopics.Count);

            if (selectedNode != null)
            {
                foreach (InfoObjectRalvotro returnObject in returnTopics)
                {
                    // Find without searching children checks only direct children by Name, so
                    // topics already shown there are not grafted again.
                    TreeNode[] nodeArr = selectedNode.Nodes.Find(returnObject.CurrentValue, false);
                    //there is a possibility of this firing on a node where it's not the last / new child being added to
                    if (nodeArr.Length == 0)
                    {
                        returnTopicsFiltered.Add(returnObject);
                    }
                }
                AddNewTopicNodes(topicControl, returnTopicsFiltered, dataAccess);
            }
            else
            {
                // if no selection cycle though any root instances of this name and see if any of them end with the 
                // same name and if so then it navs to that real context
                foreach (InfoObjectRalvotro returnObject in returnTopics)
                {
                    // With no selection, results are compared against root node names only.
                    TreeNode[] nodeArr = topicControl.GetTreeViewTopics().Nodes.Find(returnObject.CurrentValue, false);
                    //there is a possibility of this firing on a node where it's not the last / new child being added to
                    if (nodeArr.Length == 0)
                    {
                        returnTopicsFiltered.Add(returnObject);
                    }
                }
                AddNewTopicNodes(topicControl, returnTopicsFiltered, dataAccess);
            }
        }
    }
}
