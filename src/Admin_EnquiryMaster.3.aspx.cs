/*
 * Handles the quotation grid gvEmp: entering edit mode, saving an edited row, cancelling an edit,
 * styling rows as they bind, and the search button that fills either the enquiry list or this
 * grid. Each grid event first works out a default date window from the hidden year and month
 * fields, running from the first to the last day of that month as day/month/year strings. It then
 * rebinds through bind_emp_grid with either that window or the typed from/to dates. RowEditing
 * fills the edit row's dropdowns and ticks the employees already linked in Add_multiple_ECode.
 * RowUpdating saves the row through sp_update_quotation, then adds or deletes Add_Multiple_ECode
 * links so they match the ticked boxes. Exceptions are caught and written to ErrorLog instead of
 * being raised to the page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using System.Net.Mail;
public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Puts row e.NewEditIndex into edit mode, rebinds the grid with the current filters, fills
    /// that row's edit controls and ticks the employees already linked to the quotation. Any
    /// exception, including a bad hidden-field value, is logged and the edit is left half prepared.
    /// </summary>
    protected void gvEmp_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // Clears any update or delete message left over from an earlier postback so it does not
        // show beside the new edit row.
        lbl_quotation_up_dele_msg.Text = "";
        try
        {
            string daterange = "";
            string daterange1 = "";

            // The month window is computed only when both hidden fields hold text. Otherwise
            // daterange and daterange1 stay empty and are passed to bind_emp_grid as empty
            // strings.
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {

                // Convert.ToInt32 throws on non-numeric text, and DaysInMonth throws when the
                // month is outside 1 to 12. Either exception jumps to the catch, so the grid is
                // not rebound.
                int year_variable = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_variable = Convert.ToInt32(hf_month_no_quotation.Value);
                string syear = year_variable.ToString();
                string smonth = find_month(month_variable.ToString());
                int date_month = DateTime.DaysInMonth(year_variable, month_variable);
                // Builds day/month/year strings without zero padding. For month 4, DaysInMonth
                // gives 30, so daterange is "30/4/" plus the year and daterange1 is "1/4/" plus
                // the year.
                daterange = date_month + "/" + month_variable + "/" + year_variable;
                daterange1 = 1 + "/" + month_variable + "/" + year_variable;
                hf_year_no_Quotation.Value = year_variable.ToString();
                hf_month_no_quotation.Value = month_variable.ToString();
                // Stores the computed window in the hidden from/to fields so later postbacks see
                // the same range.
                hf_from_date_quotation.Value = daterange1;
                hf_todate_quotation.Value = daterange;
            }

            lbl_no_search.Text = "";
            // EditIndex must be set before rebinding, so the rows looked up below come from a
            // binding that already knows which row is being edited.
            gvEmp.EditIndex = e.NewEditIndex;
            // With the "-Select-" placeholder and an incomplete from/to pair, the search field and
            // text are sent empty. With a full pair, the typed dates are used even though no field
            // was picked. With a real field chosen, the typed dates are used only when both are
            // filled; otherwise the month window applies.
            if (ddl_search_value.SelectedItem.Text == "-Select-")
            {
                if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                {
                    bind_emp_grid(this.EID, "", "", daterange1, daterange);
                }
                else
                {
                    bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                }
            }
            else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
            }
            else
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
            }
            // Looks the controls up on the row at NewEditIndex, which exists only because the grid
            // was rebound just above. If the rebind produced fewer rows, the indexer throws and
            // the catch logs it.
            CheckBoxList ddl_employee = (CheckBoxList)gvEmp.Rows[e.NewEditIndex].FindControl("ddl_quotation_employee_update");
            ecl.bind_Employee_list1(ddl_employee, Convert.ToString(user_id));

            Label lblCId = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lbl_cid");
            Label lblCustName = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("llbl_cust_name");
            Label lblQmainid = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lbl_quo_rowid1");
            DropDownList ddlPName = (DropDownList)gvEmp.Rows[e.NewEditIndex].Cells[0].FindControl("ddlProduct_name_quotation");
            DropDownList ddlMName1 = (DropDownList)gvEmp.Rows[e.NewEditIndex].Cells[0].FindControl("ddl_modelName_quotation");
            TextBox txtPrMobile = (TextBox)gvEmp.Rows[e.NewEditIndex].Cells[0].FindControl("lblPrMobilequo");
            TextBox txtPrEmail = (TextBox)gvEmp.Rows[e.NewEditIndex].Cells[0].FindControl("txt_PrEmail_id_quo");
            DropDownList ddl_state = (DropDownList)gvEmp.Rows[e.NewEditIndex].FindControl("ddl_quotation_state");
            DropDownList ddl_district = (DropDownList)gvEmp.Rows[e.NewEditIndex].FindControl("ddldistrict_quotation");
            Label lbl_city = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lbllead_city_edit_quottion");
            Label lbl_state_code = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lblstate_quotation");
            Label lblPName = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lblPrName_edit_quotation");
            Label lblMName = (Label)gvEmp.Rows[e.NewEditIndex].FindControl("lblMName1_edit_quotation");

            // The state list and the user's city list are loaded first, so the stored values
            // inserted at index 0 below sit on top of the full lists.
            ecl.bind_states_list(ddl_state);
            ecl._bind_cities_name_list_update(ddl_district, Convert.ToString(user_id));
            // A DropDownList with no explicit selection shows its first item. Inserting the saved
            // city, and its state code, at index 0 makes the stored values appear chosen. An empty
            // city instead shows "-Select-" and leaves the state list as bound.
            if (lbl_city.Text == "")
            {
                ddl_district.Items.Insert(0, "-Select-");
            }
            else
            {
                ddl_district.Items.Insert(0, lbl_city.Text);
                ddl_state.Items.Insert(0, lbl_state_code.Text);
            }
            CheckBoxList ddlemployee123 = (CheckBoxList)gvEmp.Rows[e.NewEditIndex].FindControl("ddl_quotation_employee_update");
            ecl.bind_Employee_list1(ddlemployee123, Convert.ToString(user_id));
            DropDownList ddl_cust = (DropDownList)gvEmp.Rows[e.NewEditIndex].FindControl("ddl_update_customer_to_quotation");
            // A customer id of "0" marks a quotation with no customer. The name label is hidden
            // and a customer dropdown is offered instead, topped by "-Select-" with value "0",
            // which RowUpdating treats as no choice. Any other id hides the dropdown and keeps the
            // label.
            if (lblCId.Text == "0")
            {
                lblCustName.Visible = false;
                bind_customer_list_dropdown(ddl_cust);
                ddl_cust.Items.Insert(0, new ListItem("-Select-", "0"));
            }
            else
            {
                ddl_cust.Visible = false;
            }
            // The saved product name is placed first so it shows as chosen. The model dropdown
            // gets the saved model name only when a product name is present.
            bind_product_name_dropdown(ddlPName);
            if (lblPName.Text == "")
            {
                ddlPName.Items.Insert(0, "-Select-");
            }
            else
            {
                ddlPName.Items.Insert(0, lblPName.Text);
                ddlMName1.Items.Insert(0, lblMName.Text);
            }
            // Collects the ECode values of the employees already linked to this quotation row.
            // Trailing commas are trimmed and each code is appended between commas.
            string selectedecode = "";
            DataTable dt_ecode = new DataTable();
            // Left-joins the row's link records to EmployeeMaster by EID, filtered by the
            // quotation row id from lbl_quo_rowid1 and the current user. DISTINCT collapses
            // repeated name/code pairs.
            SqlDataAdapter adt_ecode = new SqlDataAdapter("select distinct e.EName,e.ECode from Add_multiple_ECode a left join EmployeeMaster e on e.EID=a.EID where Rowid=@Rowid and e.user_id=@user_id", dbconnect.getConnection());
            adt_ecode.SelectCommand.Parameters.AddWithValue("@Rowid", lblQmainid.Text);
            adt_ecode.SelectCommand.Parameters.AddWithValue("@user_id", user_id);
            adt_ecode.Fill(dt_ecode);
            if (dt_ecode.Rows.Count > 0)
            {
                foreach (DataRow dr in dt_ecode.Rows)
                {
                    string ecode = dr["ECode"].ToString();
                    // Each code is wrapped in commas, so codes "E1" and "E2" give ",E1,,E2,". The
                    // surrounding commas let the lookup below match "E1" without also matching
                    // "E12". A stored code that already ends in commas is trimmed first so it
                    // keeps the same shape.
                    selectedecode += "," + ecode.TrimEnd(',') + ",";
                }
            }
            for (int i = 0; i < ddl_employee.Items.Count; i++)
            {

                // Each checkbox value is looked up as a whole code in the joined code string, and a
                // match marks the employee as already assigned.
                if (selectedecode.Contains("," + ddl_employee.Items[i].Value + ","))
                {
                    ddl_employee.Items[i].Selected = true;
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Saves the edited row: resolves the customer, joins the ticked employee names, calls
    /// sp_update_quotation, then brings Add_Multiple_ECode in line with the ticked boxes before
    /// leaving edit mode and rebinding. The shared connection cn is opened and closed around each
    /// command, and the finally block closes it again after any failure.
    /// </summary>
    protected void gvEmp_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        // Defaults used when the no-customer row keeps "-Select-": cid 0 and an empty name reach
        // the stored procedure.
        int cid = 0;
        string cname = "";

        try
        {
            lbl_no_search.Text = "";
            // Sets the connection string on the shared cn before any command here opens it.
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            GridViewRow row = gvEmp.Rows[e.RowIndex];
            Label lblRowid = (Label)row.Cells[0].FindControl("lblRowid_quotation");
            TextBox txtreference = (TextBox)row.Cells[0].FindControl("txt_Reference");
            TextBox txt_person_name = (TextBox)row.Cells[0].FindControl("txt_person_name");
            Label lbl_cid = (Label)row.Cells[0].FindControl("lbl_cid");
            Label lbl_cust_name = (Label)row.Cells[0].FindControl("llbl_cust_name");
            DropDownList ddl_PName = (DropDownList)row.FindControl("ddlProduct_name_quotation");
            DropDownList ddl_modelName = (DropDownList)row.FindControl("ddl_modelName_quotation");
            TextBox txt_PrMobile = (TextBox)row.FindControl("txt_PrMobile_No_quo");
            TextBox txt_PrEmail = (TextBox)row.FindControl("txt_PrEmail_id_quo");
            DropDownList ddl_state = (DropDownList)row.FindControl("ddl_quotation_state");
            DropDownList ddl_district = (DropDownList)row.FindControl("ddldistrict_quotation");
            CheckBoxList ddl_emp = (CheckBoxList)row.Cells[0].FindControl("ddl_quotation_employee_update");
            // For a quotation with no customer, the customer is taken from the dropdown and its
            // name is looked up in CustomerMaster. If the "-Select-" placeholder (value "0") stays
            // chosen, cid stays 0 and cname stays empty.
            if (lbl_cid.Text == "0")
            {
                DropDownList ddl_customer = (DropDownList)row.Cells[0].FindControl("ddl_update_customer_to_quotation");
                if (ddl_customer.SelectedValue != "0")
                {
                    cid = Convert.ToInt32(ddl_customer.SelectedValue);
                    SqlCommand cmd_cname = new SqlCommand("select CrName from CustomerMaster where user_id=@user_id and CID=@CID", cn);
                    cmd_cname.Parameters.AddWithValue("@user_id", user_id);
                    cmd_cname.Parameters.AddWithValue("@CID", cid);
                    cn.Open();
                    // Convert.ToString turns a null ExecuteScalar result, when no customer
                    // matches, into an empty name instead of throwing.
                    cname = Convert.ToString(cmd_cname.ExecuteScalar());
                    cn.Close();
                }
            }
            else
            {
                cid = Convert.ToInt32(lbl_cid.Text);
                cname = lbl_cust_name.Text;
            }

            // Joins the texts of the ticked boxes. Names "A" and "B" give "A, B, "; trimming the
            // space and then the comma leaves "A, B". With nothing ticked the result is an empty
            // string.
            string ecodename = "";
            foreach (ListItem li1 in ddl_emp.Items)
            {
                if (li1.Selected)
                {
                    var text = li1.Text;
                    ecodename = ecodename + text + ',' + ' ';
                }
            }
            ecodename = ecodename.TrimEnd(' ');
            ecodename = ecodename.TrimEnd(',');

            SqlCommand cmd = new SqlCommand("sp_update_quotation", cn);
            cn.Open();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@Rowid", lblRowid.Text);
            cmd.Parameters.AddWithValue("@reference", txtreference.Text);
            cmd.Parameters.AddWithValue("@pername", txt_person_name.Text);
            cmd.Parameters.AddWithValue("@CID", cid);
            cmd.Parameters.AddWithValue("@CName", cname);
            // For a CheckBoxList, SelectedValue is the value of the first ticked item in list
            // order, or an empty string when none is ticked. Only that one code goes to @EMP_code,
            // while every ticked name goes to @EmpName.
            cmd.Parameters.AddWithValue("@EMP_code", ddl_emp.SelectedValue);
            cmd.Parameters.AddWithValue("@EmpName", ecodename);
            // SelectedItem.Text sends the visible text, not the item value. That text is the
            // stored name RowEditing inserted at index 0, unless the user picked another item.
            cmd.Parameters.AddWithValue("@PrName", ddl_PName.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@ModelName", ddl_modelName.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@PMobile_No", txt_PrMobile.Text);
            cmd.Parameters.AddWithValue("@PEmail_id", txt_PrEmail.Text);
            cmd.Parameters.AddWithValue("@CrState", ddl_state.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@district", ddl_district.SelectedItem.Text);
            cmd.ExecuteNonQuery();
            cn.Close();

            // Leaves edit mode before the rebind at the end of the method, so the saved row is
            // redrawn read-only.
            gvEmp.EditIndex = -1;
            //employee assign ecode multiple

            string DBecode = "";
            DataTable dt_ecode_separate = new DataTable();
            // Reads the codes currently linked to this row for this user. The result is the
            // baseline for deciding which ticks are new and which links were removed.
            SqlDataAdapter adt_ecode_separate = new SqlDataAdapter("select Eid,ecode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=@user_id", dbconnect.getConnection());
            adt_ecode_separate.SelectCommand.Parameters.AddWithValue("@Rowid", lblRowid.Text);
            adt_ecode_separate.SelectCommand.Parameters.AddWithValue("@user_id", user_id);
            adt_ecode_separate.Fill(dt_ecode_separate);
            if (dt_ecode_separate.Rows.Count > 0)
            {
                foreach (DataRow dr in dt_ecode_separate.Rows)
                {
                    string eid_ecodes = dr["ecode"].ToString();
                    eid_ecodes = eid_ecodes.TrimEnd(',');
                    // Builds the same ",code," shape as in RowEditing, so the Contains tests below
                    // match whole codes only.
                    DBecode = DBecode + "," + eid_ecodes + ",";
                }
            }
            // Compares each checkbox with the stored codes. A ticked code not yet stored is added,
            // an unticked code that is stored is deleted, and ticks that already match the stored
            // links are left alone.
            foreach (ListItem anoth_ecdoe in ddl_emp.Items)
            {
                string sele_eid = "";
                string sele_ecde_id = "";
                if (anoth_ecdoe.Selected == true)
                {
                    string ename = anoth_ecdoe.Text;
                    sele_ecde_id = anoth_ecdoe.Value;
                    if (!(DBecode.Contains("," + sele_ecde_id + ",")))
                    {
                        cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                        // Finds the EID for the ticked ECode under the current user. No match
                        // gives an empty string through Convert.ToString.
                        SqlCommand cmd_eid = new SqlCommand("select EID from employeemaster where ECode=@ECode and user_id=@user_id", cn);
                        cmd_eid.Parameters.AddWithValue("@ECode", sele_ecde_id);
                        cmd_eid.Parameters.AddWithValue("@user_id", user_id);
                        cn.Open();
                        sele_eid = Convert.ToString(cmd_eid.ExecuteScalar());
                        cn.Close();
                        SqlCommand cmd1 = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                        cmd1.CommandType = CommandType.StoredProcedure;
                        // String values are assigned to Int parameters and converted when the
                        // command runs. An empty sele_eid cannot be converted, so the exception
                        // reaches the catch and the remaining checkboxes are not processed.
                        cmd1.Parameters.Add("@Rowid", SqlDbType.Int).Value = lblRowid.Text;
                        cmd1.Parameters.Add("@Status", SqlDbType.VarChar).Value = "";
                        cmd1.Parameters.Add("@EID", SqlDbType.Int).Value = sele_eid;
                        cmd1.Parameters.Add("@ECode", SqlDbType.VarChar).Value = sele_ecde_id;
                        cmd1.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;
                        if (EID == sele_eid)
                        {
                            cmd1.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                        }
                        else
                        {
                            cmd1.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                        }
                        cn.Open();
                        cmd1.ExecuteNonQuery();
                        cn.Close();
                    }
                }
                else
                {
                    sele_ecde_id = anoth_ecdoe.Value;
                    if (DBecode.Contains("," + sele_ecde_id + ","))//if delete code change the  database on this occassion
                    {
                        // Deletes by row id and code only, so every link record for that code on
                        // this quotation row is removed.
                        string cmdstring = "delete from Add_Multiple_ECode where Rowid=@Rowid and ECode=@ECode";
                        cn.Open();
                        SqlCommand cmdelte = new SqlCommand(cmdstring, cn);
                        cmdelte.Parameters.AddWithValue("@Rowid", lblRowid.Text);
                        cmdelte.Parameters.AddWithValue("@ECode", sele_ecde_id);
                        SqlDataAdapter adpdel = new SqlDataAdapter(cmdelte);
                        cmdelte.ExecuteNonQuery();
                        cn.Close();
                    }
                }
            }

            // The success message is set after all link changes have gone through; any earlier
            // exception skips it and the rebind below.
            lbl_quotation_up_dele_msg.Text = "Record Updated successfully.";
            string daterange = "";
            string daterange1 = "";
            // Recomputes the same month window as RowEditing, so the grid comes back with the
            // filter it showed before the edit.
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {

                int year_variable = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_variable = Convert.ToInt32(hf_month_no_quotation.Value);
                string syear = year_variable.ToString();
                string smonth = find_month(month_variable.ToString());
                int date_month = DateTime.DaysInMonth(year_variable, month_variable);
                daterange = date_month + "/" + month_variable + "/" + year_variable;
                daterange1 = 1 + "/" + month_variable + "/" + year_variable;
                hf_year_no_Quotation.Value = year_variable.ToString();
                hf_month_no_quotation.Value = month_variable.ToString();
                hf_from_date_quotation.Value = daterange1;
                hf_todate_quotation.Value = daterange;
            }
            if (ddl_search_value.SelectedItem.Text == "-Select-")
            {
                if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                {
                    bind_emp_grid(this.EID, "", "", daterange1, daterange);
                }
                else
                {
                    bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                }
            }
            else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
            }
            else
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        finally
        {
            // Runs after success or failure. Closing a SqlConnection that is already closed does
            // nothing, so this is harmless after the explicit closes above.
            cn.Close();
        }
    }

    /// <summary>
    /// Drops the pending edit and rebinds the grid with the current filters, without saving any
    /// change made in the edit row.
    /// </summary>
    protected void gvEmp_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        try
        {
            lbl_quotation_up_dele_msg.Text = "";
            lbl_no_search.Text = "";
            // EditIndex -1 returns every row to its read-only template on the rebind below.
            gvEmp.EditIndex = -1;
            string daterange = "";
            string daterange1 = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {

                int year_variable = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_variable = Convert.ToInt32(hf_month_no_quotation.Value);
                string syear = year_variable.ToString();
                string smonth = find_month(month_variable.ToString());
                int date_month = DateTime.DaysInMonth(year_variable, month_variable);
                daterange = date_month + "/" + month_variable + "/" + year_variable;
                daterange1 = 1 + "/" + month_variable + "/" + year_variable;
                hf_year_no_Quotation.Value = year_variable.ToString();
                hf_month_no_quotation.Value = month_variable.ToString();
                hf_from_date_quotation.Value = daterange1;
                hf_todate_quotation.Value = daterange;
            }
            // As in RowEditing and RowUpdating, with no search field chosen only a full from/to
            // pair is used as typed; otherwise the month range applies.
            if (ddl_search_value.SelectedItem.Text == "-Select-" && (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == ""))
            {
                bind_emp_grid(this.EID, "", "", daterange1, daterange);
            }
            else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
            }
            else
            {
                bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
            }
        }
        catch (Exception ex)
        {

            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Refills ddl_all_data with the current user's product list from sp_select_product_name_list,
    /// using PID as value and Product_Name as text. With no rows, DataBind is skipped and the list
    /// holds only "-Select-". The shared adt and dt fields are replaced on each call.
    /// </summary>
    public void bind_product_name_list()
    {
        try
        {
            ddl_all_data.Items.Clear();
            ddl_all_data.Items.Insert(0, "-Select-");
            adt = new SqlDataAdapter("sp_select_product_name_list", dbconnect.getConnection());
            adt.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // The user id is sent as BigInt, matching the stored procedure's single @user_id
            // parameter.
            adt.SelectCommand.Parameters.Add("@user_id", System.Data.SqlDbType.BigInt).Value = user_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                ddl_all_data.DataTextField = "Product_Name";
                ddl_all_data.DataValueField = "PID";
                ddl_all_data.DataSource = dt;
                ddl_all_data.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    public void bind_area_name_list()
    {
        try
        {
            ddl_AreaName_list.Items.Clear();
            adt = new SqlDataAdapter("sp_select_area_name_list", dbconnect.getConnection());
            adt.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@MainRegion", System.Data.SqlDbType.VarChar).Value = "I";
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                ddl_AreaName_list.Items.Insert(0, "-Select-");
                ddl_AreaName_list.DataTextField = "AreaName";
                ddl_AreaName_list.DataValueField = "AreaID";
                ddl_AreaName_list.DataSource = dt;
                ddl_AreaName_list.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Runs a search. It resets the summary labels and the session summary dates, then fills either
    /// the enquiry list or the quotation grid depending on which mode is active.
    /// </summary>
    protected void btn_search_quotation_Click(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
        // Blanks the stored summary range, so the summary dates left from an earlier view do not
        // carry into this search.
        Session["summary_from_date"] = "";
        Session["summary_to_date"] = "";

        lbl_heading_sales_performance_enq_quo.Text = "";
        lbl_heading_enq_quo.Text = "";
        lbl_headning_enq_quo.Text = "";
        lbl_Overall_enq_quo.Text = "";
        lbl_quotation_up_dele_msg.Text = "";
        lbl_delete_up_enq_mag.Text = "";
        try
        {
            string daterange = "";
            string daterange1 = "";

            // The month window is used only on the quotation path below; the enquiry path always
            // passes empty dates.
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {

                int year_variable = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_variable = Convert.ToInt32(hf_month_no_quotation.Value);
                string syear = year_variable.ToString();
                string smonth = find_month(month_variable.ToString());
                int date_month = DateTime.DaysInMonth(year_variable, month_variable);
                daterange = date_month + "/" + month_variable + "/" + year_variable;
                daterange1 = 1 + "/" + month_variable + "/" + year_variable;
                hf_year_no_Quotation.Value = year_variable.ToString();
                hf_month_no_quotation.Value = month_variable.ToString();
                hf_from_date_quotation.Value = daterange1;
                hf_todate_quotation.Value = daterange;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            // Enquiry mode is active when either enquiry radio button is checked or hf_show_en_quo
            // holds "2". In that mode bind_enquiry_list is called with empty from/to dates
            // whatever dates are typed.
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value == "2")
            {
                if (ddl_search_value.SelectedItem.Text == "Area/Region")
                {
                    // For list-based fields, the search text is taken from the matching dropdown's
                    // visible text with surrounding whitespace removed, and it overwrites whatever
                    // was typed in txt_search. Area/Region and Product Name share ddl_all_data.
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "Product Name")
                {
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "Model Name")
                {
                    txt_search.Text = ddl_model_name.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "Grade")
                {
                    // Grade, Employee Wise and any other field keep the text the user typed in
                    // txt_search.
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "Employee Wise")
                {
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "State")
                {
                    txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else if (ddl_search_value.SelectedItem.Text == "District/City")
                {
                    txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
                else
                {
                    bind_enquiry_list(this.EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
            }
            else
            {
                // Quotation mode uses the same field-to-dropdown mapping as the enquiry branch.
                // Each field then picks the month window when either typed date is empty, and the
                // typed from/to pair otherwise.
                if (ddl_search_value.SelectedItem.Text == "Area/Region")
                {
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "Product Name")
                {
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "Model Name")
                {
                    txt_search.Text = ddl_model_name.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "Grade")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "Employee Wise")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "State")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        // For State and District/City, the search text is copied from the dropdown
                        // on both date paths before binding.
                        txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (ddl_search_value.SelectedItem.Text == "District/City")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                    }
                    else
                    {
                        txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                    }
                }
                else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                {
                    bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, daterange1, daterange);
                }
                else
                {
                    bind_emp_grid(this.EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                }
            }
            lblInsert0.Text = "";
        }
        catch (Exception ex)
        {

            ErrorLog.write(ex);
        }

    }

    /// <summary>
    /// Adjusts each data row as it binds: shows or hides the PDF link and revise button, colours
    /// rows without a customer and blanks a literal "null" district.
    /// </summary>
    protected void gvEmp_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Header and footer rows have RowIndex -1, so they are skipped before any FindControl that
        // expects data-row controls.
        if (e.Row.RowIndex < 0)
        {
            return;
        }
        try
        {
            Label lblenqquoid = (Label)e.Row.FindControl("lbl_enq_quo_id");
            Label lbl_districh = (Label)e.Row.FindControl("lbldistrict");
            string cidzero = ((Label)e.Row.FindControl("lbl_cid_zero_check")).Text;
            Label lblrowid_enqquo = (Label)e.Row.FindControl("lbl_rowid_e_q");
            LinkButton lnk_revise = (LinkButton)e.Row.FindControl("lnk_Revise_Quotation");
            HyperLink hyper_link = (HyperLink)e.Row.FindControl("hyper_pdflink");
            Label lblpdf = (Label)e.Row.FindControl("lbl_pdf");
            Label lbl_quotation = (Label)e.Row.FindControl("lbl_quotation_no");
            // An empty PDF label hides the link and revise button and shows the quotation number
            // label instead. The literal text "null" hides both without changing the label. Any
            // other text shows both.
            if (lblpdf.Text != "")
            {
                if (lblpdf.Text != "null")
                {
                    hyper_link.Visible = true;
                    lnk_revise.Visible = true;
                }
                else
                {
                    hyper_link.Visible = false;
                    lnk_revise.Visible = false;
                }
            }
            else
            {
                lnk_revise.Visible = false;
                hyper_link.Visible = false;
                lbl_quotation.Visible = true;
            }

            GridViewRow gre = e.Row;
            // A customer id of "0" marks a quotation with no customer, and such rows are drawn in
            // blue. This matches the "0" check that offers the customer dropdown in RowEditing.
            if (cidzero == "0")
            {
                gre.ForeColor = System.Drawing.Color.FromName("Blue");
            }
            // The literal string "null" coming from the data is shown as an empty district.
            if (lbl_districh.Text == "null")
            {
                lbl_districh.Text = "";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Fills the given customer dropdown from sp_select_cust_namecity_cid for the current user.
    /// When no rows come back, the dropdown is not bound, and RowEditing then adds only the
    /// "-Select-" item with value "0".
    /// </summary>
    public void bind_customer_list_dropdown(DropDownList ddl_customer)
    {
        try
        {
            adt = new SqlDataAdapter("sp_select_cust_namecity_cid", dbconnect.getConnection());
            adt.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // The value set after AddWithValue replaces the one passed to it, so the parameter
            // carries user_id.
            adt.SelectCommand.Parameters.AddWithValue("@user_id", System.Data.SqlDbType.BigInt).Value = user_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                ddl_customer.DataSource = dt;
                ddl_customer.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
}
