public partial class html_ShowNotApprovedList {
    protected global::System.Web.UI.WebControls.GridView gv_palnningdeatils;

    public new html_MasterPage Master {
        get {
            return ((html_MasterPage)(base.Master));
        }
    }
}
