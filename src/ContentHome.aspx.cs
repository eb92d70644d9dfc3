/*
 * Builds the Content Manager admin page: on load it creates a per-request script manager and
 * registers a combined script and stylesheet with it, then has that manager emit them during
 * pre-render. OnInit wires Page_Load through InitializeComponent, so the manager exists before
 * OnPreRender uses it.
 */
namespace Welririx.Admin.ContentManager {
  using System;
  using System.Web;
  using Welririx.Globalization;
  using Welririx.UI;
  using Welririx.UI.Web.Controls;

  public class ContentHome : Page {
    protected GroupBox GroupBox1, GroupBox2, GroupBox3;
    
    protected Tree MenuTree;
    protected UserControlContainer uccThumbNail;
    
    protected NavigationBar NavigationBar1;
    
    protected Button button1, button2;
    
    protected Splitter Splitter1;

    private ScriptManager m_ScriptManager;

    public ContentHome() {
      base.HeaderTitle = "Content Manager";      
    }
    private void Page_Load(object sender, System.EventArgs e) {
      // The manager is rebuilt on every request from the page's view state and context;
      // OnPreRender depends on this field being set here.
      m_ScriptManager = new ScriptManager(this, this.ViewState, this.Context);
      m_ScriptManager.Includes.Add(new ScriptFileReference("contentManagerCombined.js", true, "h"));
      m_ScriptManager.Includes.Add(new ScriptFileReference("contentManagerCombined.css", true, "h"));
      m_ScriptManager.NamespacePrefix = "h";
    }

    protected override void OnPreRender(EventArgs e) {
      // Would throw a null reference if the Load handler had not run first.
      m_ScriptManager.PreRenderScripts(this.ViewState, this.Page, this.Context);
      base.OnPreRender(e);
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e) {
      InitializeComponent();
      base.OnInit(e);
    }
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      base.HeaderTitle = "Content Manager";
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }
}
