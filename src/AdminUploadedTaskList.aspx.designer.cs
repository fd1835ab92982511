public partial class html_AdminUploadedTaskList {
    
    /// <summary>
    /// gv_palnningdeatils control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gv_palnningdeatils;
    
    /// <summary>
    /// pnl_show_stage_list_approval control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Panel pnl_show_stage_list_approval;
    
    /// <summary>
    /// pnl_show_sub_stage_approval control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Panel pnl_show_sub_stage_approval;
    
    /// <summary>
    /// Master property.
    /// </summary>
    /// <remarks>
    /// Auto-generated property.
    /// </remarks>
    public new html_MasterPage Master {
        get {
            return ((html_MasterPage)(base.Master));
        }
    }
}
