/*
 * Manages an enquiry page's product line-item grid and its leads grid. The line-item rows live in
 * a DataTable kept in ViewState["CurrentTable"]. The add and delete handlers read every grid row's
 * controls back into a table, rebind the grid, and then call SetPreviousDatalead. The leads grid's
 * edit, update and cancel handlers fill the edit row's lists, write the edited enquiry, and keep
 * the Add_Multiple_ECode rows in step with the ticked employees. The search handlers and the
 * update share page fields such as input, states, user_id, EID, Type and the cn connection, and
 * every one of them ends by calling bind_leads_list with the two date textboxes.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Services;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{

    /// <summary>
    /// A static page method that client script calls. EnableSession makes
    /// HttpContext.Current.Session readable here. It returns one PersonDetailsnew per matching
    /// PersonMaster row, or an empty array when no row matches.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static PersonDetailsnew[] bind_person_list(string _CID_val,string userid)
    {
        // The email is trimmed in SQL with ltrim/rtrim. The filter needs both the row id and the
        // session's user id to match.
        SqlDataAdapter adt = new SqlDataAdapter("select CrPName,CrpMob,rtrim(ltrim(CrPEmail)) as CrPEmail  from PersonMaster where Rowid=@Rowid and user_id=@user_id", dbconnect.getConnection());
        // A null row id is sent as an empty string rather than left unset.
        adt.SelectCommand.Parameters.AddWithValue("@Rowid", _CID_val ?? "");
        // With no User_id in session the parameter is DBNull. Under SQL's usual null comparison,
        // user_id=NULL matches no row, so the method returns an empty array.
        adt.SelectCommand.Parameters.AddWithValue("@user_id", HttpContext.Current.Session["User_id"] ?? DBNull.Value);
        List<PersonDetailsnew> personlist = new List<PersonDetailsnew>();
        DataTable dt = new DataTable();
        // Fill opens the closed connection itself and closes it again when done.
        adt.Fill(dt);
        if (dt.Rows.Count > 0)
        {
            PersonDetailsnew bllistnew;
            // Each result row becomes one DTO. A NULL column turns into an empty string through
            // ToString.
            foreach (DataRow dr in dt.Rows)
            {
                bllistnew = new PersonDetailsnew();
                bllistnew.personname = dr["CrPName"].ToString();
                bllistnew.mobile_No = dr["CrpMob"].ToString();
                bllistnew.Email_id = dr["CrPEmail"].ToString();
                personlist.Add(bllistnew);
            }
        }

        return personlist.ToArray();
    }

    /// <summary>
    /// Cascades inside one grid row. When a row's product name changes, that same row's model
    /// dropdown is rebound, and other rows are left alone.
    /// </summary>
    protected void ddl_product_name_gv_mullead_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl = (DropDownList)(sender);
            // A control inside a GridView template has its GridViewRow as NamingContainer, which
            // is how the sibling controls of the same row are found.
            GridViewRow row = (GridViewRow)ddl.NamingContainer;
            if (row != null)
            {
                int rowid = row.RowIndex;
                string product_name = ((DropDownList)row.FindControl("ddl_product_name_gv_mullead")).SelectedItem.Text;
                DropDownList ddl_product_model = (DropDownList)row.FindControl("ddl_product_model_namelead");
                // Passes the selected item's display text, not its value.
                bind_product_dropdown(ddl_product_model, product_name);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// When a row's model changes, the model's value is stored in the row's pid label. The price is
    /// then looked up by that value and the model text, and written into the same row's price
    /// textbox.
    /// </summary>
    protected void ddl_product_model_namelead_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl1 = (DropDownList)(sender);
            DropDownList ddl2 = (DropDownList)(sender);
            GridViewRow row1 = (GridViewRow)ddl1.NamingContainer;
            GridViewRow row2 = (GridViewRow)ddl2.NamingContainer;
            if (row1 != null)
            {
                int rowid = row1.RowIndex;
                DropDownList ddl_product_name = (DropDownList)gv_add_multiple_product.FindControl("ddl_product_name_gv_mullead");

                string drop_value = ((DropDownList)row1.FindControl("ddl_product_model_namelead")).SelectedItem.Value;
                string drop_text = ((DropDownList)row1.FindControl("ddl_product_model_namelead")).SelectedItem.Text;
                TextBox product_desc = (TextBox)row1.FindControl("txt_product_desc_gridviewlead");
                TextBox txtprice = (TextBox)row1.FindControl("txt_Price_gvlead1");
                Label lbl_pid = (Label)row1.FindControl("lbl_pid_gv11");
                // This label is what AddNewRowToGridlead and the delete handler later copy into
                // the table's "pid" column.
                lbl_pid.Text = drop_value;


                // Assigns the class-level adt and dt fields rather than new locals.
                adt = new SqlDataAdapter("sp_select_product_name", dbconnect.getConnection());
                adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                // The string value is converted to BigInt when the command runs. A value that
                // isn't a 64-bit integer throws there and lands in the catch below, leaving the
                // price unchanged.
                adt.SelectCommand.Parameters.Add("@PID", SqlDbType.BigInt).Value = drop_value;
                adt.SelectCommand.Parameters.Add("@model_name", SqlDbType.VarChar).Value = drop_text;
                dt = new DataTable();
                adt.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    // Only the first result row is used, with spaces removed from both ends. For
                    // example, " 1500.00 " becomes "1500.00".
                    string x = dt.Rows[0]["ProductPrice"].ToString().TrimEnd(' ');
                    string p = x.TrimStart(' ');

                    txtprice.Text = p;
                }
                else
                {

                    // With no matching product the price is set to "0", so any total computed from
                    // this row becomes zero.
                    txtprice.Text = "0";
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    protected void ButtonAddlead11_Click(object sender, EventArgs e)
    {

        try
        {
            AddNewRowToGridlead();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Copies every grid row's current control values into the ViewState table and appends one row.
    /// It then rebinds, fills the new last row's product list, and calls SetPreviousDatalead. The
    /// grid and the table must have the same row count, or Rows[rowIndex] goes out of range.
    /// </summary>
    private void AddNewRowToGridlead()
    {

        try
        {
            lblInsert0.Text = "";
            int rowIndex = 0;
            // Without a table in ViewState nothing is added, but SetPreviousDatalead still runs.
            if (ViewState["CurrentTable"] != null)
            {

                DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
                DataRow drCurrentRow = null;
                if (dtCurrentTable.Rows.Count > 0)
                {
                    for (int i = 1; i <= dtCurrentTable.Rows.Count; i++)
                    {
                        DropDownList ddl_product_model = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("ddl_product_model_namelead");
                        DropDownList ddl_product_name = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("ddl_product_name_gv_mullead");
                        Label lbl_pid = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("lbl_pid_gv11");
                        TextBox txt_quantity = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[2].FindControl("txt_quantity_gvlead");
                        TextBox txt_price = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[3].FindControl("txt_Price_gvlead1");
                        Label txt_total = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[5].FindControl("txt_total_gvlead");
                        TextBox txt_proDesc = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("txt_product_desc_gridviewlead");
                        TextBox txt_discount = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[4].FindControl("txt_mul_pro_discountlead");
                        // An empty discount is written back as "0" into the textbox itself, so the
                        // control and the stored row agree.
                        if (txt_discount.Text == "")
                        {
                            txt_discount.Text = "0";
                        }
                        // Grid row k is written into table row k+1 while that exists; only the
                        // last grid row gets a fresh NewRow. Trace with 2 rows: grid row 0 goes
                        // into table row 1, grid row 1 goes into a new row, and after the Add
                        // below the table has 3 rows.
                        drCurrentRow = rowIndex + 1 < dtCurrentTable.Rows.Count ? dtCurrentTable.Rows[rowIndex + 1] : dtCurrentTable.NewRow();
                        // Column mapping used by every handler here: Column4 is the model, Column5
                        // the product name, Column6 the description, Column1 the quantity, Column2
                        // the price, Column3 the line total and Column7 the discount percent.
                        drCurrentRow["Column4"] = ddl_product_model.SelectedItem.Text;
                        drCurrentRow["Column5"] = ddl_product_name.SelectedItem.Text;
                        drCurrentRow["pid"] = lbl_pid.Text;
                        drCurrentRow["Column6"] = txt_proDesc.Text;
                        if (txt_quantity.Text == "")
                        {
                            txt_quantity.Text = "0";
                        }

                        drCurrentRow["Column1"] = txt_quantity.Text;
                        if (txt_price.Text == "")
                        {
                            txt_price.Text = "0";
                        }
                        drCurrentRow["Column2"] = txt_price.Text;

                        // Convert.ToDecimal follows the current culture. Text that isn't a number
                        // throws a FormatException, caught by the outer catch before ViewState is
                        // rewritten, so no row is added.
                        decimal g = (Convert.ToDecimal(txt_quantity.Text) * Convert.ToDecimal(txt_price.Text));
                        string typeof_Discount1 = "";
                        if (txt_discount.Text == "")
                        {
                            typeof_Discount1 = "0";
                        }
                        else
                        {
                            typeof_Discount1 = txt_discount.Text;
                        }
                        decimal typeof_Discount2 = Convert.ToDecimal(typeof_Discount1);
                       
                        // The discount is a percentage of the gross amount. Example: quantity 3
                        // and price 200 give g = 600; a 10 discount makes finalcost 60 and the
                        // stored total 540.
                        decimal finalcost = g * typeof_Discount2 / 100;
                        g =g- finalcost;
                        // Stored with plain ToString, unlike the delete handler, which formats
                        // with "#.##".
                        string total1 = g.ToString();
                        drCurrentRow["Column3"] = total1;
                        drCurrentRow["Column7"] = txt_discount.Text;

                        rowIndex++;
                    }


                    // Only the last drCurrentRow needs Add. The earlier targets are rows already
                    // in the table, updated in place.
                    dtCurrentTable.Rows.Add(drCurrentRow);
                    ViewState["CurrentTable"] = dtCurrentTable;


                    grid_conver_enq_qu.DataSource = dtCurrentTable;
                    grid_conver_enq_qu.DataBind();
                    // After the loop, rowIndex equals the old row count, which is the index of the
                    // newly appended last grid row.
                    GridViewRow grid_row = grid_conver_enq_qu.Rows[rowIndex];
                    DropDownList ddl_product_name2 = (DropDownList)grid_row.FindControl("ddl_product_name_gv_mullead");
                    // Type "A" loads the general product list. Otherwise the list comes from the
                    // employee-assigned products for EID, with "-Select-" inserted at index 0; the
                    // delete handler tests for that same text.
                    if (Type == "A")
                    {
                        bind_product_name_dropdown(ddl_product_name2);
                    }
                    else
                    {
                        ecl.bind_employee_assing_product_name_list(ddl_product_name2, user_id.ToString(), EID);
                        ddl_product_name2.Items.Insert(0, "-Select-");
                    }
                }
            }
            // Called after the rebind, because DataBind recreates every row's controls from the
            // table.
            SetPreviousDatalead();


        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Rebuilds the line-item table from the grid without the ticked rows. The first loop only
    /// checks whether any delete box is ticked; if none is, nothing changes.
    /// </summary>
    protected void btn_delete_itemlead_Click(object sender, EventArgs e)
    {
        try
        {
            int check = 0;
            int is_row = 0;
            for (int i = 1; i <= grid_conver_enq_qu.Rows.Count; i++)
            {
                CheckBox chk = (CheckBox)grid_conver_enq_qu.Rows[is_row].FindControl("chk_delete11");
                if (chk.Checked)
                {
                    check = 1;
                    break;
                }
                ++is_row;
            }
            if (check == 1)
            {
                if (ViewState["CurrentTable"] != null)
                {
                    // Builds a new table with the nine columns instead of reusing the ViewState
                    // table. Row contents come only from the grid controls.
                    DataTable dtCurrentTable = new DataTable();
                    DataRow drCurrentRow = null;
                    dtCurrentTable.Columns.Add(new DataColumn("pid", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column1", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column2", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column3", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column4", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column5", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column6", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("Column7", typeof(string)));
                    dtCurrentTable.Columns.Add(new DataColumn("product_delete", typeof(string)));
                    drCurrentRow = dtCurrentTable.NewRow();
                    drCurrentRow["Column1"] = string.Empty;
                    drCurrentRow["Column2"] = string.Empty;
                    drCurrentRow["Column3"] = string.Empty;
                    drCurrentRow["Column4"] = string.Empty;
                    drCurrentRow["Column5"] = string.Empty;
                    drCurrentRow["Column6"] = string.Empty;
                    drCurrentRow["pid"] = string.Empty;
                    drCurrentRow["product_delete"] = string.Empty;
                    // This all-empty row, whose Column7 is left DBNull, stays at index 0. Its
                    // product_delete is not "1", so it survives the delete pass, and the rebuilt
                    // table is this row plus every kept grid row.
                    dtCurrentTable.Rows.Add(drCurrentRow);

                    DataRow dr = null;
                    // Always true, since the blank row was just added.
                    if (dtCurrentTable.Rows.Count > 0)
                    {
                        int rowIndex = 0;
                        for (int i = 1; i <= grid_conver_enq_qu.Rows.Count; i++)
                        {
                            DropDownList ddl_product_model = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("ddl_product_model_namelead");
                            DropDownList ddl_product_name = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("ddl_product_name_gv_mullead");
                            Label lbl_pid = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("lbl_pid_gv11");
                            TextBox txt_quantity = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[2].FindControl("txt_quantity_gvlead");
                            TextBox txt_price = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[3].FindControl("txt_Price_gvlead1");
                            Label txt_total = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[5].FindControl("txt_total_gvlead");
                            TextBox txt_proDesc = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("txt_product_desc_gridviewlead");
                            TextBox txt_discount = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[4].FindControl("txt_mul_pro_discountlead");

                            CheckBox chk = (CheckBox)grid_conver_enq_qu.Rows[rowIndex].FindControl("chk_delete11");

                            if (txt_discount.Text == "")
                            {
                                txt_discount.Text = "0";
                            }
                            // A grid row is carried over when its product isn't "-Select-", or its
                            // model dropdown's Text (the selected value) is non-empty, or it has a
                            // pid. Rows with none of these are dropped even if unticked.
                            if (ddl_product_name.SelectedItem.Text != "-Select-" || ddl_product_model.Text != "" || lbl_pid.Text != "")
                            {
                                dr = dtCurrentTable.NewRow();
                                // DropDownList.Text returns the selected value, so Column4 here
                                // holds the model's value.
                                dr["Column4"] = ddl_product_model.Text;
                                dr["Column5"] = ddl_product_name.SelectedItem.Text;
                                dr["pid"] = lbl_pid.Text.ToString();
                                dr["Column6"] = txt_proDesc.Text;
                                if (txt_quantity.Text == "")
                                {
                                    txt_quantity.Text = "0";
                                }

                                dr["Column1"] = txt_quantity.Text;
                                if (txt_price.Text == "")
                                {
                                    txt_price.Text = "0";
                                }
                                dr["Column2"] = txt_price.Text;



                                decimal g = (Convert.ToDecimal(txt_quantity.Text) * Convert.ToDecimal(txt_price.Text));
                                string typeof_Discount1 = "";
                                if (txt_discount.Text == "")
                                {
                                    typeof_Discount1 = "0";
                                }
                                else
                                {
                                    typeof_Discount1 = txt_discount.Text;
                                }
                                decimal typeof_Discount2 = Convert.ToDecimal(typeof_Discount1);
                               
                                decimal finalcost = g * typeof_Discount2 / 100;
                                g =g- finalcost;
                                // The "#.##" format drops trailing zeros and gives an empty string
                                // for zero. For example, 540 becomes "540", 540.5 becomes "540.5",
                                // and 0 becomes "".
                                string total1 = g.ToString("#.##");

                                dr["Column3"] = total1;
                                dr["Column7"] = txt_discount.Text;
                                // The ticked state is kept as a "1"/"0" marker, so rows are
                                // removed only after every grid row has been read.
                                if (chk.Checked)
                                {
                                    dr["product_delete"] = "1";
                                }
                                else
                                {
                                    dr["product_delete"] = "0";
                                }
                                dtCurrentTable.Rows.Add(dr);
                            }
                            rowIndex++;
                        }

                        // Delete followed by AcceptChanges physically removes the row, so later
                        // rows shift down and j-- re-examines the same index. Without
                        // AcceptChanges the row would stay in Rows as Deleted, and reading its
                        // column would throw.
                        for (int j = 0; j < dtCurrentTable.Rows.Count; j++)
                        {
                            string product_delete1 = dtCurrentTable.Rows[j]["product_delete"].ToString();
                            if (product_delete1 == "1")
                            {
                                rowIndex--;
                                dtCurrentTable.Rows[j].Delete();
                                dtCurrentTable.AcceptChanges();
                                j--;

                            }

                        }
                        ViewState["CurrentTable"] = dtCurrentTable;

                        grid_conver_enq_qu.DataSource = dtCurrentTable;
                        grid_conver_enq_qu.DataBind();
                        // Refills the product list of the last grid row. When every product row
                        // was ticked, only the leading blank row remains, and that row is filled.
                        GridViewRow grid_row = grid_conver_enq_qu.Rows[grid_conver_enq_qu.Rows.Count - 1];
                        DropDownList ddl_product_name2 = (DropDownList)grid_row.FindControl("ddl_product_name_gv_mullead");
                        if (Type == "A")
                        {
                            bind_product_name_dropdown(ddl_product_name2);
                        }
                        else
                        {
                            ecl.bind_employee_assing_product_name_list(ddl_product_name2, user_id.ToString(), EID);
                            ddl_product_name2.Items.Insert(0, "-Select-");
                        }

                    }
                }
                // Runs whenever some row was ticked, even when ViewState held no table.
                SetPreviousDatalead();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Saves an edited enquiry row. It first reconciles Add_Multiple_ECode with the ticked
    /// employees, then runs the EnquiryMaster update through GetData, and finally rebinds the list.
    /// </summary>
    protected void gv_leads_list_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        try
        {
            // cn is a shared connection. Each command below opens it just before running and
            // closes it right after, so it is closed between steps.
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            string Rowid = ((Label)gv_leads_list.Rows[e.RowIndex].FindControl("lbl_lead_rowid")).Text;
            string CName = ((TextBox)gv_leads_list.Rows[e.RowIndex].FindControl("txt_lead_cust_name")).Text;
            string PName = ((TextBox)gv_leads_list.Rows[e.RowIndex].FindControl("txt_lead_person_name")).Text;
            string sub = ((TextBox)gv_leads_list.Rows[e.RowIndex].FindControl("txt_lead_sub")).Text;
            CheckBoxList ddl_employee_name = (CheckBoxList)gv_leads_list.Rows[e.RowIndex].FindControl("ddl_lead_employee_update");
            string EmailId = ((TextBox)gv_leads_list.Rows[e.RowIndex].FindControl("txt_lead_email")).Text.TrimStart().TrimEnd();
            DropDownList CrState = ((DropDownList)gv_leads_list.Rows[e.RowIndex].FindControl("ddldistrict_lead"));
            DropDownList ddcstate = ((DropDownList)gv_leads_list.Rows[e.RowIndex].FindControl("ddl_lead_state"));
            string Mobile = ((TextBox)gv_leads_list.Rows[e.RowIndex].FindControl("txt_lead_mobile")).Text;
            string mob = "";
            string mob2 = "";
            // Joins the ticked employees' display texts with ", ". Example: ticking A and B builds
            // "A, B, ", which the two TrimEnd calls reduce to "A, B".
            foreach (ListItem item in ddl_employee_name.Items)
            {
                if (item.Selected)
                {
                    mob = item.Text;
                    mob2 = mob2 + mob + ',' + ' ';
                }
            }
            string mob3 = mob2.TrimEnd(' ');
            mob2 = mob3.TrimEnd(',');
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;

            // A batch of an update followed by a select of the same row. It runs only at GetData
            // below, after the employee-code changes.
            cmd.CommandText = "update EnquiryMaster set CName=@CName,PName=@PName,Crstate=@CrState,sub=@sub,email=@email,mobile=@mobile,EMP_code=@EMP_code,district=@district,EmpName=@EmpName  where Rowid=@Rowid and user_id=" + user_id + ";select CName, PName,CrState,sub,email,mobile,EMP_code,district,EmpName from EnquiryMaster  where user_id=" + user_id + " and Rowid= @Rowid";
            cmd.Parameters.Add("@Rowid", SqlDbType.VarChar).Value = Rowid;
            cmd.Parameters.Add("@CName", SqlDbType.VarChar).Value = CName;
            cmd.Parameters.Add("@PName", SqlDbType.VarChar).Value = PName;
            cmd.Parameters.Add("@CrState", SqlDbType.VarChar).Value = ddcstate.SelectedItem.Text;
            cmd.Parameters.Add("@email", SqlDbType.VarChar).Value = EmailId;
            cmd.Parameters.Add("@mobile", SqlDbType.VarChar).Value = Mobile;
            cmd.Parameters.Add("@sub", SqlDbType.VarChar).Value = sub;
            cmd.Parameters.Add("@district", SqlDbType.VarChar).Value = CrState.SelectedItem.Text;
            cmd.Parameters.Add("@EmpName", SqlDbType.VarChar).Value = mob2;
            // For a CheckBoxList, SelectedValue is the value of the first ticked item, or an empty
            // string when none is ticked.
            cmd.Parameters.Add("@EMP_code", SqlDbType.VarChar).Value = ddl_employee_name.SelectedValue.ToString();
            string currentcode = "";
            // Fetches the employee codes already assigned to this enquiry.
            SqlDataAdapter ecode_adt = new SqlDataAdapter("select Eid,ecode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=" + user_id + "", dbconnect.getConnection());
            ecode_adt.SelectCommand.Parameters.Add("@Rowid", SqlDbType.VarChar).Value = Rowid;
            DataTable dt1 = new DataTable();
            ecode_adt.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr2 in dt1.Rows)
                {

                    string ecode = dr2["ecode"].ToString();
                    // Each code is wrapped in commas so the Contains checks below match whole
                    // codes only. Codes E1 and E12 give ",E1,,E12,", where ",E1," matches but
                    // ",E2," does not.
                    currentcode = currentcode + "," + ecode.TrimEnd(',') + ",";

                }

            }
            foreach (ListItem CH in ddl_employee_name.Items)
            {

                string s = "";
                string ID = "";
                // Ticked codes not yet stored are inserted, and unticked codes that are stored are
                // deleted. A ticked code already stored, or an unticked one not stored, is left as
                // is.
                if (CH.Selected)
                {

                    string text = CH.Text;
                    s = CH.Value;
                    if (!(currentcode.Contains("," + s + ",")))
                    {
                        SqlCommand eid_cmd = new SqlCommand("select EID from employeemaster where ECode=@ECode and user_id=" + user_id + "", cn);
                        eid_cmd.Parameters.Add("@ECode", SqlDbType.VarChar).Value = s;
                        cn.Open();
                        // ExecuteScalar returns null when no employee matches, and
                        // Convert.ToString turns that into an empty string.
                        ID = Convert.ToString(eid_cmd.ExecuteScalar());
                        cn.Close();
                        SqlCommand Add_Multiple_empName = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                        Add_Multiple_empName.CommandType = CommandType.StoredProcedure;
                        Add_Multiple_empName.Parameters.Add("@Rowid", SqlDbType.Int).Value = Rowid;
                        Add_Multiple_empName.Parameters.Add("@Status", SqlDbType.VarChar).Value = "";
                        Add_Multiple_empName.Parameters.Add("@EID", SqlDbType.Int).Value = ID;
                        Add_Multiple_empName.Parameters.Add("@ECode", SqlDbType.VarChar).Value = s;
                        Add_Multiple_empName.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;
                        if (EID == ID)
                        {
                            Add_Multiple_empName.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                        }
                        else
                        {
                            Add_Multiple_empName.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                        }
                        cn.Open();
                        Add_Multiple_empName.ExecuteNonQuery();
                        cn.Close();

                    }

                }
                else
                {
                    s = CH.Value;
                    if (currentcode.Contains("," + s + ","))
                    {
                        // Removes the assignment by enquiry row id and code only.
                        string delucode = "delete from Add_Multiple_ECode where Rowid=@Rowid and ECode=@ECode";
                        cn.Open();
                        SqlCommand cmd2 = new SqlCommand(delucode, cn);
                        cmd2.Parameters.Add("@Rowid", SqlDbType.VarChar).Value = Rowid;
                        cmd2.Parameters.Add("@ECode", SqlDbType.VarChar).Value = s;
                        SqlDataAdapter adt = new SqlDataAdapter(cmd2);
                        cmd2.ExecuteNonQuery();
                        cn.Close();
                    }
                }
            }

            // Leaves edit mode before rebinding.
            gv_leads_list.EditIndex = -1;

            // The EnquiryMaster update is written here. If an earlier step threw, the assignment
            // inserts and deletes already run stay in place while the enquiry row keeps its old
            // values.
            gv_leads_list.DataSource = GetData(cmd);
            lblInsert1.Text = "Record Updated successfully.";
            // Passes both date boxes exactly as typed. The edit and cancel handlers instead clear
            // both when either box is empty.
            bind_leads_list(txt_lead_from_date_search.Text,txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Opens a leads row for editing. It sets EditIndex, rebinds so the edit template's controls
    /// exist, fills the state, district and employee lists, and ticks the employees already
    /// assigned.
    /// </summary>
    protected void gv_leads_list_RowEditing(object sender, GridViewEditEventArgs e)
    {
        try
        {
            lblInsert1.Text = "";
            lbl_lea.Text = "";
            gv_leads_list.EditIndex = e.NewEditIndex;
            // If either date box is empty, both date filters are dropped.
            if (txt_lead_from_date_search.Text == "" || txt_lead_to_date_search.Text == "")
            {
                bind_leads_list("", "");
            }
            else
            {
                bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
            }


            // Must come after the rebind above, since the edit template controls exist only once
            // the grid is bound with the new EditIndex.
            GridViewRow row = gv_leads_list.Rows[e.NewEditIndex];
            string Rowid = ((Label)row.FindControl("lbl_lead_rowid")).Text;


            Label lbl_CrState = ((Label)row.FindControl("lbllead_city_edit"));

            Label lbl_CrState1 = (Label)row.FindControl("lblstate_lead");
            DropDownList CrState1 = (DropDownList)row.FindControl("ddldistrict_lead");
            DropDownList ddcstate = (DropDownList)row.FindControl("ddl_lead_state");
            ecl.bind_states_list(ddcstate);
            ecl._bind_cities_name_list_update(CrState1, Convert.ToString(user_id));
            // The row's current district, and its state, become item 0. A dropdown with no other
            // selection shows that first item. With no current district, "-Select-" is inserted
            // instead and the state list is left as bound.
            if (lbl_CrState.Text == "")
            {
                CrState1.Items.Insert(0, "-Select-");
            }
            else
            {
                CrState1.Items.Insert(0, lbl_CrState.Text);
                ddcstate.Items.Insert(0, lbl_CrState1.Text);
            }
            CheckBoxList ddl_employee_name = (CheckBoxList)row.FindControl("ddl_lead_employee_update");
            ecl.bind_Employee_list1(ddl_employee_name, Convert.ToString(user_id));
            Label lbl_EMP_code = (Label)row.FindControl("lbl_employee_code_val_lead");
            if (lbl_EMP_code.Text != "")
            {
                // Setting SelectedValue clears other ticks and ticks the matching item. A value
                // not in the list throws ArgumentOutOfRangeException, which the catch below logs.
                ddl_employee_name.SelectedValue = lbl_EMP_code.Text;
            }
            string currentcode = "";

            // Collects the codes of employees assigned to this enquiry through Add_multiple_ECode.
            SqlDataAdapter ecode_adt = new SqlDataAdapter("select distinct e.EName,e.ECode from Add_multiple_ECode a left join EmployeeMaster e on e.EID=a.EID where Rowid=@Rowid and e.user_id=" + user_id + "", dbconnect.getConnection());
            ecode_adt.SelectCommand.Parameters.Add("@Rowid", SqlDbType.VarChar).Value = Rowid;
            DataTable dt1 = new DataTable();
            ecode_adt.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {

                foreach (DataRow dr3 in dt1.Rows)
                {

                    string ename = dr3["ECode"].ToString();
                    currentcode = currentcode + "," + ename.TrimEnd(',') + ",";

                }

            }
            // Ticks every item whose value appears as ",code," in the list built above, the same
            // whole-code match the update handler uses.
            for (int i = 0; i < ddl_employee_name.Items.Count; i++)
            {
                if (currentcode.Contains("," + ddl_employee_name.Items[i].Value + ","))
                {

                    ddl_employee_name.Items[i].Selected = true;
                }


            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Leaves edit mode, clears the status labels, and rebinds with the same date-box rule as
    /// editing.
    /// </summary>
    protected void gv_leads_list_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        try
        {
            lbl_lea.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lblInsert1.Text = "";

            gv_leads_list.EditIndex = -1;
            if (txt_lead_from_date_search.Text == "" || txt_lead_to_date_search.Text == "")
            {
                bind_leads_list("", "");
            }
            else
            {
                bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Runs the given command as text on the shared cn. Fill runs every statement in the batch and
    /// keeps the first result set, which for the update batch is its select.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;

        DataTable dt = new DataTable();
        SqlDataAdapter sda = new SqlDataAdapter();
        cmd.CommandType = CommandType.Text;
        cmd.Connection = cn;
        cn.Open();
        sda.SelectCommand = cmd;
        sda.Fill(dt);
        cn.Close();
        return dt;
    }

    public void bind_lead_district_name_dropdown(DropDownList ddl_district)
    {
    }

    /// <summary>
    /// The search handlers share one pattern. Each hides the message labels, clears the summary
    /// session dates and labels, stores a WHERE fragment in the input field, and rebinds with the
    /// date boxes. Single quotes are doubled so they stay inside the SQL literal, for example "St.
    /// John's" becomes "St. John''s".
    /// </summary>
    protected void ddl_district_lead_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
            Session["summary_from_date"] = "";

            Session["summary_to_date"] = "";
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lbl_search_lead_msg.Text = "";
            hf_search_click.Value = "1";
            
            // Matches any district containing the selected text, trimmed of spaces at both ends.
            input = " district like '%" + ddl_district_lead_search.SelectedItem.Text.TrimEnd().TrimStart().Replace("'", "''") + "%'";
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    protected void ddl_state_lead_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
            Session["summary_from_date"] = "";

            Session["summary_to_date"] = "";
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lbl_search_lead_msg.Text = "";
            hf_search_click.Value = "1";
            // Same substring match on CrState, but the state text is not trimmed.
            input = " CrState like '%" + ddl_state_lead_search.SelectedItem.Text.Replace("'", "''") + "%'";
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    protected void ddl_employee_wise_leads_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lbl_search_lead_msg.Text = "";
            hf_search_click.Value = "1";
            // Exact match on employee code, using the selected value rather than the text. The
            // employee's EID is also looked up, and the Areawise result with "E" is stored in the
            // states field before rebinding.
            string employee_code = ddl_employee_wise_leads_search.SelectedValue.Replace("'", "''");
            input = " EMP_code='" + employee_code + "'";
            string enq_userid = dbconnect.ExecScal(" select EID from EmployeeMaster where user_id=" + user_id + " and ECode='" + employee_code + "'");
            Area area = new Area();
            states = area.Areawise(enq_userid, user_id, "E");
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }


    }
    protected void ddl_lead_search_grade_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
            Session["summary_from_date"] = "";

            Session["summary_to_date"] = "";
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lbl_search_lead_msg.Text = "";
            // Exact match on grade text. Unlike the other search handlers, this one leaves
            // hf_search_click unchanged.
            input = " enq_grade='" + ddl_lead_search_grade.SelectedItem.Text.Replace("'", "''") + "'";
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void txt_search_lead_TextChanged(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
            Session["summary_from_date"] = "";

            Session["summary_to_date"] = "";
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            lbl_search_lead_msg.Text = "";
            // Search mode "1" filters by customer name and "2" by subject. Any other mode leaves
            // input as it was from the previous search.
            if (ddl_search_lead.SelectedValue.ToString() == "1")
            {
                input = " CName like '%" + txt_search_lead.Text.Replace("'", "''") + "%'";
            }

            else if (ddl_search_lead.SelectedValue.ToString() == "2")
            {
                input = " sub like '%" + txt_search_lead.Text.Replace("'", "''") + "%'";
            }
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
}
