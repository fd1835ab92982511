/*
 * Lets a logged-in user add, list, edit and delete their own enquiry end-status records. Inserting
 * and listing go through stored procedures. Deleting, the edit-time lookup and updating use inline
 * parameterised SQL filtered by both status_id and user_id, so each user touches only their own
 * rows. All handlers share the connection field cn, opening and closing it around each command.
 * After every successful change, show_status_list_grid re-binds the grid. Exceptions are logged
 * through ErrorLog.write and not rethrown, so a failed action only leaves the messages blank.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Sql;
public partial class AddEnquiryEndStatusMaster : System.Web.UI.Page
{
    /// <summary>
    /// Scratch objects that each handler reassigns; a new page instance is built per request, so
    /// nothing here carries over between postbacks.
    /// </summary>
    DataTable dt;
    SqlCommand cmd;
    SqlDataAdapter adt;

    /// <summary>
    /// One connection per page instance; handlers open it just before executing and close it
    /// afterwards, so it is never left open across calls.
    /// </summary>
    SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString);
    /// <summary>
    /// Filled from Session in Page_Load on every request; every query uses it to scope rows to the
    /// current user.
    /// </summary>
    int user_id;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the request by default, so the parsing below never runs without a
        // session.
        if (Session["Admin"] == null || Session["User_id"] == null)
        {
            Response.Redirect("~/index.aspx");
        }
        if (!IsPostBack)
        {
            user_id = int.Parse(Session["User_id"].ToString());
        }
        // Runs on postbacks too, because field values are lost between requests and the click
        // handlers that follow need user_id.
        user_id = int.Parse(Session["User_id"].ToString());
    }
    protected void btn_submit_Click(object sender, EventArgs e)
    {
        // Clears earlier output first, so after a failed insert the user sees no stale success
        // text.
        pnlShow.Visible = false;
        lbl_delete_update_msg.Text="";
        lbl_message.Text = "";
        
        try
        {
            cmd = new SqlCommand("sp_inser_Enquiry_end_status", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            // The value and text of the selected dropdown item are stored as the status value and
            // its name, so both stay in step.
            cmd.Parameters.AddWithValue("@Status_value", SqlDbType.Int).Value = ddltitle.SelectedValue;
            cmd.Parameters.AddWithValue("@Status_Name", SqlDbType.VarChar).Value = ddltitle.SelectedItem.ToString();
            cmd.Parameters.AddWithValue("@status_desc", SqlDbType.VarChar).Value = txtdesc_status.Text;
            cmd.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
           
            cmd.Connection.Open();
            // Only a positive affected-row count resets the form, shows the message and refreshes
            // the grid.
            int i = cmd.ExecuteNonQuery();
            if (i > 0)
            {
                txtdesc_status.Text = "";
                ddltitle.ClearSelection();
                lbl_message.Text = "End status submitted successfully.";
                show_status_list_grid();
                cmd.Connection.Close();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }
        finally
        {
            // Runs on success and on failure, so the shared connection is closed before the next
            // handler reuses it.
            cmd.Connection.Close();
        } 
        

    }

    /// <summary>
    /// Loads the user's end statuses through the select procedure. It shows the grid with a count
    /// such as "3 records found.", or hides it when nothing comes back.
    /// </summary>
    public void show_status_list_grid()

    {
        try
        {
            adt = new SqlDataAdapter("sp_select_Enquiry_end_status", cn);
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            dt = new DataTable();
            adt.Fill(dt);
            // An empty result hides the grid instead of binding it, and the label reports that no
            // records were found.
            if (dt.Rows.Count > 0)
            {
                gv_end_status_details.Visible = true;
                gv_end_status_details.DataSource = dt;
                lbl_message1.Text = dt.Rows.Count + " records found.";
                gv_end_status_details.DataBind();
            }
            else
            {
                gv_end_status_details.Visible = false;
                lbl_message1.Text = "No records found.";
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }

    }

    /// <summary>
    /// Deletes the row whose LinkButton raised the event. The row's status_id comes from its
    /// CommandArgument.
    /// </summary>
    protected void lnkDelete_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = (LinkButton)sender;
            string str = lnk.CommandArgument.ToString();
            string strq = "delete from  tb_Enquiry_end_status  where status_id =@status_id and user_id=@user_id";
            cmd = new SqlCommand(strq, cn);
            cmd.Parameters.AddWithValue("@status_id", str);
            cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            cmd.Connection.Open();
            int i;
            // The inner finally closes the connection before the row count is checked; any
            // exception still reaches the outer catch.
            try
            {
                i = cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Connection.Close();
            }
            if (i > 0)
            {
                lbl_delete_update_msg.Text = "Record deleted successfully.";
                show_status_list_grid();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }
    }
    /// <summary>
    /// Switches a grid row into edit mode and preselects its dropdown from the stored Status_Name.
    /// </summary>
    protected void gv_end_status_details_RowEditing(object sender, GridViewEditEventArgs e)
    {
        lbl_delete_update_msg.Text = "";
        lbl_message.Text = "";
        gv_end_status_details.EditIndex = e.NewEditIndex;
        // The grid must be rebound with the new EditIndex before the edit template's controls,
        // such as ddltitle11, can be found in the row.
        show_status_list_grid();
        Label lbl_status_id = (Label)gv_end_status_details.Rows[e.NewEditIndex].Cells[0].FindControl("lbl_status_id1");
        DropDownList ddl_end_status_down =(DropDownList) gv_end_status_details.Rows[e.NewEditIndex].FindControl("ddltitle11");
       
        adt = new SqlDataAdapter("select  Status_Name  from tb_Enquiry_end_status where  status_id=@status_id and user_id=@user_id", cn);
        adt.SelectCommand.Parameters.AddWithValue("@status_id", lbl_status_id.Text);
        adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
        dt = new DataTable();
        adt.Fill(dt);
        if (dt.Rows.Count > 0)
        {
            string str = dt.Rows[0]["Status_Name"].ToString();
        // Maps the stored name back to an item value: "Enquiry/Quotation" selects "1" and "Supply
        // Order Monitoring" selects "5"; any other name leaves the dropdown's default selection.
        if(str=="Enquiry/Quotation")
        {
            ddl_end_status_down.SelectedValue = "1";
        }
        if(str=="Supply Order Monitoring")
        {
            ddl_end_status_down.SelectedValue = "5";
        }
        }
    }


    /// <summary>
    /// Leaves edit mode by resetting EditIndex to -1 and rebinding.
    /// </summary>
    protected void gv_end_status_details_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        lbl_message.Text = "";
        gv_end_status_details.EditIndex = -1;
        show_status_list_grid();
    }

    /// <summary>
    /// Saves the edited description and the dropdown's text and value for the row's status_id,
    /// scoped to the current user.
    /// </summary>
    protected void gv_end_status_details_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        try
        {
            lbl_message.Text = "";
            GridViewRow row = gv_end_status_details.Rows[e.RowIndex];
            Label lbl_status_id = (Label)row.Cells[0].FindControl("lbl_status_id1");
            TextBox txtupdate_evt_dues = (TextBox)row.Cells[0].FindControl("txt_status_desc");
            DropDownList ddl_end_status_down =  (DropDownList)row.Cells[0].FindControl("ddltitle11");
            string str = "update tb_Enquiry_end_status set status_desc=@status_desc,Status_Name=@Status_Name ,Status_value=@Status_value where status_id=@status_id and user_id=@user_id";
            cmd = new SqlCommand(str, cn);
            cmd.Parameters.AddWithValue("@status_desc", txtupdate_evt_dues.Text);
            cmd.Parameters.AddWithValue("@Status_Name", ddl_end_status_down.SelectedItem.Text.ToString());
            cmd.Parameters.AddWithValue("@Status_value", ddl_end_status_down.SelectedItem.Value);
            cmd.Parameters.AddWithValue("@status_id", lbl_status_id.Text);
            cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            cmd.Connection.Open();
            int i;
            try
            {
                i = cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Connection.Close();
            }
            if (i > 0)
            {
                lbl_delete_update_msg.Text = "Record Updated successfully.";
                // Edit mode is cleared only after a row was updated; if no row matched, the row
                // stays editable.
                gv_end_status_details.EditIndex = -1;
                show_status_list_grid();
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }
    }
    /// <summary>
    /// Makes the grid visible and reloads it on demand.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        gv_end_status_details.Visible = true;
        lbl_message.Text = "";
        show_status_list_grid();
    }
    
}
