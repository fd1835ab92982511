/*
 * Drives an admin page that switches between lead, enquiry and quotation entry forms and monthly
 * lead, enquiry and quotation reports. It does this by toggling panel visibility, resetting labels
 * and rebinding dropdowns and grids. Each radio handler unchecks its sibling options and then
 * calls a shared display or bind routine. The report month is kept in hidden fields (year, month,
 * from date, to date) so that later previous/next postbacks can step from it. The
 * bind_reoprt_monthwise_* methods work out the first and last day of the chosen month and pass
 * that range to the list-binding methods.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Data.Sql;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Switches to the lead entry form and hides the enquiry, quotation, import and report panels.
    /// Clearing hf_convert_to_quotation here means a later display_enquiry_section call will
    /// rebuild the enquiry form rather than skip its reset.
    /// </summary>
    protected void rblLead_CheckedChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        hf_convert_to_quotation.Value = "";
        txt_lead_from_date_search.Visible = false;
        txt_lead_to_date_search.Visible = false;
        lbl_leads_date_msg.Visible = false;
        rblQuo.Checked = false; rblEnq.Checked = false;
        // The lead employee dropdown is bound for the current user_id, passed as a string.
        ecl.bind_Employee_list1(ddl_employee_lead, Convert.ToString(user_id));
        lbl_heading_top_msg.Text = "Leads Master"; lblInsert1.Text = "";  pnlLeads.Visible = true; lead_person_name.Visible = false; lead_email_id.Visible = true; lead_mobileno.Visible = true; lead_subject.Visible = true;
        pnl_update_leads_qty_val.Visible = false;
        pnlshowmodel.Visible = false; pnlgvemp.Visible = false; pnl_search_cust.Visible = false; pnl_show_leads_grid.Visible = false;
        pnlImport.Visible = false;
    }
    /// <summary>
    /// Shows the enquiry form. Afterwards it zeroes flagCust and empties hf_customer_add_extrnal,
    /// so the new form starts with no customer marked as externally added.
    /// </summary>
    protected void rblEnq_CheckedChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        display_enquiry_section();
        flagCust = 0;
        hf_customer_add_extrnal.Value = "";
    }
    /// <summary>
    /// Prepares the enquiry entry form. Exceptions are caught and logged, so a failure leaves the
    /// form partly reset and raises nothing to the caller.
    /// </summary>
    public void display_enquiry_section()
    {
        try
        {
            rblQuo.Checked = false;
            txt_enq_quot_from_date_search.Visible = false;
            txt_enq_quot_to_date_search.Visible = false;
            lbl_enq_quo_date_msg.Visible = false;
            // When hf_convert_to_quotation is "Yes", the whole reset is skipped. Only the date
            // search controls are hidden and rblQuo is unchecked, so the form keeps its current
            // contents.
            if (hf_convert_to_quotation.Value != "Yes")
            {
                Clear();
                bind_customer_dropdown();
                txtCustNm.Text = "";
                txt_Dist.Text = "";
                ddl_state_list_lead.ClearSelection();
                rblQuo.Checked = false;
                rblLead.Checked = false;
                ecl.bind_Employee_list1(ddl_emplyee_list, Convert.ToString(user_id));
                lbl_grade.Text = "Enquiry Grade";
                lbl_heading_top_msg.Text = "Enquiry Master";
                lblInsert1.Text = "";
                lbl_enquiry_heading.Visible = true;
                lbl_quotation_heading.Visible = false;
                pnlLeads.Visible = false;
                pnl_show_leads_grid.Visible = false;
                SetInitialRow();
                lblInsert0.Text = "";
                clear_labes();
                pnlshowmodel.Visible = false;
                pnlgvemp.Visible = false;
                pnlImport.Visible = false;
                // This pair of hidden flags records which entry form is active across postbacks.
                // display_quotation_from writes the opposite values ("0" and "1").
                hf_flag_enquiry.Value = "1";
                hf_flag_quotation.Value = "0";
                // The reference control is hidden for enquiries. The quotation form shows it and
                // fills it through bindref.
                enqref.Visible = false;
                pnlLeads.Visible = false;
                pnl_show_leads_grid.Visible = false;
                pnl_search_cust.Visible = false;
            }
          


        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void rblQuo_CheckedChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        display_quotation_from();
        flagCust = 0;
        hf_customer_add_extrnal.Value = "";
    }
    /// <summary>
    /// Prepares the quotation entry form. It mirrors display_enquiry_section but does not check
    /// hf_convert_to_quotation, does not call Clear, and has no try/catch, so an exception reaches
    /// the calling handler.
    /// </summary>
    public void display_quotation_from()
    {

        txt_enq_quot_from_date_search.Visible = false;
        txt_enq_quot_to_date_search.Visible = false;
        lbl_enq_quo_date_msg.Visible = false;       
        bind_customer_dropdown();
        txtCustNm.Text = "";
        txt_Dist.Text = "";
        ddl_state_list_lead.ClearSelection();
        rblLead.Checked = false;
        rblEnq.Checked = false;
        ecl.bind_Employee_list1(ddl_emplyee_list, Convert.ToString(user_id));
        lbl_heading_top_msg.Text = "Quotation Master";
        lblInsert1.Text = "";       
        lbl_enquiry_heading.Visible = false;
        lbl_quotation_heading.Visible = true;
        lbl_grade.Text = "Quotation Grade";
        pnlLeads.Visible = false;
        pnl_show_leads_grid.Visible = false;
        SetInitialRow();
        lblInsert0.Text = "";
        clear_labes();
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        pnlImport.Visible = false;
        hf_flag_enquiry.Value = "0";
        hf_flag_quotation.Value = "1";
        // enqref is shown only on the quotation form, and bindref is called right after to fill
        // it.
        enqref.Visible = true;
        bindref();
        pnlLeads.Visible = false;
        pnl_show_leads_grid.Visible = false;
        pnl_search_cust.Visible = false;
    }
    /// <summary>
    /// Finds or creates a product and leaves its id in the new_product_pid field. It first looks up
    /// an existing product by user, name and model. Only when no row comes back does it insert
    /// through SpInsert_new_product_model. On any exception the error is logged and new_product_pid
    /// keeps whatever value it held before the call.
    /// </summary>
    public void insert_new_product_model(string PrName, string PGName, string pgdescription,string ModelName,string price, string user_id)
    {
        try
        {
            // The lookup uses the connection from dbconnect.getConnection. Fill opens and closes a
            // closed connection itself, so no explicit Open is needed here. The insert below uses
            // the separate cn field.
            adt = new SqlDataAdapter("sp_check_product_exsit", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            // user_id arrives as a string and is bound to a BigInt parameter here but an Int
            // parameter in the insert. The conversion happens when the command runs, so a
            // non-numeric value fails then and is logged.
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            adt.SelectCommand.Parameters.Add("@product_name", SqlDbType.VarChar).Value = PrName;
            adt.SelectCommand.Parameters.Add("@product_model", SqlDbType.VarChar).Value = ModelName;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                // If several rows match, only the first row's PID is used.
                new_product_pid = Convert.ToInt32(dt.Rows[0]["PID"].ToString());
            }
            else
            {
                //2.  Get the connection string from web config
                cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                //3.  Create the Command object, passing in the Insert string and the Connection object
                SqlCommand cmd = new SqlCommand("SpInsert_new_product_model", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                //4. Add Paramaters to Command
                cmd.Parameters.Add("@PName", SqlDbType.VarChar).Value = PrName;
                cmd.Parameters.Add("@PGroupName", SqlDbType.VarChar).Value = PGName;
                cmd.Parameters.Add("@Pdescri", SqlDbType.VarChar).Value = pgdescription;
                cmd.Parameters.Add("@PMName", SqlDbType.VarChar).Value = ModelName;
                // price is a string bound to a Decimal parameter, so a value that does not convert
                // fails at ExecuteNonQuery.
                cmd.Parameters.Add("@PPrice", SqlDbType.Decimal).Value = price;
                cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
                // The stored procedure returns the new product id through this output parameter.
                // It is read after execution.
                cmd.Parameters.Add("@result", SqlDbType.BigInt);
                cmd.Parameters["@result"].Direction = ParameterDirection.Output;
                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
                new_product_pid = int.Parse(cmd.Parameters["@result"].Value.ToString());
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        finally
        {
            // Closing a SqlConnection that is already closed, or was never opened on the lookup
            // path, is allowed, so this finally block is harmless on every path.
            cn.Close();
        }
       
    }

    /// <summary>
    /// Makes the text search visible and clears the search value dropdown, text and grade. The
    /// report binders that run after this read these cleared values.
    /// </summary>
    public void clear_all_search_control()
    {
        txt_search.Visible = true;
        ddl_search_value.ClearSelection();
        txt_search.Text = "";
        ddl_search_grade.ClearSelection();
    }
    /// <summary>
    /// Opens the lead report on the current month. It clears both lead and enquiry/quotation
    /// summary labels and the session summary dates. It then seeds the hidden month state that the
    /// previous/next buttons step from.
    /// </summary>
    protected void rb_leads_report_CheckedChanged(object sender, EventArgs e)
    {

        // hf_Enq_quo_Type records which report is showing: "Lead", "enq" or "Quot".
        hf_Enq_quo_Type.Value = "Lead";

        hf_load_postback_check.Value = "Load";
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        Session["summary_from_date"] = "";
        Session["summary_to_date"] = "";

        lbl_heading_sales_performance_lead.Text = "";
        lbl_summary_reoprt_lead.Text = "";
        lbl_headning_lead.Text = "";
        lbl_Overall_lead.Text = "";


        lbl_heading_sales_performance_enq_quo.Text = "";
        lbl_heading_enq_quo.Text = "";
        lbl_headning_enq_quo.Text = "";
        lbl_Overall_enq_quo.Text = "";

        txt_lead_from_date_search.Visible = true;
        txt_lead_to_date_search.Visible = true;
        lbl_leads_date_msg.Visible = true;
        clear_all_search_control();

        lbl_no_search.Text = "";
        pnl_search_cust.Visible = false;

        rb_Quotation_report.Checked = false;
        rb_Enquiry_reoprt.Checked = false;
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        pnl_search_cust.Visible = false;
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        btnLead.Visible = false;
        txt_lead_from_date_search.Text = "";
        txt_lead_to_date_search.Text = "";
        // current_month and current_year are fields, reused below to build both the hidden from
        // date and the month label.
        current_month = DateTime.Now.Month;
        current_year = DateTime.Now.Year;


        // The month is not zero-padded. For example, month 3 gives "01-3-" followed by the year,
        // while the to date is today in dd-MM-yyyy. bind_reoprt_monthwise_lead later rewrites
        // these fields using slashes.
        hf_from_date.Value = "01-" + current_month + "-" + current_year;
        hf_todate.Value = DateTime.Now.ToString("dd-MM-yyyy");
        hf_year_no.Value = Convert.ToString(DateTime.Now.Year);
        hf_month_no.Value = Convert.ToString(DateTime.Now.Month);

        string x;
        x = find_month(current_month.ToString());
        lbl_month_name_year.Text = x + " " + current_year;
        string tdate = "01-" + current_month + "-" + current_year;
        // The first bind covers the first of the current month up to today, not the whole month.
        bind_leads_list(tdate, DateTime.Now.ToString("dd-MM-yyyy"));
    }
    protected void rb_Enquiry_reoprt_CheckedChanged(object sender, EventArgs e)
    {
        bind_enq_list_pending_reoprt();
    }
    /// <summary>
    /// Opens the enquiry report on the current month, using the *_enquiry hidden fields as the
    /// month state. It then binds the enquiry list for EID with the just-cleared search values and
    /// the range from the first of the month to today.
    /// </summary>
    public void bind_enq_list_pending_reoprt()
    {
        hf_show_lead_panel_for_convert_to_enq_quot.Value = "";
        div_enquiry_pre_next.Visible = true;
        hf_Enq_quo_Type.Value = "enq";
        hf_load_postback_eq_quot_check.Value = "Load";
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        Session["summary_from_date"] = "";
        Session["summary_to_date"] = "";

        lbl_heading_sales_performance_lead.Text = "";
        lbl_summary_reoprt_lead.Text = "";
        lbl_headning_lead.Text = "";
        lbl_Overall_lead.Text = "";


        lbl_heading_sales_performance_enq_quo.Text = "";
        lbl_heading_enq_quo.Text = "";
        lbl_headning_enq_quo.Text = "";
        lbl_Overall_enq_quo.Text = "";
        txt_enq_quot_from_date_search.Visible = true;
        txt_enq_quot_to_date_search.Visible = true;
        lbl_enq_quo_date_msg.Visible = true;
        btnLead.Visible = false;
        clear_all_search_control();

        lbl_no_search.Text = "";
        pnlgvemp.Visible = false;
        pnl_show_leads_grid.Visible = false;
        rb_leads_report.Checked = false;
        rb_Quotation_report.Checked = false;
        // The customer search panel is shown only if the enquiry model panel is already visible.
        if (pnlshowmodel.Visible == false)
        {
            pnl_search_cust.Visible = false;
        }
        else
        {
            pnl_search_cust.Visible = true;
        }
        // Clears the enquiry/quotation from and to date text boxes so the month range is what
        // drives the bind.
        _hide_all_search_controls();
        current_month = DateTime.Now.Month;
        current_year = DateTime.Now.Year;

        hf_from_date_enquiry.Value = "01-" + current_month + "-" + current_year;
        hf_todate_enquiry.Value = DateTime.Now.ToString("dd-MM-yyyy");
        hf_year_no_enquiry.Value = Convert.ToString(DateTime.Now.Year);
        hf_month_no_enquiry.Value = Convert.ToString(DateTime.Now.Month);

        string x;
        x = find_month(current_month.ToString());
        lbl_show_enq_quotation_month_name.Text = x + " " + current_year;
        // EID is the employee id that bindcust1 reads for the signed-in user. If that lookup found
        // no row, EID keeps its earlier value.
        string EmpId = EID;
        string selectedValue = ddl_search_value.SelectedValue; ;
        string selectText = txt_search.Text;
        string fDate = "01-" + current_month + "-" + current_year;
        string tDate = DateTime.Now.ToString("dd-MM-yyyy");
        bind_enquiry_list(EmpId, selectedValue, selectText, fDate, tDate);

        // A record count of "0" empties the no-search message label.
        if(hf_record_found_count.Value == "0")
        {
            lbl_no_search.Text = "";
        }
    }
    /// <summary>
    /// Opens the quotation report. It mirrors bind_enq_list_pending_reoprt, but stores its month
    /// state in the *_quotation hidden fields, ties the customer search panel to pnlgvemp, and
    /// binds through bind_emp_grid.
    /// </summary>
    protected void rb_Quotation_report_CheckedChanged(object sender, EventArgs e)
    {
        hf_show_lead_panel_for_convert_to_enq_quot.Value = "";
        hf_load_postback_eq_quot_check.Value = "Load";
        hf_Enq_quo_Type.Value = "Quot";
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        Session["summary_from_date"] = "";
        Session["summary_to_date"] = "";
        lbl_heading_sales_performance_lead.Text = "";
        lbl_summary_reoprt_lead.Text = "";
        lbl_headning_lead.Text = "";
        lbl_Overall_lead.Text = "";

        lbl_heading_sales_performance_enq_quo.Text = "";
        lbl_heading_enq_quo.Text = "";
        lbl_headning_enq_quo.Text = "";
        lbl_Overall_enq_quo.Text = "";
        txt_enq_quot_from_date_search.Visible = true;
        txt_enq_quot_to_date_search.Visible = true;
        lbl_enq_quo_date_msg.Visible = true;
        btnLead.Visible = false;
        clear_all_search_control();

        lbl_no_search.Text = "";
        pnlshowmodel.Visible = false;
        pnl_show_leads_grid.Visible = false;
        rb_leads_report.Checked = false;
        rb_Enquiry_reoprt.Checked = false;
        if (pnlgvemp.Visible == false)
        {
            pnl_search_cust.Visible = false;
        }
        else
        {
            pnl_search_cust.Visible = true;
        }
        _hide_all_search_controls();

        current_month = DateTime.Now.Month;
        current_year = DateTime.Now.Year;

        hf_from_date_quotation.Value = "01-" + current_month + "-" + current_year;
        hf_todate_quotation.Value = DateTime.Now.ToString("dd-MM-yyyy");
        hf_year_no_Quotation.Value = Convert.ToString(DateTime.Now.Year);
        hf_month_no_quotation.Value = Convert.ToString(DateTime.Now.Month);

        string x;
        x = find_month(current_month.ToString());
        lbl_show_enq_quotation_month_name.Text = x + " " + current_year;
        string EmpId = EID;
        string selectedValue = ddl_search_value.SelectedValue; ;
        string selectText = txt_search.Text;
        string fDate = "01-" + current_month + "-" + current_year;
        string tDate = DateTime.Now.ToString("dd-MM-yyyy");
        bind_emp_grid(EmpId, selectedValue, selectText, fDate, tDate);

        if (hf_record_found_count.Value == "0")
        {
            lbl_no_search.Text = "";
        }

        // After binding, the lead report option and rb_leads are unchecked again.
        rb_leads_report.Checked = false;
        rb_leads.Checked = false;
    }
    public void _hide_all_search_controls()
    {
        txt_enq_quot_from_date_search.Text ="";
        txt_enq_quot_to_date_search.Text = "";
    }
    /// <summary>
    /// These two radio handlers act as one exclusive pair. Each unchecks the other and relabels the
    /// number and date captions for enquiry or quotation conversion.
    /// </summary>
    protected void rb_convert_enquiry_CheckedChanged(object sender, EventArgs e)
    {
        rb_convert_quotation.Checked = false;
        Label56.Text = "Enquiry No";
        Label55.Text = "Enquiry Date";
    }

    protected void rb_convert_quotation_CheckedChanged(object sender, EventArgs e)
    {
        rb_convert_enquiry.Checked = false;
        Label56.Text = "Quotation No:";
        Label55.Text = "Quotation Date";
    }
    /// <summary>
    /// Returns from the new-lead customer form to the customer panel. It zeroes both flagCust and
    /// flagCust1.
    /// </summary>
    protected void btnCloseLeadNew_Click(object sender, EventArgs e)
    {
        try
        {
            pnlCust.Visible = true;
            PnlNewleadcust.Visible = false;
            btnLead.Visible = true;
            flagCust = 0;
            flagCust1 = 0;
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Loads the signed-in employee's Type and EID. It joins EmployeeMaster to AdminSignin on the
    /// user name, matching Session["RowId"] and user_id. Then it checks that TypeMaster has rows
    /// for this user; if none exist, a setup warning goes to LblLType. If no employee row matches,
    /// Type and EID keep their previous values.
    /// </summary>
    protected void bindcust1()
    {
        try
        {
            SqlDataAdapter userAdapter = new SqlDataAdapter("select e.eid,e.EName,e.Type from EmployeeMaster e inner join AdminSignin as a on a.Username=e.EUname and a.rowid=@rowid and a.user_id=@user_id", dbconnect.getConnection());
            // If Session["RowId"] is missing, ToString throws. The catch below logs it, and Type,
            // EID and the TypeMaster check are skipped.
            userAdapter.SelectCommand.Parameters.AddWithValue("@rowid", Session["RowId"].ToString());
            userAdapter.SelectCommand.Parameters.AddWithValue("@user_id", Convert.ToString(user_id));
            DataTable user = new DataTable();
            userAdapter.Fill(user);
            if (user.Rows.Count > 0)
            {
                Type = user.Rows[0]["Type"].ToString();
                EID = user.Rows[0]["eid"].ToString();
            }
            SqlDataAdapter typeAdapter = new SqlDataAdapter("select * from TypeMaster where user_id=@user_id", dbconnect.getConnection());
            typeAdapter.SelectCommand.Parameters.AddWithValue("@user_id", Convert.ToString(user_id));
            System.Data.DataTable dtType = new System.Data.DataTable();
            typeAdapter.Fill(dtType);
            if (dtType.Rows.Count <= 0)
            {
                LblLType.Text = "Please first fill type and activity in classification master";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Opens the new-lead customer form. It pre-fills email, mobile number and name from the
    /// customer currently shown, then loads the employee details and area dropdown for it.
    /// </summary>
    protected void btnLead_Click(object sender, EventArgs e)
    {
        try
        {
            pnlCust.Visible = false;
            PnlNewleadcust.Visible = true;
            btnLead.Visible = false;
            txtLemail.Text = lblEmail.Text;
            txtMo.Text = lblMoNo1.Text;
            txtLCustNm.Text = txtCustNm.Text;
            // flagCust1 marks that the new-lead customer form was opened; the close button resets it.
            flagCust1 = 1;
            bindcust1();
            bindarea(ddlArea_lead);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }
    /// <summary>
    /// Steps the lead report back one month. It passes month_no 1 so bind_reoprt_monthwise_lead
    /// steps from the hidden fields, and it re-enables the next button, which may have been
    /// disabled at the current month.
    /// </summary>
    protected void btn_Previous_week_Click(object sender, EventArgs e)
    {
        btn_Previous_week.CssClass = "myButtonclick";
        btnNextWeek.CssClass = "myButton";

        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        try
        {
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";
        
        lbl_heading_sales_performance_lead.Text = "";
        lbl_summary_reoprt_lead.Text = "";
        lbl_headning_lead.Text = "";
        lbl_Overall_lead.Text = "";
        btnNextWeek.Enabled = true;
        bind_reoprt_monthwise_lead(1,"pre");

        // A count of "0" in hf_leads_count_records hides the leads grid and shows a no-records
        // message. Otherwise the count is shown, e.g. "12 Records Found.".
        if (hf_leads_count_records.Value == "0")
        {
            gv_leads_list.Visible = false;
           lbl_search_lead_msg.Text = "No Records Found.";
        }
        else
        {
            lbl_search_lead_msg.Text = hf_leads_count_records.Value+" Records Found.";
        }
        
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Steps the lead report forward one month, but never past the current month.
    /// </summary>
    protected void btnNextWeek_Click(object sender, EventArgs e)
    {
        btn_Previous_week.CssClass = "myButton";
        btnNextWeek.CssClass = "myButtonclick";
        try
        {
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";
            
        lbl_heading_sales_performance_lead.Text = "";
        lbl_summary_reoprt_lead.Text = "";
        lbl_headning_lead.Text = "";
        lbl_Overall_lead.Text = "";
       
        string get_cur_mnth = Convert.ToString(DateTime.Now.Month);
        string get_cur_yr = Convert.ToString(DateTime.Now.Year);
        string y = find_month(get_cur_mnth);
       
        // The comparison works because lbl_month_name_year is always written as find_month's name,
        // a space, and the year. When it already shows the current month, the button is disabled
        // and no rebind happens. The message below then repeats the count from the earlier bind.
        if (lbl_month_name_year.Text == y + " " + get_cur_yr)
        {
            btnNextWeek.Enabled = false;
        }
        else
        {
            bind_reoprt_monthwise_lead(1, "next");
        }

        if (hf_leads_count_records.Value == "0")
        {
            lbl_search_lead_msg.Text = " No Records Found.";
            gv_leads_list.Visible = false;
        }
        else
        {
            lbl_search_lead_msg.Text = hf_leads_count_records.Value + " Records Found.";
        }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Maps "1" through "12" to English month names regardless of culture. Any other string,
    /// including "01", "0" or "13", returns an empty string.
    /// </summary>
    public string find_month(string monthnumber)
    {
        string monthname = "";
        if (monthnumber == "1")
        { monthname = "January"; }
        else if (monthnumber == "2")
        { monthname = "February"; }
        else if (monthnumber == "3")
        { monthname = "March"; }
        else if (monthnumber == "4")
        { monthname = "April"; }
        else if (monthnumber == "5")
        { monthname = "May"; }
        else if (monthnumber == "6")
        { monthname = "June"; }
        else if (monthnumber == "7")
        { monthname = "July"; }
        else if (monthnumber == "8")
        { monthname = "August"; }
        else if (monthnumber == "9")
        { monthname = "September"; }
        else if (monthnumber == "10")
        { monthname = "October"; }
        else if (monthnumber == "11")
        { monthname = "November"; }
        else if (monthnumber == "12")
        { monthname = "December"; }
        return monthname;
    }
    /// <summary>
    /// Sets the lead report to one month and binds it. An empty hf_month_no forces month_no to 0,
    /// which resets to the current month: from is the 1st, to is today. Otherwise it moves one
    /// month from hf_month_no and hf_year_no according to pre_next and writes the new state back so
    /// the next click continues from it. If pre_next is neither "pre" nor "next", the dates stay
    /// empty and bind_leads_list receives empty strings.
    /// </summary>
    public void bind_reoprt_monthwise_lead(int month_no, string pre_next)
    {
        string result_month = "";
        string Year = "";
        string month_name = "";
        string tdate = "";
        string r_yr = "";
        string r_mn = "";
        if (hf_month_no.Value == "")
        {
            month_no = 0;
        }
        if (month_no == 0)
        {
            tdate = DateTime.Now.ToString("dd/MM/yyyy");
            // In this branch r_yr holds the month number and r_mn the year, as these assignments
            // show. Year and the hidden fields are filled to match.
            r_yr = Convert.ToString(DateTime.Now.Month);
            r_mn = Convert.ToString(DateTime.Now.Year);
            Year = r_mn;
            // The from date is not zero-padded (month 3 gives "1/3/" plus the year), while the to
            // date uses dd/MM/yyyy.
            result_month = 1 + "/" + r_yr + "/" + r_mn;
            hf_year_no.Value = r_mn.ToString();
            hf_month_no.Value = r_yr.ToString();
            hf_from_date.Value = result_month;
            hf_todate.Value = tdate;
            month_name = find_month(r_yr);
        }
        else
        {
            if (pre_next == "pre")
            {
                // This parse throws if hf_year_no is empty while hf_month_no is not. The exception
                // is caught and logged by the calling button handler.
                int m_year = Convert.ToInt32(hf_year_no.Value);
                int m_month = Convert.ToInt32(hf_month_no.Value);
                m_month = m_month - 1;                
                // Stepping back from month 1 wraps to month 12 of the previous year.
                if (m_month == 0)
                {
                    m_month = 12;
                    m_year = m_year - 1;
                }

                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());

                // DaysInMonth supplies the last day of the month, e.g. 30 for month 4, or 28 or 29
                // for month 2 depending on the year. This makes the range cover the whole month.
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                 tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;
               
                hf_year_no.Value = m_year.ToString();
                hf_month_no.Value = m_month.ToString();
                hf_from_date.Value = result_month;
                hf_todate.Value = tdate;
            }
            else if (pre_next == "next")
            {
                int m_year = Convert.ToInt32(hf_year_no.Value);
                int m_month = Convert.ToInt32(hf_month_no.Value);
                m_month = m_month + 1;
                // Stepping forward from month 12 wraps to month 1 of the following year.
                if (m_month == 13)
                {
                    m_month = 1;
                    m_year = m_year + 1;
                }
                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;
                hf_year_no.Value = m_year.ToString();
                hf_month_no.Value = m_month.ToString();
                hf_from_date.Value = result_month;
                hf_todate.Value = tdate;
            }
        }
        // The label is built in the same "name year" form that btnNextWeek_Click compares against.
        lbl_month_name_year.Text = month_name + " " + Year;
        hf_date.Value = result_month;
        bind_leads_list(result_month, tdate);
    }
    /// <summary>
    /// Steps the enquiry/quotation report back one month. If either enquiry hidden field is empty,
    /// it passes 0, which shows the current month instead of stepping back. The date search boxes
    /// are cleared so the month range applies.
    /// </summary>
    protected void btn_enquiry_previous_month_Click(object sender, EventArgs e)
    {
        btn_Enquiry_next.CssClass = "myButton";
        btn_enquiry_previous_month.CssClass = "myButtonclick";
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        try
        {
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = ""; 
            btn_Enquiry_next.Enabled = true;
            if (hf_year_no_enquiry.Value == "" || hf_month_no_enquiry.Value == "")
        {
            txt_enq_quot_from_date_search.Text = "";
            txt_enq_quot_to_date_search.Text = "";
            bind_reoprt_monthwise_Enquiry(0, "pre");
        }
       else
        {
            txt_enq_quot_from_date_search.Text = "";
            txt_enq_quot_to_date_search.Text = "";
            bind_reoprt_monthwise_Enquiry(1, "pre");
        }

        // A zero count hides gvShowModelDetails and makes the no-records label visible.
        if (hf_enq_quo_records_count.Value == "0")
        {
            gvShowModelDetails.Visible = false;
            lbl_no_search.Visible = true;
            lbl_no_search.Text = "No Records Found.";
        }
        
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Steps the enquiry report forward one month. When the shown month is already the current one,
    /// it only disables the button. Unlike the lead version, no record count message is set here.
    /// </summary>
    protected void btn_Enquiry_next_Click(object sender, EventArgs e)
    {
        btn_Enquiry_next.CssClass = "myButtonclick";
        btn_enquiry_previous_month.CssClass = "myButton";
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false; lbl_chkenq.Visible = false; selectrec.Visible = false; lbl_chkquo.Visible = false; lbl_quot.Visible = false;
        try
        {
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = ""; 
        string get_cur_mnth = Convert.ToString(DateTime.Now.Month);
                string get_cur_yr = Convert.ToString(DateTime.Now.Year);
                string y = find_month(get_cur_mnth);
        // This relies on lbl_show_enq_quotation_month_name being written as find_month's name, a
        // space, and the year.
        if (lbl_show_enq_quotation_month_name.Text == y + " " + get_cur_yr)
                {
                    btn_Enquiry_next.Enabled = false;
                }
                else
                {
                    bind_reoprt_monthwise_Enquiry(1, "next");
                }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Sets the enquiry report to one month and binds it. It works like bind_reoprt_monthwise_lead
    /// but uses the *_enquiry hidden fields, and it has no empty-field check of its own: the caller
    /// decides when to pass 0. Stepping reads and writes hf_year_no_enquiry and
    /// hf_month_no_enquiry, wrapping 1 to 12 backward and 12 to 1 forward with the year adjusted.
    /// </summary>
    public void bind_reoprt_monthwise_Enquiry(int month_no, string pre_next)
    {

        string result_month = "";
        string Year = "";
        string month_name = "";
        string tdate = "";
        string r_yr = "";
        string r_mn = "";
        if (month_no == 0)
        {
            // As in the lead version, r_yr holds the month and r_mn the year. The from date is
            // "1/" + month + "/" + year and the to date is today.
            tdate = DateTime.Now.ToString("dd/MM/yyyy");
            r_yr = Convert.ToString(DateTime.Now.Month);
            r_mn = Convert.ToString(DateTime.Now.Year);
            Year = r_mn;
            result_month = 1 + "/" + r_yr + "/" + r_mn;
            
            hf_year_no_enquiry.Value = r_mn.ToString();
            hf_month_no_enquiry.Value = r_yr.ToString();
            hf_from_date_enquiry.Value = result_month;
            hf_todate_enquiry.Value = tdate;
            month_name = find_month(r_yr);
        }
        else
        {
            if (pre_next == "pre")
            {
                int m_year = Convert.ToInt32(hf_year_no_enquiry.Value);
                int m_month = Convert.ToInt32(hf_month_no_enquiry.Value);
                m_month = m_month - 1;
                if (m_month == 0)
                {
                    m_month = 12;
                    m_year = m_year - 1;
                }

                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());

                // The to date is the last day of the stepped month, from DaysInMonth.
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;
                hf_year_no_enquiry.Value = m_year.ToString();
                hf_month_no_enquiry.Value = m_month.ToString();
                hf_from_date_enquiry.Value = result_month;
                hf_todate_enquiry.Value = tdate;
            }
            else if (pre_next == "next")
            {
                int m_year = Convert.ToInt32(hf_year_no_enquiry.Value);
                int m_month = Convert.ToInt32(hf_month_no_enquiry.Value);
                m_month = m_month + 1;
                if (m_month == 13)
                {
                    m_month = 1;
                    m_year = m_year + 1;
                }
                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;

                hf_year_no_enquiry.Value = m_year.ToString();
                hf_month_no_enquiry.Value = m_month.ToString();
                hf_from_date_enquiry.Value = result_month;
                hf_todate_enquiry.Value = tdate;
            }
        }
        lbl_show_enq_quotation_month_name.Text = month_name + " " + Year;
        hf_date_enquiry.Value = result_month;
        // Binds with EID and whatever search dropdown value and text are currently set, together
        // with the computed month range.
        bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, result_month, tdate);
    }
    /// <summary>
    /// Sets the quotation report to one month. It matches bind_reoprt_monthwise_Enquiry but keeps
    /// its state in hf_year_no_Quotation, hf_month_no_quotation and the *_quotation date fields,
    /// and binds through bind_emp_grid. Parsing an empty hidden field with a non-zero month_no
    /// throws here, with no catch in this method.
    /// </summary>
    public void bind_reoprt_monthwise_Quotation(int month_no, string pre_next)
    {
        string result_month = "";
        string Year = "";
        string month_name = "";
        string tdate = "";
        string r_yr = "";
        string r_mn = "";
        if (month_no == 0)
        {
            tdate = DateTime.Now.ToString("dd/MM/yyyy");
            r_yr = Convert.ToString(DateTime.Now.Month);
            r_mn = Convert.ToString(DateTime.Now.Year);
            Year = r_mn;
            result_month = 1 + "/" + r_yr + "/" + r_mn;
            hf_year_no_Quotation.Value = r_mn.ToString();
            hf_month_no_quotation.Value = r_yr.ToString();
            hf_from_date_quotation.Value = result_month;
            hf_todate_quotation.Value = tdate;
            month_name = find_month(r_yr);
        }
        else
        {
            if (pre_next == "pre")
            {
                int m_year = Convert.ToInt32(hf_year_no_Quotation.Value);
                int m_month = Convert.ToInt32(hf_month_no_quotation.Value);
                m_month = m_month - 1;
                if (m_month == 0)
                {
                    m_month = 12;
                    m_year = m_year - 1;
                }

                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());

                // The last day of the target month closes the range, e.g. 31 for month 1.
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;

                hf_year_no_Quotation.Value = m_year.ToString();
                hf_month_no_quotation.Value = m_month.ToString();
                hf_from_date_quotation.Value = result_month;
                hf_todate_quotation.Value = tdate;
            }
            else if (pre_next == "next")
            {
                int m_year = Convert.ToInt32(hf_year_no_Quotation.Value);
                int m_month = Convert.ToInt32(hf_month_no_quotation.Value);
                m_month = m_month + 1;
                if (m_month == 13)
                {
                    m_month = 1;
                    m_year = m_year + 1;
                }
                Year = m_year.ToString();
                month_name = find_month(m_month.ToString());
                int days = System.DateTime.DaysInMonth(m_year, m_month);
                tdate = days + "/" + m_month + "/" + m_year;
                result_month = 1 + "/" + m_month + "/" + m_year;
                hf_year_no_Quotation.Value = m_year.ToString();
                hf_month_no_quotation.Value = m_month.ToString();
                hf_from_date_quotation.Value = result_month;
                hf_todate_quotation.Value = tdate;
            }
        }
        lbl_show_enq_quotation_month_name.Text = month_name + " " + Year;
        hf_date_quotation.Value = result_month;
        // The same month label is shared with the enquiry report, so the current-month check in
        // btn_Enquiry_next_Click reads whichever report wrote it last.
        bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, result_month, tdate);
    }
    
}
