/*
 * Runs the admin page for leads, enquiries and quotations. On first load it checks that the Admin
 * and User_id session keys exist. It then reads the type query string to choose which panels,
 * radio buttons and headings to show, and fills the page's dropdowns through the ecl helper. On
 * every request, postbacks included, it reloads user_id from the session, sets Type to "A" and
 * rebinds customers; for the showlead, showEnquiry and ShowQuotation types it then calls
 * bindleadlist, which fills one of three grids and clears the matching sendflag rows. For type
 * Report, show_pending_report uses the tp key and the home-page keys to show the report layout and
 * fill a summary list from dates held in the session. The methods share the page fields user_id,
 * EID and Type plus several session values, and exceptions go to ErrorLog.write instead of the
 * user.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;
using AjaxControlToolkit;
using System.Web.UI.DataVisualization.Charting;
public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Connection string named dbcon, read when each page instance is created; ConfigurationManager
    /// returns null for a missing entry, so reading ConnectionString on it would throw during
    /// construction.
    /// </summary>
    string cs = ConfigurationManager.ConnectionStrings["dbcon"].ConnectionString.ToString();
    SqlConnection conn;
    public DataTable dt_check;
    public SqlCommand cmd;
    public SqlDataReader dr;
    public string person_name, mobile_no, address, city, state, subject, emailid, state_zone, city_zone, fax, contper_post_new, contper_telno_new, contper_mobileno_new, contper_Email_new, cont_per_name_new, compcontmail2;
    public int b;
    public string leadgridno;
    public int sendflag;
    public int CustCount;
    public string Gradecolor;
    public Customer_cls cls_cust = new Customer_cls();
    /// <summary>
    /// Helper whose bind_ methods are handed a dropdown plus user_id, and in some calls EID and
    /// Type, and fill that list control.
    /// </summary>
    public Employee_company_list ecl = new Employee_company_list();
    public CustomerMaster ss = new CustomerMaster();
    DataSet ds;
    string[] convert_field;
    string[] column_sale_model;
    int FillColumn = 0;
    public int item;
    string Fromcust;
    string Tocust;
    string ordama;
    string checkList;
    string imei_No;
    string desc;
    string Format;
    string Pack;
    string EncodeNo;
    string Sub_Category;
    string cat_name;
    string cust_nm;
    string cust_id;
    string cust_grp_nm;
    string cust_grp_id;
    string Brand_name;
    string Brand_id;
    string Group_name;
    string Group_id;
    /// <summary>
    /// user_id is reloaded from Session["User_id"] on every request in Page_Load; the dropdown
    /// binders and the stored procedure calls in this class all receive this value.
    /// </summary>
    int user_id, cust_grp_ID, cust_ID, Proid, total_rows;
    int DealExist, CityExistwise, ProdGrpCount;
    DateTime date;
    public string triggervalue;
    public string variabledeal;
    public int variabledeal1, PoorExpectations, Disaapointed, FairlySatified, WellSatified, HighlySatified, Total;
    public string value1, value2, value3, value4;
    /// <summary>
    /// Relative folder for order book Excel files; being const, it is fixed for every request.
    /// </summary>
    const string path = "Excel\\OrderBook\\";
    public Customer_cls cls = new Customer_cls();
    int Id, RowNumber;
    DataTable table;
    DataRow dr_new;
    /// <summary>
    /// Starts at "0" for each page instance, and ASP.NET creates a new page object for every
    /// request.
    /// </summary>
    string gv_lead_excel_operation_choice_value = "0";
    int check_product_name = 0;
    /// <summary>
    /// Runs on every request. The !IsPostBack block sets up layout and dropdowns on the first visit
    /// only; the blocks after it also run on postbacks, so the session check, the Type reset,
    /// bindcust and the show views repeat on each postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // The whole handler sits in one try, so a throw in any step, such as a missing query key
        // or session value, is logged and every later step is skipped, leaving the page only
        // partly set up.
        try
        {
            if (!IsPostBack)
            {
                // Response.Redirect with a single argument ends the response, so setup continues
                // only when both Admin and User_id are present in the session.
                if (Session["Admin"] == null)
                {
                    Response.Redirect("~/index.aspx");
                }
                if (Session["User_id"] == null)
                {
                    Response.Redirect("~/index.aspx");
                }
                // When the session has no EID, EID keeps whatever value it already holds; later it
                // is sent as the @eid parameter and passed to several binders.
                if (Session["Admin"] != null)
                {
                    if (Session["EID"] != null)
                    {
                        EID = Session["EID"].ToString();
                    }
                }
                // A missing type key gives null, which passes this test but equals neither Leads
                // nor Excel, so neither button's style changes; the two buttons mark the current
                // mode by swapping the myButtonclick and myButton classes.
                if (Request.QueryString["type"] != "")
                {
                    if (Request.QueryString["type"] == "Leads")
                    {
                        btnManualEntry.CssClass = "myButtonclick";
                        btnExcel.CssClass = "myButton";

                    }
                    if (Request.QueryString["type"] == "Excel")
                    {
                        btnManualEntry.CssClass = "myButton";
                        btnExcel.CssClass = "myButtonclick";
                    }
                }
                // A non-numeric User_id makes Convert throw FormatException, which the outer catch
                // logs. The value is also copied into the hidden field hf_user_id, which is posted
                // back with the form.
                user_id = Convert.ToInt32(Session["User_id"].ToString());
                hf_user_id.Value = user_id.ToString();
                // RegionStatus is reset to 0 on each first load of this page.
                Session["RegionStatus"] = 0;
                // When there is no type key, the else branch hides Btns and only the shared setup
                // after this chain runs.
                if (Request.QueryString["type"] != null)
                {
                    string type = Request.QueryString["type"].ToString();
                    // Excel mode shows only the import panel, hides the lead grid, the report
                    // panel and the three previous/next divs, and sets hf_show_report to
                    // ExcelSheet; val then selects the radio and the excel_*_checked helper.
                    if (type == "Excel")
                    {
                        lbl_heading_top_msg.Text = "Lead / Enquiry / Quotation Excel Uploading";
                        pnlImport.Visible = true;
                        pnlLeads.Visible = false;
                        pnl_show_leads_grid.Visible = false;
                        pln_show_Enq_Quo_reoprt.Visible = false;
                        div_enquiry_pre_next.Visible = false;
                        div_quotation_previ_next.Visible = false;
                        div_lead_previ_next.Visible = false;
                        hf_show_report.Value = "ExcelSheet";
                        // val must be present here: when it is missing, ToString on null throws
                        // and the outer catch ends Page_Load early. A value other than 1, 2 or 3
                        // checks no radio and calls no helper.
                        string val = Request.QueryString["val"].ToString();
                        if (val == "1")
                        {
                            rb_leads.Checked = true;
                            excel_lead_checked();
                            hf_excelTypeval.Value = "Lead";
                        }
                        else if (val == "2")
                        {
                            rb_enquiry.Checked = true;
                            excel_enquiry_checked();
                        }
                        else if (val == "3")
                        {
                            hf_excelTypeval.Value = "Quotation";
                            rb_Quotation.Checked = true;
                            excel_quotation_checked();
                        }
                    }
                    else if (type == "Leads")
                    {
                        // Leads mode: the optional e key chooses the enquiry section (e), the
                        // quotation section (q) or, for any other value or none, the manual lead
                        // entry form.
                        hf_ennq_quot_check.Value = "lead";
                        hf_load_postback_check.Value = "Load";
                        // e_q starts empty, so a missing e key falls through to the lead form
                        // branch.
                        string e_q = "";
                        if (Request.QueryString["e"] != null)
                        {
                            e_q = Request.QueryString["e"].ToString();
                        }
                        if (e_q == "e")
                        {
                            // The hidden fields hf_Enq_quo_Type and hf_ennq_quot_check record the
                            // chosen section in the form, as the pair enq/en here and Quot/qt in
                            // the quotation branch.
                            hf_Enq_quo_Type.Value = "enq";
                            hf_ennq_quot_check.Value = "en";
                            lbl_heading_top_msg.Text = "Lead / Enquiry / Quotation";
                            pnlManual.Visible = true;
                            rblLead.Checked = false;
                            rblEnq.Checked = true;
                            pln_show_Enq_Quo_reoprt.Visible = false;
                            // Customers are bound before the enquiry section is displayed; the
                            // quotation branch keeps the same order.
                            bindcust();
                            display_enquiry_section();
                        }
                        else if (e_q == "q")
                        {
                            hf_Enq_quo_Type.Value = "Quot";
                            hf_ennq_quot_check.Value = "qt";
                            lbl_heading_top_msg.Text = "Lead / Enquiry / Quotation";
                            rblQuo.Checked = true;
                            pnlManual.Visible = true;
                            rblLead.Checked = false;
                            rblEnq.Checked = true;
                            pln_show_Enq_Quo_reoprt.Visible = false;
                            bindcust();
                            display_quotation_from();
                        }
                        else
                        {
                            pln_show_Enq_Quo_reoprt.Visible = false;
                            pnlManual.Visible = true;
                            // Both lead employee dropdowns are filled from the same user_id.
                            ecl.bind_Employee_list1(ddl_employee_lead, Convert.ToString(user_id));
                            ecl.bind_Employee_list1(ddl_emplyee_list, Convert.ToString(user_id));
                            lbl_heading_top_msg.Text = "Lead / Enquiry / Quotation";
                            lblInsert1.Text = "";
                            pnlLeads.Visible = true;
                            lead_person_name.Visible = true;
                            lead_email_id.Visible = true;
                            lead_mobileno.Visible = true;
                            lead_subject.Visible = true;
                            pnl_update_leads_qty_val.Visible = false;
                            pnl_show_leads_grid.Visible = false;
                            pnlImport.Visible = false;
                            // The lead form opens with the convert-to-enquiry option selected, and
                            // the lead quantity/value update panel and the import panel hidden.
                            rb_convert_enquiry.Checked = true;
                            div_enquiry_pre_next.Visible = false;
                            div_quotation_previ_next.Visible = false;
                            div_lead_previ_next.Visible = false;
                        }
                    }
                    else if (type == "Enquiry")
                    {
                        pln_show_Enq_Quo_reoprt.Visible = false;
                    }
                    else if (type == "Quotation")
                    {
                        pln_show_Enq_Quo_reoprt.Visible = false;
                    }
                    else if (type == "Report")
                    {
                        // Report hands control to show_pending_report, which reads tp and the
                        // home-page summary keys.
                        show_pending_report();
                    }
                }
                else
                {
                    Btns.Visible = false;
                }
                // A -Select- placeholder is inserted at index 0 of ddlCrName, and of ddlPersonName
                // two lines below.
                ddlCrName.Items.Insert(0, new ListItem("-Select-"));
                user_id = Convert.ToInt32(Session["User_id"].ToString());
                ddlPersonName.Items.Insert(0, new ListItem("-Select-"));
                bindcust();
                bool products = rdbdoestic.Checked;
                bind_enquiry_end_status();
                // Lead search dropdowns: employees for this user, then cities filtered by user,
                // EID and Type, then states, where Type A gets every customer state and any other
                // Type only the employee's states.
                ecl.bind_Employee_list(ddl_employee_wise_leads_search, Convert.ToString(user_id));
                ecl.bind_customer_city_name_list(ddl_district_lead_search, Convert.ToString(user_id), EID, Type);
                if (Type == "A")
                {
                    ecl.bind_customer_states_name_list(ddl_state_lead_search, Convert.ToString(user_id));
                }
                else
                {
                    ecl.bind_employee_wise_state_list(ddl_state_lead_search, Convert.ToString(user_id), EID);
                }
                // ddl_state_list_lead is filled with the general state list, independent of user
                // or Type.
                ecl.bind_states_list(ddl_state_list_lead);
                bind_customer_dropdown();
                // From here Type is "A", so the next test shows both export buttons.
                Type = "A";
                if (Type == "A")
                {
                    btn_export.Visible = true;
                    btn_exp1.Visible = true;
                }
                else
                {
                    if (Type == "E")
                    {
                        ddl_search_lead.Items.RemoveAt(6);
                        ddl_search_value.Items.RemoveAt(9);
                    }
                    btn_export.Visible = false;
                    btn_exp1.Visible = false;
                }
                productgrpname_bind();
                // Both existing-product buttons start hidden on first load.
                btnshowexist.Visible = false;
                btnExistproduct.Visible = false;
                SetInitialRow();
                SetInitialRowlead();
                SetPreviousDatalead();
                bind_area_name_list();
                // Type A binds the full product list; any other Type binds only the products
                // assigned to this employee and then adds the -Select- placeholder itself.
                if (Type == "A")
                {
                    bind_product_name_list();
                }
                else
                {
                    ecl.bind_employee_assing_product_name_list(ddl_all_data, user_id.ToString(), EID);
                    ddl_all_data.Items.Insert(0, "-Select-");
                }
                // The enquiry/quotation search dropdowns are filled the same way as the lead
                // search ones: employees, then states chosen by Type, then cities filtered by
                // user, EID and Type.
                ecl.bind_Employee_list(ddl_employee_wise_search, Convert.ToString(user_id));
                if (Type == "A")
                {
                    ecl.bind_customer_states_name_list(ddl_state_enq_quotation_search, Convert.ToString(user_id));
                }
                else
                {
                    ecl.bind_employee_wise_state_list(ddl_state_enq_quotation_search, Convert.ToString(user_id), EID);
                }
                ecl.bind_customer_city_name_list(ddl_dist_city_enq_quotation_search, Convert.ToString(user_id), EID, Type);
                hf_load_postback_eq_quot_check.Value = "Load";
                // User id 152 gets the link to CustomerMasterEquipment.aspx; every other user gets
                // CustomerMaster.aspx.
                if (user_id == 152)
                {
                    lnkNewCust.PostBackUrl = "CustomerMasterEquipment.aspx";
                }
                else
                {
                    lnkNewCust.PostBackUrl = "CustomerMaster.aspx";
                }
            }
            // This check runs on every request, postbacks included, and is the only session check
            // a postback passes through.
            if (Session["User_id"] == null)
            {
                Response.Redirect("~/index.aspx");
            }
            else
            {
                user_id = Convert.ToInt32(Session["User_id"].ToString());
                // On each request Type is reset to "A" and the customer list is bound again.
                Type = "A";
                bindcust();
            }
            // The show types are compared case-sensitively, so showlead, showEnquiry and
            // ShowQuotation must match exactly. Because this block is outside the !IsPostBack
            // check, every postback of these views hides the entry panels again, clears the date
            // boxes and search controls, and rebinds the grid.
            if (Request.QueryString["type"] != "")
            {
                // Lead view: hides the lead entry form, the customer search and the lead search
                // dropdowns, shows pnlshowmodel, hides the enquiry and quotation month buttons,
                // then binds status Lead.
                if (Request.QueryString["type"] == "showlead")
                {
                    pnlLeads.Visible = false;
                    pnl_show_leads_grid.Visible = false;
                    ddl_district_lead_search.Visible = false;
                    ddl_state_lead_search.Visible = false;
                    ddl_employee_wise_leads_search.Visible = false;
                    rb_leads_report.Checked = true;
                    ddl_lead_search_grade.Visible = false;
                    pnl_addrecord.Visible = false;
                    pnl_search_cust.Visible = false;
                    pnlcustDDL.Visible = false;
                    pnlshowmodel.Visible = true;
                    div_lead_previ_next.Visible = false;
                    pnlall.Visible = false;
                    pnl_search_cust.Visible = false;
                    btn_Enquiry_next.Visible = false;
                    btn_enquiry_previous_month.Visible = false;
                    pnl_show_leads_grid.Visible = false;
                    pnlLeads.Visible = false;
                    btn_Quotation_previous.Visible = false;
                    btn_quotation_next.Visible = false;
                    txt_enq_quot_from_date_search.Text = "";
                    txt_enq_quot_to_date_search.Text = "";
                    close_lead.Visible = false;
                    hf_load_postback_eq_quot_check.Value = "Load";
                    // hf_show_en_quo is set to "2" in each of the three show views before binding.
                    hf_show_en_quo.Value = "2";
                    clear_search_control();
                    bindleadlist("Lead");
                }
                else if (Request.QueryString["type"] == "showEnquiry")
                {
                    // This inner try logs a failure in the enquiry view without reaching the outer
                    // catch; the steps otherwise follow the lead view with status Enquiry, except
                    // that the month buttons are left as they are.
                    try
                    {
                        pnlLeads.Visible = false;
                        pnl_show_leads_grid.Visible = false;
                        ddl_district_lead_search.Visible = false;
                        ddl_state_lead_search.Visible = false;
                        ddl_employee_wise_leads_search.Visible = false;
                        rb_Enquiry_reoprt.Checked = true;
                        ddl_lead_search_grade.Visible = false;
                        pnl_addrecord.Visible = false;
                        pnl_search_cust.Visible = false;
                        pnlcustDDL.Visible = false;
                        pnlshowmodel.Visible = true;
                        div_lead_previ_next.Visible = false;
                        pnlall.Visible = false;
                        pnl_search_cust.Visible = false;
                        pnl_show_leads_grid.Visible = false;
                        pnlLeads.Visible = false;
                        txt_enq_quot_from_date_search.Text = "";
                        txt_enq_quot_to_date_search.Text = "";
                        close_lead.Visible = false;
                        hf_load_postback_eq_quot_check.Value = "Load";
                        hf_show_en_quo.Value = "2";
                        clear_search_control();
                        bindleadlist("Enquiry");
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.write(ex);
                    }
                }
                else if (Request.QueryString["type"] == "ShowQuotation")
                {
                    try
                    {
                        // The quotation view checks rb_Quotation_report and unchecks
                        // rb_Enquiry_reoprt, then binds status Quotation.
                        rb_Quotation_report.Checked = true;
                        pnlLeads.Visible = false;
                        pnl_show_leads_grid.Visible = false;
                        ddl_district_lead_search.Visible = false;
                        ddl_state_lead_search.Visible = false;
                        ddl_employee_wise_leads_search.Visible = false;
                        rb_Enquiry_reoprt.Checked = false;
                        ddl_lead_search_grade.Visible = false;
                        pnl_addrecord.Visible = false;
                        pnl_search_cust.Visible = false;
                        pnlcustDDL.Visible = false;
                        pnlshowmodel.Visible = true;
                        div_lead_previ_next.Visible = false;
                        pnlall.Visible = false;
                        pnl_search_cust.Visible = false;
                        pnl_show_leads_grid.Visible = false;
                        pnlLeads.Visible = false;
                        txt_enq_quot_from_date_search.Text = "";
                        txt_enq_quot_to_date_search.Text = "";
                        close_lead.Visible = false;
                        hf_load_postback_eq_quot_check.Value = "Load";
                        hf_show_en_quo.Value = "2";
                        clear_search_control();
                        bindleadlist("Quotation");
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.write(ex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Page_Load calls this for type Report. tp selects l, e or q. Each branch calls
    /// show_report_design, and when that section's home-page keys are present (hlead/hleadpen,
    /// henq/henqpen, hquot/hquotpen) it also checks the report radio and binds the summary list. A
    /// missing or unknown tp applies only the opening lines.
    /// </summary>
    public void show_pending_report()
    {
        div_enquiry_pre_next.Visible = false;
        hf_show_report.Value = "Report";
        ecl.bind_Employee_list1(ddl_employee_lead, Convert.ToString(user_id));
        div_enquiry_pre_next.Visible = false;
        hf_show_report.Value = "Report";
        rblLead.Checked = false;
        Btns.Visible = false;
        // id_no stays empty when tp is absent, and the empty value matches no branch.
        string id_no = "";
        if (Request.QueryString["tp"] != null)
        {
            id_no = Request.QueryString["tp"].ToString();
        }
        if (id_no == "l")
        {
            hf_Enq_quo_Type.Value = "Lead";
            hf_load_postback_check.Value = "Load";
            // The layout is shown in both cases; the keys only decide whether a summary list is
            // bound as well.
            if (Request.QueryString["hlead"] == null && Request.QueryString["hleadpen"] == null)
            {
                show_report_design();
            }
            else
            {
                show_report_design();
                rb_leads_report.Checked = true;
                bind_home_page_summary_Leads_Generated();
            }
        }
        else if (id_no == "e")
        {
            hf_Enq_quo_Type.Value = "enq";
            if (Request.QueryString["henq"] == null && Request.QueryString["henqpen"] == null)
            {
                show_report_design();
            }
            else
            {
                show_report_design();
                rb_Enquiry_reoprt.Checked = true;
                bind_home_page_summary_enquiry_list();
            }
        }
        else if (id_no == "q")
        {
            hf_Enq_quo_Type.Value = "Quot";
            hf_ennq_quot_check.Value = "qt";
            // The quotation branch rebinds customers before the layout, so the customer dropdown
            // is current when the summary is bound.
            bindcust();
            if (Request.QueryString["hquot"] == null && Request.QueryString["hquotpen"] == null)
            {
                show_report_design();
            }
            else
            {
                show_report_design();
                rb_Quotation_report.Checked = true;
                bind_page_summary_quotation_list();
            }
        }
    }
    /// <summary>
    /// Calls sp_select_leads_details_sendflagwise with user_id, EID and status, and stores the row
    /// count in hf_leads_count_records. When there are rows it binds one grid chosen by status
    /// (Lead to gv_leads_list, Enquiry to gvShowModelDetails, Quotation to gvEmp) and then sets
    /// sendflag to 0 in Add_Multiple_ECode for the same EID, user and status. Any other status
    /// records the count and runs the update but binds no grid.
    /// </summary>
    public void bindleadlist(string status)
    {
        try
        {
            adt = new SqlDataAdapter("sp_select_leads_details_sendflagwise", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
            adt.SelectCommand.Parameters.Add("@eid", SqlDbType.Int).Value = EID;
            adt.SelectCommand.Parameters.Add("@status", SqlDbType.VarChar).Value = status;
            dt = new DataTable();
            adt.Fill(dt);
            // The count is stored even when it is zero, so the hidden field reads "0" on the empty
            // path.
            hf_leads_count_records.Value = dt.Rows.Count.ToString();
            if (dt.Rows.Count > 0)
            {
                if (status == "Lead")
                {
                    div_lead_previ_next.Style.Add("margin-top", "10px");
                    pnl_show_leads_grid.Visible = true;
                    gv_leads_list.Visible = true;
                    gv_leads_list.Visible = true;
                    close_lead.Visible = true;
                    pnl_show_leads_grid.Visible = true;
                    gv_leads_list.DataSource = dt;
                    gv_leads_list.DataBind();
                    // With 3 rows this label reads "3 Records Found."; the enquiry and quotation
                    // branches write the same label.
                    lbl_search_lead_msg.Text = dt.Rows.Count + " Records Found.";
                }
                else if (status == "Enquiry")
                {
                    div_lead_previ_next.Style.Add("margin-top", "10px");
                    gvShowModelDetails.Visible = true;
                    rb_Enquiry_reoprt.Checked = true;
                    btn_Quotation_previous.Visible = false;
                    btn_quotation_next.Visible = false;
                    pnl_show_leads_grid.Visible = true;
                    gvShowModelDetails.DataSource = dt;
                    gvShowModelDetails.DataBind();
                    lbl_search_lead_msg.Text = dt.Rows.Count + " Records Found.";
                }
                else if (status == "Quotation")
                {
                    div_lead_previ_next.Style.Add("margin-top", "10px");
                    gvEmp.Visible = true;
                    rb_Quotation_report.Checked = true;
                    btn_Quotation_previous.Visible = false;
                    btn_quotation_next.Visible = false;
                    pnl_show_leads_grid.Visible = true;
                    gvEmp.DataSource = dt;
                    gvEmp.DataBind();
                    lbl_search_lead_msg.Text = dt.Rows.Count + " Records Found.";
                    // Only the quotation branch also hides the enquiry month buttons.
                    btn_Enquiry_next.Visible = false;
                    btn_enquiry_previous_month.Visible = false;
                }
                // The sendflag reset has its own try, so a failed update is logged while the grid
                // bound above stays on the page.
                try
                {
                    if (Type == "A")
                    {
                        cmd = new SqlCommand("update Add_Multiple_ECode set sendflag = 0 where EID = @eid and User_id = @user_id and Status=@status ", dbconnect.getConnection());
                    }
                    else
                    {
                        cmd = new SqlCommand("update Add_Multiple_ECode set sendflag = 0  where EID = @eid and User_id = @user_id and Status=@status ", dbconnect.getConnection());
                    }
                    // @eid, @user_id and @status are the same three values sent to the stored
                    // procedure above, so the reset covers the set that was just read.
                    cmd.Parameters.Add("@eid", SqlDbType.Int).Value = EID;
                    cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
                    cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = status;
                    // The connection is opened only when it is not already open, and the finally
                    // closes it only when it was opened here. A connection already open elsewhere
                    // is left open; one opened here is closed even if the update throws.
                    bool opened_here = false;
                    if (cmd.Connection.State != ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                        opened_here = true;
                    }
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        if (opened_here)
                        {
                            cmd.Connection.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.write(ex);
                }
            }
            else
            {
                // Empty result: the grid panel is still shown, the close button is hidden and both
                // message labels read No Records Found.; no grid is bound and sendflag is not
                // reset.
                pnl_show_leads_grid.Visible = true;
                close_lead.Visible = false;
                lbl_norecordes_found.Text = "No Records Found.";
                lblInsert1.Text = "No Records Found.";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Shared report layout: hides Btns, shows the three previous/next divs and the report panel,
    /// sets the heading and fills ddl_employee_lead. Errors are logged here, so the caller goes on
    /// to bind its summary.
    /// </summary>
    public void show_report_design()
    {
        try
        {
            Btns.Visible = false;
            div_enquiry_pre_next.Visible = true;
            div_quotation_previ_next.Visible = true;
            div_lead_previ_next.Visible = true;
            pln_show_Enq_Quo_reoprt.Visible = true;
            lbl_heading_top_msg.Text = "Leads / Enquiries / Quotations Report";
            ecl.bind_Employee_list1(ddl_employee_lead, Convert.ToString(user_id));
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Prepares the lead report opened from the home page summary. It clears the search controls,
    /// hides the enquiry and quotation panels and empties the date boxes, reads the summary date
    /// range from the session, binds the list and sets the heading from w. hlead gives Leads
    /// Generated headings and hleadpen gives Pending for follow up headings.
    /// </summary>
    public void bind_home_page_summary_Leads_Generated()
    {
        try
        {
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
            lbl_month_name_year.Text = "";
            // Both session dates must exist: a missing one throws on ToString, and the catch skips
            // the rest, leaving the list unbound.
            string from = Session["summary_from_date"].ToString();
            string todate = Session["summary_to_date"].ToString();
            if (Request.QueryString["hlead"] != null)
            {
                // For hlead the list is bound before w is read, so a missing w still leaves the
                // grid filled. For hleadpen the bind comes after the headings, so a missing w
                // stops it.
                bind_lead_pending_for_followup_list(from, todate);
                string open_hlead_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_lead.Text = "Sales Performance - ";
                lbl_summary_reoprt_lead.Text = "Summary report";
                // w maps 1 to 6 onto age bands from the last week to beyond three months; any
                // other value leaves the heading label as it was, while the two summary labels
                // above are still set.
                if (open_hlead_pending == "1")
                {
                    lbl_headning_lead.Text = "Leads Generated (last 1 week)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "2")
                {
                    lbl_headning_lead.Text = "Leads Generated (last 1-2 weeks)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "3")
                {
                    lbl_headning_lead.Text = "Leads Generated (last 2-4 weeks)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "4")
                {
                    lbl_headning_lead.Text = "Leads Generated (last 1-2 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "5")
                {
                    lbl_headning_lead.Text = "Leads Generated (last 2-3 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "6")
                {
                    lbl_headning_lead.Text = "Leads Generated (beyond 3 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
            }
            else if (Request.QueryString["hleadpen"] != null)
            {
                string open_hlead_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_lead.Text = "Sales Performance - ";
                lbl_summary_reoprt_lead.Text = "Summary report";
                if (open_hlead_pending == "1")
                {
                    lbl_headning_lead.Text = "Pending for follow up (last 1 week)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "2")
                {
                    lbl_headning_lead.Text = "Pending for follow up (last 1-2 weeks)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "3")
                {
                    lbl_headning_lead.Text = "Pending for follow up (last 2-4 weeks)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "4")
                {
                    lbl_headning_lead.Text = "Pending for follow up (last 1-2 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "5")
                {
                    lbl_headning_lead.Text = "Pending for follow up  (last 2-3 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                else if (open_hlead_pending == "6")
                {
                    lbl_headning_lead.Text = "Pending for follow up (beyond 3 months)- ";
                    lbl_Overall_lead.Text = "Over all";
                }
                bind_lead_pending_for_followup_list(from, todate);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Enquiry version of the lead summary: it uses the same session dates, henq or henqpen selects
    /// the heading set, and w selects the age band. Both paths set the headings first and then bind
    /// through bind_enquiry_pending_for_followup_list, so a missing w stops the bind on either
    /// path.
    /// </summary>
    public void bind_home_page_summary_enquiry_list()
    {
        try
        {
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
            // pnl_search_cust follows the current visibility of pnlshowmodel, which this method
            // does not change.
            if (pnlshowmodel.Visible == false)
            {
                pnl_search_cust.Visible = false;
            }
            else
            {
                pnl_search_cust.Visible = true;
            }
            // The search controls are hidden after the panel choice above and before the list is
            // bound.
            _hide_all_search_controls();
            lbl_show_enq_quotation_month_name.Text = "";
            string from = Session["summary_from_date"].ToString();
            string todate = Session["summary_to_date"].ToString();
            if (Request.QueryString["henq"] != null)
            {
                string open_henq_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_enq_quo.Text = "Sales Performance - ";
                lbl_heading_enq_quo.Text = "Summary report";
                if (open_henq_pending == "1")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (last 1 week)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henq_pending == "2")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (last 1-2 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henq_pending == "3")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (last 2-4 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henq_pending == "4")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (last 1-2 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henq_pending == "5")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (last 2-3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henq_pending == "6")
                {
                    lbl_headning_enq_quo.Text = "Enquiries Generated (beyond 3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                bind_enquiry_pending_for_followup_list(from, todate);
            }
            else if (Request.QueryString["henqpen"] != null)
            {
                string open_henqpen_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_enq_quo.Text = "Sales Performance - ";
                lbl_heading_enq_quo.Text = "Summary report";
                if (open_henqpen_pending == "1")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1 week)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henqpen_pending == "2")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1-2 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henqpen_pending == "3")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 2-4 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henqpen_pending == "4")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1-2 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henqpen_pending == "5")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 2-3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_henqpen_pending == "6")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (beyond 3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                bind_enquiry_pending_for_followup_list(from, todate);
            }
            // If hf_record_found_count is "0" after the bind, lbl_no_search is emptied again.
            if (hf_record_found_count.Value == "0")
            {
                lbl_no_search.Text = "";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Quotation version of the enquiry summary: it hides the enquiry and lead panels, hquot or
    /// hquotpen selects the heading set, w selects the age band, and both paths bind through
    /// bind_quotation_pending_for_followup_list after setting the headings.
    /// </summary>
    public void bind_page_summary_quotation_list()
    {
        try
        {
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
            // pnl_search_cust follows the current visibility of pnlgvemp, which this method does
            // not change.
            if (pnlgvemp.Visible == false)
            {
                pnl_search_cust.Visible = false;
            }
            else
            {
                pnl_search_cust.Visible = true;
            }
            _hide_all_search_controls();
            string from = Session["summary_from_date"].ToString();
            string todate = Session["summary_to_date"].ToString();
            lbl_show_enq_quotation_month_name.Text = "";
            if (Request.QueryString["hquot"] != null)
            {
                string open_hquot_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_enq_quo.Text = "Sales Performance - ";
                lbl_heading_enq_quo.Text = "Summary report";
                if (open_hquot_pending == "1")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (last 1 week)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquot_pending == "2")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (last 1-2 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquot_pending == "3")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (last 2-4 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquot_pending == "4")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (last 1-2 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquot_pending == "5")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (last 2-3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquot_pending == "6")
                {
                    lbl_headning_enq_quo.Text = "Quotations Sent (beyond 3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                bind_quotation_pending_for_followup_list(from, todate);
            }
            else if (Request.QueryString["hquotpen"] != null)
            {
                string open_hquotpen_pending = Request.QueryString["w"].ToString();
                lbl_heading_sales_performance_enq_quo.Text = "Sales Performance - ";
                lbl_heading_enq_quo.Text = "Summary report";
                if (open_hquotpen_pending == "1")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1 week)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquotpen_pending == "2")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1-2 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquotpen_pending == "3")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 2-4 weeks)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquotpen_pending == "4")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 1-2 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquotpen_pending == "5")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (last 2-3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                else if (open_hquotpen_pending == "6")
                {
                    lbl_headning_enq_quo.Text = "Pending for follow up (beyond 3 months)- ";
                    lbl_Overall_enq_quo.Text = "Over all";
                }
                bind_quotation_pending_for_followup_list(from, todate);
            }
            if (hf_record_found_count.Value == "0")
            {
                lbl_no_search.Text = "";
            }
            // Btns is hidden only when every earlier step in the try has succeeded.
            Btns.Visible = false;
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Fills gv_leads_list from one of two stored procedures: sp_select_leads_summary_wise_data
    /// when hlead is in the query string, otherwise sp_select_leads_pending_for_followup. The
    /// session's search_Type picks the single filter to send, with its value taken from
    /// search_value; the other filters keep "0" or empty. The date range comes from the caller.
    /// </summary>
    public void bind_lead_pending_for_followup_list(string fromdate, string todate)
    {
        try
        {
            string cust_id = "0";
            string empid = "0";
            string state = "";
            string city = "";
            // search_Type must exist in the session or ToString throws and the catch logs it; a
            // value other than Customer, Employee, City or State sends every filter at its
            // default.
            string key_type_search = Session["search_Type"].ToString();
            if (key_type_search == "Customer")
            {
                cust_id = Session["search_value"].ToString();
                empid = "0";
                state = "";
                city = "";
            }
            else if (key_type_search == "Employee")
            {
                city = "";
                state = "";
                cust_id = "0";
                empid = Session["search_value"].ToString();
            }
            else if (key_type_search == "City")
            {
                empid = "0";
                cust_id = "0";
                state = "";
                city = Session["search_value"].ToString();
            }
            else if (key_type_search == "State")
            {
                city = "";
                cust_id = "0";
                empid = "0";
                state = Session["search_value"].ToString();
            }
            if (Request.QueryString["hlead"] != null)
            {
                adt = new SqlDataAdapter("sp_select_leads_summary_wise_data", dbconnect.getConnection());
            }
            else
            {
                adt = new SqlDataAdapter("sp_select_leads_pending_for_followup", dbconnect.getConnection());
            }

            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
            // The dates are passed as text, exactly as they were stored in the session.
            adt.SelectCommand.Parameters.AddWithValue("@date_from", SqlDbType.VarChar).Value = fromdate;
            adt.SelectCommand.Parameters.AddWithValue("@date_to", SqlDbType.VarChar).Value = todate;
            adt.SelectCommand.Parameters.Add("@City", SqlDbType.VarChar).Value = city;
            // emp_id and cust_id hold strings but are BigInt parameters; they are converted when
            // the command runs, so a non-numeric search_value makes Fill throw and the catch logs
            // it.
            adt.SelectCommand.Parameters.Add("@emp_id", SqlDbType.BigInt).Value = empid;
            adt.SelectCommand.Parameters.Add("@state", SqlDbType.VarChar).Value = state;
            adt.SelectCommand.Parameters.Add("@cust_id", SqlDbType.BigInt).Value = cust_id;
            dt = new DataTable();
            adt.Fill(dt);
            // Only a non-empty result changes the grid; with zero rows the grid, the panel and the
            // message label keep their current state.
            if (dt.Rows.Count > 0)
            {
                div_lead_previ_next.Style.Add("margin-top", "10px");
                gv_leads_list.Visible = true;
                pnl_show_leads_grid.Visible = true;
                gv_leads_list.DataSource = dt;
                gv_leads_list.DataBind();
                lbl_search_lead_msg.Text = dt.Rows.Count + " Records Found.";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
}
