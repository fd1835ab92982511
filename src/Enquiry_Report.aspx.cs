/*
 * Backs an ASP.NET admin page for enquiries and quotations. It binds follow-up grids through
 * stored procedures, filtered by the search type and value kept in Session, and fills the customer
 * and end-status dropdowns. On submit it gathers product rows from a grid into comma-joined
 * strings and passes them to submitquotation_enquiry. It also schedules tour-plan follow-ups and
 * closes enquiries that a quotation refers to. The methods share page fields such as adt, dt, cn,
 * user_id, status, CID, PID and flagCust, so a value set in one handler can be read by another:
 * status set in btnSubmit_Click decides the follow-up count in add_followup_tourplan, and
 * ddlCrName_SelectedIndexChanged resets flagCust before submit reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.Web.SessionState;

public partial class Admin_EnquiryMaster : System.Web.UI.Page, IRequiresSessionState
{
    public  void bind_enquiry_pending_for_followup_list(string fromdate, string todate)
    {
        try
        {
            // These defaults are what gets sent when the search type matches none of the four
            // branches, for example when it is empty or unrecognised.
            string cust_id = "0";
            string emp_id = "0";
            string State_pg = "";
            string City_pg = "";
            string search_Type = Session["search_Type"].ToString();
            if (search_Type == "Customer")
            {
                cust_id = Session["search_value"].ToString();
                emp_id = "0";
                State_pg = "";
                City_pg = "";
            }
            else if (search_Type == "Employee")
            {
                City_pg = "";
                State_pg = "";
                cust_id = "0";
                emp_id = Session["search_value"].ToString();


            }
            else if (search_Type == "City")
            {
                emp_id = "0";
                cust_id = "0";
                State_pg = "";
                City_pg = Session["search_value"].ToString();

            }
            else if (search_Type == "State")
            {
                City_pg = "";
                cust_id = "0";
                emp_id = "0";
                State_pg = Session["search_value"].ToString();

            }




            // Only the presence of the henq key matters, not its value. Both procedures receive
            // the same seven parameters, so they must accept the same signature.
            if (Request.QueryString["henq"] != null)
            {

                // flag huvala des ketla enquiry genrated kari 6e tari info avse
                adt = new SqlDataAdapter("sp_select_enquiry_Generated_summary_wise_data", dbconnect.getConnection());
            }
            else
            {
                adt = new SqlDataAdapter("sp_select_enquiry_pending_for_followup", dbconnect.getConnection());
            }

            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            // AddWithValue first gets the SqlDbType enum as its value, and the .Value assignment
            // immediately replaces it. The parameter therefore carries user_id and the two date
            // strings.
            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
            adt.SelectCommand.Parameters.AddWithValue("@date_from", SqlDbType.VarChar).Value = fromdate;
            adt.SelectCommand.Parameters.AddWithValue("@date_to", SqlDbType.VarChar).Value = todate;
            // @emp_id and @cust_id are typed BigInt but hold strings, so a non-numeric search
            // value fails while Fill runs and ends up in the catch.
            adt.SelectCommand.Parameters.Add("@City", SqlDbType.VarChar).Value = City_pg;
            adt.SelectCommand.Parameters.Add("@emp_id", SqlDbType.BigInt).Value = emp_id;
            adt.SelectCommand.Parameters.Add("@state", SqlDbType.VarChar).Value = State_pg;
            adt.SelectCommand.Parameters.Add("@cust_id", SqlDbType.BigInt).Value = cust_id;
            dt = new DataTable();
            adt.Fill(dt);
            // With rows, the enquiry grid gvShowModelDetails is shown and the quotation grid gvEmp
            // is hidden. For example, 12 rows set both count labels to "12 records found.".
            if (dt.Rows.Count > 0)
            {
                div_enquiry_pre_next.Style.Add("margin-top", "10px");
                hf_record_found_count.Value = "1";
                lblInsert0.Text = "";
                pnlshowmodel.Visible = true;
                pnlgvemp.Visible = false;
                gvEmp.Visible = false;
                closedenq.Visible = true;
                gvShowModelDetails.Visible = true;
                gvShowModelDetails.DataSource = dt;
                gvShowModelDetails.DataBind();


                lbl_no_search.Text = dt.Rows.Count + " records found.";
                lbl_norecordes_found.Text = dt.Rows.Count + " records found.";
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Uses the same Session-to-filter mapping as the enquiry list. Here the hquot key picks the
    /// quotation-sent summary procedure. Results go to gvEmp inside pnlgvemp, and pnlshowmodel is
    /// hidden, which is the reverse of the enquiry list.
    /// </summary>
    public void bind_quotation_pending_for_followup_list(string fromdate, string todate)
    {
        try
        {
            string cust_id = "0";
            string emp_id = "0";
            string State_pg = "";
            string City_pg = "";
            string search_Type = Session["search_Type"].ToString();
            if (search_Type == "Customer")
            {
                cust_id = Session["search_value"].ToString();
                emp_id = "0";
                State_pg = "";
                City_pg = "";
            }
            else if (search_Type == "Employee")
            {
                City_pg = "";
                State_pg = "";
                cust_id = "0";
                emp_id = Session["search_value"].ToString();


            }
            else if (search_Type == "City")
            {
                emp_id = "0";
                cust_id = "0";
                State_pg = "";
                City_pg = Session["search_value"].ToString();

            }
            else if (search_Type == "State")
            {
                City_pg = "";
                cust_id = "0";
                emp_id = "0";
                State_pg = Session["search_value"].ToString();

            }

            if (Request.QueryString["hquot"] != null)
            {
                adt = new SqlDataAdapter("sp_select_quotation_sent_summary_wise_data", dbconnect.getConnection());
            }
            else
            {
                adt = new SqlDataAdapter("sp_select_quotation_pending_for_followup", dbconnect.getConnection());
            }
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
            adt.SelectCommand.Parameters.AddWithValue("@date_from", SqlDbType.VarChar).Value = fromdate;
            adt.SelectCommand.Parameters.AddWithValue("@date_to", SqlDbType.VarChar).Value = todate;
            adt.SelectCommand.Parameters.Add("@City", SqlDbType.VarChar).Value = City_pg;
            adt.SelectCommand.Parameters.Add("@emp_id", SqlDbType.BigInt).Value = emp_id;
            adt.SelectCommand.Parameters.Add("@state", SqlDbType.VarChar).Value = State_pg;
            adt.SelectCommand.Parameters.Add("@cust_id", SqlDbType.BigInt).Value = cust_id;

            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                
                // hf_record_found_count is set to "1" only when rows exist. An empty result leaves
                // it, and the grids, unchanged.
                hf_record_found_count.Value = "1";
                pnl_search_cust.Visible = true;
                lblInsert0.Text = "";
                lbl_no_search.Text = "";
                pnlshowmodel.Visible = false;
                pnlgvemp.Visible = true;
                gvEmp.Visible = true;
                gvEmp.DataSource = dt;
                gvEmp.DataBind();
                lbl_no_search.Text = dt.Rows.Count + " records found.";
                lbl_norecordes_found.Text = dt.Rows.Count + " records found.";
            }
        }
        catch (System.Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Rebuilds the customer list starting from a "-Select-" item. ddlCrName_SelectedIndexChanged
    /// compares the selected text against that placeholder.
    /// </summary>
    public  void bind_customer_dropdown()
    {
        ddlCrName.Items.Clear();
        ddlCrName.Items.Insert(0, new ListItem("-Select-"));
        if (rdbinternatinal.Checked == true)
        {
            // RegionStatus is set to 1 only in the international branch. The local branch does not
            // reset it, so an earlier 1 stays in Session.
            Session["RegionStatus"] = 1;
            ecl.bind_international_customer_list(ddlCrName, user_id);
        }
        else
        {
            // The customer name becomes the item text and CID the item value. btnSubmit_Click
            // later reads both from the selected item.
            dt = dbconnect.getData(" SELECT distinct CName as CrName,CID from ClientMaster where user_id=" + user_id + "  order by CrName");
            ddlCrName.DataTextField = "CrName";
            ddlCrName.DataValueField = "CID";
            ddlCrName.DataSource = dt;
            ddlCrName.DataBind();

        }

    }


    public void bind_enquiry_end_status()
    {
        try
        {
            ddl_delete_close_reason.Items.Clear();
            ddl_delete_close_reason.Items.Insert(0, new ListItem("-Select-"));
            adt = new SqlDataAdapter("sp_bind_dropdown_enquiry_end_status", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
            if (hf_lead_quo_enq_type.Value == "Leads")
            {
                adt.SelectCommand.Parameters.AddWithValue("@status_Value", SqlDbType.Int).Value = 2;
            }
            else
            {
                adt.SelectCommand.Parameters.AddWithValue("@status_Value", SqlDbType.Int).Value = 1;
            }

            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                lbl_no_tour_msg.Text = "";
                ddl_delete_close_reason.DataTextField = "status_desc";
                ddl_delete_close_reason.DataValueField = "status_id";
                ddl_delete_close_reason.DataSource = dt;
                ddl_delete_close_reason.DataBind();
            }
            else
            {
                lbl_no_tour_msg.Text = "Please go to enquiry/Quotation end status master.  And fill reason.";
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }

    /// <summary>
    /// Switches the page to the import view. It clears labels, shows pnlImport and hides both lead
    /// panels. Any exception is only logged.
    /// </summary>
    protected void btn_excel_import_Click(object sender, EventArgs e)
    {
        try
        {
            clear_labes();
            pnlImport.Visible = true;

            pnlLeads.Visible = false;
            pnl_show_leads_grid.Visible = false;
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }


    /// <summary>
    /// Resets flagCust to 0 so that btnSubmit_Click takes the customer from this dropdown. It then
    /// fills the contact-person list and the customer's area, state and city boxes.
    /// </summary>
    protected void ddlCrName_SelectedIndexChanged(object sender, EventArgs e)
    {
        flagCust = 0;
        lblInsert0.Text = "";
        ddlPersonName.ClearSelection();
        try
        {
            if (ddlCrName.SelectedItem.Text != "-Select-")
            {
                //auto fill ddlPerson
                ecl.bind_customer_person_name_list(ddlPersonName, Convert.ToString(user_id), ddlCrName.SelectedValue);

                // The procedure name is passed exactly as written, comma included, so it must
                // match the database object name character for character.
                adt = new SqlDataAdapter("sp_select_customer_city,state_area", dbconnect.getConnection());
                adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
                adt.SelectCommand.Parameters.Add("@CID", SqlDbType.BigInt).Value = ddlCrName.SelectedValue;
                dt = new DataTable();
                adt.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    // Only the first returned row is used. If no row comes back, the three boxes
                    // keep their previous values, and btnSubmit_Click copies state and city from
                    // them.
                    txt_cust_area_name.Text = dt.Rows[0]["CrArea"].ToString();
                    txt_state_customer.Text = dt.Rows[0]["CrState"].ToString();
                    txt_customer_city.Text = dt.Rows[0]["CrCity"].ToString();

                }

            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }

    }

    /// <summary>
    /// Looks up the logged-in employee from Session["EID"] and user_id, then stores the code and id
    /// in fields and hidden fields for later handlers. A missing Session["EID"] makes ToString
    /// throw, and the catch only logs it.
    /// </summary>
    protected void bindcust()
    {
        try
        {
            DataTable dtCustomer = get_data_with_parameters("select e.eid,e.EName,e.ECode from EmployeeMaster e where eid=@eid and e.user_id=@user_id", new SqlParameter("@eid", Session["EID"].ToString()), new SqlParameter("@user_id", user_id));
            if (dtCustomer.Rows.Count > 0)
            {
                // Copies Type into hf_type_value and the employee id into hf_employee_id,
                // presumably so client-side script or later postbacks can read them.
                _emp_code_val = dtCustomer.Rows[0]["ECode"].ToString();
                show_EmpCode = _emp_code_val;
                EID = dtCustomer.Rows[0]["eid"].ToString();
                hf_type_value.Value = Type;
                hf_employee_id.Value = EID;
            }
            dbconnect.getData("select * from TypeMaster where user_id=" + user_id + "");

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);

        }
    }

    /// <summary>
    /// Main submit handler. It settles status and reference, resolves customer, person and contact,
    /// collects the product rows and calls submitquotation_enquiry once with all of them. Any
    /// exception, including one from a single grid row, skips the whole submission and is only
    /// logged.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // Reads the raw posted value of hf_customer_id by its UniqueID, which is the name the
        // browser posts the field under.
        string ecode = Request.Form[hf_customer_id.UniqueID];
        if (rblEnq.Checked == true)
        {
            status = "Enquiry";
        }
        else
        {
            status = "Quotation";
        }

        lbl_quotation_up_dele_msg.Text = "";
        lbl_delete_up_enq_mag.Text = "";

        try
        {
            // The hidden flag pair overrides the radio-button status. If both flags are equal, the
            // radio choice stands and refernce is left unchanged.
            if (hf_flag_enquiry.Value == "1" && hf_flag_quotation.Value == "0")
            {
                refernce = txtref.Text; status = "Enquiry";
            }
            else if (hf_flag_quotation.Value == "1" && hf_flag_enquiry.Value == "0")
            {

                // Index 0 is treated as no selection, so the free-text reference in txtref is used
                // instead.
                if (ddlref.SelectedIndex > 0)
                {
                    refernce = ddlref.SelectedItem.Text;
                }
                else
                {
                    refernce = txtref.Text;
                }
                status = "Quotation";
                string enq_quo_no, enq_quo_date;
                enq_quo_no = txt_quotation_Enquiry_no.Text;
                enq_quo_date = txt_quotation_enquiry_date.Text;
            }
            // With flagCust 0 the customer comes from the dropdown. The text has "-" plus the city
            // removed, so "ABC Traders-Pune" with city "Pune" becomes "ABC Traders". Replace
            // removes every occurrence, not only a trailing one.
            if (flagCust == 0)
            {
                CID = ddlCrName.SelectedItem.Value;
                CrName = ddlCrName.SelectedItem.Text;
                string txt_city = "-" + txt_customer_city.Text;
                CrName = CrName.Replace(txt_city, "");

                PName = hf_person_name.Value;
                // A new person takes the typed name, and no person id or contact lookup is done,
                // so contact keeps its previous value.
                if (hf_new_person_existing.Value == "NewPerson")
                {
                    PName = txtperNm.Text;
                }
                else
                {

                    if (hf_convert_to_quotation.Value == "Yes")
                    {
                        // When converting to a quotation, the customer id comes from
                        // hf_connvert_CID rather than the dropdown. An empty or "0" value skips
                        // the person-id lookup.
                        CID = hf_connvert_CID.Value;
                        if (hf_connvert_CID.Value != "" && hf_connvert_CID.Value != "0")//select person id
                        {
                            try
                            {
                                // Strips the title prefixes so that "Dr.Name" becomes "Name"
                                // before matching CrPName. If no row matches, person_id becomes
                                // "".
                                PName = PName.Replace("Ms.", "").Replace("Dr.", "").Replace("Mr.", "");
                                person_id = exec_scalar_with_parameters("select Rowid from PersonMaster where CID=@CID and CrPName=@CrPName  and user_id=@user_id", new SqlParameter("@CID", hf_connvert_CID.Value), new SqlParameter("@CrPName", PName), new SqlParameter("@user_id", user_id));
                            }
                            catch (Exception ex)
                            {
                                contact = "";
                                ErrorLog.write(ex);
                            }

                        }

                    }
                    else
                    { person_id = hf_person_id.Value; }
                    //for email in change
                    try
                    {
                        // contact is email and mobile joined by a comma, or "" when no person
                        // matches. In SQL Server a NULL in either column normally makes the whole
                        // expression NULL, which also comes back as "".
                        contact = exec_scalar_with_parameters("select CrPEmail+','+CrPMob from PersonMaster where CID=@CID and CrPName=@CrPName and user_id=@user_id", new SqlParameter("@CID", (object)CID ?? DBNull.Value), new SqlParameter("@CrPName", (object)PName ?? DBNull.Value), new SqlParameter("@user_id", user_id));
                    }
                    catch (Exception ex)
                    {
                        contact = "";
                        ErrorLog.write(ex);
                    }
                }

                // Price and quantity are reset for every submit. State and city come from the
                // boxes filled when the customer was chosen.
                price = 0;
                quantity = 0;

                CrState = txt_state_customer.Text;
                Crdistrict = txt_customer_city.Text;
            }
            int GridView_Count = 0;
            StringCollection sc = new StringCollection();
            // An empty hf_convert_to_quotation means a normal entry, and the item rows are taken
            // from ViewState["CurrentTable"]. Anything else is the convert-to-quotation path.
            if (hf_convert_to_quotation.Value == "")
            {
                if (ViewState["CurrentTable"] != null)
                {

                    DataTable dt_cur = (DataTable)ViewState["CurrentTable"];
                    if (dt_cur.Rows.Count > 0)
                    {
                        // A table with exactly one row is treated as no items added, so a prompt
                        // is shown and nothing is submitted.
                        if (dt_cur.Rows.Count == 1)
                        {
                            lblInsert0.Text = "First click on submit item button and then submit enquiry / Quotation.";
                        }
                        else
                        {
                            // Loop runs once per ViewState row and reads grid row GridView_Count,
                            // which advances on every pass; a row without a product id is skipped.
                            for (int i = 1; i <= dt_cur.Rows.Count; i++)
                            {
                                // Grid rows are read by position. If the grid has fewer rows than
                                // the ViewState table, indexing throws and the outer catch skips
                                // the submit.
                                Label lbl_pid = (Label)gv_add_multiple_product.Rows[GridView_Count].Cells[0].FindControl("lbl_pid_gv");
                                TextBox txt_product_desc = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[1].FindControl("txt_product_desc_gridview");
                                TextBox txt_Quantity = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[2].FindControl("txt_quantity_gv");
                                TextBox txt_price = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[3].FindControl("txt_Price_gv");
                                Label txt_total = (Label)gv_add_multiple_product.Rows[GridView_Count].Cells[5].FindControl("txt_total_gv");

                                TextBox txt_discount = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[4].FindControl("txt_mul_pro_discount");
                                string discount;
                                // An empty discount box is sent as "0", so every joined string has
                                // six fields.
                                if (txt_discount.Text == "")
                                {
                                    discount = "0";
                                }
                                else
                                {
                                    discount = txt_discount.Text;
                                }

                                if (lbl_pid.Text != "")
                                {
                                    // Each kept row becomes
                                    // "quantity,price,total,discount,pid,description", for example
                                    // "2,500,1000,0,17,Pump". The total is taken from the label as
                                    // displayed and is not recomputed here.
                                    sc.Add(txt_Quantity.Text + "," + txt_price.Text + "," + txt_total.Text + "," + discount + "," + lbl_pid.Text + "," + txt_product_desc.Text);
                                }
                                GridView_Count++;
                            }
                            submitquotation_enquiry(sc);
                            // The enquiry/quotation number box is cleared only on this path, after
                            // a submit.
                            txt_enq_quot_no.Text = "";
                        }

                    }
                }
            }
            else
            {
                // The conversion path takes customer and product ids from hidden fields and walks
                // every grid row. Unlike the normal path, it recomputes each line total.
                CID = hf_connvert_CID.Value;
                PID = hf_convert_enq_pid.Value;
                for (int i = 1; i <= gv_add_multiple_product.Rows.Count; i++)
                {
                    Label lbl_pid = (Label)gv_add_multiple_product.Rows[GridView_Count].Cells[0].FindControl("lbl_pid_gv");
                    TextBox txt_product_desc = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[1].FindControl("txt_product_desc_gridview");
                    TextBox txt_Quantity = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[2].FindControl("txt_quantity_gv");
                    TextBox txt_price = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[3].FindControl("txt_Price_gv");
                    Label txt_total = (Label)gv_add_multiple_product.Rows[GridView_Count].Cells[5].FindControl("txt_total_gv");

                    TextBox txt_discount_value = (TextBox)gv_add_multiple_product.Rows[GridView_Count].Cells[4].FindControl("txt_mul_pro_discount");

                    // Empty quantity or price is written back into the text box as "0", so the
                    // grid shows the value that was actually used.
                    if (txt_Quantity.Text == "") { txt_Quantity.Text = "0"; }
                    if (txt_price.Text == "") { txt_price.Text = "0"; }

                    // Total is quantity times price less a percentage discount. Quantity 4, price
                    // 250 and discount 10 give 1000 - 100 = 900. Convert.ToDecimal uses the
                    // current culture, and a non-numeric entry throws and aborts the whole batch.
                    Decimal total = Convert.ToDecimal(txt_Quantity.Text) * Convert.ToDecimal(txt_price.Text);

                    string discount;
                    if (txt_discount_value.Text == "") { discount = "0"; } else { discount = txt_discount_value.Text; }
                    Decimal Ds = Convert.ToDecimal(discount);
                    Decimal dis = (total * Ds) / 100;
                    total -= dis;
                    string txt_current_total = total.ToString();

                    // Writes the recomputed total and the normalised discount back into the row
                    // before they are joined, so the submitted string and the grid agree.
                    txt_total.Text = txt_current_total;
                    txt_discount_value.Text = discount;

                    if (lbl_pid.Text != "")
                    {
                        sc.Add(txt_Quantity.Text + "," + txt_price.Text + "," + txt_total.Text + "," + discount + "," + lbl_pid.Text + "," + txt_product_desc.Text);
                    }
                    GridView_Count++;
                }
                submitquotation_enquiry(sc);
            }

            // This cleanup runs even when nothing was submitted, for example in the one-row prompt
            // case. It resets the person hidden fields and remark and defaults a null EID to "0".
            hf_person_name.Value = "";
            if (EID == null)
            {
                EID = "0";
            }
            RequiredFieldValidator_Person_Name.Enabled = false;

            hf_person_id.Value = "";
            hf_person_name.Value = "";
            txt_remark_enq.Text = "";
            hf_new_person_existing.Value = "";
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    public void add_followup_tourplan(string date, string CrName, string cust_id, string CrPName, string PDesign, string VisitPurpose, string enq_quot_id, string enq_quotationno, string ecode, string person_id, string customer_city)
    {
        try
        {
            if (PID == "") { PID = "0"; }
            string EID;
            // This local EID hides the page field of the same name. No match for ecode yields "",
            // which cannot convert to the Int @EID parameter, so execution fails and is logged.
            EID = exec_scalar_with_parameters("select EID from EmployeeMaster where user_id=@user_id and ECode=@ECode", new SqlParameter("@user_id", user_id), new SqlParameter("@ECode", (object)ecode ?? DBNull.Value));
            string objct = "Enquiry / Quotation";
            // The date is parsed with the current culture and reformatted as MM/dd/yyyy for
            // @editdate, while @TP_Date gets the original string. An unparseable date throws
            // before any database call.
            DateTime dt1 = Convert.ToDateTime(date);
            string editdate1 = dt1.ToString("MM/dd/yyyy");

            int flag = 2;
            SqlCommand cmd = new SqlCommand("SpTourPlanMaster", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@TP_Date", SqlDbType.VarChar).Value = date;
            cmd.Parameters.Add("@TP_Place", SqlDbType.VarChar).Value = customer_city;
            cmd.Parameters.Add("@TP_CName", SqlDbType.VarChar).Value = CrName;
            cmd.Parameters.Add("@TP_CPname", SqlDbType.VarChar).Value = CrPName;
            cmd.Parameters.Add("@TP_CPDesig", SqlDbType.VarChar).Value = PDesign;
            cmd.Parameters.Add("@TP_Purpose", SqlDbType.VarChar).Value = VisitPurpose;
            cmd.Parameters.Add("@objective", SqlDbType.VarChar).Value = objct;
            cmd.Parameters.Add("@flag", SqlDbType.Int).Value = flag;
            cmd.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
            cmd.Parameters.Add("@CID", SqlDbType.Int).Value = cust_id;
            cmd.Parameters.Add("@editdate", SqlDbType.VarChar).Value = (editdate1);
            cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = "Working";
            cmd.Parameters.Add("@reference", SqlDbType.VarChar).Value = enq_quotationno;
            cmd.Parameters.Add("@person_id", SqlDbType.BigInt).Value = person_id;
            cmd.Parameters.Add("@report_id", SqlDbType.BigInt).Value = 0;
            cmd.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_id;
            if (status == "Enquiry")
            {
                cmd.Parameters.Add("@followupcount", SqlDbType.BigInt).Value = "2";
            }
            else
            {
                cmd.Parameters.Add("@followupcount", SqlDbType.BigInt).Value = "3";
            }
            cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;

            cn.Open();
            cmd.ExecuteNonQuery();
            cn.Close();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        finally
        {
            // Close runs again in finally so the shared cn is closed on every path. Closing an
            // already closed SqlConnection does nothing.
            cn.Close();
        }
    }

    /// <summary>
    /// Does nothing for an empty enquiry number. Otherwise every quotation row returned for that
    /// enquiry number is updated by a separate call, each opening and closing cn on its own.
    /// </summary>
    public void check_enquiry_no_exist_or_not(string enquiry_no, string Quotation_no_date)
    {
        try
        {
            if (enquiry_no != "")
            {
                adt = new SqlDataAdapter("sp_check_enquiry_no_in_quotation", dbconnect.getConnection());
                adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
                adt.SelectCommand.Parameters.Add("@enquiry_no", SqlDbType.VarChar).Value = enquiry_no;
                dt = new DataTable();
                adt.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        update_quotation_ref_to_enquiry_close(dr["Rowid"].ToString(), Quotation_no_date);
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
    /// Resets cn's connection string from configuration before each use. That only works while cn
    /// is closed, which the Close calls in try, catch and finally keep true between calls.
    /// </summary>
    public void update_product_description(string pro_id, string product_desc)
    {
        try
        {
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;

            SqlCommand cmd = new SqlCommand("sp_update_product_description", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
            cmd.Parameters.Add("@PID", SqlDbType.BigInt).Value = pro_id;
            cmd.Parameters.Add("@Product_desc", SqlDbType.VarChar).Value = product_desc;
            cn.Open();
            cmd.ExecuteNonQuery();
            cn.Close();
        }
        catch (Exception ex)
        {
            cn.Close();
            ErrorLog.write(ex);
        }
        finally
        {
            cn.Close();
        }
    }

    /// <summary>
    /// Writes the quotation number onto the enquiry row and sets the two close flags. Type "A"
    /// sends closeflag_A 0 and closeflag 1, and any other Type sends the reverse, so exactly one
    /// flag is 1.
    /// </summary>
    public void update_quotation_ref_to_enquiry_close(string enq_Quo_Rowid, string quo_no)
    {
        try
        {
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;

            SqlCommand cmd = new SqlCommand("sp_update_Enquiry_Quotation_ref", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;

            // The row id is sent as VarChar even though the other ids on this page are typed
            // BigInt.
            cmd.Parameters.Add("@enq_id", SqlDbType.VarChar).Value = (enq_Quo_Rowid);
            cmd.Parameters.Add("@quo_no", SqlDbType.VarChar).Value = (quo_no);
            if (Type == "A")
            {
                cmd.Parameters.Add("@closeflag_A", SqlDbType.BigInt).Value = 0;
                cmd.Parameters.Add("@closeflag", SqlDbType.BigInt).Value = 1;
            }
            else
            {
                cmd.Parameters.Add("@closeflag_A", SqlDbType.BigInt).Value = 1;
                cmd.Parameters.Add("@closeflag", SqlDbType.BigInt).Value = 0;
            }
            cn.Open();
            cmd.ExecuteNonQuery();
            cn.Close();
        }
        catch (Exception ex)
        {
            cn.Close();
            ErrorLog.write(ex);
        }
        finally
        {
            cn.Close();
        }
    }

    /// <summary>
    /// Runs a parameterised text query on a connection from dbconnect and returns all rows. Fill
    /// opens and closes the connection itself. A SqlParameter can belong to only one collection, so
    /// callers build fresh parameters for every call.
    /// </summary>
    private DataTable get_data_with_parameters(string query, params SqlParameter[] parameters)
    {
        SqlDataAdapter query_adt = new SqlDataAdapter(query, dbconnect.getConnection());
        query_adt.SelectCommand.Parameters.AddRange(parameters);
        DataTable query_dt = new DataTable();
        query_adt.Fill(query_dt);
        return query_dt;
    }

    /// <summary>
    /// Returns the first column of the first row as a string, or "" when there are no rows. A NULL
    /// value also turns into "", so callers cannot tell no match from NULL.
    /// </summary>
    private string exec_scalar_with_parameters(string query, params SqlParameter[] parameters)
    {
        DataTable query_dt = get_data_with_parameters(query, parameters);
        if (query_dt.Rows.Count > 0)
        {
            return query_dt.Rows[0][0].ToString();
        }
        return "";
    }
}
