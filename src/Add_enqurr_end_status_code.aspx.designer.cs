public partial class AddEnquiryEndStatusMaster {
    protected global::System.Web.UI.WebControls.Panel pnlShow;
    protected global::System.Web.UI.WebControls.DropDownList ddltitle;
    protected global::System.Web.UI.WebControls.TextBox txtdesc_status;
    protected global::System.Web.UI.WebControls.Button btn_submit;
    protected global::System.Web.UI.WebControls.Button btnShow;
    protected global::System.Web.UI.WebControls.Label lbl_message;
    protected global::System.Web.UI.WebControls.Label lbl_message1;
    protected global::System.Web.UI.WebControls.Label lbl_delete_update_msg;
    protected global::System.Web.UI.WebControls.GridView gv_end_status_details;
}
