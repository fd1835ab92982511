/*
 * Shows an admin the task list returned by the select_task_list_admin_added stored procedure for
 * the user and employee held in the session, and hides both panels when the procedure returns
 * nothing. Page_Load checks three session keys and copies User_id and EID into fields.
 * Bind_palning_dateils passes those fields to the procedure, and the grid's paging handler rebinds
 * through the same method.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class html_AdminUploadedTaskList : System.Web.UI.Page
{
    int User_id;
    int sub_stage_count;
    int EID;

    protected void Page_Load(object sender, EventArgs e)
    {

        // Response.Redirect with one argument ends the response, so the parses below only run when
        // all three keys are present.
        if (Session["Admin"] == null || Session["User_id"] == null || Session["EID"] == null)
        {
            Response.Redirect("~/index.aspx");
        }
        if (!IsPostBack)
        {

            User_id = int.Parse(Session["User_id"].ToString());
            User_id = int.Parse(Session["User_id"].ToString());
            EID = int.Parse(Session["EID"].ToString());

            Bind_palning_dateils();
        }
        // Page fields are not kept between requests, so they are reloaded on every postback.
        // Page_Load runs before the paging event, which needs these values.
        User_id = int.Parse(Session["User_id"].ToString());
        EID = int.Parse(Session["EID"].ToString());
    }

    protected void gv_palnningdeatils_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gv_palnningdeatils.PageIndex = e.NewPageIndex;
        Bind_palning_dateils();




    }
    public void Bind_palning_dateils()
    {
        try
        {
            SqlDataAdapter da = new SqlDataAdapter("select_task_list_admin_added", dbconnect.getConnection());
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Parameters.Add("@User_id", SqlDbType.BigInt).Value = User_id;
            da.SelectCommand.Parameters.Add("@emp_id", SqlDbType.BigInt).Value = EID;
            DataTable dt = new DataTable();

            da.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                pnl_show_stage_list_approval.Visible = true;
                pnl_show_sub_stage_approval.Visible = true;
                gv_palnningdeatils.DataSource = dt;
                gv_palnningdeatils.DataBind();
                // After rows are bound, this clears the employee's admin_added_task flag. When no
                // rows come back the flag is left unchanged.
                dbconnect.ExecuteNonQuery("update task_employee_info set admin_added_task=0 where emp_id=" + EID + "");
            }
            else
            {
                pnl_show_sub_stage_approval.Visible = false;
                pnl_show_stage_list_approval.Visible = false;
            }
        }
        catch (Exception e)
        {
            ErrorLog.write(e);
        }
    }
}
