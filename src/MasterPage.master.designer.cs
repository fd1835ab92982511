public partial class html_MasterPage {
    protected global::System.Web.UI.WebControls.Label lbl_sub_stage_notapprvedcount;
}
