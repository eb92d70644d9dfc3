namespace Welririx.Admin.ContentManager {
    using System;
    using System.Collections.Specialized;

    using Business;
    using Core;
    using Core.Business;
    using Localization;
    using MetaData;
    using UI.Business;
    using UI.Web;
    using UI.Web.Agency;
    using UI.Web.ContentManager;
    using UI.Web.Controls;
    using UI.Web.Events;

    /// <summary>
    /// Composite control for managing the web content
    /// </summary>
	public class ContentManagerApplet : VisualApplet {

		/// <summary>
        /// Key to a configuration file for the agency model
		/// </summary>
        private const string m_ConfigFileIdentifier = "PersonalizationLayout";
        
		/// <summary>
		/// Key to get configuration name 
		/// </summary>
        private const string m_SessionFileName      = "PersonalizationFileName";
        
		/// <summary>
		/// Key identifier representing the message box session value
		/// </summary>
        private const string m_SessionPromptTreeNode= "PromptActionNodeIdentifier";

		/// <summary>
		/// Tree name applet is using to display actions
		/// </summary>
        private const string m_TreeName             = "MenuTree";

		/// <summary>
		/// Session identifier referencing the action node of last thumbnail clicked
		/// </summary>
        private const string m_LastThumbNail        = "LastThumbnailNode";

		/// <summary>
		/// System table component moniker
		/// </summary>
        private const string TableMoniker			= "Welririx.MetaData.Table";
        
		/// <summary>
        /// Session identifier for the current thumbnail information
		/// </summary>
        private const string _thumbnailInformation  = "ThumbnailInformation";

		#region Construction
		/// <summary>
		/// Default constructor
        /// </summary>
        public ContentManagerApplet() {
		
        }
		#endregion
        #region Properties

		/// <summary>
		/// Returns a ThumbnailInformation class for the current thumbnail from session
		/// scope.  The results returned will indicate the moniker, page and title selected
		/// for editing.
		/// </summary>
        protected ThumbnailInformation CurrentThumbnail {
            get {
                // The thumbnail is created and stored on first access, so readers never see null.
                // Setting it to null makes the next read create a fresh empty instance.
                ThumbnailInformation info = this.GetStateValue<ThumbnailInformation>(_thumbnailInformation);
                if (info == null) {
                    info = new ThumbnailInformation();
                    this.SaveStateValue(_thumbnailInformation, info);
                }
                return info;
            }

            set {
                this.SaveStateValue(_thumbnailInformation, value);
            }
        }

        #endregion
        #region Thumbnail Information

		/// <summary>
		/// Thumbnail selection held in session scope: root path, moniker, page name,
		/// description and title of the item selected for editing.
		/// </summary>
		protected class ThumbnailInformation {
			public string rootPath;
			public string moniker;
			public string pageName;
			public string pageDesc;
			public string pageTitle;

			/// <summary>
			/// Default constructor
			/// </summary>
			public ThumbnailInformation() {
				SetDefaultValues();
			}

			/// <summary>
			/// Resets all values to empty strings
			/// </summary>
			public void SetDefaultValues() {
				rootPath  = string.Empty;
				moniker   = string.Empty;
				pageName  = string.Empty;
				pageDesc  = string.Empty;
				pageTitle = string.Empty;
			}
		}

        #endregion
        #region Object Initialization

		/// <summary>
		/// Initializes the applet to the specific page
		/// </summary>
		/// <param name="applet">applet moniker to find</param>
		/// <param name="path">applet path to find</param>
		/// <param name="name">name of page</param>
		/// <returns>success if page changed, no data found when not viewed, failed on error</returns>
		public Result InitView(string applet, string path, string name)
		{
			this.SaveStateValue("InitialPath", path);
			this.SaveStateValue("InitialPage", name);
			this.SaveStateValue("InitialApplet", applet);

			return this.InitView(true);
		}

		/// <summary>
		/// Creates the tree nodes for the specific applets and page grouping.  The page grouping 
		/// node is cleaned up upon initialization or make view request.
		/// </summary>
		/// <seealso cref="VisualApplet.InitView()" />
		/// <returns>Success if initialized, failed otherwise</returns>
		public override Result InitView() 
		{
			return this.InitView(false);
		}

		/// <summary>
		/// Initializes the view with the initial applet and page
		/// </summary>
		/// <param name="newWindow">indicator indicating if the applet should be opened in a new window</param>
		/// <returns>success if page changed, no data found when not viewed, failed on error</returns>
		private Result InitView(bool newWindow)
		{
			Result retVal = Result.Success;

			//
			//	Clear last thumb nail node in session
			//
			this.SaveStateValue(m_LastThumbNail, string.Empty);

			if (!newWindow)
				retVal = this.SetViewPage(this.PagePath + "/ContentHome.aspx");
			else 
				retVal = this.OpenWindow(this.PagePath + "/ContentHome.aspx");

			if (retVal.IsSuccess) {
								
				//
				//	Set the identifier for the configuration file
				//
				string name = Welririx.Core.ServerApplication.SysConfig.GetConfigurationFileName(m_ConfigFileIdentifier);
				// A missing or empty configuration file name turns even a successful navigation
				// into error 44084.
				if (name != null && name.Length > 0)
					this.SaveStateValue(m_SessionFileName, name);
				else
					retVal = new Result(44084, ResultSeverity.Error, "Unable to find the configuration file name.  Check the Welririx8 setup file.");

			}

			return retVal;
		}

		/// <summary>
		/// Initializes the view with the specific businessobject and source file and adds
		/// the view to the screen.  Cannot be called from a child applet.
		/// </summary>
		/// <seealso cref="VisualApplet.InitialLoad()"/>
		protected override Result InitialLoad()
		{
			Result retVal = Result.Success;
			
			//
			//	Load the thumbnail editor
			//
			retVal = this.SwapView("uccThumbNail", this.PagePath + "/ThumbNailPage.ascx");

			if (retVal.IsSuccess) {
				retVal = ContentLayout.AddGroupingsAndFamilies(m_TreeName, "Root", this.VContext.Page);

				//
				//	Check to see if we are expanding to any initial values, if so, then
				//	let's expand to this initial value now
				//
				object applet = this.GetStateValue("InitialApplet");
				object path   = this.GetStateValue("InitialPath");
				object page   = this.GetStateValue("InitialPage");

				// The tree expands to the initial page only when all three initial values were
				// stored, which InitView(applet, path, name) always does.
				if (applet != null && path != null && page != null) {
					// The expansion result is added to the grouping result with +=, so both
					// outcomes count.
					retVal += ContentLayout.ExpandToInitial(m_TreeName, "Root", this.VContext.Page, (string)applet, (string)path, (string)page);
				}
			}

			return retVal;
		}

        /// <summary>
        /// Cleans up all of the state settings for the content manager
        /// </summary>
        protected override void CleanUpStateSettings() {
            // The base settings are cleared first, then the keys this applet owns, including the
            // initial-view values.
            base.CleanUpStateSettings();

            this.ClearStateValue(m_LastThumbNail);
            this.ClearStateValue(m_SessionPromptTreeNode);
            this.ClearStateValue(m_SessionFileName);

            this.ClearStateValue("InitialPath");
            this.ClearStateValue("InitialPage");
            this.ClearStateValue("InitialApplet");
        }
        #endregion
        #region Tree Child Management

		/// <summary>            
		/// Adds child nodes to the tree select state.  This method searches for the action
		/// node (tree select state) in session scope, and then calls the content layout to expand
		/// the node.
		/// </summary>
		/// <returns>success if child nodes added, failed otherwise</returns>
		/// <seealso cref="ContentLayout.PopulateActionNode" />
		public Result AddChildNodes() {
			Result retVal = Result.Success;

			try {
				TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
				string node = treeState.ActionNodeId;

				retVal = ContentLayout.PopulateActionNode(m_TreeName, this.VContext.Page, node);

				// Code 44019 from PopulateActionNode means the applet has no pages. It is shown to
				// the user as a message instead of being returned as a failure.
				if (!retVal.IsSuccess && retVal.Code == 44019)
					retVal = this.OpenMessageBox("No pages have been defined for the applet");

			} catch (Exception e) {
				retVal = new Result(44028, ResultSeverity.Error, "Unexpected error while attempting to add nodes for a family", e);
			}

			return retVal;
		}
		#endregion
		#region Thumbnail View Management

		/// <summary>
		/// Appends the designated thumbnail information to the bottom left corner of the 
		/// content manager view.  When thumbnail information is supplied for a page not
		/// currently loaded, the thumbnail is unloaded and placed in its respective thumbnail page.
		/// Changes are reflected in session so that when the page loads the thumbnail information
		/// remains if no action was taken.
		/// </summary>
		/// <returns>returns success if found, failed otherwise</returns>
		public Result ShowPageThumbnail()
		{
			// The stored thumbnail is reset before the lookup, so a node that turns out not to be
			// previewable leaves no stale values behind.
			CurrentThumbnail.SetDefaultValues();

			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			// The node id is kept in session so that a later thumbnail click can reopen the editor
			// for it.
			this.SaveStateValue(m_LastThumbNail, treeState.ActionNodeId);
			retVal = this.ShowPageThumbnail(treeState.ActionNodeId);

			return retVal;
		}

		/// <summary>
		/// Loads the thumbnail view for the specified action node.  Pages, user control items,
		/// tab items and link controls are rendered into the editor pane and their information
		/// is stored in session; any other node resets the thumbnail view.
		/// </summary>
		/// <param name="actionNode">tree node to show</param>
		/// <returns>success if thumbnail shown, failed otherwise</returns>
		private Result ShowPageThumbnail(string actionNode)
		{
			Result retVal = Result.Success;

			try {
				ContentNodeType nodeType;
				retVal = this.GetActionNodeType(actionNode, out nodeType);

				// The node type is checked for both success and data, so an unresolved node falls
				// through to the default thumbnail view.
				if (retVal.IsSuccess && !retVal.IsNoDataFound) {
					if (nodeType == ContentNodeType.Page || nodeType == ContentNodeType.UccItem ||
						nodeType == ContentNodeType.TabItem || nodeType == ContentNodeType.LinkControl) 
					{
						CurrentThumbnail.SetDefaultValues();

						string rootPath;
						string appletMoniker;
						BusObjPageItem item = null;

						retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
						if (retVal.IsSuccess && item != null) {
							CurrentThumbnail.rootPath = rootPath;
							CurrentThumbnail.moniker = appletMoniker;

							CmdSwapView swapCommand = null;
							retVal = this.SwapView("uccThumbNail", this.PagePath + "/ThumbNailPage.ascx", out swapCommand);
							if (swapCommand != null && retVal.IsSuccess) {

								if (nodeType == ContentNodeType.Page) 
								{
									CurrentThumbnail.pageDesc = item.PageDescription;
									CurrentThumbnail.pageTitle = item.PageTitle;
									CurrentThumbnail.pageName = item.PageName;
								} 
								else if (nodeType == ContentNodeType.LinkControl) 
								{
									string hApplet;
									string hPage;
									AgencyPageExtension extItem;

									retVal = this.GetAgencyPageExtension(out hApplet, out hPage, out extItem);
									if (retVal.IsSuccess) {
										// Extension controls take their preview path and moniker
										// from the agency configuration, not from the page item.
										CurrentThumbnail.rootPath = Welririx.Core.AgencyUtils.AgencyConfig.RelativeSourceFilePath;
										CurrentThumbnail.moniker = extItem.AppletMoniker;
										CurrentThumbnail.pageDesc = "Custom page extension tied to Civic Works object model";
										CurrentThumbnail.pageTitle = extItem.AppletName + " Extension Control";
										CurrentThumbnail.pageName = ContentLayout.GetPageExtFileName(extItem);
									}
								} 
								else if (nodeType == ContentNodeType.UccItem) 
								{
									string containerName;
									string itemName;

									retVal = this.GetUserControlContainerInfo(out containerName, out itemName);
									if (retVal.IsSuccess) {
										foreach (UserContainerPageItem pageItem in item.UserContainerItems)
										{
											// The container and item names are matched against the
											// item's UCC name and control name without regard to
											// case, and the first match wins.
											if (pageItem.UserControlName.ToUpper() == itemName.ToUpper() && pageItem.UccName.ToUpper() == containerName.ToUpper())
											{
												if (pageItem.UserControlPath != null && pageItem.UserControlPath.Length > 0)
													CurrentThumbnail.rootPath = pageItem.UserControlPath;

												CurrentThumbnail.pageDesc = "User control item swapped into the Civic Works page";
												// The last five characters of the control name are
												// dropped to form the title. For example,
												// "Header.ascx" becomes "Header". A name shorter
												// than five characters makes Substring throw.
												CurrentThumbnail.pageTitle = pageItem.UserControlName.Substring(0, pageItem.UserControlName.Length - 5);
												CurrentThumbnail.pageName = pageItem.UserControlName;
												break;
											}
										}
									}
								} 
								else 
								{
									string containerName;
									string itemName;

									retVal = this.GetUserControlContainerInfo(out containerName, out itemName);
									if (retVal.IsSuccess) {
										foreach (TabContainerPageItem pageItem in item.TabContainers)
										{
											if (pageItem.TabPageName.ToUpper() == itemName.ToUpper() && pageItem.TabPaneName.ToUpper() == containerName.ToUpper())
											{
												if (pageItem.UserControlPath != null && pageItem.UserControlPath.Length > 0)
													CurrentThumbnail.rootPath = pageItem.UserControlPath;

												CurrentThumbnail.pageDesc = "Tab page loaded into tab pane " + pageItem.TabPaneName;
												// An empty tab title falls back to the tab page
												// name.
												if (pageItem.TabPageTitle != null && pageItem.TabPageTitle.Length > 0)
													CurrentThumbnail.pageTitle = pageItem.TabPageTitle;
												else
													CurrentThumbnail.pageTitle = pageItem.TabPageName;

												CurrentThumbnail.pageName = pageItem.UserControlName;
												break;
											}
										}
									}
								}

								//
								//	Render the selected file into the editor pane as a thumbnail
								//
								GroupBox editorPane = this.FindControl<GroupBox>("EditorPane");
								NavBarHolder navBar = this.FindControl<NavBarHolder>("NavBarProxy");
								PageManager manager = new PageManager(swapCommand.Page, true);

								// The file path is the stored root path plus the page name, mapped
								// to disk. Assert throws on failure, which lands in the catch and
								// returns 44027.
								manager.LoadAS_X(editorPane, navBar, swapCommand.Page.Server.MapPath(CurrentThumbnail.rootPath + CurrentThumbnail.pageName)).Assert();

								retVal += this.RenderThumbnailTitle(item);
								// The script switches the editor pane into thumbnail mode once the
								// file has been rendered into it.
								retVal += Page.AddCommand(new CmdRenderScript("cview.initializeEditorAsThumbnail();"));
							}
						}
					}
					else 
					{
						retVal = this.SwapView("uccThumbNail", this.PagePath + "/ThumbNailPage.ascx");
					}
				} 
				else 
				{
					retVal = this.SwapView("uccThumbNail", this.PagePath + "/ThumbNailPage.ascx");
				}
			} catch (Exception e) {
				retVal = new Result(44027, ResultSeverity.Error, "Unexpected error while attempting to load thumbnail", e);
			}

			return retVal;
		}

		/// <summary>
		/// Shows the control container of the thumbnail view
		/// </summary>
		/// <param name="pageItem">page item shown in the thumbnail</param>
		/// <returns>success if rendered, failed otherwise</returns>
		private Result RenderThumbnailTitle(BusObjPageItem pageItem)
		{
			Result retVal = Result.Success;

			// The script shows every element whose id ends with "_controlContainer" in the current
			// view document. The page item argument is not used.
			retVal += Page.AddCommand(new CmdRenderScript("instance.$(\"div[id$='_controlContainer']\", GetCurrentView().document).show()"));

			return retVal;
		}

		/// <summary>
		/// Thumbnail menu is called when thumbnail is clicked to open the thumbnail/with the selected page
		/// </summary>
		/// <returns>Success if page clicked and applet launched, failed otherwise</returns>
		public Result ThumbNailMenu()
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			ContentNodeType nodeType;

			retVal = this.GetActionNodeType(out nodeType);
			if (retVal.IsSuccess)
			{
				string moniker;
				string hPage;
				string path;
				BusObjPageItem item;

				retVal = this.GetPageNodeInfo(out path, out moniker, out item);
				if (nodeType == ContentNodeType.LinkControl)
				{
					AgencyPageExtension extItem;

					// The host applet moniker comes from segment 1 and the page from segment 2.
					retVal = this.GetAgencyPageExtension(out moniker, out hPage, out extItem);
					if (retVal.IsSuccess)
					{
						retVal = ThumbNailClicked(ContentLayout.GetPageExtFileName(extItem),
							extItem.AppletName + " Extension Control",
							"Custom page extension tied to Civic Works object model",
							extItem.AppletMoniker,
							treeState.ActionNodeId);
					}
				}
				else if (retVal.IsSuccess && item != null)
				{
					if (nodeType == ContentNodeType.Page)
					{
						retVal = ThumbNailClicked(item.PageName,
							item.PageTitle,
							item.PageDescription,
							moniker,
							treeState.ActionNodeId);
					}
					else 
					{
						string containerName;
						string itemName;

						retVal = this.GetUserControlContainerInfo(out containerName, out itemName);
						bool foundMatch = false;

						if (retVal.IsSuccess)
						{
							if (nodeType == ContentNodeType.UccItem) 
							{
								foreach (UserContainerPageItem pageItem in item.UserContainerItems)
								{
									if (pageItem.UccName.ToUpper() == containerName.ToUpper() && pageItem.UserControlName.ToUpper() == itemName.ToUpper())
									{
										foundMatch = true;
										retVal = ThumbNailClicked(pageItem.UserControlName,
											pageItem.UserControlName.Substring(0, pageItem.UserControlName.Length - 5),
											"User control item swapped into the Civic Works page",
											moniker,
											treeState.ActionNodeId);
									}
								}
							} 
							else 
							{
								foreach (TabContainerPageItem pageItem in item.TabContainers)
								{
									if (pageItem.TabPaneName.ToUpper() == containerName.ToUpper() && pageItem.TabPageName.ToUpper() == itemName.ToUpper())
									{
										foundMatch = true;
										retVal = ThumbNailClicked(pageItem.UserControlName,
											pageItem.TabPageName,
											"Tab page loaded into tab pane " + containerName,
											moniker,
											treeState.ActionNodeId);
									}
								}
							}

							// Error 0 is returned only when the lookup succeeded but nothing
							// matched. A match whose editor call fails returns the failure from
							// that call.
							if (retVal.IsSuccess && !foundMatch)
								retVal = new Welririx.Core.Result(0, ResultSeverity.Error, "Unable to locate the sub document item for container " + containerName + " and item " + itemName);
						}
					}
				}
				else
				{
					retVal += UI.Web.VisualApplet.OpenMessageBox("Invalid action node", "Unable to find the action node for content editing", this.Page);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Loads periphery and to open the page editor applet within internet explorer.
		/// </summary>
		/// <param name="page">page within applet dll to load</param>
		/// <param name="pageTitle">page title to show</param>
		/// <param name="pageDescription">page description to use</param>
		/// <param name="moniker">applet moniker of the page/form/grouping we are editing</param>
		/// <param name="thumbNode">identifier for the node to re-hydrate</param>
		/// <returns>success if called, failed otherwise</returns>
		private Result ThumbNailClicked(string page, string pageTitle, string pageDescription, string moniker, string thumbNode) {
			Result retVal = Result.Success;

			try {

				//
				//	1. Compute Page Title and Page Path
				//
				string pageTitleSend = page;
				// An empty title falls back to the page name, and a null description becomes "".
				if (pageTitle != null && pageTitle.Length > 0)
					pageTitleSend = pageTitle;

				if (pageDescription == null)
					pageDescription = "";

				string rootPath = null;
				string appletMoniker = null;
				BusObjPageItem item = null;

				retVal = this.GetPageNodeInfo(thumbNode, out rootPath, out appletMoniker, out item);
				if (retVal.IsSuccess) 
				{
					ContentNodeType nodeType;

					retVal = GetActionNodeType(thumbNode, out nodeType);
					if (retVal.IsSuccess)
					{

						//
						//	Pump identifier of thumbnail node in case we need to reload the form upon closing
						//	the editors
						//
						this.SaveStateValue(m_LastThumbNail, thumbNode);

						//
						//	Call in child applet to open editor
						//
						if (nodeType == ContentNodeType.LinkControl)
						{
							// The argument order depends on the node type. Link controls and pages
							// call PageEditorApplet with different argument lists, and the
							// container-item branch below adds the container name and the owning
							// page name.
							retVal = this.CallChildApplet("Welririx.Content.Editor.PageEditorApplet", 
								new EventDelegate(PageEditorClosed),
								true,
								false,
								appletMoniker,
								item.PageName,
								moniker,
								pageTitleSend,
								pageDescription);
						}
						else if (nodeType == ContentNodeType.Page)
						{
							retVal = this.CallChildApplet("Welririx.Content.Editor.PageEditorApplet",
								new EventDelegate(PageEditorClosed),
								page,
								pageTitleSend,
								pageDescription,
								moniker);
						}
						else 
						{
							string containerName;
							string itemName;

							retVal = this.GetUserControlContainerInfo(thumbNode, out containerName, out itemName);
							if (retVal.IsSuccess)
							{
								retVal = this.CallChildApplet("Welririx.Content.Editor.PageEditorApplet",
									new EventDelegate(PageEditorClosed),
									containerName,
									page,
									item.PageName,
									pageTitleSend,
									pageDescription,
									moniker);
							}
						}
					}
				}
			} catch (Exception e) {
				retVal = new Result(44029, ResultSeverity.Error, "Unexpected error while attempting to open page editor for selected page", e);
			}

			return retVal;
		}

		/// <summary>
		/// Opens the content manager thumb nail view and the thumbnail information currently
		/// stored within the session.
		/// </summary>
		/// <returns>Success if thumbnail navigated to, failed otherwise</returns>
		public Result ThumbNailClicked()
		{
			Result retVal = Result.Success;
			string selectNode = this.GetStateValue(m_LastThumbNail) as string;

			// A null entry means no thumbnail was ever selected in this session. An empty page
			// name means the stored selection could not be previewed, and in that case the method
			// does nothing and returns Success.
			if (selectNode == null)
				retVal = new Result(0, ResultSeverity.Error, "Unable to find the session identifier for the thumbnail node");
			else if (CurrentThumbnail.pageName.Length > 0) {
				retVal = ThumbNailClicked(CurrentThumbnail.pageName,
					CurrentThumbnail.pageTitle,
					CurrentThumbnail.pageDesc,
					CurrentThumbnail.moniker,
					selectNode);
			}

			return retVal;
		}

		/// <summary>
		/// Callback function when the page editor closes.  Re-loads the thumbnail navigated to default view.
		/// When an exception occurs, returns a non-successful result value.
		/// </summary>
		/// <param name="vals">parameters returned from the closing function.  The first closes are the return results from the file loader</param>
		/// <returns>Success when the thumbnail view is reloaded, failed on error</returns>
		public Result PageEditorClosed(params object[] vals) 
		{
			Result retVal = Result.Success;

			// vals[1] carries the applet moniker of the edited page. Fewer than two values, or a
			// null moniker, returns Success without refreshing anything.
			if (vals.Length > 1 && vals[1] != null) 
			{
				string navigateAction = null;
				string appletMoniker = vals[1].ToString();

				VisualApplet vApplet;

				retVal = VisualApplet.GetAppletInstance(out vApplet, new VisualContext(null, this.Page, null, null, appletMoniker, null), false);
				if (retVal.IsSuccess && vApplet != null)
				{
					if (vApplet is EnhContainedVisualApplet)
					{
						// For contained applets, vals[4] is the host applet moniker and vals[5] the
						// page, so at least six values are required before the link control id is
						// built.
						if (vals.Length > 5 && vals[4] != null && vals[5] != null)
						{
							string hApplet = vals[4].ToString();
							string hPage = vals[5].ToString();

							navigateAction = ContentLayout.CreateLinkControlId(hApplet, hPage, appletMoniker);
						}
					}
					else
					{
						// A true boolean in vals[3] marks a tab page or user control editor rather
						// than a page editor. vals[0] is then the control name, vals[5] the page
						// name and vals[6] the container name.
						if (vals.Length >= 4 && vals[3] is bool && (bool)vals[3] == true) {
							//
							//	Tab Page Editor/User Control Editor
							//
						
							if (vals[5] != null && vals[6] != null) 
							{
								string controlName = vals[0].ToString();
								TabContainerPageItem item;

								string pageName = vals[5].ToString();
								string containerName = vals[6].ToString();

								// navigateAction starts as the page node id. If neither a tab item
								// nor a user control item matches, the refresh falls back to that
								// page node.
								navigateAction = ContentLayout.CreatePageNodeId(appletMoniker, pageName);
								// The container is first tried as a tab pane, matching by user
								// control name because checkTabPage is false. Only when no tab
								// item matches is it tried as a user control container.
								retVal = this.GetTabContainerItem(navigateAction, false, containerName, controlName, out item);
								if (retVal.IsSuccess) {

									if (item != null) {

										//
										//	Called for tab pane..
										//
										navigateAction = ContentLayout.CreateTabItemId(appletMoniker, pageName, item.TabPaneName, item.TabPageName);

									} else {
										UserContainerPageItem uccItem;

										retVal = this.GetUserContainerItem(navigateAction, containerName, controlName, out uccItem);
										if (retVal.IsSuccess && uccItem != null) {
											navigateAction = ContentLayout.CreateUccItemId(appletMoniker, pageName, uccItem.UccName, uccItem.UserControlName);
										}
									}
								}
							}
						} 
						else 
						{
							//
							//	Page Editor....
							//
							navigateAction = ContentLayout.CreatePageNodeId(appletMoniker, vals[0].ToString());
						}
					}
	
					// The refresh runs only when a node id was produced. When no node id could be
					// built, the tree is left as it was and the method reports the lookup result.
					if (navigateAction != null && retVal.IsSuccess) 
					{
						retVal = this.RefreshActionNode(navigateAction, true);
					}
				}
			}

			return retVal;
		}
		#endregion



		#region Misc Helpers

		/// <summary>
		/// Returns the page node for the current tree selection state.
		/// A page node contains infromation such as page title, description, root path and
		/// form moniker.
		/// </summary>
		/// <param name="rootPath">the root path of the form being viewed</param>
		/// <param name="moniker">the applet moniker of the form being viewed</param>
		/// <param name="item">the page item information corresponding to that form</param>
		/// <returns>Returns success if information found, failed otherwise</returns> 
		private Result GetPageNodeInfo(out string rootPath, out string moniker, out BusObjPageItem item) {

			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			string node = treeState.ActionNodeId;

			return this.GetPageNodeInfo(node, out rootPath, out moniker, out item);
		}

		/// <summary>
		/// Returns the page node col for the current tree selection state.
		/// A page node contains information such as page title, description, root path and
		/// form moniker.
		/// </summary>
		/// <param name="actionNode">the action node to get information for</param>
		/// <param name="rootPath">the root path of the form being viewed</param>
		/// <param name="moniker">the applet moniker of the form being viewed</param>
		/// <param name="item">the page item information corresponding to that form</param>
		/// <returns>Returns success if information found, failed otherwise</returns>
		private Result GetPageNodeInfo(string actionNode, out string rootPath, out string moniker, out BusObjPageItem item) {
			Result retVal = Result.NoDataFound;
			rootPath = null;
			moniker = null;
			item = null;

			StringCollection coll = ContentLayout.GetNodeInformation(actionNode);

			//
			//	Find Page Item
			//
			moniker = coll[1];
			// Segment 1 is taken as the applet moniker and segment 2 as the page name. The node id
			// therefore needs at least three segments; a shorter id makes the indexer throw
			// instead of returning NoDataFound.
			retVal = GetPageItemAndPath(moniker, coll[2], out rootPath, out item);

			return retVal;
		}

		/// <summary>
		/// This method returns the page item for the specified welririx applet and page
		/// </summary>
		/// <param name="welririxApplet">moniker to search for</param>
		/// <param name="welririxPage">page to search for</param>
		/// <param name="item">out parameter for page item information</param>
		/// <returns>returns success if found, no data found otherwise</returns>
		private Result GetPageItemAndPath(string welririxApplet, string welririxPage, out string rootPath, out BusObjPageItem item) {
			Result retVal = Result.Success;
			rootPath = null;
			item = null;
			
			BusObjPageCollection coll = null;
			retVal = PageFinder.ReturnPagesForMoniker(this.VContext.Page, welririxApplet, out rootPath, out coll);
			if (retVal.IsSuccess && coll != null) {
				foreach (BusObjPageItem cur in coll) {
					// Page names are compared case-sensitively and the first match wins. If the
					// moniker has no page with this name, item stays null while the result from
					// ReturnPagesForMoniker is returned unchanged, so callers check item for null
					// as well as the result.
					if (cur.PageName == welririxPage) {
						item = cur;
						retVal = Result.Success;
						break;
					}
				}
			}

			// A page's own RootPath replaces the collection-level root path only when it is
			// non-empty. Otherwise the path returned by PageFinder is kept.
			if (retVal.IsSuccess && item != null && item.RootPath != null && item.RootPath.Length > 0)
				rootPath = item.RootPath;

			return retVal;
		}

		/// <summary>
		/// Gets the agency page extension for the selected agency method node
		/// </summary>
		/// <param name="actionNode">tree action node id to find</param>
		/// <param name="hApplet">welririx applet moniker</param>
		/// <param name="hPage">welririx hPage</param>
		/// <param name="pageExt">agency page extension item</param>
		/// <returns>returns success if found, no data found otherwise</returns>
		private Result GetAgencyPageExtension(string actionNode, out string hApplet, out string hPage, out AgencyPageExtension pageExt)
		{
			AgencyPageExtensionColl list = null;

			Result retVal = Result.NoDataFound;
			pageExt = null;
			hApplet = null;
			hPage	= null;

			StringCollection coll = ContentLayout.GetNodeInformation(actionNode);
			// Only page-link and extension-control nodes carry an extension moniker in segment 3.
			// Any other node kind gets error 44070 without any lookup.
			if (coll.Count > 0 && (coll[0].ToUpper() == ContentLayout.PageLinkDelimeter || coll[0].ToUpper() == ContentLayout.ExtensionControlDelimeter))
			{
				hApplet = coll[1];
				hPage   = coll[2];
				string extMoniker = coll[3];

				// The extension moniker is split at its last dot. The part before the dot must
				// equal the extension's AppletNamespace and the component name must equal its
				// AppletName, both compared without regard to case. For example, "A.B.C" gives the
				// namespace "A.B". A moniker with no dot makes LastIndexOf return -1, and
				// Substring then throws.
				string appletNamespace = extMoniker.Substring(0, extMoniker.LastIndexOf("."));
				string appletName = Welririx.Core.Business.Moniker.GetCompName(extMoniker);

				// Extensions are looked up by the family and component of the host applet in
				// segment 1 and the page in segment 2, not by the extension moniker itself.
				retVal = Welririx.Core.ServerApplication.GetPageExtensionCollection(
					Welririx.Core.Business.Moniker.GetFamilyName(hApplet),
					Welririx.Core.Business.Moniker.GetCompName(hApplet), 
					hPage, ref list);

				if (retVal.IsSuccess)
				{
					if (list != null && list.List.Count > 0)
					{
						foreach (AgencyPageExtension pageItem in list)
						{
							if (pageItem.AppletName.ToUpper() == appletName.ToUpper() && appletNamespace.ToUpper() == pageItem.AppletNamespace.ToUpper())
							{
								retVal = Result.Success;
								pageExt = pageItem;
								break;
							}
						}

						// A non-empty list with no matching entry and an empty list both produce
						// code 44071; only the message text tells them apart.
						if (pageExt == null)
						{
							retVal = new Result(44071, ResultSeverity.Error, "Selected page link was not found in agency list " + extMoniker);
						}
					}
					else
					{
						retVal = new Result(44071, ResultSeverity.Error, "Unable to locate page links for applet " + hApplet + " in agency config file ");
					}
				}
			}
			else
			{
				retVal = new Result(44070, ResultSeverity.Error, "An agency business object page link was not found for the selected node.");
			}

			return retVal;
		}

		/// <summary>
		/// Returns an agency page extension based on the state objects in session that are associated
		/// with this content manager applet.
		/// </summary>
		/// <param name="hApplet">found welririx applet moniker</param>
		/// <param name="hPage">found welririx page</param>
		/// <param name="pageExt">found page extension</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetAgencyPageExtension(out string hApplet, out string hPage, out AgencyPageExtension pageExt) {

			Result retVal = Result.NoDataFound;
			pageExt = null;
			hApplet = null;
			hPage	= null;

			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			string node = treeState.ActionNodeId;

			retVal = this.GetAgencyPageExtension(node, out hApplet, out hPage, out pageExt);

			return retVal;
		}

		/// <summary>
		/// Returns all applets executed when the selected object's link control
		/// is used.
		/// </summary>
		/// <returns>returns the strings representing all applets that execute when this object is called</returns>
		private string[] GetAppletsSharingPage() 
		{
			string[] retVal = null;
			string rootPath, moniker;
			BusObjPageItem item;

			if (GetPageNodeInfo(out rootPath, out moniker, out item).IsSuccess)
				retVal = item.SharedBy;

			return retVal;
		}
		#endregion
		#region Action Node Operations

		/// <summary>
		/// This function re-loads a specified node with the thumbnail
		/// information as well
		/// </summary>
		/// <param name="actionNode">action node to refresh</param>
		/// <param name="loadThumbnail">indicator indicating if this node should be loaded</param>
		/// <returns>success if node changed, failed otherwise</returns>
		private Result RefreshActionNode(string actionNode, bool loadThumbnail) {
			Result retVal = Result.Success;
			ContentNodeType nodeType;

			//
			//	Get node type.  Control/Contained Controls need not follow normal 
			//	action node navigation.   Process acceptable forms differently.
			//
			retVal = this.GetActionNodeType(actionNode, out nodeType);


			string navImage = null;
			if (retVal.IsSuccess) 
			{
				string rootPath;
				string appletMoniker;
				BusObjPageItem item;

				bool hasTempFile = false;
				bool hasOrigFile = false;

				MenuCommandCollection menu = new MenuCommandCollection();

				// The node is reset only after its page info resolves to a page item. The reset
				// clears the existing children and menu so they can be rebuilt below.
				retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
				if (retVal.IsSuccess && item != null)
					retVal = Page.AddCommand(new CmdResetNode(m_TreeName, actionNode));

				if (retVal.IsSuccess && item != null) {
					if (nodeType == ContentNodeType.Page) 
					{
						//
						//	Page Node
						//
						string pageTitle = item.PageName;
						if (item.PageTitle != null && item.PageTitle.Length > 0)
							pageTitle = item.PageTitle;

						menu.Add(new MenuCommand(string.Format("Edit {0} page", pageTitle), "ThumbNailMenu"));
						// The icon follows the file state: "pagetemp" when a temporary file
						// exists, taking precedence, then "pagesaved" when an original copy
						// exists, otherwise "page".
						hasTempFile = ContentLayout.HasTempFile(item, rootPath);
						hasOrigFile = ContentLayout.HasOriginalFile(item, rootPath);

						if (!hasTempFile) 
						{
							if (hasOrigFile)
								navImage = "pagesaved";
							else
								navImage = "page";
						}
							
						else
							navImage = "pagetemp";
					}
					else if (nodeType == ContentNodeType.UccItem)
					{
						//
						//	User Control Container Item
						//
						UserContainerPageItem pageItem;
						retVal = this.GetUserContainerItem(actionNode, out pageItem);
						if (retVal.IsSuccess) 
						{
							string name = pageItem.UccName;
							// A null container name shows only the control name. Otherwise the
							// label reads "container - control".
							if (name == null) 
							{
								name = pageItem.UserControlName;
							} 
							else 
							{
								name = name + " - " + pageItem.UserControlName;
							}

							menu.Add(new MenuCommand(string.Format("Edit {0} user control item", name), "ThumbNailMenu"));
						
							string path = (pageItem.UserControlPath == null || pageItem.UserControlPath.Length == 0)
								? rootPath : pageItem.UserControlPath;

							rootPath = path + pageItem.UserControlName;

							// Existence checks take physical paths, so the virtual path is mapped
							// through the current HTTP context.
							hasTempFile = ContentLayout.HasTempFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));
							hasOrigFile = ContentLayout.HasOriginalFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));

							if (!hasTempFile) {
								if (hasOrigFile)
									navImage = "pagesaved";
								else
									navImage = "page";
							} else {
								navImage = "pagetemp";
							}
						}
					}
					else if (nodeType == ContentNodeType.TabItem)
					{
						//
						//	Tab Container Item
						//
						TabContainerPageItem pageItem;
						retVal = this.GetTabContainerItem(actionNode, out pageItem);
						if (retVal.IsSuccess) {
							string name = pageItem.TabPageTitle;
							if (name == null)
								name = pageItem.TabPageName;

							if (name == null)
								name = pageItem.UserControlName;

							menu.Add(new MenuCommand(string.Format("Edit {0} tab pane item", name), "ThumbNailMenu"));
						
							string path = (pageItem.UserControlPath == null || pageItem.UserControlPath.Length == 0)
								? rootPath : pageItem.UserControlPath;

							rootPath = path + pageItem.UserControlName;

							hasTempFile = ContentLayout.HasTempFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));
							hasOrigFile = ContentLayout.HasOriginalFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));

							if (!hasTempFile) {
								if (hasOrigFile)
									navImage = "pagesaved";
								else
									navImage = "page";
							} else {
								navImage = "pagetemp";
							}
						}
					}
					else if (nodeType == ContentNodeType.LinkControl)
					{
						//
						//	Link Control
						//
						string hApplet;
						string hPage;
						AgencyPageExtension extItem;						

						retVal = this.GetAgencyPageExtension(actionNode, out hApplet, out hPage, out extItem);
						if (retVal.IsSuccess)
						{
							menu.Add(new MenuCommand(string.Format("Edit {0} ", extItem.AppletName + "Control"), "ThumbNailMenu"));
							menu.Add(new MenuCommand(string.Format("Delete {0} ", extItem.AppletName + "Control"), "DeleteControlCollection"));
						}

						// These lines run even when the extension lookup failed, in which case
						// extItem is null.
						string fileName = ContentLayout.GetPageExtFileName(extItem);
						rootPath = Welririx.Core.AgencyUtils.AgencyConfig.RelativeSourceFilePath + fileName;
						hasTempFile = ContentLayout.HasTempFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));
						hasOrigFile = ContentLayout.HasOriginalFile(System.Web.HttpContext.Current.Server.MapPath(rootPath));

						if (!hasTempFile)
						{
							if (hasOrigFile)
								navImage = "pagesaved";
							else
								navImage = "page";
						}
						else
						{
							navImage = "pagetemp";
						}
					}
					
					
					//
					//	Add commands to the tree allowing the menu to be replaced
					//	and return from menu hierarchy
					//
					if (retVal.IsSuccess) 
					{
						// Commit and Discard are offered only while a temporary file exists, and
						// Rollback only while an original copy exists.
						if (hasTempFile) 
						{
							menu.Add(new MenuCommand("Commit temporary changes", "CommitTempChanges"));
							menu.Add(new MenuCommand("Discard temporary changes", "DiscardTempChanges"));
						}

						if (hasOrigFile) {
							menu.Add(new MenuCommand("Rollback to original version", "RollbackToOriginal"));
						}

						Page.AddCommand(new CmdSetTreeNodeIcon(m_TreeName, actionNode, navImage));
						Page.AddCommand(new CmdAddTreeContextMenuCommands(m_TreeName, actionNode, true, menu));

						//
						//	Find all page children for the applet
						//
						if (nodeType == ContentNodeType.Page) {
							// Only page nodes have children to load; every other node is marked as
							// having no more children.
							retVal = ContentLayout.AddChildNodesToPage(m_TreeName, item, actionNode, this.VContext.Page, appletMoniker, rootPath, false);
						} else {
							Page.AddCommand(new CmdNoMoreTreeNodes(m_TreeName, actionNode));
						}

					}
				}
			}

			if (retVal.IsSuccess) {
				if (loadThumbnail) {
					// The result of showing the thumbnail is ignored, so a failed preview does not
					// fail the refresh.
					this.ShowPageThumbnail(actionNode);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reloads a thumbnail page tab item group.  Removes all children from the tree and reloads the children.
		/// </summary>
		/// <param name="actionNode">tree group node</param>
		/// <returns>success if reloaded, failed otherwise</returns>
		private Result ReloadTabGrouping(string actionNode) 
		{
			Result retVal = Result.Success;

			// The grouping node is deleted and then rebuilt under the page node it belongs to.
			retVal = Page.AddCommand(new CmdTreeDeleteNode(m_TreeName, actionNode));
			if (retVal.IsSuccess)
			{
				string oldRootPath = null;
				string appletMoniker  = null;
				BusObjPageItem item = null;

				retVal = this.GetPageNodeInfo(actionNode, out oldRootPath, out appletMoniker, out item);
				if (retVal.IsSuccess && item != null) {
					retVal = ContentLayout.AddTabPaneGrouping(m_TreeName, item, ContentLayout.CreatePageNodeId(appletMoniker, item.PageName), this.VContext.Page, appletMoniker, oldRootPath, true);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reloads a thumbnail page ucc item grouping.  Removes all children from the tree and reloads the children.
		/// </summary>
		/// <param name="actionNode">tree group node</param>
		/// <returns>success if reloaded, failed otherwise</returns>
		private Result ReloadUccGrouping(string actionNode) 
		{
			Result retVal = Result.Success;

			retVal = Page.AddCommand(new CmdTreeDeleteNode(m_TreeName, actionNode));
			if (retVal.IsSuccess)
			{
				string oldRootPath = null;
				string appletMoniker  = null;
				BusObjPageItem item = null;

				retVal = this.GetPageNodeInfo(actionNode, out oldRootPath, out appletMoniker, out item);
				if (retVal.IsSuccess && item != null) {
					retVal = ContentLayout.AddUccItemGrouping(m_TreeName, item, ContentLayout.CreatePageNodeId(appletMoniker, item.PageName), this.VContext.Page, appletMoniker, oldRootPath, true);
				}
			}

			return retVal;
		}

		/// <summary>
		/// This function returns the path associated with the selected action node.
		/// </summary>
		/// <param name="actionNode">tree node to search</param>
		/// <param name="path">returned tree node path</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetActionNodePath(string actionNode, out string path) {
			Result retVal = Result.Success;
			path = null;

			ContentNodeType nodeType;
			retVal = this.GetActionNodeType(actionNode, out nodeType);

			//
			//	Get page node info and root path
			//
			string pageRootPath = null;
			string appletMoniker = null;
			BusObjPageItem item = null;

			if (retVal.IsSuccess) 
			{
				retVal = this.GetPageNodeInfo(actionNode, out pageRootPath, out appletMoniker, out item);
			}

			if (retVal.IsSuccess && item != null) 
			{
				if (nodeType == ContentNodeType.Page) 
				{
					// For a page node, the path is built from the page's RootPath when it is
					// non-empty and otherwise from the resolved root path.
					path = pageRootPath + item.PageName;
					if (item.RootPath != null && item.RootPath.Length > 0) 
					{
						path = item.RootPath + item.PageName;
					}
				} 
				else if (nodeType == ContentNodeType.LinkControl)
				{
					string hApplet;
					string hItem;
					AgencyPageExtension extItem;

					retVal = GetAgencyPageExtension(actionNode, out hApplet, out hItem, out extItem);
					if (retVal.IsSuccess)
					{
						path = Welririx.Core.AgencyUtils.AgencyConfig.RelativeSourceFilePath + ContentLayout.GetPageExtFileName(extItem);
					}
				}
				else if (nodeType == ContentNodeType.UccItem) 
				{
					UserContainerPageItem pageItem;
					retVal = this.GetUserContainerItem(actionNode, out pageItem);
					if (retVal.IsSuccess) {
						path = pageRootPath + pageItem.UserControlName;
						if (pageItem.UserControlPath != null && pageItem.UserControlPath.Length > 0) {
							path = pageItem.UserControlPath + pageItem.UserControlName;
						}
					}
				} 
				else if (nodeType == ContentNodeType.TabItem) 
				{
					TabContainerPageItem pageItem;
					retVal = this.GetTabContainerItem(actionNode, out pageItem);
					if (retVal.IsSuccess) {
						path = pageRootPath + pageItem.UserControlName;
						if (pageItem.UserControlPath != null && pageItem.UserControlPath.Length > 0) {
							path = pageItem.UserControlPath + pageItem.UserControlName;
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Returns page tab container item information from action node id.
		/// </summary>
		/// <param name="actionNode">action node to evaluate</param>
		/// <param name="item">the tab container page item</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetTabContainerItem(string actionNode, out TabContainerPageItem item) 
		{
			Result retVal = Result.Success;
			item = null;

			//
			//	Retrieve item info
			//
			string containerName;
			string tabItem;

			retVal = this.GetUserControlContainerInfo(actionNode, out containerName, out tabItem);
			if (retVal.IsSuccess) 
			{
				retVal = GetTabContainerItem(actionNode, true, containerName, tabItem, out item);
			}

			return retVal;
		}

		/// <summary>
		/// Loads the tab item corresponding to the specified item node.
		/// </summary>
		/// <param name="actionNode">node to return</param>
		/// <param name="checkTabPage">indicator indicating if search should check page tab or user control item</param>
		/// <param name="containerName">container name to search</param>
		/// <param name="contName">container item (page tab or user control)</param>
		/// <param name="tabItem">returned tab item</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetTabContainerItem(string actionNode, bool checkTabPage, string containerName, string contName, out TabContainerPageItem tabItem) 
		{
			Result retVal = Result.Success;
			tabItem = null;

			//
			//	Get Applet and page Moniker
			//
			string rootPath;
			string appletMoniker;
			BusObjPageItem item;

			retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
			if (retVal.IsSuccess && item != null) 
			{
				foreach (TabContainerPageItem pageItem in item.TabContainers)
				{
					// A null TabPaneName is skipped before the names are compared, so a null pane
					// name cannot cause a mismatch or a throw. containerName and contName must not
					// be null, because ToUpper is called on them.
					if (pageItem.TabPaneName != null && pageItem.TabPaneName.ToUpper() == containerName.ToUpper())
					{
						if (checkTabPage) 
						{
							if (pageItem.TabPageName != null && pageItem.TabPageName.ToUpper() == contName.ToUpper())
							{
								tabItem = pageItem;
								break;
							}
						}
						else 
						{
							if (pageItem.UserControlName != null && pageItem.UserControlName.ToUpper() == contName.ToUpper())
							{
								tabItem = pageItem;
								break;
							}
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Gets the user control container selected value for the specified action node.
		/// </summary>
		/// <param name="actionNode">action node</param>
		/// <param name="uccItem">ucc item found in collection</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetUserContainerItem(string actionNode, out UserContainerPageItem uccItem) 
		{
			Result retVal = Result.Success;
			uccItem = null;

			string containerName;
			string uccName;

			retVal = this.GetUserControlContainerInfo(actionNode, out containerName, out uccName);
			if (retVal.IsSuccess) {
				retVal = this.GetUserContainerItem(actionNode, containerName, uccName, out uccItem);
			}

			return retVal;
		}

		/// <summary>
		/// Gets the user control container selected value for the specified action nodee.
		/// </summary>
		/// <param name="containerName">container name to find</param>
		/// <param name="contName">name of uc to find</param>
		/// <param name="uccItem">ucc item found in collection</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetUserContainerItem(string actionNode, string containerName, string contName, out UserContainerPageItem uccItem) {
			Result retVal = Result.Success;
			uccItem = null;

			string rootPath;
			string appletMoniker;
			BusObjPageItem item;

			retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
			if (retVal.IsSuccess && item != null) {
				foreach (UserContainerPageItem pageItem in item.UserContainerItems)
				{
					// Null names are skipped, matching is not case-sensitive, and the first hit
					// wins. No match leaves uccItem null with a Success result.
					if (pageItem.UserControlName != null && pageItem.UserControlName.ToUpper() == contName.ToUpper() &&
						pageItem.UccName != null && pageItem.UccName.ToUpper() == containerName.ToUpper())
					{
						uccItem = pageItem;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Gets the container information for a user control container
		/// </summary>
		/// <param name="container">returned container name</param>
		/// <param name="name">returned container element</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetUserControlContainerInfo(out string container, out string name) {

			Result retVal = Result.Success;
			container = null;
			name  = null;
			
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			if (treeState != null && treeState.ActionNodeId != null) 
			{
				retVal = this.GetUserControlContainerInfo(treeState.ActionNodeId, out container, out name);
			}
			else
			{
				//
				//	No Update Occured
				//
				retVal = Result.NoDataFound;
			}

			return retVal;
		}

		/// <summary>
		/// Returns the container information for the specified action node
		/// </summary>
		/// <param name="actionNode">action node to return</param>
		/// <param name="container">container moniker</param>
		/// <param name="name">name of user control</param>
		/// <returns>success if found, failed otherwise</returns>
		private Result GetUserControlContainerInfo(string actionNode, out string container, out string name) {

			Result retVal = Result.Success;
			container = null;
			name  = null;

			StringCollection coll = ContentLayout.GetNodeInformation(actionNode);
			// Five or more segments are needed because index 3 holds the container name and index
			// 4 the item name. A node id with four or fewer segments reaches the else branch,
			// which leaves both outputs null.
			if (coll.Count >= 5) {
				container = coll[3];
				name = coll[4];
			} else {
				//
				//	No Update Occured
				//
				retVal = Result.Success;
			}

			return retVal;
		}

		/// <summary>
		/// Returns the type of content node for the selected tree item
		/// </summary>
		/// <param name="nodeType">returned node type</param>
		/// <returns>returns success if found, failed otherwise</returns>
		private Result GetActionNodeType(out ContentNodeType nodeType) {
			Result retVal = Result.Success;
			nodeType = ContentNodeType.Applet;

			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			if (treeState == null)
				retVal = new Result(44028, ResultSeverity.Error, "Tree state could not be located when attempting to find the action node.");
			else
				retVal = this.GetActionNodeType(treeState.ActionNodeId, out nodeType);

			return retVal;
		}

		/// <summary>
		/// Returns the type of content node for the selected tree item
		/// </summary>
		/// <param name="actionNode">action node to evaluate</param>
		/// <param name="nodeType">returned node type</param>
		/// <returns>returns success if found, failed otherwise</returns>
		private Result GetActionNodeType(string actionNode, out ContentNodeType nodeType) {
			Result retVal = Result.Success;
			nodeType = ContentNodeType.Applet;

			StringCollection coll = ContentLayout.GetNodeInformation(actionNode);
			// An empty segment list or an empty first segment is rejected here. Every later branch
			// reads coll[0], so this guard keeps the ToUpper comparisons from running on a missing
			// or empty kind marker.
			if (coll.Count == 0 || coll[0] == null || coll[0].Length == 0) {
				retVal = new Result(44028, ResultSeverity.Error, "Invalid tree node was found for action id.  Node: " + actionNode);
			}

			if (retVal.IsSuccess) {
				// The first segment is upper-cased before it is compared with each delimiter, so
				// the delimiters are matched as upper-case values. A first segment that matches
				// none of them keeps the default Applet type and still returns Success.
				if (coll[0].ToUpper() == ContentLayout.AppletDelimeter)
					nodeType = ContentNodeType.Applet;
				else if (coll[0].ToUpper() == ContentLayout.FamilyDelimeter)
					nodeType = ContentNodeType.Family;
				else if (coll[0].ToUpper() == ContentLayout.GroupDelimeter)
					nodeType = ContentNodeType.Grouping;
				else if (coll[0].ToUpper() == ContentLayout.PageLinkDelimeter)
					nodeType = ContentNodeType.Link;
				else if (coll[0].ToUpper() == ContentLayout.PageLinkGroupDelimeter)
					nodeType = ContentNodeType.LinkGroup;
				else if (coll[0].ToUpper() == ContentLayout.ExtensionControlDelimeter)
					nodeType = ContentNodeType.LinkControl;
				else if (coll[0].ToUpper() == ContentLayout.PageDelimeter)
					nodeType = ContentNodeType.Page;
				else if (coll[0].ToUpper() == ContentLayout.SubFamilyDelimeter)
					nodeType = ContentNodeType.SubFamily;
				else if (coll[0].ToUpper() == ContentLayout.TabItemDelimeter)
					nodeType = ContentNodeType.TabItem;
				else if (coll[0].ToUpper() == ContentLayout.TabItemGroupDelimeter)
					nodeType = ContentNodeType.TabItemGroup;
				else if (coll[0].ToUpper() == ContentLayout.UccItemDelimeter)
					nodeType = ContentNodeType.UccItem;
				else if (coll[0].ToUpper() == ContentLayout.UccItemGroupDelimeter)
					nodeType = ContentNodeType.UccItemGroup;				
			}

			return retVal;
		}

		/// <summary>
		/// Changes all ucc item versions for a grouping of ucc items.  This 
		/// action can rollback to original, commit, or discard.
		/// </summary>
		/// <param name="actionNode">tree node selected to change versions</param>
		/// <param name="commit">indiciates if each file should be committed</param>
		/// <param name="discard">indicator indicating if each file should be discarded</param>
		/// <param name="rollback">indicator indicating if each file should be rolled back</param>
		/// <returns>success if all files processed successfully during operation, failed otherwise</returns>
		private Result ChangeAllUccItemVersions(string actionNode, bool commit, bool discard, bool rollback) {
			Result retVal = Result.Success;
			ContentNodeType nodeType;

			//
			//	Get node type.  Control/Contained Controls need not follow normal 
			//	action node navigation.   Process acceptable forms differently.
			//
			retVal = this.GetActionNodeType(actionNode, out nodeType);

			string rootPath  = null;
			string appletMoniker = null;
			BusObjPageItem item = null;

			if (retVal.IsSuccess) 
			{
				if (nodeType == ContentNodeType.UccItemGroup) 
				{
					// Bulk version changes apply only to a UCC item group. For any other node
					// type, error 0 is returned and no files are touched.
					retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
				} 
				else
				{
					retVal = new Result(0, ResultSeverity.Error, "Action node supplied is not a ucc item group.  Node: " + actionNode);
				}
			}

			string fileName;
			bool hasTemp;
			bool hasOrig;

			//
			//	Find all file names of the grouping and apply the
			//	requested version change to each
			//
			if (retVal.IsSuccess) 
			{
				//
				//	Temp has precedence before original when temp found
				//
				foreach (UserContainerPageItem uccItem in item.UserContainerItems)
				{
					// Each file path is the page root path plus the control name, unless the item
					// has its own non-empty UserControlPath.
					fileName = rootPath + uccItem.UserControlName;
					if (uccItem.UserControlPath != null && uccItem.UserControlPath.Length > 0) 
					{
						fileName = uccItem.UserControlPath + uccItem.UserControlName;
					}

					// Both flags are read before any action runs. If more than one action flag is
					// set, each is applied in the order commit, discard, rollback, and each acts
					// on the pre-action state.
					hasTemp = ContentLayout.HasTempFile(System.Web.HttpContext.Current.Server.MapPath(fileName));
					hasOrig = ContentLayout.HasOriginalFile(System.Web.HttpContext.Current.Server.MapPath(fileName));

					if (retVal.IsSuccess) 
					{
						if (commit) 
						{
							if (hasTemp) 
							{
								retVal = PageManager.MergeTemporaryChanges(fileName);
							}
						}
					}

					if (retVal.IsSuccess) 
					{
						if (discard) 
						{
							if (hasTemp) 
							{
								retVal = PageManager.DiscardTemporaryChanges(fileName);
							}
						}
					}

					if (retVal.IsSuccess) 
					{
						if (rollback) 
						{
							if (hasOrig) 
							{
								retVal = PageManager.RollbackToOriginalFile(fileName);
							}
						}
					}

					// Processing stops at the first failure. Files already changed earlier in the
					// loop stay changed.
					if (retVal.HasFailed) 
					{
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Changes all tab item versions for a grouping of ucc items.  This 
		/// action can rollback to original, commit, or discard.
		/// </summary>
		/// <param name="actionNode">tree node selected to change versions</param>
		/// <param name="commit">indiciates if each file should be committed</param>
		/// <param name="discard">indicator indicating if each file should be discarded</param>
		/// <param name="rollback">indicator indicating if each file should be rolled back</param>
		/// <returns>success if all files processed successfully during operation, failed otherwise</returns>
		private Result ChangeAllTabItemVersions(string actionNode, bool commit, bool discard, bool rollback) {
			Result retVal = Result.Success;
			ContentNodeType nodeType;

			//
			//	Get node type.  Control/Contained Controls need not follow normal 
			//	action node navigation.   Process acceptable forms differently.
			//
			retVal = this.GetActionNodeType(actionNode, out nodeType);

			string rootPath  = null;
			string appletMoniker = null;
			BusObjPageItem item = null;

			if (retVal.IsSuccess) 
			{
				if (nodeType == ContentNodeType.TabItemGroup) 
				{
					retVal = this.GetPageNodeInfo(actionNode, out rootPath, out appletMoniker, out item);
				} 
				else
				{
					retVal = new Result(0, ResultSeverity.Error, "Action node supplied is not a tab item group.  Node: " + actionNode);
				}
			}

			string fileName;
			bool hasTemp;
			bool hasOrig;

			//
			//	Find all file names of the grouping and apply the
			//	requested version change to each
			//
			if (retVal.IsSuccess) 
			{
				//
				//	Temp has precedence before original when temp found
				//
				foreach (TabContainerPageItem tabItem in item.TabContainers)
				{
					// The same path rule applies as for UCC items: an item's own non-empty
					// UserControlPath replaces the page root path.
					fileName = rootPath + tabItem.UserControlName;
					if (tabItem.UserControlPath != null && tabItem.UserControlPath.Length > 0) 
					{
						fileName = tabItem.UserControlPath + tabItem.UserControlName;
					}

					hasTemp = ContentLayout.HasTempFile(System.Web.HttpContext.Current.Server.MapPath(fileName));
					hasOrig = ContentLayout.HasOriginalFile(System.Web.HttpContext.Current.Server.MapPath(fileName));

					if (retVal.IsSuccess) 
					{
						if (commit) 
						{
							if (hasTemp) 
							{
								retVal = PageManager.MergeTemporaryChanges(fileName);
							}
						}
					}

					if (retVal.IsSuccess) 
					{
						if (discard) 
						{
							if (hasTemp) 
							{
								retVal = PageManager.DiscardTemporaryChanges(fileName);
							}
						}
					}

					if (retVal.IsSuccess) 
					{
						if (rollback) 
						{
							if (hasOrig) 
							{
								retVal = PageManager.RollbackToOriginalFile(fileName);
							}
						}
					}

					// The loop stops on the first failure, leaving earlier files already
					// processed.
					if (retVal.HasFailed) 
					{
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// This function determines if the target table already exists
		/// </summary>
		/// <param name="table">table reference to use</param>
		/// <param name="productFam">product family name</param>
		/// <param name="tableCommonName">table common name</param>
		/// <returns>success if no data found, warning if it does exist, failed otherwise</returns>
		private Result LoadExistingTable(ITable table, string productFam, string tableCommonName) {
			Result retVal = Result.Success;
			// The table instance is cleared on every call, including the recursive retry, so no
			// key left from a failed lookup carries over.
			table.Clear();
			table.ProductFamily.Name = productFam;
			retVal = table.ProductFamily.LoadByID();

			// The table lookup runs only once the product family loads with data. A missing family
			// returns its NoDataFound result straight to the caller, which reports the component
			// as not found.
			if (retVal.IsSuccess && ! retVal.IsNoDataFound) {
				table.CommonID = tableCommonName;
				retVal = table.LoadByID();

				// If no table has the common name, one trailing "COLLECTION" is stripped and the
				// lookup recurses. For example, "OrderCollection" is retried as "ORDER". The
				// retried name is upper-case, so the retry relies on LoadByID matching without
				// regard to case. Each retry removes one suffix, so the recursion ends.
				if (retVal.IsNoDataFound && tableCommonName.ToUpper().EndsWith("COLLECTION")) {
					tableCommonName = tableCommonName.ToUpper().Substring(0, tableCommonName.ToUpper().LastIndexOf("COLLECTION"));
					retVal = this.LoadExistingTable(table, productFam, tableCommonName);
				}
			}

			return retVal;
		}

		/// <summary>
		/// This function updates the tree node corresponding to a page's root item
		/// </summary>
		/// <param name="actionNode">action node to update</param>
		/// <returns>success if updated, failed otherwise</returns>
		public Result VersionPageUpdate(string actionNode) {
			Result retVal = Result.Success;
			retVal = RefreshActionNode(actionNode, true);

			return retVal;
		}

		/// <summary>
		/// This function obtains the tree view select state action node and deltes the intersection between
		/// the child and page filename
		/// </summary>
		/// <returns>Success if control collection item deleted</returns>
		public Result DeleteControlCollection() 
		{
			Result retVal = Result.Success;

			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			string actionNode = treeState.ActionNodeId;

			StringCollection coll = ContentLayout.GetNodeInformation(actionNode);
			// The last segment of the node id is taken as the control collection file name. The
			// text after its last dot becomes the page name used in the menu labels, and with no
			// dot the whole name is used.
			string fileName = coll[coll.Count - 1];
			string pageName = fileName.Substring(fileName.LastIndexOf(".") + 1);

			retVal = AgencyCompLinkManager.DeleteControlCollection(fileName);
			if (retVal.IsSuccess)
			{
				// The tree node is removed only when the file deletion succeeds. The link node's
				// menu is still rebuilt and the last thumbnail cleared even on failure, so the
				// tree keeps offering "Add control collection" either way.
				this.Page.AddCommand(new CmdTreeDeleteNode(m_TreeName, actionNode));
			}

			//
			//	Add menu commands for link navigation
			//
			string hApplet = coll[1];
			string hPage = coll[2];

			// The parent link node id is rebuilt from segments 1 and 2 and the file name, so its
			// context menu can be replaced once the link no longer has a collection.
			string linkNode = ContentLayout.CreateLinkNodeId(hApplet, hPage, fileName);
			MenuCommandCollection menu = new MenuCommandCollection();

			menu.Add(new MenuCommand(string.Format("Add control collection to page link {0} ", pageName), "AddControlCollection"));
			menu.Add(new MenuCommand(string.Format("Delete page link {0} ", Moniker.GetCompName(pageName)), "DeletePageLink"));
			menu.Add(new MenuCommand("Manage this link's business object", "ManageLinksBusinessObject"));
			menu.Add(new MenuCommand("Set Page Title", "SetBusinessObjectPageTitle"));

			this.Page.AddCommand(new CmdAddTreeContextMenuCommands(m_TreeName, linkNode, true, menu)); 

			//
			//	Clear last thumbnail setting
			//
			this.ClearStateValue(m_LastThumbNail);

			//
			//	Create default thumbnail render
			//
			if (retVal.IsSuccess) {
				// The default thumbnail view is shown only on success, so a failed delete leaves
				// the current preview in place.
				retVal = this.SwapView("uccThumbNail", this.PagePath + "/ThumbNailPage.ascx");
			}

			return retVal;
		}

		/// <summary>
		/// Add control collection callback function passed in event.  This method is called when a link control
		/// is created that contains user controls that can be personalized.  When successful, a send-back command
		/// is added to normal menu items.
		/// </summary>
		/// <param name="vals">children parameters.  Ignored for this method.</param>
		/// <returns>Success if applet called, failed otherwise</returns>
		public Result ControlCollectionAppletClosed(params object[] vals) 
		{
			Result retVal = Result.Success;
			
			string welririxPage;
			string welririxApplet;

			AgencyPageExtension extItem;
			retVal = GetAgencyPageExtension(out welririxApplet, out welririxPage, out extItem);

			// A new tree node is added only when the extension reports HasControl. Otherwise the
			// callback returns Success without touching the tree.
			if (retVal.IsSuccess && extItem.HasControl) {
				TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
				string actionNode = treeState.ActionNodeId;

				// The new link control id is built from the host applet, the page and the
				// extension moniker, the same parts that GetAgencyPageExtension later parses.
				TreeNodeWeb web = new TreeNodeWeb(ContentLayout.CreateLinkControlId(welririxApplet, welririxPage, extItem.AppletMoniker), extItem.AppletName + "Control");
				web.IconUrl = "page";
				web.ContextMenu.Add(new MenuCommand(string.Format("Edit {0} ", extItem.AppletName + "Control"), "ThumbNailMenu"));
				web.ContextMenu.Add(new MenuCommand(string.Format("Delete {0} ", extItem.AppletName + "Control"), "DeleteControlCollection"));
				// Control nodes are leaves, so the tree is told not to offer expansion for them.
				web.MightHaveChildren = false;
				this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdAddTreeNode(m_TreeName, actionNode, web, false));

				//
				//	Add the new link to the node
				//
				MenuCommandCollection menu = new MenuCommandCollection();
				menu.Add(new MenuCommand(string.Format("Delete page link {0} ", extItem.AppletName), "DeletePageLink"));
				menu.Add(new MenuCommand("Manage this link's business object", "ManageLinksBusinessObject"));
				menu.Add(new MenuCommand("Set Page Title", "SetBusinessObjectPageTitle"));

				// The parent link's context menu is replaced without the "Add control collection"
				// entry, because the link now has one.
				this.Page.AddCommand(new CmdAddTreeContextMenuCommands(m_TreeName, actionNode, true, menu));
			}

			return retVal;
		}
		#endregion
		#region Versioning Commands

		/// <summary>
		/// Commits all changes from the ucc item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result CommitAllUccItemChanges() 
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			// The selected node is stored in session before the prompt opens. The prompt callback
			// then reads the node from session instead of the tree selection.
			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "Altered files can only be rolled back to the <b>original</b> document.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(CommitAllTempChangesPrompt);
			// Only the No button is passed in the button array. The Yes reply is still checked by
			// the callbacks, so the YesNo type presumably supplies both buttons.
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			retVal = this.OpenMessageBox(message, type, evt, buttons);

			return retVal;
		}

		/// <summary>
		/// Discards all changes from the ucc item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result DiscardAllUccItemChanges() 
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "All temporary changes will be <b>permanently</b> lost.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(this.DiscardAllTempChangesPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			retVal = this.OpenMessageBox(message, type, evt, buttons);
			return retVal;
		}

		/// <summary>
		/// Rollbacks all changes from the ucc item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result RollbackAllUccItemChanges() 
		{
			Result retVal = Result.Success;
			// Same prompt and callback as a tab item group: the callback acts on the selected group's kind.
			retVal = this.RollbackAllTabPaneChanges();
			return retVal;
		}

		/// <summary>
		/// Commits all changes from the tab item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result CommitAllTabPaneChanges() 
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "Altered files can only be rolled back to the <b>original</b> document.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(CommitAllTempChangesPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			retVal = this.OpenMessageBox(message, type, evt, buttons);

			return retVal;
		}

		/// <summary>
		/// Discards all changes from the tab item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result DiscardAllTabPaneChanges() 
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "All temporary changes will be <b>permanently</b> lost.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(this.DiscardAllTempChangesPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			retVal = this.OpenMessageBox(message, type, evt, buttons);
			return retVal;
		}

		/// <summary>
		/// Rollbacks all changes from the tab item grouping
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result RollbackAllTabPaneChanges() 
		{
			Result retVal = Result.Success;
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;

			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "All previously committed file changes will be <b>permanently</b> lost.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(this.RollbackAllToOriginalPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			retVal = this.OpenMessageBox(message, type, evt, buttons);
			return retVal;
		}

		/// <summary>
		/// Changes all versions temp to save/save
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result CommitTempChanges() 
		{
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "Altered files can only be rolled back to the <b>original</b> document.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(CommitTempChangesPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			return this.OpenMessageBox(message, type, evt, buttons);
		}

		/// <summary>
		/// Changes all version temp to save/none
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result DiscardTempChanges() 
		{
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "All temporary changes will be <b>permanently</b> lost.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(DiscardTempChangesPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			return this.OpenMessageBox(message, type, evt, buttons);       
		}

		/// <summary>
		/// Rolls back change to original for a page item
		/// </summary>
		/// <returns>Success if file versions changed, failed otherwise</returns>
		public Result RollbackToOriginal() 
		{
			TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
			this.SaveStateValue(m_SessionPromptTreeNode, treeState.ActionNodeId);

			string message = "All previously committed file changes will be <b>permanently</b> lost.  Do you still wish to continue?";
			CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.YesNo;
			EventDelegate evt = new EventDelegate(RollbackToOriginalPrompt);
			CmdShowMessageBox.MessageBoxButton[] buttons = new Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton[1];
			buttons[0] = CmdShowMessageBox.MessageBoxButton.No;

			return this.OpenMessageBox(message, type, evt, buttons);       
		}

		/// <summary>
		/// Prompt to determine if user is going to commit temp changes
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result CommitTempChangesPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;
			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				// The node comes from the id stored in session when the prompt opened, not from
				// the tree selection, because the selection may change while the message box is
				// shown.
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;
				string page;

				//
				//	Find the node and the select state information
				//
				retVal = GetActionNodePath(node, out page);
				if (retVal.IsSuccess) 
				{
					if (page != null) 
					{
						retVal = PageManager.MergeTemporaryChanges(page);
					} 
					else 
					{
						retVal = new Result(44133, ResultSeverity.Error, "Unable to commit changes.  Path for selected item could not be found.");
					}
				}

				if (retVal.IsSuccess) 
				{
					// The node is refreshed after the merge so that its icon and menu reflect the
					// new file state.
					retVal = this.VersionPageUpdate(node);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Prompt to determine if user is going to commit temp changes
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result CommitAllTempChangesPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;

			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;

				//
				//	Find the node and the select state information
				//
				ContentNodeType nodeType;
				retVal = GetActionNodeType(node, out nodeType);

				if (retVal.IsSuccess) 
				{
					// Any group type other than a UCC item group is handled as a tab item group.
					// ChangeAllTabItemVersions then rejects it if it is not one.
					if (nodeType == ContentNodeType.UccItemGroup) 
					{
						retVal = ChangeAllUccItemVersions(node, true, false, false);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadUccGrouping(node);
						}
					} 
					else 
					{
						retVal = ChangeAllTabItemVersions(node, true, false, false);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadTabGrouping(node);
						}
					}

				}
			}

			return retVal;
		}

		/// <summary>
		/// Prompt to determine if user is going to commit temp changes
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result DiscardTempChangesPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;

			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;
				string page;

				//
				//	Find the node and the select state information
				//
				retVal = GetActionNodePath(node, out page);	
				if (retVal.IsSuccess) 
				{
					if (page != null) 
					{
						retVal = PageManager.DiscardTemporaryChanges(page);
					} 
					else 
					{
						retVal = new Result(44133, ResultSeverity.Error, "Unable to discard commit changes.  Path for selected item could not be found.");
					}
				}

				if (retVal.IsSuccess) 
				{
					retVal = this.VersionPageUpdate(node);
				}

			}

			return retVal;
		}

		/// <summary>
		/// Prompt to determine if user is going to commit temp changes
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result DiscardAllTempChangesPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;

			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;

				//
				//	Find the node and the select state information
				//
				ContentNodeType nodeType;
				retVal = GetActionNodeType(node, out nodeType);

				if (retVal.IsSuccess) {
					if (nodeType == ContentNodeType.UccItemGroup) 
					{
						retVal = ChangeAllUccItemVersions(node, false, true, false);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadUccGrouping(node);
						}
					} 
					else 
					{
						retVal = ChangeAllTabItemVersions(node, false, true, false);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadTabGrouping(node);
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Prompt to determine if user is going to dump changes to temp and
		/// use only the contents of version original
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result RollbackToOriginalPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;

			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;
				string page;

				//
				//	Find the node and the select state information
				//
				retVal = GetActionNodePath(node, out page);	
				if (retVal.IsSuccess) 
				{
					if (page != null) 
					{
						retVal = PageManager.RollbackToOriginalFile(page);
					} 
					else 
					{
						retVal = new Result(44133, ResultSeverity.Error, "Unable to discard commit changes.  Path for selected item could not be found.");
					}
				}

				if (retVal.IsSuccess) 
				{
					retVal = this.VersionPageUpdate(node);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Prompt to determine if user is going to dump changes to temp and
		/// use only the contents of version original
		/// </summary>
		/// <param name="vals">parameter object(s)</param>
		/// <returns>success if user confirms, failed otherwise</returns>
		public Result RollbackAllToOriginalPrompt(params object[] vals) 
		{
			Result retVal = Result.Success;

			//
			//	Proceed with new tab layout information
			//
			if (vals.Length > 0 && vals[0].ToString() == CmdShowMessageBox.MessageBoxButton.Yes.ToString()) 
			{
				string node = this.GetStateValue(m_SessionPromptTreeNode) as string;

				//
				//	Find the node and the select state information
				//
				ContentNodeType nodeType;
				retVal = GetActionNodeType(node, out nodeType);

				if (retVal.IsSuccess) 
				{
					if (nodeType == ContentNodeType.UccItemGroup) 
					{
						retVal = ChangeAllUccItemVersions(node, false, false, true);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadUccGrouping(node);
						}
					} 
					else 
					{
						retVal = ChangeAllTabItemVersions(node, false, false, true);
						if (retVal.IsSuccess) 
						{
							retVal = ReloadTabGrouping(node);
						}
					}
				}
			}

			return retVal;
		}
		#endregion
		#region Business Object/Page Meta Data Transfer

		/// <summary>
		/// Tied to menu link.  This method launches the child applet to link the business object
		/// </summary>
		/// <returns>Success if the child applet is launched, failed otherwise</returns>
		public Result LinkBusinessObject() {
			Result retVal = Result.Success;
			string rootPath = null;
			string moniker = null;
			BusObjPageItem item = null;

			//
			//	Launch applet to permit all moniker changes
			//
			ContentNodeType nodeType;
			retVal =GetActionNodeType (out nodeType);

			// Business objects can only be linked from a link-group node. Every other node kind
			// produces the message box below.
			if (retVal.IsSuccess && nodeType == ContentNodeType.LinkGroup ) {
				if (GetPageNodeInfo(out rootPath, out moniker, out item).IsSuccess)
				{
					// An empty title falls back to the page name and a null description becomes
					// "", so the child applet always receives non-null text. These assignments
					// change the shared page item object itself.
					if (item.PageTitle == null || item.PageTitle.Length == 0)
						item.PageTitle = item.PageName;

					if (item.PageDescription == null)
						item.PageDescription = "";

                    // A page that exposes no business objects cannot take a link, so the child
                    // applet is opened only when at least one exists.
                    if (item.BusinessObjects.Count > 0)
                    {
                        retVal = this.CallChildApplet("Welririx.Core.AgencyUtils.LinkComponentToPageApplet", new EventDelegate(BusinessObjectLinkAppletClosed), item, moniker);
                    }
                    else
                    {
                        retVal = OpenMessageBox("You cannot add a business object to this form.");
                    }
				}
				else 
				{
					retVal = OpenMessageBox("Page was not found");
				}
			}
			else 
			{
				retVal = OpenMessageBox("Invalid node type found for linking business object to page");
			}

			return retVal;
		}

		/// <summary>
		/// Callback function when the link business object applet is called using
		/// the applet run parameters and they return successfully.  This methdod is called when
		/// return parameter values are provided from the called applet.
		/// </summary>
		/// <param name="vals">array of return parameter values</param>
		/// <returns>Success if update is okay</returns>
		public Result BusinessObjectLinkAppletClosed(params object[] vals) 
		{
			Result retVal  = Result.Success;
			if (vals.Length > 0) {
				//
				//	Get link information.
				//
			
				string rootPath;
				string welririxMoniker;
				BusObjPageItem item;
				AgencyPageExtensionColl list = null;

				retVal = GetPageNodeInfo(out rootPath, out welririxMoniker, out item);
				// The GetPageNodeInfo result is overwritten at once by CheckForPageExtensions, so
				// a failed page lookup shows up only as a null item being passed on.
				retVal = ContentLayout.CheckForPageExtensions(item, welririxMoniker, out list);

				if (retVal.IsSuccess && list != null && list.List.Count > 0)
				{
					TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
					string actionNode = treeState.ActionNodeId;

					// The node is reset first so that AddBusinessPageLinks rebuilds its children
					// from the refreshed extension list instead of appending to the old ones.
					Page.AddCommand(new CmdResetNode(m_TreeName, actionNode));
					retVal = ContentLayout.AddBusinessPageLinks(m_TreeName, actionNode, this.VContext.Page, list, welririxMoniker, item.PageName, true);
				}
				else 
				{
					// This message box result is not assigned, so the callback still returns the
					// CheckForPageExtensions result.
					VisualApplet.OpenMessageBox("Could not find new business page link in configuration file", this.VContext.Page);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Deletes the link at the chosen point in the world
		/// </summary>
		/// <returns>Success if link+tree actions deleted, failed otherwise</returns>
		public Result DeletePageLink()
		{
			Result retVal = Result.Success;

			AgencyPageExtension linkItem;
			string hPage;
			string hApplet;

			// The list of applets sharing the page is read before any link is deleted, because it
			// depends on the currently selected node.
			string[] appletsSharingPage = this.GetAppletsSharingPage();
			retVal = this.GetAgencyPageExtension(out hApplet, out hPage, out linkItem);
			if (retVal.IsSuccess)
			{
				retVal = AgencyCompLinkManager.DeleteComponentLink(linkItem.AppletMoniker, Moniker.GetFamilyName(hApplet), Moniker.GetCompName(hApplet), hPage);

				if (retVal.IsSuccess) 
				{
					if (appletsSharingPage != null) 
					{
						foreach (string sharedApplet in appletsSharingPage) 
						{
							// The delete is repeated for each applet that shares the page, with
							// the extra false argument. Each call overwrites retVal, so only the
							// last shared delete decides the returned result, while the tree node
							// is removed regardless.
							retVal = AgencyCompLinkManager.DeleteComponentLink(linkItem.AppletMoniker, Moniker.GetFamilyName(sharedApplet), Moniker.GetCompName(sharedApplet), hPage, false);
						}
					}


					TreeSelectionState treeState = this.GetControlValue(m_TreeName) as TreeSelectionState;
					string actionNode = treeState.ActionNodeId;
					Page.AddCommand(new CmdTreeDeleteNode(m_TreeName, actionNode));
				}
			}

			return retVal;
		}

		/// <summary>
		/// Opens the table manager for this item to load in the component meta data
		/// </summary>
		/// <returns>Success if launched, failed otherwise</returns>
		public Result ManageLinksBusinessObject()
		{
			Result retVal = Result.Success;

			AgencyPageExtension linkItem;
			string hPage;
			string hApplet;

			retVal = this.GetAgencyPageExtension(out hApplet, out hPage, out linkItem);
			if (retVal.IsSuccess) 
			{
				// Child monikers starting with "WELRIRIX." are treated as system tables and only
				// produce a message box. The check is not case-sensitive because both sides are
				// upper-case.
				if (! linkItem.ChildMoniker.ToUpper().StartsWith("WELRIRIX."))
				{
					string familyName = Moniker.GetFamilyName(linkItem.ChildMoniker);
					string tableCommonName = Moniker.GetCompName(linkItem.ChildMoniker);
				
					ITable table = (ITable)Welririx.Core.ServerApplication.NewComponent(TableMoniker, null, this.CurrentUser);
					retVal = LoadExistingTable(table, familyName, tableCommonName);

					if (retVal.IsSuccess) 
					{
						// LoadExistingTable reports a missing table as a successful NoDataFound
						// result, so both IsSuccess and IsNoDataFound are checked before the table
						// editor is opened with table.Key.
						if (! retVal.IsNoDataFound) 
						{
                            // The table editor is opened by the loaded table key, with no close
                            // callback.
                            retVal = this.CallChildApplet("Welririx.MetaData.MetaDataWizards.TableContentApplet", null, table.Key, true);
						} 
						else 
						{
							retVal = new Result(44090, ResultSeverity.Error, string.Format("Unable to open table manager for link {0}.  The component {1} was not found in the database.", linkItem.AppletName, linkItem.ChildMoniker));
						}
					}
				}
				else 
				{
					retVal = this.OpenMessageBox(string.Format("This link uses table {0}.  This is a system table and cannot be edited.", linkItem.ChildMoniker));
				}
			}

			return retVal;
		}

		/// <summary>
		/// This menu command sets the business object/page title & description information.  
		/// This information is applied to the business object and stored within the XML
		/// as part of the business object information prompted within the content manager
		/// layout wizards.
		/// </summary>
		/// <returns>Success if handled, failed otherwise</returns>
		public Result SetBusinessObjectPageTitle()
		{
			Result retVal = Result.Success;

			AgencyPageExtension linkItem;
			string hPage;
			string hApplet;

			retVal = this.GetAgencyPageExtension(out hApplet, out hPage, out linkItem);
			if (retVal.IsSuccess) 
			{
				// A null title is sent to the title applet as an empty string.
				string title = (linkItem.Title == null) ? "" : linkItem.Title;
				retVal = CallChildApplet("Welririx.Core.AgencyUtils.SetPageTitleApplet", null, title, hPage, hApplet, linkItem.AppletName);
			}

			return retVal;
		}

		/// <summary>
		/// Launches the control collection generator for the selected page link
		/// </summary>
		/// <returns>Success if menu commands are applied, failed otherwise</returns>
		public Result AddControlCollection() 
		{
			Result retVal = Result.Success;

			AgencyPageExtension linkItem;
			string hPage;
			string hApplet;

			retVal = this.GetAgencyPageExtension(out hApplet, out hPage, out linkItem);
			if (retVal.IsSuccess) 
			{
				ComponentLinkGenerator generator = new ComponentLinkGenerator(linkItem.ParentMoniker, linkItem.ChildMoniker, linkItem.ChildProperty, linkItem.ParentProperty);
				generator.ClassName = linkItem.AppletName;

				//
				//	Get Htm Path for the applet to determine if the control collection is going to save
				//	to the original file path
				//
				string rootPath;
				BusObjPageCollection col;
				retVal = PageFinder.ReturnPagesForMoniker(this.VContext.Page, hApplet, out rootPath, out col);

				if (retVal.IsSuccess && col != null) 
				{
					// Page names are matched here without regard to case, unlike
					// GetPageItemAndPath. If no page matches, generator.PageItem is left unset and
					// the generator is still launched.
					foreach (BusObjPageItem item in col)
					{
						if (item.PageName.ToUpper() == hPage.ToUpper())
						{
							generator.PageItem = item;
							break;
						}
					}
				}

				VisualApplet applet;
				retVal = VisualApplet.GetAppletInstance(out applet, new VisualContext(null, this.Page, null, null, hApplet, null), false);
				if (retVal.IsSuccess && applet != null)
				{
					// The applet is refused when either its ToString text or the name of its
					// direct base type contains "SearchApplet". A search applet that sits deeper
					// in the inheritance chain is not caught by this test.
					if (applet.ToString().IndexOf("SearchApplet") != -1 || applet.GetType().BaseType.ToString().IndexOf("SearchApplet") != -1) {
						retVal = this.OpenMessageBox("This page is used as part of a search form.  Search forms cannot have control collections attached.");
					} else {
						retVal = CallChildApplet("Welririx.Core.AgencyUtils.CreateAgencyControlCollectionApplet", new EventDelegate(ControlCollectionAppletClosed), generator);
					}
				}
				else
					retVal += new Result(44123, ResultSeverity.Error, "Unable to create an instance of the specified applet. mon = " + hApplet);
			}
			return retVal;
		}

		#endregion
	}
}
