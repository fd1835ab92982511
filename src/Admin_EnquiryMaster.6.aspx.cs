/*
 * Drives an admin page for enquiries, leads and quotations. Its handlers load database rows into
 * page controls and write edits back through stored procedures and parameterized queries.
 * Converting an enquiry fills a quotation form: product lines are appended to the table kept in
 * ViewState["CurrentTable"], and customer and staff details go into page controls and hidden
 * fields. The enquiry grid's paging, edit, cancel and update handlers rebind the grid through
 * bind_enquiry_list, using the search dropdown, date boxes or session dates. The handlers share
 * the dt, adt and cn fields and read user_id, EID and Type. Staff links are kept as comma-wrapped
 * ECode strings in Add_Multiple_ECode and matched against list item values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_EnquiryMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    #region

    /*********** convert to enquiry ********/
    #region

    protected void lnk_convert_enquiry_to_quotation_Click(object sender, EventArgs e)
    {
        // Fills the quotation form from an enquiry row. Any exception from the query string,
        // ViewState or the database is logged and swallowed, and controls already changed before
        // the throw keep their new values.
        try
        {
            // If "type" is missing from the query string, the indexer returns null and ToString
            // throws, so nothing below runs. The "Excel" branch does nothing.
            string type = Request.QueryString["type"].ToString();
            if (type == "Excel")
            {

            }
            else if (type == "Report")
            {
                // Only in report mode is the hidden marker set and ddl_emplyee_list filled, which
                // the employee preselection further down depends on.
                hf_show_pending_convert_enq_to_quot.Value = "ConvertEnqToQuot";
                ecl.bind_Employee_list1(ddl_emplyee_list, Convert.ToString(user_id));
            }
            int cntrgrid_count = 0;
            // Switches from the import panel to the manual entry panel when import is showing.
            if (pnlImport.Visible == true)
            {
                pnlImport.Visible = false;
                pnlManual.Visible = true;
            }


            LinkButton lnk = (LinkButton)sender;
            // The link's CommandArgument carries the enquiry's row id. It is kept in a hidden
            // field so later postbacks still know which record is being converted.
            string enquiry_pid_qutation_id = lnk.CommandArgument.ToString();
            hf_enquiry_rowid_close.Value = enquiry_pid_qutation_id;
            // These hidden fields and radio buttons put the form into quotation mode before any
            // data is loaded.
            hf_convert_to_quotation.Value = "Yes";
            rblLead.Checked = false;
            rblEnq.Checked = false;
            rblQuo.Checked = true;
            flagCust = 0;
            hf_Enq_quo_Type.Value = "Quot";
            hf_ennq_quot_check.Value = "qt";
            adt = new SqlDataAdapter("sp_select_enq_multiple_items", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            // The BigInt parameter is given the id as a string, and the conversion happens when
            // the command runs. A non-numeric id throws there and ends in the catch.
            adt.SelectCommand.Parameters.Add("@en_quo_id", SqlDbType.BigInt).Value = enquiry_pid_qutation_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                int count = dt.Rows.Count;
                hf_add_new_product.Value = "0";
                // The table must already be in ViewState with columns pid and Column1 to Column7.
                // If it is absent, NewRow throws and the catch logs it.
                DataTable dtCurrentTable = (DataTable)ViewState["CurrentTable"];
                foreach (DataRow dr1 in dt.Rows)
                {
                    DataRow drCurrentRow = dtCurrentTable.NewRow();
                    // Column mapping: Column4 model, Column5 product, pid product id, Column6
                    // description, Column1 qty, Column2 price, Column3 total, Column7 discount.
                    drCurrentRow["Column4"] = dr1["modelname"].ToString();
                    drCurrentRow["Column5"] = dr1["Product_Name"].ToString();
                    drCurrentRow["pid"] = dr1["pid"].ToString();
                    drCurrentRow["Column6"] = dr1["product_desc_mul"].ToString();
                    string qty = dr1["qty"].ToString();
                    // A NULL qty reads as "" through ToString and is stored as "0". Price is
                    // handled the same way, while total and discount are copied as they are and
                    // can stay empty.
                    if (qty == "")
                    {
                        qty = "0";
                    }
                    drCurrentRow["Column1"] = qty;
                    string price = dr1["price"].ToString();
                    if (price == "")
                    {
                        price = "0";
                    }
                    drCurrentRow["Column2"] = price;
                    drCurrentRow["Column3"] = dr1["total"].ToString();
                    drCurrentRow["Column7"] = dr1["discount"].ToString();
                    cntrgrid_count++;
                    dtCurrentTable.Rows.Add(drCurrentRow);
                }

                // The enquiry's lines are added after any rows the table already holds, and the
                // grown table is saved back so the next postback sees it.
                ViewState["CurrentTable"] = dtCurrentTable;

                gv_add_multiple_product.DataSource = dtCurrentTable;
                gv_add_multiple_product.DataBind();
                Button ButtonAdd = (Button)gv_add_multiple_product.FooterRow.FindControl("ButtonAdd");
                // The footer add button is hidden right after binding. It is shown again further
                // down only when the enquiry's header row is found.
                ButtonAdd.Visible = false;

                SetPreviousData();
            }

            // The second procedure returns the enquiry's header: customer, person, state,
            // district, number, date, reference and grade.
            adt = new SqlDataAdapter("sp_select_enq_details_for_convert_quotation", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            adt.SelectCommand.Parameters.Add("@Rowid", SqlDbType.BigInt).Value = enquiry_pid_qutation_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                ddlCrName.Items.Clear();
                // Each dropdown is cleared and given the stored name as its only item, so it can't
                // pick another customer or person.
                ddlCrName.Items.Insert(0, dt.Rows[0]["CName"].ToString());

                hf_connvert_CID.Value = dt.Rows[0]["CID"].ToString();
                hf_connvert_EMP_code.Value = dt.Rows[0]["EMP_code"].ToString();
                hf_convert_enq_pid.Value = dt.Rows[0]["PID"].ToString();
                txt_state_customer.Text = dt.Rows[0]["CrState"].ToString();
                txt_customer_city.Text = dt.Rows[0]["district"].ToString();


                ddlPersonName.Items.Clear();
                ddlPersonName.Items.Insert(0, dt.Rows[0]["PName"].ToString());
                hf_person_name.Value = dt.Rows[0]["PName"].ToString();
                txt_quotation_Enquiry_no.Text = dt.Rows[0]["enq_quo_no"].ToString();
                txt_quotation_enquiry_date.Text = dt.Rows[0]["EnquiredDate"].ToString();
                txtref.Text = dt.Rows[0]["reference"].ToString();
                // An empty or "0" CID means no linked customer record. The area is then looked up
                // by a LIKE match of the state text, so "Goa" matches any StateName containing
                // "Goa". getParamScalar keeps the first match, or "" when none match.
                if (hf_connvert_CID.Value == "" || hf_connvert_CID.Value == "0")
                {
                    txt_cust_area_name.Text = getParamScalar("select distinct r.AreaName from DomesticState ds inner join States ss on ss.StateId=ds.StateId inner join Region r on r.AreaID=ds.RID where ss.StateName like '%' + @state + '%'  and ds.User_Id=@user_id",
                        new SqlParameter("@state", SqlDbType.NVarChar) { Value = txt_state_customer.Text },
                        new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });
                }
                else
                {
                    // For a linked customer, the area comes from that customer's CrArea instead.
                    txt_cust_area_name.Text = getParamScalar("select CrArea from CustomerMaster where user_id=@user_id and CID=@CID",
                        new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id },
                        new SqlParameter("@CID", SqlDbType.BigInt) { Value = hf_connvert_CID.Value });
                }

                // An empty grade leaves the grade dropdown's current selection as it is.
                if (dt.Rows[0]["enq_grade"].ToString() != "")
                {
                    ddl_enq_quot_grade.SelectedValue = dt.Rows[0]["enq_grade"].ToString();
                }
                if (enquiry_pid_qutation_id != "")
                {
                    string empcode = "";
                    DataTable dtempcode = getParamData("select ECode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=@user_id",
                        new SqlParameter("@Rowid", SqlDbType.BigInt) { Value = enquiry_pid_qutation_id },
                        new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });
                    if (dtempcode.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtempcode.Rows)
                        {
                            string ecode_multiple = dr["ECode"].ToString();
                            // Each stored ECode loses its trailing commas and is joined between
                            // commas. For example "E1," and "E2," give ",E1,,E2,". So the match
                            // below finds a whole code only.
                            empcode += "," + ecode_multiple.TrimEnd(',') + ",";
                        }
                    }

                    // Matching items are only ever selected here and never unselected, so earlier
                    // selections in the list stay checked.
                    for (int i = 0; i < ddl_emplyee_list.Items.Count; i++)
                    {
                        // The item's code is matched between commas, so a short code that is part
                        // of a longer one (for example "E1" within "E12") is not selected.
                        if (empcode.Contains("," + ddl_emplyee_list.Items[i].Value + ","))
                        {
                            ddl_emplyee_list.Items[i].Selected = true;
                        }
                    }
                }

                // The grid's last row is the blank entry row, after the rows already held in
                // "CurrentTable" and the appended product rows.
                GridViewRow row = gv_add_multiple_product.Rows[gv_add_multiple_product.Rows.Count - 1];
                // This dropdown, in the blank entry row, is the one the user fills for a new
                // product line.
                DropDownList ddl_product_name_gv_mul = (DropDownList)row.FindControl("ddl_product_name_gv_mul");

                // Type "A" gets the full list through bind_product_name_dropdown. Other types get
                // the list from ecl keyed by user_id and EID, with "-Select-" put first.
                if (Type == "A")
                {
                    bind_product_name_dropdown(ddl_product_name_gv_mul);
                }
                else
                {
                    ecl.bind_employee_assing_product_name_list(ddl_product_name_gv_mul, user_id.ToString(), EID);
                    ddl_product_name_gv_mul.Items.Insert(0, "-Select-");
                }
                Button ButtonAdd = (Button)gv_add_multiple_product.FooterRow.FindControl("ButtonAdd");
                ButtonAdd.Visible = true;
            }

            // Clears the lead-entry fields so that no lead data stays in the quotation form.
            txtCustNm.Text = "";
            txt_Dist.Text = "";
            ddl_state_list_lead.ClearSelection();
            rblLead.Checked = false;
            rblEnq.Checked = false;

            lbl_heading_top_msg.Text = "Quotation Master";
            lblInsert1.Text = "";
            lbl_enquiry_heading.Visible = false;
            lbl_quotation_heading.Visible = true;
            lbl_grade.Text = "Quotation Grade";
            pnlLeads.Visible = false;
            pnl_show_leads_grid.Visible = false;
            lblInsert0.Text = "";
            clear_labes();
            pnlshowmodel.Visible = false;
            pnlgvemp.Visible = false;
            pnlImport.Visible = false;
            // hf_flag_enquiry "0" and hf_flag_quotation "1" record that the form now holds a
            // quotation.
            hf_flag_enquiry.Value = "0";
            hf_flag_quotation.Value = "1";
            enqref.Visible = true;

            bindref();
            pnlLeads.Visible = false;
            pnl_show_leads_grid.Visible = false;
            pnl_search_cust.Visible = false;
            rblQuo.Checked = true;


            rb_Enquiry_reoprt.Checked = false;
            // If the report panel is showing, it is swapped for the manual entry panel.
            if (pln_show_Enq_Quo_reoprt.Visible == true)
            {
                pln_show_Enq_Quo_reoprt.Visible = false;
                pnlManual.Visible = true;
            }

        }
        catch (Exception ex)
        {
            // All failures above end here and are written to the error log without a message to
            // the user.
            ErrorLog.write(ex);
        }


    }
    #endregion

    #region

    /// <summary>
    /// Loads a lead row into the lead panel so it can be updated or converted. Panel and
    /// hidden-field setup runs before the try block.
    /// </summary>
    protected void lnk_convert_to_enquiry_Click(object sender, EventArgs e)
    {
        btnLead.Visible = true;
        pnlCust.Visible = true;
        PnlNewleadcust.Visible = false;
        rb_convert_enquiry.Checked = true;
        rb_convert_quotation.Checked = false;
        pnlImport.Visible = false;
        pnlLeads.Visible = true;
        lblInsert1.Text = "";
        // Comparing with == does not throw when "type" is missing. The null value simply falls to
        // the else branch.
        if (Request.QueryString["type"] == "Report")
        {
            hf_show_lead_panel_for_convert_to_enq_quot.Value = "ConvertLead";

        }
        else
        {
            hf_show_lead_panel_for_convert_to_enq_quot.Value = "";
        }
        hf_lead_convert_enq_quot.Value = "Lead";
        try
        {

            LinkButton lnk = (LinkButton)sender;
            string lead_pid = lnk.CommandArgument.ToString();

            lead_person_name.Visible = true;
            lead_email_id.Visible = false;
            lead_mobileno.Visible = false;
            lead_subject.Visible = false;
            pnl_update_leads_qty_val.Visible = true;

            // Setting the button to "Update" and storing the row id makes the submit path act on
            // this existing lead rather than a new one.
            btnSubmit1.Text = "Update";
            hf_lead_update_rowid.Value = lead_pid;


            dt = new DataTable();
            // The query only finds rows with status 'Lead' that belong to this user. Any other row
            // id leaves the fields unfilled.
            dt = getParamData("select CName,PName,CrState,district,email,mobile,EMP_code,enq_grade from EnquiryMaster where user_id=@user_id and status='Lead' and Rowid=@Rowid",
                new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id },
                new SqlParameter("@Rowid", SqlDbType.BigInt) { Value = lead_pid });

            if (dt.Rows.Count > 0)
            {
                txtCustNm.Text = dt.Rows[0]["CName"].ToString();
                txt_Dist.Text = dt.Rows[0]["district"].ToString();
                txt_lead_person_name.Text = dt.Rows[0]["PName"].ToString();
                // This overwrites the text of whichever item is selected (the first item when none
                // was picked). It does not look up the item that matches the stored state.
                ddl_state_list_lead.SelectedItem.Text = dt.Rows[0]["CrState"].ToString();
                RequiredFieldValidator21.Visible = false;
                // Email and mobile go to labels, not editable boxes, because their input fields
                // were hidden above.
                lblEmail.Text = dt.Rows[0]["email"].ToString();
                lblMoNo1.Text = dt.Rows[0]["mobile"].ToString();

            }

            // Builds the same comma-wrapped code string as the enquiry conversion and checks each
            // matching item in ddl_employee_lead.
            if (lead_pid != "")
            {
                string empcode = "";
                DataTable dtempcode = getParamData("select ECode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=@user_id",
                    new SqlParameter("@Rowid", SqlDbType.BigInt) { Value = lead_pid },
                    new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });
                if (dtempcode.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtempcode.Rows)
                    {
                        string ecode_multiple = dr["ECode"].ToString();
                        empcode += "," + ecode_multiple.TrimEnd(',') + ",";
                    }
                }

                for (int i = 0; i < ddl_employee_lead.Items.Count; i++)
                {
                    if (empcode.Contains("," + ddl_employee_lead.Items[i].Value + ","))
                    {
                        ddl_employee_lead.Items[i].Selected = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    #endregion

    /*********************************( edit and paging for enquiry & Follow up )************************************/
    #region

    #region

    protected void gvShowModelDetails_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // PageIndex is set before rebinding so the bind method fills the requested page.
        try
        {
            lbl_delete_up_enq_mag.Text = "";
            gvShowModelDetails.PageIndex = e.NewPageIndex;
            string from_date_summary = "";
            string to_date = "";
            // Both session values are read together whenever "summary_from_date" exists. If both
            // are non-empty, the grid shows the follow-up list for that range.
            if (Session["summary_from_date"] != null)
            {
                from_date_summary = Session["summary_from_date"].ToString();
                to_date = Session["summary_to_date"].ToString();
            }
            if (from_date_summary == "" || to_date == "")
            {
                // A "-Select-" search field means no filter. Otherwise the chosen field and
                // txt_search act as the filter, with no dates.
                if (ddl_search_value.SelectedItem.Text == "-Select-")
                {
                    bind_enquiry_list(EID, "", "", "", "");
                }
                else
                {
                    bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }
            }
            else
            {
                string from_date_follow_up = Session["summary_from_date"].ToString();
                string to_date_follow_up = Session["summary_to_date"].ToString();
                bind_enquiry_pending_for_followup_list(from_date_follow_up, to_date_follow_up);
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }
    }

    #endregion

    #region GridView Edit, update and Cancel

    protected void gvShowModelDetails_RowEditing(object sender, GridViewEditEventArgs e)
    {
        try
        {
            hf_value_edit.Value = "Edit";
            lbl_delete_up_enq_mag.Text = "";
            // EditIndex is set and the grid rebound before the row is read. Only after the rebind
            // does the row hold its edit template controls.
            gvShowModelDetails.EditIndex = e.NewEditIndex;
            // With no search field chosen, the date boxes are used when both are filled, and the
            // "-Select-" item's value is passed as the field. With a field chosen, the dates are
            // ignored.
            if (ddl_search_value.SelectedItem.Text == "-Select-")
            {
                if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                {
                    bind_enquiry_list(EID, "", "", "", "");
                }
                else
                {
                    bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);

                }
            }
            else
            {
                bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
            }
            GridViewRow row = gvShowModelDetails.Rows[e.NewEditIndex];
            DropDownList ddlProduct_name_edit = (DropDownList)row.FindControl("ddlProduct_name");
            DropDownList ddl_modelName_edit = (DropDownList)row.FindControl("ddl_modelName");
            Label lbl_enq_rowid = (Label)row.FindControl("lbl_enq_rowid");
            Label lblPrName = (Label)row.FindControl("lblPrName_edit");
            Label lblMName1_edit = (Label)row.FindControl("lblMName1_edit");

            Label lbl_cust_cid_edit = (Label)row.FindControl("lbl_cust_cid");
            Label lbl_cust_cid = (Label)row.FindControl("lbl_cust_cid");
            Label lbl_cust_name_enquiry = (Label)row.FindControl("lbl_cust_name_enquiry");

            DropDownList ddlCity_lead_edit = (DropDownList)row.FindControl("ddldistrict_lead");
            DropDownList ddlcity_enqu_edit = (DropDownList)row.FindControl("ddldistrict_enquiry");
            DropDownList ddlstat_enqu_edit = (DropDownList)row.FindControl("ddl_enquiry_state");
            DropDownList ddlstate_lead_edit = (DropDownList)row.FindControl("ddl_lead_state");
            Label lbllead_city_edit = (Label)row.FindControl("lbllead_city_edit_enqu");
            Label lblstate_enqu = (Label)row.FindControl("lblstate_enqu");
            // The state and city lists are bound first, and the row's stored values are then
            // inserted at index 0, so they show as the default choice. An empty city adds
            // "-Select-" to the city list only, and the state list gets nothing extra.
            ecl.bind_states_list(ddlstat_enqu_edit);
            ecl._bind_cities_name_list_update(ddlcity_enqu_edit, Convert.ToString(user_id));
            if (lbllead_city_edit.Text == "")
            {
                ddlcity_enqu_edit.Items.Insert(0, "-Select-");


            }
            else
            {
                ddlcity_enqu_edit.Items.Insert(0, lbllead_city_edit.Text);
                ddlstat_enqu_edit.Items.Insert(0, lblstate_enqu.Text);
            }

            CheckBoxList ddl_enquiry_employee_edit = (CheckBoxList)row.FindControl("ddl_enquiry_employee_update");


            ecl.bind_Employee_list1(ddl_enquiry_employee_edit, Convert.ToString(user_id));

            Label emp_code = (Label)row.FindControl("lbl_employee_code_val");
            if (emp_code.Text != "")
            {
                // Setting SelectedValue checks the single stored code. The loop at the end of the
                // method then checks every code linked in Add_multiple_ECode.
                ddl_enquiry_employee_edit.SelectedValue = emp_code.Text;
            }
            DropDownList cust_list_enquiry = (DropDownList)row.FindControl("ddl_update_customer_to_Enquiry");

            // A CID of "0" shows the customer dropdown with a "-Select-" item valued "0", which
            // the update handler reads. Otherwise the dropdown is hidden and the name label stays.
            if (lbl_cust_cid.Text == "0")
            {
                lbl_cust_name_enquiry.Visible = false;
                bind_customer_list_dropdown(cust_list_enquiry);
                cust_list_enquiry.Items.Insert(0, new ListItem("-Select-", "0"));

            }
            else
            {
                cust_list_enquiry.Visible = false;

            }

            bind_product_name_dropdown(ddlProduct_name_edit);
            // Product and model dropdowns show the stored names first. The model list gets only
            // the stored model name, and only when a product name exists.
            if (lblPrName.Text == "")
            {
                ddlProduct_name_edit.Items.Insert(0, "-Select-");
            }
            else
            {
                ddlProduct_name_edit.Items.Insert(0, lblPrName.Text);
                ddl_modelName_edit.Items.Insert(0, lblMName1_edit.Text);
            }

            string ecode = "";
            // Reads the codes of the employees linked to this enquiry row, restricted to employees
            // of the current user, for the checkbox preselection below.
            DataTable dt_emp_code = getParamData("select distinct e.EName,e.ECode from Add_multiple_ECode a left join EmployeeMaster e on e.EID=a.EID where Rowid=@Rowid and e.user_id=@user_id",
                new SqlParameter("@Rowid", SqlDbType.BigInt) { Value = lbl_enq_rowid.Text },
                new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });
            if (dt_emp_code.Rows.Count > 0)
            {
                foreach (DataRow dr in dt_emp_code.Rows)
                {
                    string ecode_multiple = dr["ECode"].ToString();
                    ecode += "," + ecode_multiple.TrimEnd(',') + ",";
                }
            }

            for (int i = 0; i < ddl_enquiry_employee_edit.Items.Count; i++)
            {
                if (ecode.Contains("," + ddl_enquiry_employee_edit.Items[i].Value + ","))
                {
                    ddl_enquiry_employee_edit.Items[i].Selected = true;
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    protected void gvShowModelDetails_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        try
        {
            lbl_delete_up_enq_mag.Text = "";
            // An EditIndex of -1 leaves edit mode. The rebind then uses the search field only,
            // without the date boxes.
            gvShowModelDetails.EditIndex = -1;
            if (ddl_search_value.SelectedItem.Text == "-Select-")
            {
                bind_enquiry_list(EID, "", "", "", "");
            }
            else
            {
                bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// The outer finally closes cn even when the inner catch has already logged an error, and
    /// closing a closed SqlConnection has no effect.
    /// </summary>
    protected void gvShowModelDetails_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int cust_cid = 0;
        string cust_name = "";
        try
        {
            try
            {
                lbl_no_search.Text = "";
                // ConnectionString can be assigned only while cn is closed. The later reassignment
                // inside the loop always follows a Close.
                cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;


                GridViewRow row = gvShowModelDetails.Rows[e.RowIndex];
                Label lbl_enq_rowid = (Label)row.Cells[0].FindControl("lbl_enq_rowid");

                TextBox txt_PName = (TextBox)row.Cells[0].FindControl("txt_PName_enq");
                DropDownList ddl_prgv = (DropDownList)row.Cells[0].FindControl("ddlProduct_name");
                DropDownList ddl_modelName = (DropDownList)row.Cells[0].FindControl("ddl_modelName");
                TextBox txt_PMobile = (TextBox)row.Cells[0].FindControl("txt_PrMobile_No");
                TextBox txt_PEmail = (TextBox)row.Cells[0].FindControl("txt_PrEmail_id");
                CheckBoxList ddl_employee_edit = (CheckBoxList)row.Cells[0].FindControl("ddl_enquiry_employee_update");

                DropDownList ddlcity_enqu = (DropDownList)row.Cells[0].FindControl("ddldistrict_enquiry");
                DropDownList ddlstat_enqu = (DropDownList)row.Cells[0].FindControl("ddl_enquiry_state");



                Label lbl_cust_cid_edit = (Label)row.Cells[0].FindControl("lbl_cust_cid");
                Label lbl_cust_name_edit = (Label)row.Cells[0].FindControl("lbl_cust_name_enquiry");
                // A CID of "0" means the enquiry has no linked customer yet. The name then comes
                // from the customer picked in the dropdown. If the dropdown still shows the
                // inserted "-Select-" item (value "0"), no customer is taken and the empty name
                // keeps the enquiry's customer.
                if (lbl_cust_cid_edit.Text == "0")
                {
                    DropDownList cust_list_enquiry_update = (DropDownList)row.Cells[0].FindControl("ddl_update_customer_to_Enquiry");
                    if (cust_list_enquiry_update.SelectedValue != "0")
                    {
                        cust_cid = Convert.ToInt32(cust_list_enquiry_update.SelectedValue);
                        string strqry = dbconnect.ExecScal("select CrName from CustomerMaster where user_id=" + user_id + " and CID=" + cust_cid);
                        cust_name = strqry;
                    }
                }
                else
                {
                    // A linked enquiry keeps its CID and label name. Non-numeric label text makes
                    // Convert.ToInt32 throw into the catch.
                    cust_cid = Convert.ToInt32(lbl_cust_cid_edit.Text);
                    cust_name = lbl_cust_name_edit.Text;
                }
                string empcode = "";


                string empname = "";
                // The string named empcode here holds employee names from li.Text. For example,
                // "A" and "B" give "A, B, ", then TrimEnd(' ') gives "A, B," and TrimEnd(',')
                // gives "A, B".
                foreach (ListItem li in ddl_employee_edit.Items)
                {
                    if (li.Selected)
                    {
                        empname = li.Text;
                        empcode += empname + ',' + " ";
                    }
                }
                string values = empcode.TrimEnd(' ');

                empcode = values.TrimEnd(',');
                SqlCommand cmd = new SqlCommand("sp_update_enquiry_details", cn);
                cn.Open();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@rowid", lbl_enq_rowid.Text);
                cmd.Parameters.AddWithValue("@CName", cust_name);
                cmd.Parameters.AddWithValue("@PName", txt_PName.Text);
                // Product, model, state and district are sent as displayed text, not item values.
                cmd.Parameters.AddWithValue("@PrName", ddl_prgv.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@ModelName", ddl_modelName.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@PMobile_No", txt_PMobile.Text);
                cmd.Parameters.AddWithValue("@PEmail_id", txt_PEmail.Text);
                cmd.Parameters.AddWithValue("@CrState", ddlstat_enqu.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@district", ddlcity_enqu.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@CID", cust_cid);
                cmd.Parameters.AddWithValue("@EmpName", empcode);
                // CheckBoxList.SelectedValue is the value of the first checked item by index, or
                // "" when none are checked, so only one code goes in @emp_code.
                cmd.Parameters.AddWithValue("@emp_code", ddl_employee_edit.SelectedValue.ToString());
                cmd.ExecuteNonQuery();
                cn.Close();



                //*********Add multiple ecode ********
                string eid = "";
                // The stored codes are read after the main update. For example, rows "E1," and
                // "E2," give ",E1,,E2," for the comparison below.
                DataTable dt_eid = getParamData("select Eid,ecode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=@user_id",
                    new SqlParameter("@Rowid", SqlDbType.BigInt) { Value = lbl_enq_rowid.Text },
                    new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });

                if (dt_eid.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt_eid.Rows)
                    {
                        string eid_multiple = dr["ecode"].ToString();
                        eid += "," + eid_multiple.TrimEnd(',') + ",";
                    }
                }
                // Each item is compared with the stored codes. A checked item that is not stored
                // is inserted, an unchecked item that is stored is deleted, and the rest are left
                // alone. For example, stored E1 and E2 with E2 and E3 checked inserts E3 and
                // deletes E1.
                foreach (ListItem li in ddl_employee_edit.Items)
                {
                    string emailsend = "";
                    string eid_new = "";
                    if (li.Selected)
                    {
                        string empname_new = li.Text;
                        emailsend= li.Value;
                        // A code already in the stored Add_Multiple_ECode text is not inserted
                        // again. Only newly checked staff are added, and the whole code is
                        // matched between commas, as in the edit handler.
                        if (!eid.Contains("," + emailsend + ","))
                        {
                            // The EID is looked up by code and comes back as "" when no employee
                            // matches.
                            eid_new = getParamScalar("select EID from employeemaster where ECode=@ECode and user_id=@user_id",
                                new SqlParameter("@ECode", SqlDbType.VarChar) { Value = emailsend },
                                new SqlParameter("@user_id", SqlDbType.BigInt) { Value = user_id });
                            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                            SqlCommand cmd_ins = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                            cmd_ins.CommandType = CommandType.StoredProcedure;
                            // The Int parameters are given strings, which are converted only when
                            // ExecuteNonQuery runs.
                            cmd_ins.Parameters.Add("@Rowid", SqlDbType.Int).Value = lbl_enq_rowid.Text;
                            cmd_ins.Parameters.Add("@Status", SqlDbType.VarChar).Value = "";
                            cmd_ins.Parameters.Add("@EID", SqlDbType.Int).Value = eid_new;
                            cmd_ins.Parameters.Add("@ECode", SqlDbType.VarChar).Value = emailsend;
                            cmd_ins.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;
                            if(EID==eid_new)
                            {
                                cmd_ins.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                              
                            }
                            else
                            {
                                cmd_ins.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                              
                            }             
                            cn.Open();
                            cmd_ins.ExecuteNonQuery();
                            cn.Close();
                        }
                    }
                    else
                    {
                        eid_new = li.Value;
                        if (eid.Contains("," + eid_new + ","))
                        {
                            // An unchecked code is removed from this enquiry row, matched by Rowid
                            // and ECode.
                            string del_add_emp_code = "delete from Add_Multiple_ECode where Rowid=@Rowid and ECode=@ECode";
                            cn.Open();
                            SqlCommand cmd1 = new SqlCommand(del_add_emp_code, cn);
                            cmd1.Parameters.AddWithValue("@Rowid", lbl_enq_rowid.Text);
                            cmd1.Parameters.AddWithValue("@ECode", eid_new);
                            SqlDataAdapter adt = new SqlDataAdapter(cmd1);
                            cmd1.ExecuteNonQuery();
                            cn.Close();
                        }
                    }

                }
                // Reached only when every statement above ran without an exception. Any throw
                // jumps to the catch, which skips the success message and the rebind.
                gvShowModelDetails.EditIndex = -1;
                lbl_delete_up_enq_mag.Text = "Record Updated successfully.";
                if (ddl_search_value.SelectedItem.Text == "-Select-")
                {
                    bind_enquiry_list(EID, "", "", "", "");

                }
                else
                {
                    bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");
                }

            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }
        }
        finally
        {
            cn.Close();
        }
    }

    #endregion

    #endregion

    #region

    /// <summary>
    /// Shows the full list for whichever top radio option is checked: leads, quotations or
    /// enquiry-quotations in the employee grid, enquiries in the enquiry grid. With no option
    /// checked, it shows a message instead.
    /// </summary>
    protected void btn_show_Add_data_Click(object sender, EventArgs e)
    {
        try
        {
            hf_excelsheet_upload.Value = "ExcelSheet";
            ddl_search_lead.ClearSelection();
            ddl_employee_wise_search.ClearSelection();
            txt_search_lead.Visible = true;
            Label59.Text = "Search value";
            ddl_search_lead.ClearSelection();
            ddl_search_grade.Visible = false;
            txt_search.Text = "";
            lbl_delete_up_lead_msg.Text = "";
            clear_labes();
            lblTest0.Text = "";

            if (rb_leads.Checked == true)
            {
                Panel2.Visible = false;
                pnl_show_leads_grid.Visible = true;
                pnlshowmodel.Visible = false;

                bind_leads_list("", "");
                pnl_search_cust.Visible = false;
            }
            else if (rb_Quotation.Checked == true || rb_EnquiryQuotation.Checked==true)
            {
                pnlgvemp.Visible = true;
                lblInsert0.Text = "";
                bindcust();
                if (Type == "E" || Type == "VA")
                {
                    bind_emp_grid(EID, "", "","","" );
                }
                else
                {
                    bind_emp_grid(EID, "", "", "", "");
                }

            }
            else if (rb_enquiry.Checked == true)
            {
                pnl_search_cust.Visible = true;
                pnl_show_leads_grid.Visible = false;
                pnlshowmodel.Visible = true;


                bind_enquiry_list(EID, "", "", "", "");
            }
            else
            {
                lblExcelError.Text = "Please Select Top option like lead or Enquiry or Quotation and then click show all.";
            }


            // Runs after binding and overrides the visibility set in the branches above. The
            // search panel shows only when lbl_norecordes_found is empty, leads is not checked,
            // and enquiry or quotation is checked. An enquiry-quotation selection alone therefore
            // hides it.
            if (lbl_norecordes_found.Text == "" && rb_leads.Checked != true)
            {
                if (rb_enquiry.Checked != true && rb_Quotation.Checked != true)
                {
                    pnl_search_cust.Visible = false;
                }
                else
                {
                    pnl_search_cust.Visible = true;
                }

            }
            else
            {
                pnl_search_cust.Visible = false;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Resets the lead date filters and the year and month fields, then binds the whole lead list
    /// with empty filters.
    /// </summary>
    protected void btn_show_leads_Click(object sender, EventArgs e)
    {
        hf_Enq_quo_Type.Value = "Lead";
        hf_load_postback_check.Value = "Load";
        hf_year_no.Value = "";
        hf_month_no.Value = "";
        txt_lead_from_date_search.Visible = false;
        txt_lead_to_date_search.Visible = false;
        lbl_leads_date_msg.Visible = false;
        lbl_lea.Text = "";

        try
        {
            Label59.Text = "Search value";
            ddl_employee_wise_leads_search.ClearSelection();
            ddl_search_lead.ClearSelection();
            txt_search_lead.Visible = true;
            lbl_search_lead_msg.Text = "";
            lblInsert1.Text = "";
            pnl_show_leads_grid.Visible = true;
            pnlshowmodel.Visible = false;

            bind_leads_list("", "");
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }
    protected void ddl_all_data_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbl_no_search.Text = "";
        try
        {
            // When the search field is "Product Name", the chosen product's trimmed text becomes
            // the search text and the list is rebound. For any other field, the selection is
            // treated as a product id and its models are loaded.
            if (ddl_search_value.SelectedItem.Text == "Product Name")
            {
                lbl_model_name_dropdown.Visible = false;
                // Enquiry mode is any of: the enquiry radio, the enquiry report radio, or
                // hf_show_en_quo "2". Everything else goes to the employee grid, with dates only
                // when both date boxes are filled.
                if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value == "2")
                {

                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, "", "");


                }
                else
                {
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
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
                bind_product_model_name_list(ddl_all_data.SelectedValue);

            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// The model dropdown is cleared and given "-Select-" first. When the product has no models,
    /// its visibility and label are left as they were.
    /// </summary>
    public void bind_product_model_name_list(string pro_id)
    {
        try
        {
            ddl_model_name.Items.Clear();
            ddl_model_name.Items.Insert(0, "-Select-");
            adt = new SqlDataAdapter("sp_select_product_model_name_list", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            adt.SelectCommand.Parameters.Add("@pid", SqlDbType.BigInt).Value = pro_id;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                ddl_model_name.Visible = true;
                lbl_model_name_dropdown.Visible = true;
                lbl_model_name_dropdown.Text = "Select Model Name:";
                ddl_model_name.DataTextField = "model_name";
                ddl_model_name.DataValueField = "PID";
                ddl_model_name.DataSource = dt;
                ddl_model_name.DataBind();
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void ddlModelName_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Runs a parameterized query on a new adapter. Fill opens and closes the connection itself if
    /// it is closed. Fresh SqlParameter objects are needed on each call, because one parameter
    /// can't belong to two commands. A query with no rows returns an empty table.
    /// </summary>
    private DataTable getParamData(string query, params SqlParameter[] parameters)
    {
        SqlDataAdapter da = new SqlDataAdapter(query, dbconnect.getConnection());
        da.SelectCommand.Parameters.AddRange(parameters);
        DataTable table = new DataTable();
        da.Fill(table);
        return table;
    }

    /// <summary>
    /// Returns the first column of the first row as a string. No rows give "", and a NULL value
    /// also gives "" through Convert.ToString.
    /// </summary>
    private string getParamScalar(string query, params SqlParameter[] parameters)
    {
        DataTable table = getParamData(query, parameters);
        return table.Rows.Count > 0 ? Convert.ToString(table.Rows[0][0]) : "";
    }
    #endregion
    #endregion
}
