/*
 * Handles the admin page's close-confirmation popup and the editable multi-product grid. The close
 * links put a row id and a mode flag into hidden fields and open a modal. The Yes handler reads
 * those fields to decide which record, or which checked grid rows, to close with the chosen
 * reason, then rebinds the matching list. The product grid keeps its rows in a DataTable stored in
 * ViewState under "CurrentTable": SetInitialRow creates it, AddNewRowToGrid copies typed input
 * into it and appends a row, and SetPreviousData refills the controls and footer total after each
 * rebind. Dropdown handlers chain product name to model list to price through stored procedures,
 * and all of them share the page's adt and dt fields.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.HtmlControls;
public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    #region "delete_close"
    /// <summary>
    /// Picks the target from hidden-field state left by the link handlers. hf_enq_or_quo set to
    /// "Quot" selects the quotation path; any other value selects the enquiry or lead path. A
    /// single id is taken from HiddenField_enq_id first, then from HiddenField_close. When neither
    /// is set, en_qu_lead chooses which grid's checked rows are closed as a batch. Every path
    /// closes through update_quotation_ref_to_enquiry_close with the selected reason text and then
    /// rebinds the affected list.
    /// </summary>
    protected void btn_yes_delete_close_Click(object sender, EventArgs e)
    {
        // The search box is cleared first, so the filtered rebinds below send an empty search text
        // even while a search column is still selected.
        txt_search.Text = "";
        try
        {
            if (hf_enq_or_quo.Value == "Quot")
            {
                if (HiddenField_enq_id.Value != "")
                {
                    string id = HiddenField_enq_id.Value;
                    update_quotation_ref_to_enquiry_close(id, ddl_delete_close_reason.SelectedItem.Text);
                    lbl_quotation_up_dele_msg.Text = "Quotation Closed successfully.";
                    // The rebind keeps the current filter. With no column chosen, the list is
                    // unfiltered. With a column chosen but either date box blank, it filters
                    // without dates. With both dates filled, it also filters by the date range.
                    if (ddl_search_value.SelectedItem.Text == "-Select-")
                    {
                        bind_emp_grid(EID, "", "", "", "");
                    }
                    else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                    }
                    else
                    {
                        bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
                }
                else if (HiddenField_close.Value != "")
                {
                    string id = HiddenField_close.Value;
                    update_quotation_ref_to_enquiry_close(id, ddl_delete_close_reason.SelectedItem.Text);
                    lbl_quotation_up_dele_msg.Text = "Quotation closed successfully.";
                    if (ddl_search_value.SelectedItem.Text == "-Select-")
                    {
                        bind_emp_grid(EID, "", "", "", "");
                    }
                    else if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                    }
                    else
                    {
                        bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
                }
            }
            else
            {
                // On the enquiry side, every single-record close rebinds the full enquiry list
                // with no filter.
                if (HiddenField_enq_id.Value != "")
                {
                    string lead_row_id = HiddenField_enq_id.Value;
                    update_quotation_ref_to_enquiry_close(lead_row_id, ddl_delete_close_reason.SelectedItem.Text);
                    lbl_delete_up_enq_mag.Text = "Enquiry Closed successfully.";
                    bind_enquiry_list(EID, "", "", "", "");
                }
                else if (hf_lead_quo_enq_type.Value == "Leads" && HiddenField_close.Value != "")
                {
                    string id = HiddenField_close.Value;
                    update_quotation_ref_to_enquiry_close(id, ddl_delete_close_reason.SelectedItem.Text);
                    bind_leads_list("", "");
                }
                else if (HiddenField_close.Value != "")
                {
                    string id = HiddenField_close.Value;
                    update_quotation_ref_to_enquiry_close(id, ddl_delete_close_reason.SelectedItem.Text);
                    lbl_delete_up_enq_mag.Text = "Enquiry closed successfully.";
                    bind_enquiry_list(EID, "", "", "", "");
                }
                else
                {
                    // i counts how many checked rows were closed in the batch; it decides whether
                    // the no-selection alert is shown.
                    int i = 0;
                    if (en_qu_lead.Value == "Lead")
                    {

                        // Each grid row's checkbox and row-id label are found by their template
                        // IDs, and only checked rows are closed. The loop runs over the rows
                        // currently bound, so checked rows on other pages of the grid are not
                        // included.
                        for (int j = 0; j <= gv_leads_list.Rows.Count - 1; j++)
                        {
                            GridViewRow gv1 = gv_leads_list.Rows[j];
                            CheckBox chk = (CheckBox)gv1.FindControl("chk_lead");


                            Label lbl_lead_rowid = (Label)gv1.FindControl("lbl_lead_rowid1");

                            string lead_rowid = lbl_lead_rowid.Text;
                            if (chk.Checked)
                            {
                                i++;
                                update_quotation_ref_to_enquiry_close(lead_rowid, ddl_delete_close_reason.SelectedItem.Text);
                            }
                        }
                        // The list is rebound and the success label is shown before the i == 0
                        // check below. With nothing checked, the list still reloads and the label
                        // is set before the alert.
                        bind_leads_list("", "");
                        lbl_lea.Visible = true;
                        lbl_lea.Text = "Selected Record close successfully";
                    }
                    else if (en_qu_lead.Value == "Enquiry")
                    {

                        for (int j = 0; j <= gvShowModelDetails.Rows.Count - 1; j++)
                        {
                            GridViewRow gv1 = gvShowModelDetails.Rows[j];
                            CheckBox chk = (CheckBox)gv1.FindControl("chk");


                            Label lbl_enq_rowid = (Label)gv1.FindControl("lbl_enq_rowid1");
                            string enq_rowid = lbl_enq_rowid.Text;
                            if (chk.Checked)
                            {
                                i++;
                                update_quotation_ref_to_enquiry_close(enq_rowid, ddl_delete_close_reason.SelectedItem.Text);
                            }
                        }
                        bind_enquiry_list(EID, "", "", "", "");
                        selectrec.Visible = true;
                        selectrec.Text = "Selected Record close successfully";
                    }
                    else if (en_qu_lead.Value == "Quotation")
                    {

                        // This is the quotation batch. It follows the same pattern over gvEmp and
                        // its own checkbox and row-id label IDs, then rebinds the quotation grid
                        // unfiltered.
                        for (int j = 0; j <= gvEmp.Rows.Count - 1; j++)
                        {
                            GridViewRow gv1 = gvEmp.Rows[j];
                            CheckBox chk = (CheckBox)gv1.FindControl("chk_Quotation");


                            Label lbl_quo_rowid = (Label)gv1.FindControl("lbl_quo_rowid");
                            string quo_rowid = lbl_quo_rowid.Text;
                            if (chk.Checked)
                            {
                                i++;
                                update_quotation_ref_to_enquiry_close(quo_rowid, ddl_delete_close_reason.SelectedItem.Text);
                            }
                        }
                        bind_emp_grid(EID, "", "", "", "");
                        lbl_quot.Visible = true;
                        lbl_quot.Text = "Selected Record close successfully";

                    }


                    // The alert covers two cases: no row was checked, or en_qu_lead matched none
                    // of the three grids. The return skips the reset below, so both mode flags
                    // stay set for the next attempt.
                    if (i == 0)
                    {
                        ScriptManager.RegisterStartupScript(this, GetType(), "key3", "alert('Please select records to send admin.');", true);
                        return;
                    }
                }
            }
            // The mode flags are cleared so a later confirmation does not reuse this mode. The id
            // fields are left alone because the link handlers overwrite them before each new
            // close.
            hf_enq_or_quo.Value = "";
            en_qu_lead.Value = "";


        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the user gets no message from this handler.
            // Rows closed before the failure are not undone here.
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Cancel only clears both status labels and hides the popup. The hidden-field state stays
    /// until the next close link overwrites it.
    /// </summary>
    protected void btn_no_delete_close_Click(object sender, EventArgs e)
    {
        lbl_quotation_up_dele_msg.Text = "";
        lbl_delete_up_enq_mag.Text = "";
        ModalPopupExtender_delete_close.Hide();
    }
    /// <summary>
    /// This is the close link on a quotation row, and its CommandArgument carries the row id.
    /// HiddenField_enq_id is emptied because the Yes handler checks that field before
    /// HiddenField_close.
    /// </summary>
    protected void lnkclose_Click(object sender, EventArgs e)
    {
        lbl_quotation_up_dele_msg.Text = "";
        lbl_delete_up_enq_mag.Text = "";

        try
        {
            bind_enquiry_end_status();
            LinkButton lnkclose_edit = (LinkButton)sender;
            string id = lnkclose_edit.CommandArgument.ToString();

            HiddenField_close.Value = id;
            HiddenField_enq_id.Value = "";
            hf_enq_or_quo.Value = "Quot";

            // The popup opens only after all hidden fields are set, so the Yes handler reads a
            // consistent mode and id.
            ModalPopupExtender_delete_close.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// This is the close link on an enquiry row. It sets up the same hidden fields as
    /// lnkclose_Click but uses mode "Enqu". It also clears hf_lead_quo_enq_type, so the Yes handler
    /// takes the plain enquiry branch instead of the leads branch.
    /// </summary>
    protected void lnkclose1_Click(object sender, EventArgs e)
    {
        lbl_delete_up_enq_mag.Text = "";

        try
        {
            hf_lead_quo_enq_type.Value = "";
            bind_enquiry_end_status();
            LinkButton lnkclose_edit = (LinkButton)sender;
            string id = lnkclose_edit.CommandArgument.ToString();
            HiddenField_close.Value = id;
            HiddenField_enq_id.Value = "";
            hf_enq_or_quo.Value = "Enqu";

            ModalPopupExtender_delete_close.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    #endregion

    #region add multiple products
    protected void ButtonAdd_Click(object sender, EventArgs e)
    {
        try
        {
            AddNewRowToGrid();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Saves what the user typed in every grid row into the ViewState table, appends one row,
    /// rebinds, and restores the typed values through SetPreviousData. The restore is needed
    /// because DataBind recreates the row controls from the table. If the table is missing or
    /// empty, nothing is added, but SetPreviousData still runs.
    /// </summary>
    private void AddNewRowToGrid()
    {
        try
        {
            lblInsert0.Text = "";
            int rowIndex = 0;
            if (ViewState["CurrentTable"] != null)
            {
                DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
                DataRow drCurrentRow = null;
                if (dtCurrentTable.Rows.Count > 0)
                {
                    // Each pass writes grid row rowIndex into its table row (table row 0 is the
                    // empty starting row); the last grid row gets a new DataRow, appended after
                    // the loop.
                    for (int i = 1; i <= dtCurrentTable.Rows.Count; i++)
                    {


                        DropDownList ddl_product_list = (DropDownList)gv_add_multiple_product.Rows[rowIndex].Cells[0].FindControl("ddl_product_model_name");
                        DropDownList ddl_brand_list = (DropDownList)gv_add_multiple_product.Rows[rowIndex].Cells[0].FindControl("ddl_product_name_gv_mul");

                        Label lbl_pid = (Label)gv_add_multiple_product.Rows[rowIndex].Cells[0].FindControl("lbl_pid_gv");
                        TextBox txt_quantity_gv = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[2].FindControl("txt_quantity_gv");
                        TextBox txt_Price_gv = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[3].FindControl("txt_Price_gv");
                        Label lbl_total_gv = (Label)gv_add_multiple_product.Rows[rowIndex].Cells[5].FindControl("txt_total_gv");
                        TextBox txt_product_desc_gridview = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[1].FindControl("txt_product_desc_gridview");
                        TextBox txt_mul_pro_discount = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[4].FindControl("txt_mul_pro_discount");
                        // A blank quantity, price or discount is written back into its textbox as
                        // "0", so the calculation and the saved row both see zero instead of
                        // failing to convert an empty string.
                        if (txt_mul_pro_discount.Text == "")
                        {
                            txt_mul_pro_discount.Text = "0";
                        }
                        // Grid row n writes into table row n+1. The last grid row has no such
                        // table row, so a new row is created for it and appended after the loop.
                        // Example: with 2 table rows, grid row 0 overwrites table row 1 and grid
                        // row 1 becomes a new third row.
                        drCurrentRow = rowIndex + 1 < dtCurrentTable.Rows.Count ? dtCurrentTable.Rows[rowIndex + 1] : dtCurrentTable.NewRow();
                        drCurrentRow["Column4"] = ddl_product_list.SelectedItem.Text;
                        drCurrentRow["Column5"] = ddl_brand_list.SelectedItem.Text;
                        drCurrentRow["pid"] = lbl_pid.Text;
                        drCurrentRow["Column6"] = txt_product_desc_gridview.Text;
                        if (txt_quantity_gv.Text == "")
                        {
                            txt_quantity_gv.Text = "0";
                        }
                        drCurrentRow["Column1"] = txt_quantity_gv.Text;
                        if (txt_Price_gv.Text == "")
                        {
                            txt_Price_gv.Text = "0";
                        }
                        drCurrentRow["Column2"] = txt_Price_gv.Text;
                        // The line total is quantity × price minus a percentage discount. Example:
                        // 3 × 250 = 750, a discount of 10 removes 75, and 675 is stored in Column3
                        // as a string. Text that is not numeric makes Convert.ToDecimal throw; the
                        // catch logs it, and no row is appended on that click.
                        decimal sub = Convert.ToDecimal(txt_quantity_gv.Text) * Convert.ToDecimal(txt_Price_gv.Text);
                        string _discount_text = "";
                        if (txt_mul_pro_discount.Text == "")
                        {
                            _discount_text = "0";
                        }
                        else
                        {
                            _discount_text = txt_mul_pro_discount.Text;
                        }
                        decimal _discount = Convert.ToDecimal(_discount_text);
                        decimal _dis_mul = (sub * _discount) / 100;
                        sub = sub - _dis_mul;
                        string total = sub.ToString();
                        drCurrentRow["Column3"] = total;
                        drCurrentRow["Column7"] = txt_mul_pro_discount.Text;
                        rowIndex++;
                    }


                    // Only the final new row needs adding. Rows fetched from the table were edited
                    // in place and already belong to it.
                    dtCurrentTable.Rows.Add(drCurrentRow);
                    // The edited table is written back to ViewState so it survives the postback
                    // that the next Add click causes.
                    ViewState["CurrentTable"] = dtCurrentTable;

                    gv_add_multiple_product.DataSource = dtCurrentTable;
                    gv_add_multiple_product.DataBind();
                    // After the loop, rowIndex equals the old row count, which is the index of the
                    // new blank grid row. Only that row's product dropdown is loaded here; earlier
                    // rows get their saved text back from SetPreviousData.
                    GridViewRow gridrow = gv_add_multiple_product.Rows[rowIndex];
                    DropDownList brand_list = (DropDownList)gridrow.FindControl("ddl_product_name_gv_mul");
                    // Type "A" loads the full product list. Any other type loads only the products
                    // assigned to this user through ecl, with a "-Select-" placeholder added at
                    // the top.
                    if (Type == "A")
                    {
                        bind_product_name_dropdown(brand_list);
                    }
                    else
                    {
                        ecl.bind_employee_assing_product_name_list(brand_list, user_id.ToString(), EID);
                        brand_list.Items.Insert(0, "-Select-");
                    }
                }
            }
            SetPreviousData();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Refills grid controls from the ViewState table after a rebind. Table row i feeds grid row
    /// i-1, so the starter row 0 is skipped and the last grid row stays blank for new input. Saved
    /// product and model names are shown by inserting their text at position 0 of each dropdown.
    /// The footer shows the sum of the restored line totals.
    /// </summary>
    private void SetPreviousData()
    {

        try
        {
            int rowIndex = 0;
            if (ViewState["CurrentTable"] != null)
            {
                decimal full_total = 0;
                DataTable dt = (DataTable)ViewState["CurrentTable"];

                if (dt.Rows.Count > 0)
                {
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        DropDownList ddl_model_name = (DropDownList)gv_add_multiple_product.Rows[rowIndex].Cells[1].FindControl("ddl_product_model_name");
                        DropDownList ddl_product_name = (DropDownList)gv_add_multiple_product.Rows[rowIndex].Cells[1].FindControl("ddl_product_name_gv_mul");
                        Label lbl_pid_gv = (Label)gv_add_multiple_product.Rows[rowIndex].Cells[0].FindControl("lbl_pid_gv");
                        TextBox txt_quantity_gv = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[2].FindControl("txt_quantity_gv");
                        TextBox txt_Price_gv = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[3].FindControl("txt_Price_gv");
                        Label txt_total_gv = (Label)gv_add_multiple_product.Rows[rowIndex].Cells[4].FindControl("txt_total_gv");
                        TextBox txt_product_desc_gridview = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[1].FindControl("txt_product_desc_gridview");
                        TextBox txt_mul_pro_discount = (TextBox)gv_add_multiple_product.Rows[rowIndex].Cells[1].FindControl("txt_mul_pro_discount");

                        ddl_model_name.Items.Insert(0, dt.Rows[i]["Column4"].ToString());
                        ddl_product_name.Items.Insert(0, dt.Rows[i]["Column5"].ToString());
                        txt_quantity_gv.Text = dt.Rows[i]["Column1"].ToString();
                        txt_Price_gv.Text = dt.Rows[i]["Column2"].ToString();
                        txt_total_gv.Text = dt.Rows[i]["Column3"].ToString();
                        lbl_pid_gv.Text = dt.Rows[i]["pid"].ToString();
                        txt_product_desc_gridview.Text = dt.Rows[i]["Column6"].ToString();
                        txt_mul_pro_discount.Text = dt.Rows[i]["Column7"].ToString();
                        // Example: line totals "675" and "120" give a footer total of 795. A
                        // Column3 value that cannot be converted throws here, and the catch leaves
                        // the footer label unchanged.
                        full_total = full_total + Convert.ToDecimal(txt_total_gv.Text);
                        rowIndex++;
                    }

                }
                // The footer label is set even when the table holds only the starter row, in which
                // case it shows 0.
                Label lbl_all_quo_total = (Label)gv_add_multiple_product.FooterRow.FindControl("lbl_all_quo_total");
                lbl_all_quo_total.Text = full_total.ToString();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Starts the product grid with one empty row. AddNewRowToGrid fills the string columns as
    /// follows: pid, Column1 quantity, Column2 price, Column3 line total, Column4 model text,
    /// Column5 product text, Column6 description and Column7 discount. This first row becomes table
    /// row 0, which SetPreviousData never reads back.
    /// </summary>
    private void SetInitialRow()
    {
        try
        {
            DataTable dt = new DataTable();
            DataRow dr = null;
            dt.Columns.Add(new DataColumn("pid", typeof(string)));
            dt.Columns.Add(new DataColumn("Column1", typeof(string)));
            dt.Columns.Add(new DataColumn("Column2", typeof(string)));
            dt.Columns.Add(new DataColumn("Column3", typeof(string)));
            dt.Columns.Add(new DataColumn("Column4", typeof(string)));
            dt.Columns.Add(new DataColumn("Column5", typeof(string)));
            dt.Columns.Add(new DataColumn("Column6", typeof(string)));
            dt.Columns.Add(new DataColumn("Column7", typeof(string)));
            dr = dt.NewRow();
            dr["Column1"] = string.Empty;
            dr["Column2"] = string.Empty;
            dr["Column3"] = string.Empty;
            dr["Column4"] = string.Empty;
            dr["Column5"] = string.Empty;
            dr["Column6"] = string.Empty;
            dr["Column7"] = string.Empty;
            dr["pid"] = string.Empty;
            dt.Rows.Add(dr);

            ViewState["CurrentTable"] = dt;

            gv_add_multiple_product.DataSource = dt;
            gv_add_multiple_product.DataBind();
            // Grid row 0 exists because the table has exactly one row. Its product dropdown is
            // loaded the same way as the dropdown of each newly added row.
            GridViewRow gridrow = gv_add_multiple_product.Rows[0];
            DropDownList brand_list = (DropDownList)gridrow.FindControl("ddl_product_name_gv_mul");
            if (Type == "A")
            {
                bind_product_name_dropdown(brand_list);
            }
            else
            {
                ecl.bind_employee_assing_product_name_list(brand_list, user_id.ToString(), EID);
                brand_list.Items.Insert(0, "-Select-");
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Loads the model list for a product name through sp_select_product_model_name_pid, using the
    /// user id and the name's text. Items show "Model Name" and carry "PID" as the value. The list
    /// is cleared and "-Select-" is inserted before the result is bound, and it is bound only when
    /// rows come back.
    /// </summary>
    public void bind_product_dropdown(DropDownList ddl_product, string product_name)
    {
        try
        {
            // adt and dt are page-level fields reused by every query method here, so each call
            // replaces what the previous query left in them.
            adt = new SqlDataAdapter("sp_select_product_model_name_pid", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            adt.SelectCommand.Parameters.Add("@product_name", SqlDbType.VarChar).Value = product_name;
            dt = new DataTable();
            adt.Fill(dt);
            ddl_product.Items.Clear();
            ddl_product.Items.Insert(0, "-Select-");
            if (dt.Rows.Count > 0)
            {
                ddl_product.DataSource = dt;
                ddl_product.DataTextField = "Model Name";
                ddl_product.DataValueField = "PID";
                ddl_product.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Follows the same pattern as bind_product_dropdown but for product names: only the user id is
    /// sent, and items show Product_Name with PID as the value.
    /// </summary>
    public void bind_product_name_dropdown(DropDownList ddl_product)
    {
        try
        {
            adt = new SqlDataAdapter("sp_select_product_name_id", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            dt = new DataTable();
            adt.Fill(dt);
            ddl_product.Items.Clear();
            ddl_product.Items.Insert(0, "-Select-");
            if (dt.Rows.Count > 0)
            {
                ddl_product.DataSource = dt;
                ddl_product.DataTextField = "Product_Name";
                ddl_product.DataValueField = "PID";
                ddl_product.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// When a model is picked in a multi-product row, its value is put into the row's pid label.
    /// The price is then fetched with that value and the model text. The row is found through the
    /// sender's NamingContainer. If the query returns no row, the price box is set to "0".
    /// </summary>
    protected void ddl_product_model_name_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl_product_modal = (DropDownList)sender;

            DropDownList ddl_product = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddl_product_modal.NamingContainer;
            GridViewRow row1 = (GridViewRow)ddl_product.NamingContainer;
            if (row != null)
            {
                int rowIndex = row.RowIndex;
                DropDownList ddl_product_name = (DropDownList)gv_add_multiple_product.FindControl("ddl_product_name_gv_mul");
                string brandName = ((DropDownList)row.FindControl("ddl_product_model_name")).SelectedItem.Value;
                string model_name = ((DropDownList)row.FindControl("ddl_product_model_name")).SelectedItem.Text;

                TextBox txt_product_desc_gridview = (TextBox)row.FindControl("txt_product_desc_gridview");
                TextBox txt_Price_gv = (TextBox)row.FindControl("txt_Price_gv");
                Label lbl_pid_gv = (Label)row.FindControl("lbl_pid_gv");
                lbl_pid_gv.Text = brandName;
                adt = new SqlDataAdapter("sp_select_product_name", dbconnect.getConnection());
                adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                adt.SelectCommand.Parameters.Add("@PID", SqlDbType.BigInt).Value = brandName;
                adt.SelectCommand.Parameters.Add("@model_name", SqlDbType.VarChar).Value = model_name;
                dt = new DataTable();
                adt.Fill(dt);
                if (dt.Rows.Count > 0)
                {

                    // The price text is trimmed at both ends, so padding spaces from the result do
                    // not reach the price box that AddNewRowToGrid later converts.
                    string _price = dt.Rows[0]["ProductPrice"].ToString().TrimEnd(' ');
                    string price = _price.TrimStart(' ');
                    txt_Price_gv.Text = price;
                }
                else
                {
                    txt_Price_gv.Text = "0";
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Picking a product name in a multi-product row reloads only that row's model dropdown by the
    /// product's text. This is the first step of the name → model → price chain.
    /// </summary>
    protected void ddl_product_name_gv_mul_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl_product = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddl_product.NamingContainer;
            if (row != null)
            {
                int rowIndex = row.RowIndex;

                string product_name = ((DropDownList)row.FindControl("ddl_product_name_gv_mul")).SelectedItem.Text;

                DropDownList ddl_product_model_name = (DropDownList)row.FindControl("ddl_product_model_name");
                bind_product_dropdown(ddl_product_model_name, product_name);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Same cascade for a grid that uses the ddlProduct_name and ddl_modelName controls; the model
    /// list is reloaded for the row that raised the event.
    /// </summary>
    protected void ddlProduct_name_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl_product = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddl_product.NamingContainer;
            if (row != null)
            {
                int rowIndex = row.RowIndex;
                string product_name = ((DropDownList)row.FindControl("ddlProduct_name")).SelectedItem.Text;
                DropDownList ddl_Modal_name = (DropDownList)row.FindControl("ddl_modelName");
                bind_product_dropdown(ddl_Modal_name, product_name);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Same cascade for the quotation grid, whose rows use the ddlProduct_name_quotation and
    /// ddl_modelName_quotation controls.
    /// </summary>
    protected void ddlProduct_name_quotation_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblInsert0.Text = "";
            DropDownList ddl_product = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddl_product.NamingContainer;
            if (row != null)
            {
                int rowIndex = row.RowIndex;
                string product_name = ((DropDownList)row.FindControl("ddlProduct_name_quotation")).SelectedItem.Text;

                DropDownList ddl_Modal_name = (DropDownList)row.FindControl("ddl_modelName_quotation");
                bind_product_dropdown(ddl_Modal_name, product_name);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Loads the follow-up rows for an enquiry or quotation id into the grid passed in. The submit
    /// control is shown either way, so a first follow-up can be added. With no rows, binding an
    /// empty data source clears any earlier rows and the grid is hidden.
    /// </summary>
    public void showquotation_followup_datails(string quotation_id, GridView gv_show_data)
    {
        try
        {

            adt = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = quotation_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                follwup_update_submit.Visible = true;
                gv_show_data.Visible = true;
                gv_show_data.DataSource = dt;
                gv_show_data.DataBind();
            }
            else
            {
                gv_show_data.DataSource = "";
                gv_show_data.DataBind();
                follwup_update_submit.Visible = true;
                gv_show_data.Visible = false;
                gv_show_data.Visible = false;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    #endregion
    /// <summary>
    /// Switches the page to the leads view: the import panel is hidden, the leads panel and its
    /// grid are shown, and lblInsert1's old message is cleared.
    /// </summary>
    protected void btnLeads_Click(object sender, EventArgs e)
    {

        lblInsert1.Text = "";
        pnlImport.Visible = false;
        pnlLeads.Visible = true;
        pnl_show_leads_grid.Visible = true;
      
    }
}
