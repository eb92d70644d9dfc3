using System;
using System.Xml; 
using System.Web;
using System.Collections;         
using System.Collections.Generic;
using System.Collections.Specialized;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;   
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.ContentManager;
using Welririx.Core.AgencyUtils;

namespace Welririx.Admin.ContentManager
{   

	public class ContentLayout
	{  
		 /// <summary>
		 ///  When initially called this causes the tree to display it's top nodes
		 ///	 and expand them out so the information selected is showing as the top
		 ///	 node
		 /// </summary>
		 public static Result ExpandToInitial(string treeId, 
											  string parentNodeId,
											  IWelririxPage page, 
											  string applet, 
											  string path, 
											  string pageName)
		{             
		
			 XmlTextReader reader= null;
			 Result res = ServerApplication.ContentConfig.GetGroupingsNode(ref reader);
             if (!res.IsNoDataFound)
             {
				 // The stack is built root first, so ToArray returns it leaf first. ids[0] is the
				 // page node, the last entry is the grouping, and everything in between is family,
				 // subfamily or applet.
				 Stack<string> names = GetTravarsalOrderToApplet(applet, pageName, reader);
				 string[] ids = names.ToArray();
				 if (ids.Length > 0)
				 {
					 // The grouping is only expanded and not populated here, because its families
					 // are added up front by AddGroupingsAndFamilies.
					 res += page.AddCommand(new CmdTreeExpandNode( treeId, ids[ids.Length-1]));
					 // This walks from the grouping down toward the page. Each ancestor must be
					 // populated before it is expanded, so the next level's node exists before
					 // that level is itself populated or expanded.
					 for (int n=ids.Length-2; n>=0; n--)
					 {
						  string nodeName = ids[n];
       					  if (n > 0)
						  {
							  res += PopulateActionNode(treeId, page, nodeName);
							  res += page.AddCommand(new CmdTreeExpandNode( treeId, nodeName));
						  }
                          else
						  {
							  // Index 0 is the page node, which was pushed last. It is selected
							  // rather than expanded.
							  res += page.AddCommand(new CmdTreeSelectNode(treeId, nodeName));
						  }
					 }
				 }
				 else
				 {       // strange, couldn't find the applet they are looking at.  Let them about it.
					 // An empty result means the walk reached EOF without matching the applet
					 // moniker.
					 res += page.AddCommand(new CmdSetPageLevelMsg("Warning", "Content Manager cannot find the page.", false));
				 }
			 }
			 return res;
		}

		 /// <summary>
		 /// Parses through the Content_Layout.xml and adds in all the
		 /// groupings that the user is entitled for given they purchased
		 /// a license. Also once it finds a family node it adds in all the
		 /// Subfamily children, just not the applets or grandchildren
		 /// The applets are added on as they are clicked on
		 /// </summary>
		public static Result AddGroupingsAndFamilies(string treeId, 
			                                         string parentNodeId,
                                                     IWelririxPage page)
		{  
 
			XmlTextReader reader = null;                                                      
            Result res = Result.Success;

			// This resets the counter once it passes half of Int64.MaxValue, so later arithmetic
			// on it cannot overflow.
			if (m_UniqueIdCounter > Int64.MaxValue/2)
			{  // don't overload arithmetic
				m_UniqueIdCounter = 0;
		    }
                                                           
			res = ServerApplication.ContentConfig.GetGroupingsNode(ref reader);
            if (!res.IsNoDataFound)
            {  // Found the root node, tell the tree view to add it
				if (res.IsSuccess)
				{           
				   Hashtable serverLicenses = page.CurrentUser.GetPurchasedServerLicList();

				   // The outer loop advances one node per pass at the bottom of the loop. The
				   // inner family loop leaves the reader on the first node that is not a FAMILY,
				   // and the bottom Read moves past it.
				   while (!reader.EOF)
				   {   // begin groupings
                       if (reader.IsStartElement("GROUPING"))
					   {
						   // check the license for the grouping , if no license we are good else
						   // we need to determine if the user has the license before we continue
						   bool license = true;
						   // License rule: if there is no license attribute, the item is visible.
						   // If there is one, its value must be a key in the user's purchased
						   // server license table. The same rule is repeated for families and
						   // subfamilies.
						   if (reader.GetAttribute("license") != null)
						   { // check if the user has the license purchased.
							   string mon = reader.GetAttribute("license");					
							   if (!serverLicenses.Contains(mon))
							   { 
								   license = false;
							   }
						   }
						   if (license)
						   {
							  string nodeId = null;
					          string nodeText = null;
					          bool expandGroup = false;
					          // Matching is case-insensitive, so any casing of "true" turns on
					          // expansion of this grouping's families.
					          if (reader.GetAttribute("expand")!= null && reader.GetAttribute("expand").ToUpper() == "TRUE")
					          { // check for expand grouping attribute
						         expandGroup = true;
					          }                                                              
							  if (reader.GetAttribute("name") != null )
							  {
								  // Grouping ids look like "GROUPING-_-<name>". The display text
								  // is the bare name.
								  nodeId = GroupDelimeter + TreeIdDelimeter + reader.GetAttribute("name");
                                  nodeText = reader.GetAttribute("name");
							  }
							  if (nodeId != null)
							  {
								  TreeNodeWeb tNode = new TreeNodeWeb(nodeId, nodeText);
                                  tNode.IconUrl = "none";
                                  page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tNode, true));
								  int count=0;
								  if (!reader.IsEmptyElement)
								  {
								      reader.Read();
									  // Families are only read as direct siblings. Skip moves past
									  // each whole FAMILY subtree, so subfamilies and applets are
									  // not loaded here. The loop stops at the first node whose
									  // name is not FAMILY.
									  while (reader.Name == "FAMILY")
									  {
										  license = true;
										  // check the license for the grouping
										  if (reader.GetAttribute("license") != null)
										  { // check if the user has the license purchased.
											  string mon = reader.GetAttribute("license");					
											  if (!serverLicenses.Contains(mon))
											  { 
      										      license = false;
											  }
										  }
										  if (license)
										  {
											  count++;
											  string familyNodeId = null;
											  string familyName = null;
											  if (reader.GetAttribute("name") != null)
											  {
												  familyNodeId = nodeId + TreeIdDelimeter + FamilyDelimeter + TreeIdDelimeter + reader.GetAttribute("name");
												  familyName = reader.GetAttribute("name");
											  }
											  if(familyNodeId != null)
											  {
												  TreeNodeWeb familyNode = new TreeNodeWeb(familyNodeId, familyName);
												  familyNode.IconUrl= "none";
												  page.AddCommand(new CmdAddTreeNode(treeId, nodeId, familyNode, expandGroup));                         
											  }
											  else
											  {
												  // A family without a name ends the whole load, even
												  // though the grouping node has already been added.
												  return new Result(44085, ResultSeverity.Error, string.Format("Family node was found under group {0} with no name attribute.", nodeText));
											  }
										  }
										  reader.Skip();
									  }  
								  }
                                  // When no licensed family was added, the grouping is marked
                                  // childless so the tree draws no expander for it.
                                  if (count == 0)
								  {
									  tNode.MightHaveChildren = false;
								  }
                                  
							  }
							  else
							  {
							      // A grouping without a name stops the scan. The break skips any
							      // groupings that follow.
							      res = new Result(44086, 
									               ResultSeverity.Error, 
												   "Grouping node was found with no name attribute.");
							      break;
							  }
						   }
					   }
					   reader.Read();
				   } // end while not EOF
				} // end if success
			} // end if no data found
			else
			{
				// Only the NoDataFound case is reported here. Any other failure from
				// GetGroupingsNode is returned unchanged.
				res = new Result(44087, ResultSeverity.Error, "Unable to locate the GROUPINGS node in the content layout document.");
			}
            return res;
		} 

		/// <summary>
		/// This method is called any time someone selects a node to see it's children.
		/// It finds the Action node (Family, Subfamily, Applet, Childapplet), determines
		/// what it is, and loads in children accordingly.
		/// 
		/// NOTE:   It assumes page/userControlItems/businessPageLinks already exist.  This method
		///          calls each type for a given applet to get loaded 
		/// </summary>
		public static Result PopulateActionNode(string treeId,
			                                    IWelririxPage page,
			                                    string actionNode)
		{   // Determines what type of node the user clicked on and calls the correct routine to populate it
			Result res   = Result.NoDataFound;
			StringCollection actionTree = GetNodeInformation(actionNode);
			// Ids alternate type tag and name, so more than three tokens means at least a grouping
			// pair and a family pair. The second-to-last token is the type tag of the clicked
			// node, the last token is its name, and token 1 is always the grouping name.
			if (actionTree.Count > 3) // just a check for no problem data
			{
				string node = actionTree[actionTree.Count-2];

				if (node == FamilyDelimeter)
				{
					string family = actionTree[actionTree.Count-1];
					string group = actionTree[1];
					res = AddFamiliesChildren(treeId, page, actionNode, group, family);
				}
				else if (node == SubFamilyDelimeter)
				{
					res = AddSubFamiliesChildren(treeId, page, actionNode);					
				}
				else if (node == AppletDelimeter || node == ChildAppletDelimeter)
				{
					res = AddAppletsChildren(treeId, page, actionNode, false);
				}
                else if (node == ChildAppletDelimeter)
				{
					res = AddAppletsChildren(treeId, page, actionNode, true);
				}
				else
				{
					res = new Result(44101, ResultSeverity.Error, "Invalid node was found. NodeID = " + actionNode);
				}
			} 
			else
			{
				res = new Result(44102, ResultSeverity.Error, "Invalid node length found for the id. NodeID = " + actionNode);
			}
			return res;
		}

		/// <summary>
		///  This function will split apart the actionNode into its groupings used by the tree
		///  and return those values to the user to drill down on the values.
		/// </summary>
		public static StringCollection GetNodeInformation(string actionNode)
		{
            StringCollection temp = new StringCollection();

			// Splits a node id on TreeIdDelimeter into its tokens. For example
			// "GROUPING-_-Sales-_-FAMILY-_-Orders" gives [GROUPING, Sales, FAMILY, Orders]. A
			// trailing empty segment is dropped, an empty id gives an empty collection, and a
			// leading delimiter gives an empty first token. Any name that itself contains "-_-" is
			// split into extra tokens and shifts every position after it.
			while (actionNode.IndexOf(ContentLayout.TreeIdDelimeter) > -1)
			{
				string next = actionNode.Substring(0, actionNode.IndexOf(ContentLayout.TreeIdDelimeter));
				actionNode = actionNode.Substring(actionNode.IndexOf(ContentLayout.TreeIdDelimeter)+ContentLayout.TreeIdDelimeter.Length );
				temp.Add(next);
			}
			if (actionNode.Length > 0)
			{
				temp.Add(actionNode);
			}
			return temp;
		}
		
		/// <summary>
		///  Based on the BusinessObjectMonikers extended page moniker, 
		///  this returns a list of the extended business pages for that
		///  business object. Many business objects have no extended business
        ///  pages and this function will check for this
		/// </summary>
		public static Result CheckForPageExtensions(BusObjPageItem item, string appletMon, out AgencyPageExtensionColl coll)
		{       
			// The moniker's component name is passed as the type and its family name as the
			// subtype.
			string type = Moniker.GetCompName(appletMon);
			string subType = Moniker.GetFamilyName(appletMon);
			coll = null;
            return ServerApplication.GetPageExtensionCollection(subType, type, item.PageName, ref coll);
		}

		/// <summary>
		///  Adds in all the children nodes of type Page, UserControl Items and
		///  Business Object Links
		/// </summary>
		public static Result AddChildNodesToPage(string treeId, 
			                                     BusObjPageItem item,
			                                     string pageNodeId,
                                                 IWelririxPage page, 
												 string appletMon, 
												 string appletRoot,
			                                     bool expandChildren) 
		{
			Result res = Result.Success;

			// Order of the sections under a page: business links, then tab panes, then user
			// control items. A failure skips the later sections.
			res = AddBusinessPageLinksGroup(treeId, item, pageNodeId, page, appletMon, expandChildren);
			if (res.IsSuccess)
			{
				res = AddTabPaneGrouping(treeId, item, pageNodeId, page, appletMon, appletRoot, expandChildren);
			}
			if (res.IsSuccess)
			{
				res = AddUccItemGrouping(treeId, item, pageNodeId, page, appletMon, appletRoot, expandChildren);
			}
            return res;
		} 

		/// <summary>
		///  This method adds the parent grouping node used to identify the UserControl Items section
		///  of the page. It also checks for UserControlItems in the UserContainerCollection for the page
		///  and populates the tree with their corresponding items before returning.
		/// </summary>
		public static Result AddUccItemGrouping(string treeId, 
												BusObjPageItem item,
			                                    string pageNodeId,
                                                IWelririxPage page, 
												string appletMon,
												string appletRoot,
												bool expandParent) 
		{    
			Result res = Result.Success;
			// Group ids look like "UCCITEMS-_-<applet moniker>-_-<page name>". These ids are not
			// parsed by PopulateActionNode.
			TreeNodeWeb node = new TreeNodeWeb(UccItemGroupDelimeter + TreeIdDelimeter + appletMon + TreeIdDelimeter + item.PageName, "UserControl Items");
			node.IconUrl = "none";

			// The group node is added only when the page has user control items, so empty pages
			// show no empty group.
			if (item != null && item.UserContainerItems.Count > 0)
			{
                page.AddCommand(new CmdAddTreeNode(treeId, pageNodeId, node, expandParent));
				node.ContextMenu.Add(new MenuCommand("Commit all temporary changes", "CommitAllUccItemChanges"));
				node.ContextMenu.Add(new MenuCommand("Discard all temporary changes", "DiscardAllUccItemChanges"));
				node.ContextMenu.Add(new MenuCommand("Rollback all changes", "RollbackAllUccItemChanges"));
                res = AddUserControlItems(treeId, node.NodeId, appletMon, appletRoot, item, page, expandParent);
			}
            return res;
		}


		/// <summary>
		///  This method is used by AddUccItemGrouping to loop through the list of UserControlItems in the
		///  UserContainerCollection and add them underneath the UccItemGroup node
		/// </summary>
		public static Result AddUserControlItems(string treeId, 
												string parentNodeId,
                                                string appletMon,
												string appletRoot,
												BusObjPageItem item,
			                                    IWelririxPage page, 
												bool expandParent) 		
		{     
			Result res = Result.Success;		   
			foreach (UserContainerPageItem uItem in item.UserContainerItems)
			{   // Each userItem represents a row added in the database under the userControlSection           
				// The label is "<ucc name> - <control name>", or just the control name when there
				// is no ucc name.
				string uccWrapperName = uItem.UccName;
				if (uccWrapperName == null)
				{
					uccWrapperName = uItem.UserControlName;
				}
				else                                                               
				{
					uccWrapperName = uccWrapperName + " - " + uItem.UserControlName;
				}				                                   
                // A control's own path wins over the applet root. The path and control name are
                // concatenated before MapPath, so the path needs its trailing slash.
                string uccItemPath = (uItem.UserControlPath == null) ? appletRoot : uItem.UserControlPath; 
			
				// The id keeps the raw UccName, which may be null, and not the display label.
				TreeNodeWeb tempNode = new TreeNodeWeb(ContentLayout.CreateUccItemId(appletMon, item.PageName, uItem.UccName, uItem.UserControlName), uccWrapperName);					
				bool hasTempFile = HasTempFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName));
				bool hasChanges = HasOriginalFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName));                
				if (!hasTempFile)
				{
					if (hasChanges)
					{
						tempNode.IconUrl = "pagesaved";
					}
					else
					{
						tempNode.IconUrl = "page";
					}
				}
				else
				{
					tempNode.IconUrl = "pagetemp";
				}         				
				tempNode.ContextMenu.Add(new MenuCommand(String.Format("Edit {0} user control item", uItem.UserControlName), "ThumbNailMenu"));
                if(hasTempFile)
				{
					tempNode.ContextMenu.Add(new MenuCommand("Commit temporary changes", "CommitTempChanges"));
					tempNode.ContextMenu.Add(new MenuCommand("Discard temporary changes", "DiscardTempChanges"));
				}
				if (HasOriginalFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName)))
				{
					tempNode.ContextMenu.Add(new MenuCommand("Rollback to original version", "RollbackToOriginal"));
				}
				// Items are leaves. Their actions live only in the context menu.
				tempNode.MightHaveChildren = false;
                res = page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, expandParent));
				// A failed add stops the loop and returns that failure.
				if (res.HasFailed)
				{
					break;
				}
			}          
            return res;
		} 

		/// <summary>
		///  This method adds the parent grouping node used to identify the TabPane Items section
		///  of the container page. It also checks for TabItems in the TabContainerCollection for the page
		///  and populates the tree with their corresponding items before returning.
		/// </summary>
		public static Result AddTabPaneGrouping(string treeId, 
												BusObjPageItem item,
	                                            string pageNodeId,
                                                IWelririxPage page, 
												string appletMon,
												string appletRoot, 
												bool expandParent) 
		{    
			Result res = Result.Success;
			TreeNodeWeb node = new TreeNodeWeb(TabItemGroupDelimeter + TreeIdDelimeter + appletMon + TreeIdDelimeter + item.PageName, "Tab Pane Items");
            node.IconUrl = "none";

			// The group is added only when the page has tab containers.
			if (item != null &&  item.TabContainers.Count > 0)
			{
				page.AddCommand(new CmdAddTreeNode(treeId, pageNodeId, node, expandParent));
				node.ContextMenu.Add(new MenuCommand("Commit all temporary changes", "CommitAllTabPaneChanges"));
				node.ContextMenu.Add(new MenuCommand("Discard all temporary changes", "DiscardAllTabPaneChanges"));
				node.ContextMenu.Add(new MenuCommand("Rollback all changes", "RollbackAllTabPaneChanges"));
				res = AddTabPaneItems(treeId, node.NodeId, appletMon, appletRoot, item, page, expandParent);
			}
            return res;
		} 


		/// <summary>
		///  This method is used by AddTabPaneGrouping to loop through the list of TabContainers in the
		///  TabContainerCollection and add them underneath the TabItemGroup node
		/// </summary>
		public static Result AddTabPaneItems(string treeId, 
			                                 string parentNodeId,
			                                 string appletMon,
			                                 string appletRoot,
			                                 BusObjPageItem item,
			                                 IWelririxPage page, 
			                                 bool expandParent ) 		
		{     
			Result res = Result.Success;		     
			foreach (TabContainerPageItem uItem in item.TabContainers)
			{   // reach uItem represents a row in the database under extensionArea = 'container'           
				// Label fallback order: tab page title, then tab page name, then control name.
				string tabPageName = uItem.TabPageTitle;

				if (tabPageName == null)
				{
					tabPageName = uItem.TabPageName;
				}

				if (tabPageName == null)
				{
					tabPageName = uItem.UserControlName;
				}
                                                                             
                string uccItemPath = (uItem.UserControlPath == null) ? appletRoot : uItem.UserControlPath; 
				TreeNodeWeb tempNode = new TreeNodeWeb(ContentLayout.CreateTabItemId(appletMon, item.PageName, uItem.TabPaneName, uItem.TabPageName), tabPageName);				
				bool hasTempFile = HasTempFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName));
				bool hasChanges = HasOriginalFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName));
				if (!hasTempFile)
				{
					if (hasChanges)
					{
						tempNode.IconUrl = "pagesaved";
					}
					else
					{
						tempNode.IconUrl = "page";
					}
				}
				else
				{
					tempNode.IconUrl = "pagetemp";
				}
				tempNode.ContextMenu.Add(new MenuCommand(String.Format("Edit {0} tab pane item", tabPageName), "ThumbNailMenu"));
                if(hasTempFile)
				{
					tempNode.ContextMenu.Add(new MenuCommand("Commit temporary changes", "CommitTempChanges"));
					tempNode.ContextMenu.Add(new MenuCommand("Discard temporary changes", "DiscardTempChanges"));
				}
				if (HasOriginalFile(HttpContext.Current.Server.MapPath(uccItemPath + uItem.UserControlName)))
				{
					tempNode.ContextMenu.Add(new MenuCommand("Rollback to original version", "RollbackToOriginal"));
				}
				tempNode.MightHaveChildren = false;
                res = page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, expandParent));
				if (res.HasFailed)
				{
					break;
				}
 			}          
            return res;
		}

		/// <summary>
		///  This method adds the parent grouping node used to identify the businessObject PageLinks 
		///  section of the container page. It also checks for businessObject page extentions in the 
		///  AgencyPageExtensionCollection for the page and populates the tree with their corresponding 
		///  items before returning.
		/// </summary>
		public static Result AddBusinessPageLinksGroup(string treeId, 
			                                           BusObjPageItem item,
			                                           string pageNodeId,
                                                       IWelririxPage page, 
			                                           string appletMon, 
			                                           bool expandParent) 
		{        
			Result res = Result.Success;
			// Unlike the other groups, this one is always added, so a link can be created even on
			// a page that has none yet.
			TreeNodeWeb node = new TreeNodeWeb(PageLinkGroupDelimeter + TreeIdDelimeter + appletMon + TreeIdDelimeter + item.PageName, "Business Object Links"); 
			node.IconUrl = "none";
		    string pageName = (item.PageTitle == null) ? item.PageName : item.PageTitle; 
			node.ContextMenu.Add(new MenuCommand(String.Format("Create data link to page {0}", pageName),"LinkBusinessObject"));

			// Next look at the business object for multiple pages to extend
			page.AddCommand(new CmdAddTreeNode(treeId, pageNodeId, node, expandParent));
			AgencyPageExtensionColl coll = null;
			res = CheckForPageExtensions(item, appletMon, out coll);
			if (res.IsSuccess)
			{
				if (coll != null && coll.List.Count > 0)
				{
					res = AddBusinessPageLinks(treeId, node.NodeId, page, coll, appletMon, item.PageName, expandParent);
				} 
				else
				{
					// With no extensions, the group shows no expander but keeps its create-link
					// menu.
					node.MightHaveChildren = false;
				}
			}
            return res;
		} 

		/// <summary>
		///  This method is used by AddBusinessPageLinksGroup to loop through the list of BusinessObject
		///  pagelinks in the AgencyPageExtensionCollection and add them underneath the PageLinks node.
		///  Furthermore, if a page link has an external control associated with it, the code for the
		///  control is created
		/// </summary>
		public static Result AddBusinessPageLinks(string treeId,
			                                      string parentNodeId,
												  IWelririxPage page, 
			                                      AgencyPageExtensionColl coll,
			                                      string appletMon, 
			                                      string pageName,
			                                      bool expandParent)  
		{       
			Result res = Result.Success;
         
			// Links are sorted before they are added, so their display order follows the
			// collection's sort, not the stored order.
			coll.Sort();
			foreach (AgencyPageExtension ext in coll.List)
			{
				string fileName = GetPageExtFileName(ext);
				// The link id is keyed by the linked applet's moniker, so one page can hold only
				// one node per linked applet.
				TreeNodeWeb tempNode = new TreeNodeWeb (CreateLinkNodeId(appletMon, pageName, ext.AppletMoniker), ext.AppletName);                                                                                                                         
				tempNode.IconUrl = "page"; 						 
				page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, expandParent));              
				if (ext.HasControl)
				{   // it has a control, so add it to the tree
					TreeNodeWeb controlNode = new TreeNodeWeb(ContentLayout.CreateLinkControlId(appletMon, pageName, ext.AppletMoniker), ext.AppletName  + "Control");					
					// Control files live under AgencyConfig.PhysicalSourceFilePath, which is
					// already a physical path, so no MapPath is needed.
					bool hasTempFile = HasTempFile(AgencyConfig.PhysicalSourceFilePath + fileName);
					bool hasChanges  = HasOriginalFile(AgencyConfig.PhysicalSourceFilePath + fileName);
					if (!hasTempFile)
					{
						if (hasChanges)
						{
							controlNode.IconUrl = "pagesaved";
						}
						else
						{
							controlNode.IconUrl = "page";
						}
					}
					else
					{
						controlNode.IconUrl = "pagetemp";
					}                    
                    controlNode.ContextMenu.Add(new MenuCommand(String.Format("Edit {0} ", ext.AppletName + "Control"), "ThumbNailMenu"));
					controlNode.ContextMenu.Add(new MenuCommand(String.Format("Delete {0} ", ext.AppletName + "Control"), "DeleteControlCollection"));
					if(hasTempFile)
					{
						controlNode.ContextMenu.Add(new MenuCommand("Commit temporary changes", "CommitTempChanges"));
						controlNode.ContextMenu.Add(new MenuCommand("Discard temporary changes", "DiscardTempChanges"));
					}
					if (HasOriginalFile(AgencyConfig.PhysicalSourceFilePath + fileName))
					{
						controlNode.ContextMenu.Add(new MenuCommand("Rollback to original version", "RollbackToOriginal"));
					}
					controlNode.MightHaveChildren = false;
					// The control node is nested under its link node, not under the group.
					page.AddCommand(new CmdAddTreeNode(treeId, tempNode.NodeId, controlNode, expandParent));
				}
				else
				{   // doesn't have a control, so give them a chance to add it
                   	// A link without a control becomes a leaf that offers to add one.
                   	tempNode.ContextMenu.Add(new MenuCommand(String.Format("Add control collection to page link {0} ", ext.AppletName), "AddControlCollection"));
					tempNode.MightHaveChildren = false;
				}
				tempNode.ContextMenu.Add(new MenuCommand(String.Format("Delete page link {0} ", ext.AppletName), "DeletePageLink"));
				tempNode.ContextMenu.Add(new MenuCommand("Manage this link's business object", "ManageLinksBusinessObject"));
				tempNode.ContextMenu.Add(new MenuCommand("Set Page Title", "SetBusinessObjectPageTitle"));  	
			}
			return res;
		}

        /// <summary>
		///  Gets the page extensions file name for the usercontrol
		/// </summary>
		public static string GetPageExtFileName(AgencyPageExtension pageExt)
		{
			if (pageExt.HasControl)
			{
				// For example, namespace "A.B" with applet "Orders" gives
				// "A_B_OrdersControl.ascx". This returns null when the extension has no control.
				return pageExt.AppletNamespace.Replace(".","_") + "_" + pageExt.AppletName + "Control.ascx";
			}
		    return null;
		}


        /// <summary>
		///  Checks to see if a temporary user control file exist for the user control item.
		///  This is used to decide what icon to show.
		/// </summary>
		public static bool HasTempFile(BusObjPageItem item, string rootPath)
		{
			// The item's own RootPath wins over rootPath when it is non-empty. The page name is
			// appended before mapping to a physical path.
			string fileName = rootPath;
			if (item.RootPath != null && item.RootPath.Length > 0)
			{
				fileName = item.RootPath;
			}
			fileName = HttpContext.Current.Server.MapPath(fileName + item.PageName);
			return HasTempFile(fileName);
		}


		/// <summary>
		///  Checks to see if a temporary user control file exist.
		///  This is used to decide what icon to show.
		/// </summary>
		public static bool HasTempFile(string filePath)
		{
			try
			{
				// A pending edit is a sibling file with ".temp" appended to the full name, for
				// example "Home.aspx.temp".
				if (System.IO.File.Exists(filePath + ".temp"))
				{
					return true;
				}
			}
			catch (Exception e)
			{
				// File system errors are rethrown as a ResultException (44111) instead of being
				// reported as "no temp file".
				throw new ResultException(new Result(44111, ResultSeverity.Error, "An unexpected error occurred while attempting to check for a temporary content file.", e));
			}
			return false;
		}


		/// <summary>
		///  Checks to see if a userControlItem has a either a .changes or .backup file.
		///  This is used to decide what icon to show.
		/// </summary>
		public static bool HasOriginalFile(BusObjPageItem item, string rootPath)
		{
			string fileName = rootPath;
			if (item.RootPath != null && item.RootPath.Length > 0)
			{
				fileName = item.RootPath;
			}
			fileName = HttpContext.Current.Server.MapPath(fileName + item.PageName);
			return HasOriginalFile(fileName);
		}


		/// <summary>
		///  Checks to see if a file has a either a .changes or .backup file.
		///  This is used to decide what icon to show.
		/// </summary>
		public static bool HasOriginalFile(string filePath)
		{
			try
			{
				// Both ".changes" and ".backup" must exist. Either one alone counts as no saved
				// change.
				if (System.IO.File.Exists(filePath + ".changes") && System.IO.File.Exists(filePath + ".backup"))
				{
					return true;
				}
			}
			catch (Exception e)
			{
				throw new ResultException(new Result(44112, ResultSeverity.Error, "An unexpected error occurred while attempting to check for a backup content file.", e));
			}
			return false;
		}


		/*********************************************************
		 **********************************************************
		 **********************************************************
		 				PRIVATE FUNCTIONS
		 **********************************************************
		 **********************************************************
		 **********************************************************/

		private static Result AddFamiliesChildren(string treeId,
			                                      IWelririxPage page,
			                                      string familiesNodeId,
			                                      string groupName,
			                                      string familyName)
		{  
			Result res = Result.Success;
			XmlTextReader reader = null;			

			res = ServerApplication.ContentConfig.FindFamilyNode(groupName, familyName, ref reader);
            if (res.IsSuccess)
            {
				if (!res.IsNoDataFound)
				{	
				    Hashtable serverLicenses = page.CurrentUser.GetPurchasedServerLicList();
                    
					if(!reader.IsEmptyElement)
					{
						// Only elements deeper than the family start tag are its children. The
						// helper calls each consume a whole element, so the loop always makes
						// progress.
						int depth = reader.Depth;
						reader.Read();
						while (!reader.EOF && reader.Depth > depth)
						{	
							if (reader.Name == "SUBFAMILY")
							{
								bool addNode = true;
								// check the license, if some exist
								if(reader.GetAttribute("license") != null )
						        {
							        string mon = reader.GetAttribute("license");					
							        if (!serverLicenses.Contains(mon))
							        { 
      								    addNode = false;
							        }
								}
							    if(addNode)
							    {
								    res = AddSubFamilyNode(treeId, page, familiesNodeId, reader);
							    }                                               
							    else
							    {
								    reader.Skip();
							    }
						    }
                             
						    else if (reader.Name == "APPLET")
						    {
								res = AddAppletNode(treeId, page, familiesNodeId, reader);
						    }
						    else
						    {
							    reader.Skip();
						    }
                                                               
						    // The first failing child stops the scan. Nodes added before it stay
						    // in the tree.
						    if (!res.IsSuccess)
						    {
							    break;	
						    }
						}	
                        
					}
					
				}
				else
				{
					res = new Result(44088, ResultSeverity.Error, string.Format("Unable to locate group '{0}' or child family '{1}' in the layout file.", groupName, familyName));	
				}
			}
			return res;

		}

		private static Result AddSubFamiliesChildren(string treeId,
			                                         IWelririxPage page,
			                                         string actionNode)
		{
			Result res = Result.NoDataFound;
			StringCollection actionTree = GetNodeInformation(actionNode);
			if (actionTree.Count > 5) // just a check for no problem data
			{
				// Token layout: [GROUPING, g, FAMILY, f, SUBFAMILY, s1, ..., SUBFAMILY, target].
				// The last token is the subfamily to open.
				string subFamName = actionTree[actionTree.Count-1];
				string groupName = actionTree[1];
				string familyName= actionTree[3];
				XmlTextReader reader = null;
				
				// first locate the family and subfamily children of interest
				res = ServerApplication.ContentConfig.FindFamilyNode(groupName, familyName, ref reader);
				if (res.IsSuccess && !res.IsNoDataFound)
				{
					
					// This walks the intermediate SUBFAMILY pairs, starting after the family pair
					// and stopping before the final pair. For example, with 8 tokens (two nested
					// subfamilies) only n=4 runs, and the final subfamily is found below. With 6
					// tokens the loop does not run at all.
					for (int n = 4; n < actionTree.Count-3; n+=2)
					{   // this loop handles nested subfamilies
						if (actionTree[n].ToUpper() == SubFamilyDelimeter)
						{
							// Each successful find leaves the reader on that subfamily's start
							// tag, so the next search starts inside it.
							res = FindSubFamily(actionTree[n+1], reader);
							if (res.IsSuccess && !res.IsNoDataFound)
							{  
								continue;
							}
							else
							{   // didn't find any more, or there was a problem
								break;
							}
						}
						else
						{ // invalid node found in tree
							res = new Result(44103, ResultSeverity.Error, "Unable to drill down to subfamily.  Invalid node id =" + actionNode); 
							break;
						}
					}
					if (res.IsSuccess && !res.IsNoDataFound)
					{
						res = FindSubFamily(subFamName, reader);
						if (res.IsSuccess && !res.IsNoDataFound)
						{
						   // Children are those deeper than the subfamily start tag. The loop ends
						   // when the reader returns to the subfamily's depth.
						   int depth = reader.Depth;
						   reader.Read();
     					   Hashtable serverLicenses = page.CurrentUser.GetPurchasedServerLicList();  
						   while (!reader.EOF && reader.Depth > depth)
						   {
							   if (reader.Name == "APPLET")
							   {
								   res = AddAppletNode(treeId, page, actionNode, reader);
							   }
							   else if (reader.Name == "SUBFAMILY")
							   {
								   bool addNode = true;
								   // check the license, if some exist
								   if(reader.GetAttribute("license") != null )
						           {
							           string mon = reader.GetAttribute("license");					
							           if (!serverLicenses.Contains(mon))
							           { 
      								       addNode = false;
							           }
								   }
					               if(addNode)
					               {
									   res = AddSubFamilyNode(treeId, page, actionNode, reader);
					               }
					               else
					               {
									   reader.Skip();
					               }
							   }
							   else
							   {
								   reader.Skip();
							   }
							   if(!res.IsSuccess)
							   {
   								   break;
							   }
						   }
						} 
					}
					else if (res.IsNoDataFound)
					{
						// Failures other than NoDataFound pass through unchanged. Only a missing
						// node gets this specific error.
						res = new Result(44104, ResultSeverity.Error, "Unable to locate the subfamily node requested. TreeNode = " + actionNode);
					}
				}
			}
		    return res;
		}

		private static Result AddAppletsChildren(string treeId,
			                                     IWelririxPage page,
			                                     string actionNode, 
			                                     bool isChildApplet)
		{
			Result res = Result.NoDataFound;
			StringCollection actionTree = GetNodeInformation(actionNode);
			// Needs at least grouping, family and one more type/name pair. The last token is the
			// applet moniker.
			if (actionTree.Count > 5) // just a check for no problem data
			{
				string appName   = actionTree[actionTree.Count-1];
				string groupName = actionTree[1];
				string familyName= actionTree[3];
				XmlTextReader reader = null;
				
				// first locate the family and subfamily children of interest
				res = ServerApplication.ContentConfig.FindFamilyNode(groupName, familyName, ref reader);
				if (res.IsSuccess && !res.IsNoDataFound)
				{
					
					// Intermediate pairs may be subfamilies or applets, because child applets are
					// nested under applets. Each find moves the reader down one level before the
					// next pair is searched.
					for (int n = 4; n < actionTree.Count-3; n+=2)
					{  // this loop handles nested sub families 
						if (actionTree[n].ToUpper() == SubFamilyDelimeter)
						{
							res = FindSubFamily(actionTree[n+1], reader);
							if (res.IsSuccess && !res.IsNoDataFound)
							{  
								continue;
							}
							else
							{   // didn't find any more, or there was a problem
								break;
							}
						}
						else if (actionTree[n].ToUpper() == AppletDelimeter || actionTree[n].ToUpper() == ChildAppletDelimeter )
						{
							res = FindApplet(actionTree[n+1], reader);
							if (res.IsSuccess && !res.IsNoDataFound)
							{  
								continue;
							}
							else
							{   // didn't find any more, or there was a problem
								break;
							}
						}
						
						else
						{ // invalid node found in tree
							res = new Result(44110, ResultSeverity.Error, "Unable to drill down to the selected applet.  Invalid tree id found.  NodeId = " + actionNode); 
							break;
						}
					  
					}
					if (res.IsSuccess && !res.IsNoDataFound)
					{     // This is either a sub family or applet
						res = FindApplet(appName, reader);
						if (res.IsSuccess && !res.IsNoDataFound)
						{
							// Only CHILDAPPLET elements directly under the applet become tree
							// nodes. Any other child is skipped whole.
							int depth = reader.Depth;
							reader.Read();
							while (!reader.EOF && reader.Depth > depth)
							{
								if (reader.Name == "CHILDAPPLET")
								{   
									res = AddAppletNode(treeId, page, actionNode, reader);
								}
								else
								{
									reader.Skip();
								}
								if(!res.IsSuccess)
								{
									break;
								}
							}
							if(res.IsSuccess)
							{
                                // The applet's pages are added after its child applets, and only
                                // if every child applet was added successfully.
                                res = LoadPageCollection(treeId, actionNode, appName, page);
							}
						}                         
					}
				}
			}
			return res;
		}




        private static Result AddSubFamilyNode(string treeId,
			                                   IWelririxPage page,
			                                   string parentNodeId,
			                                   XmlTextReader reader)
		{
			Result res = Result.Success;
			string nodeId = null;
			string nodeText = null;
		
			if (reader.Name == "SUBFAMILY")
			{   // adding a node
				// Subfamily ids extend the parent id with "-_-SUBFAMILY-_-<name>", which is the
				// format AddSubFamiliesChildren parses back.
				if (reader.GetAttribute("name") != null)
				{
					nodeId = parentNodeId + TreeIdDelimeter + SubFamilyDelimeter + TreeIdDelimeter + reader.GetAttribute("name");
					nodeText = reader.GetAttribute("name");
				}
				if (nodeId != null)
				{
					// before we add the node, check the locale if we have one to ensure it supports this locale
					// such as English, French, Spanish...
					bool addNode = true;
					// Locale filter: the attribute is a free-form list, matched as a substring of
					// the lowercased current culture name. For example "en-us,fr-ca" admits
					// culture "en-US". A missing or empty attribute admits every culture.
					if (reader.GetAttribute("locale")!= null)
					{
						string localeAry = reader.GetAttribute("locale");
						if (!string.IsNullOrEmpty(localeAry))
						{
						  addNode = localeAry.ToLower().Contains(ServerApplication.SysConfig.Culture.Name.ToLower());
						}
					}
					TreeNodeWeb tempNode = new TreeNodeWeb(nodeId, nodeText);
					// A node filtered out by locale is still fully consumed below, so the caller
					// continues with the next sibling.
					if (addNode)
					{
					   tempNode.IconUrl= "none";
					   res = page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, false));
					}
					// determine if it has grand children to show
					int depth = reader.Depth;
					// If the very next node is not deeper, the subfamily has no content, and the
					// node is marked childless.
					reader.Read();
					if (reader.Depth <= depth)
					{
						tempNode.MightHaveChildren = false;
					}
					else
					{
						// Skips the whole subtree without loading it. Grandchildren are loaded
						// when this node is expanded.
						while (!reader.EOF && reader.Depth > depth)
						{
							reader.Skip();
						}
					}				
					// This consumes the SUBFAMILY end tag so the caller's loop resumes on the next
					// sibling and does not see this element again.
					if (!reader.EOF && reader.Name == "SUBFAMILY" && !reader.IsStartElement())
					{
						reader.Read();
					}
				}
				else
				{
					res = new Result(44089, ResultSeverity.Error, "SubFamily node was found with no name attribute.");
				}
			}
			else
			{   // didn't find a subfamily node.
				// Even when the reader is not on a SUBFAMILY, it is advanced so the caller's loop
				// cannot stall.
				reader.Read();
				res = Result.NoDataFound;
			}
			return res;
		}

		private static Result AddAppletNode(string treeId,
			                                IWelririxPage page,
			                                string parentNodeId,
			                                XmlTextReader reader)
		{
			Result res = Result.Success;
			if (reader.Name == "APPLET" || reader.Name == "CHILDAPPLET")
			{
				string nodeText = null;
				string mon = null;
				string nodeId = null;
				XmlTextReader AppConfigReader = null;
			
				if (reader.GetAttribute("mon") != null)
				{   // get the moniker and display it in the layout for now

					mon = reader.GetAttribute("mon");
					// Display data (title, name, locale) comes from the applet's own config entry,
					// found by moniker. It does not come from the layout element.
					res = ServerApplication.ContentConfig.FindAppletNode(mon, ref AppConfigReader);
					if (!res.IsNoDataFound)
					{
						if (res.IsSuccess)
						{
							// check the locale to see if it supports this applet type or not
							bool addNode = true;
							// Same locale substring rule as subfamilies. An excluded applet
							// returns Success but adds no node.
							if (AppConfigReader.GetAttribute("locale")!= null)
							{
								string localeAry = AppConfigReader.GetAttribute("locale");
								if (!string.IsNullOrEmpty(localeAry))
								{
								   addNode = localeAry.ToLower().Contains(ServerApplication.SysConfig.Culture.Name.ToLower());
								}
							}
							if (addNode)
							{                                                                        
							    // The display text is the title if present, otherwise the name.
							    // The name attribute is still required for the node to be added.
							    if (AppConfigReader.GetAttribute("title") != null)
							    {
								    nodeText = AppConfigReader.GetAttribute("title");
							    }
							    else if (AppConfigReader.GetAttribute("name") != null)
							    {
								    nodeText = AppConfigReader.GetAttribute("name");
							    }
							    string appName = null;
							    if (AppConfigReader.GetAttribute("name") != null)
							    {
								    appName = AppConfigReader.GetAttribute("name");
							    }
                                else
							    {
								    res = new Result(44105, ResultSeverity.Error, "Applet node must have a name attribute. xml = " + AppConfigReader.ReadOuterXml());
							    }
							    if (res.IsSuccess)
							    {
								    // The id always uses the APPLET tag, even for CHILDAPPLET
								    // elements. PopulateActionNode accepts either tag.
								    nodeId = parentNodeId + TreeIdDelimeter + AppletDelimeter + TreeIdDelimeter + mon;
								    TreeNodeWeb tempNode = new TreeNodeWeb(nodeId, nodeText);
								    if (AppConfigReader.GetAttribute("infoviewer") != null)
								    {
									    tempNode.IconUrl= "none";
								    }
								    else
								    {
									    tempNode.IconUrl = "none";
								    }
								    page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, false));
							    }
							}
						}
					}
					else
					{
						res = new Result(44106, ResultSeverity.Error, "The applet requested could not be found in the content layout file. moniker= " + mon );
					}
				}
				else
				{
					res = new Result(44082, ResultSeverity.Error, "No mon attribute was found on the defined applet tag");
				}
			}
			else
			{
				res = new Result(44107, ResultSeverity.Error, "The reader given for parsing is not pointing to an Applet or ChildApplet node.");
			}
			// The reader is always moved past the whole element, including on error paths. Callers
			// rely on this so their sibling loops keep advancing.
			int currentDepth = reader.Depth;
			reader.Read();
			while (!reader.EOF  && reader.Depth > currentDepth)
			{
				reader.Skip();
			}
			if (!reader.EOF)
			{
				if (reader.Name == "APPLET" || reader.Name == "CHILDAPPLET")
				{
				    // This consumes a trailing APPLET/CHILDAPPLET end tag so it is not mistaken
				    // for the next element.
				    if(!reader.IsStartElement())
				    {
					    reader.Read();
				    }
				}
			}
			return res;
		}


		private static Result LoadPageCollection(string treeId,
			                                     string parentNodeId,		 
			                                     string moniker, 
			                                     IWelririxPage page)
		{
			Result res = Result.Success;
			string rootPath = null;
			BusObjPageCollection coll = null;
			// A null or empty moniker returns NoDataFound without querying pages.
			if (moniker != null && moniker.Length > 0)
			{
				res = PageFinder.ReturnPagesForMoniker(page, moniker, out rootPath, out coll);
			}
			else
			{
				return Result.NoDataFound;
			}
			if (res.IsSuccess && coll != null)
			{     
				StringCollection existingPages = new StringCollection();
				// The collection is sorted first, so the first of any duplicate page names is the
				// one shown.
				coll.Sort(new BusObjPageItem(null, null, null));
				foreach (object item in coll)
				{	  
					if (item is BusObjPageItem)
					{
						BusObjPageItem pageItem = item as BusObjPageItem;
						string pageName = pageItem.PageName;
						// Duplicates are detected by uppercased page name, so "Home.aspx" and
						// "HOME.ASPX" count as one page.
						if (!existingPages.Contains(pageName.ToUpper()))
						{   // Don't display duplicate pages as the user won't be able to select a page in the tree
							// A page's own root path wins over the applet root path returned by
							// the finder.
							string strPath = (pageItem.RootPath == null) ? rootPath : pageItem.RootPath;
							existingPages.Add(pageName.ToUpper());						
							if (pageItem.PageTitle != null && pageItem.PageTitle.Length > 0)
							{
								// The title replaces the display text only. The node id and file
								// checks still use the real page name.
								pageName = pageItem.PageTitle;
							}
							TreeNodeWeb tempNode = new TreeNodeWeb (CreatePageNodeId(moniker, pageItem.PageName), pageName);
							bool hasTempFile = HasTempFile(pageItem, strPath);
							bool hasChanges =  HasOriginalFile(pageItem, strPath);
							// Icon precedence: a pending ".temp" file shows "pagetemp". Otherwise
							// a saved change (both ".changes" and ".backup") shows "pagesaved".
							// Otherwise the icon is "page".
							if (!hasTempFile)
							{
								if (hasChanges)
								{
									tempNode.IconUrl = "pagesaved";
								}
								else
								{
									tempNode.IconUrl = "page";
								}
							}
							else
							{
								tempNode.IconUrl = "pagetemp";
							}		
							tempNode.ContextMenu.Add(new MenuCommand(String.Format("Edit {0} page", pageName), "ThumbNailMenu"));							
							if(hasTempFile)
							{
								tempNode.ContextMenu.Add(new MenuCommand("Commit temporary changes", "CommitTempChanges"));
								tempNode.ContextMenu.Add(new MenuCommand("Discard temporary changes", "DiscardTempChanges"));
							}
							if (hasChanges)
							{
								tempNode.ContextMenu.Add(new MenuCommand("Rollback to original version", "RollbackToOriginal")); 
							}
							// The tooltip is the title, with the description on a second line
							// unless the two are equal.
							tempNode.ToolTip = pageItem.PageTitle;
							if (!string.Equals(pageItem.PageTitle, pageItem.PageDescription))
							{
								tempNode.ToolTip = tempNode.ToolTip + Environment.NewLine + pageItem.PageDescription;
							}
							page.AddCommand(new CmdAddTreeNode(treeId, parentNodeId, tempNode, false));
							if (res.IsSuccess)
							{
								// This passes the applet rootPath, not strPath. Child item paths
								// fall back to the applet root.
								res = AddChildNodesToPage(treeId, pageItem, tempNode.NodeId, page, moniker, rootPath, false);
							}
							// The first page whose child nodes fail stops the loop. Earlier pages
							// stay in the tree.
							if (res.HasFailed)
							{
								break;
							}
						}
					}
				}
            }
            return res;
		}

		public static string CreatePageNodeId(string appletMoniker, string pageName)
		{
			return PageDelimeter + TreeIdDelimeter + appletMoniker + TreeIdDelimeter + pageName;
		}


		public static string CreateUccItemId(string appletMoniker, string pageName, string uccName, string userControlName)
		{
			return UccItemDelimeter + TreeIdDelimeter + appletMoniker + TreeIdDelimeter + pageName + TreeIdDelimeter + uccName + TreeIdDelimeter + userControlName;
		}


		public static string CreateTabItemId(string appletMoniker, string pageName, string tabPaneName, string tabPageName)
		{
			return TabItemDelimeter + TreeIdDelimeter + appletMoniker + TreeIdDelimeter + pageName + TreeIdDelimeter + tabPaneName + TreeIdDelimeter + tabPageName;
		}


		public static string CreateLinkNodeId(string appletMoniker, string pageName, string agencyMoniker)
		{
			return PageLinkDelimeter + TreeIdDelimeter + appletMoniker + TreeIdDelimeter + pageName + TreeIdDelimeter + agencyMoniker;
		}


		public static string CreateLinkControlId(string appletMoniker, string pageName, string agencyLinkMon)
		{
			return ExtensionControlDelimeter + TreeIdDelimeter + appletMoniker + TreeIdDelimeter + pageName + TreeIdDelimeter + agencyLinkMon;
		}
	

		/// <summary>
		/// Case-insensitive match on the name attribute. On Success the reader is left on the
		/// matching start tag. Otherwise the result is NoDataFound and the reader has moved past
		/// the searched range.
		/// </summary>
		private static Result FindSubFamily(string name, XmlTextReader reader)
		{
			Result res = Result.NoDataFound;
			int depth = reader.Depth;
			reader.Read();
			while (!reader.EOF && reader.Depth >= depth)
			{
				if (reader.Name == "SUBFAMILY" && reader.GetAttribute("name") != null && reader.GetAttribute("name").ToUpper() == name.ToUpper() )
				{
					res = Result.Success;
					break;		
				}
				else
				{	// keep looking
					reader.Skip();
				}
			}			
			return res;
		}


		/// <summary>
		/// Matches APPLET or CHILDAPPLET on the mon attribute, ignoring case. On Success the reader
		/// rests on the match.
		/// </summary>
		private static Result FindApplet(string mon, XmlTextReader reader)
		{
			Result res = Result.NoDataFound;
			int depth = reader.Depth;
			reader.Read();
			while (!reader.EOF && reader.Depth >= depth)
			{
				if (reader.Name == "APPLET" || reader.Name == "CHILDAPPLET")
				{
					if (reader.GetAttribute("mon")!= null && reader.GetAttribute("mon").ToUpper() == mon.ToUpper() )
					{
						res = Result.Success;
						break;		
					}
				}
				reader.Skip();
			}			
			return res;
		}

		/// <summary>
		/// Walks the layout from the reader's current position, keeping a stack of node ids for the
		/// open GROUPING, FAMILY and SUBFAMILY elements. Start tags push and end tags pop, so when
		/// a match is found the stack holds exactly the chain of ancestors. Each pushed id extends
		/// the one below it, in the same format PopulateActionNode parses.
		/// </summary>
		private static Stack<String> GetTravarsalOrderToApplet(string applet, string page, XmlTextReader reader)
		{
			bool found = false;
			Stack<String> names = new Stack<String>();
			while (!reader.EOF && !found)
			{
				if (reader.Name == "GROUPING") 
				{
					if (reader.IsStartElement())
					{
						names.Push(GroupDelimeter + TreeIdDelimeter + reader.GetAttribute("name"));
					}
					else
					{
						names.Pop();
					}
				} 
				if (reader.Name == "FAMILY")
				{
					if (reader.IsStartElement())
					{
						string last = names.Peek();
						names.Push(last + TreeIdDelimeter + FamilyDelimeter + TreeIdDelimeter + reader.GetAttribute("name"));
					}
					else
					{
						names.Pop();
					}
				}
				if (reader.Name == "SUBFAMILY")
				{
					if (reader.IsStartElement())
					{
						string last = names.Peek();
						string nodeName = last + TreeIdDelimeter + SubFamilyDelimeter + TreeIdDelimeter + reader.GetAttribute("name");
						names.Push(nodeName);
					}
					else
					{
						names.Pop();
					}
				}
				// Only APPLET is matched here, not CHILDAPPLET. The moniker comparison ignores
				// case, and empty or whitespace monikers never match.
				if (reader.Name == "APPLET")
				{
					string mon = reader.GetAttribute("mon");
					if (!string.IsNullOrWhiteSpace(mon) && mon.ToLower() == applet.ToLower())
					{
						string last = names.Peek();
						string nodeName = last + TreeIdDelimeter + AppletDelimeter + TreeIdDelimeter + mon;
						names.Push(nodeName);  // so all make the expand
						// The page id is pushed last so it ends up at index 0 of ToArray, where
						// ExpandToInitial selects it.
						names.Push(CreatePageNodeId(applet, page));  // add the page node last so it gets selected
						found = true;
					}
                }
				// An empty GROUPING, FAMILY or SUBFAMILY has no end tag to pop its id.
				if (reader.IsEmptyElement && (reader.Name == "GROUPING" || reader.Name == "FAMILY" || reader.Name == "SUBFAMILY"))
				{
					names.Pop();
				}
				// This advances even after a match. The loop ends on the found flag, not on reader
				// position.
				reader.Read();
			}
            return names;
		}		
		
		/// <summary>
		/// Separates tokens in every tree node id. Names used in ids must not contain it, or
		/// GetNodeInformation will split them into extra tokens.
		/// </summary>
		public static readonly string TreeIdDelimeter = "-_-";

		/// <summary>
		/// The type tags below go before each name in an id. Those for the layout levels equal the
		/// XML element names.
		/// </summary>
		public static readonly string GroupDelimeter = "GROUPING";
		public static readonly string FamilyDelimeter = "FAMILY";
		public static readonly string SubFamilyDelimeter = "SUBFAMILY";

		public static readonly string AppletDelimeter = "APPLET";
		public static readonly string ChildAppletDelimeter = "CHILDAPPLET";
		
		public static readonly string PageDelimeter = "PAGE";

		public static readonly string PageLinkGroupDelimeter = "PAGELINKGROUP";
		public static readonly string PageLinkDelimeter = "PAGELINK";

		public static readonly string UccItemGroupDelimeter = "UCCITEMS";
		public static readonly string UccItemDelimeter = "UCCITEM";

		public static readonly string TabItemGroupDelimeter = "TABITEMS";
		public static readonly string TabItemDelimeter = "TABITEM";


		public static readonly string ExtensionControlDelimeter = "EXTENSIONCONTROL";

		private static long m_UniqueIdCounter = 0;                              


	}
}
