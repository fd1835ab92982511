/*
 * Lists the planning sub-stages not yet approved for the session's user and employee, using
 * sp_select_sub_stages_not_approved. It also reports the row count to the master page through
 * PropertyMaster_sub_stage_notapprvedcount. The page requires Admin, User_id and EID in the
 * session.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;
using System.Data.Sql;

public partial class html_ShowNotApprovedList : System.Web.UI.Page
{
    SqlDataAdapter adt;
    DataTable dt;
    int User_id;
    int EID;

    protected void Page_Load(object sender, EventArgs e)
    {
        

        // Redirecting ends the request, so the parses below only run with a full session.
        if (Session["Admin"] == null || Session["User_id"] == null || Session["EID"] == null)
        {
            Response.Redirect("~/index.aspx");
        }
        // EID is read only on the first load, where it is also used for binding.
        if (!IsPostBack)
        {
            User_id = int.Parse(Session["User_id"].ToString());
            EID = int.Parse(Session["EID"].ToString());
            User_id = int.Parse(Session["User_id"].ToString());
            Bind_palning_dateils();
        }
        User_id = int.Parse(Session["User_id"].ToString());  
    }

    public void Bind_palning_dateils()
    {
        try
        {
            adt = new SqlDataAdapter("sp_select_sub_stages_not_approved", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@User_id", SqlDbType.BigInt).Value = User_id;
            adt.SelectCommand.Parameters.Add("@emp_id", SqlDbType.BigInt).Value = EID;
            dt = new DataTable();
            adt.Fill(dt);
            // The count is passed to the master page even when it is zero; the grid is bound only
            // when rows exist.
            Master.PropertyMaster_sub_stage_notapprvedcount = dt.Rows.Count;
            if (dt.Rows.Count > 0)
            {
                gv_palnningdeatils.DataSource = dt;
                gv_palnningdeatils.DataBind();
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
}
