/*
 * Handles lead, enquiry and quotation work on an admin page. The submit handler does one of two
 * jobs. It can convert a lead into an enquiry or quotation, first saving a new customer and
 * contact person through stored procedures if needed. Otherwise it records a new lead and links
 * each selected employee to it. Grid row binding sets which links each row shows, and the
 * radio-button handlers switch the import and search controls between lead, enquiry, quotation and
 * combined modes. A delete link flags a lead row with e_q_delete=1, and paging rebinds the leads
 * list using dates taken from session, the search boxes or hidden year and month fields, with
 * state carried across postbacks in page fields, hidden fields and ViewState.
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
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.IO.Ports;
using AjaxControlToolkit;
using System.Drawing;
using System.Data.Sql;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// The button caption picks the mode. "Update" converts the lead loaded in the panel into an
    /// enquiry or quotation, and any other caption inserts a new lead. A completed conversion sets
    /// the caption back to "Submit", so the next click inserts unless the caption is changed to
    /// "Update" again.
    /// </summary>
    protected void btnSubmit1_Click(object sender, EventArgs e)
    {
        lbl_search_lead_msg.Text = "";
        if (btnSubmit1.Text == "Update")
        {
            try
            {
                // CID stays "0" unless the customer procedure below runs and returns a new ID.
                CID = "0";
              
                // When flagCust1 is 1, the customer and person fields typed in the lead panel are
                // saved as a new customer and contact person before the enquiry or quotation is
                // built. Otherwise no database write happens here, and only the existing lead's
                // fields feed the hidden city and state fields.
                if (flagCust1 == 1)
                {
                    try
                    {
                        flagCust = 0;
                        CrName = txtLCustNm.Text;
                        PName = txtLpersonNm.Text;
                        // The area comes from the dropdown only when the dropdown is visible and
                        // holds something other than the "-Select-" placeholder. In every other
                        // case the free-text area box is used.
                        if (ddlArea_lead.Visible)
                        {
                            if (ddlArea_lead.SelectedItem.Text != "-Select-")
                            {
                                CrArea = ddlArea_lead.SelectedItem.Text;
                            }
                            else 
                            {
                                CrArea = txtLArea.Text;
                            }
                        }
                        else
                        {
                            CrArea = txtLArea.Text;
                        }
                        // A hidden district dropdown, or an empty selected text, yields the
                        // literal string "null" rather than a database NULL. That string is sent
                        // as @Crsubsubarea.
                        if (ddlDistrict_lead.Visible)
                        {
                            if (ddlDistrict_lead.SelectedItem.Text == "" || ddlDistrict_lead.SelectedItem.Text == null)
                            {
                                Crsarea = "null";
                            }
                            else 
                            {
                                Crsarea = ddlDistrict_lead.SelectedItem.Text;
                            }
                        }
                        else
                        {
                            Crsarea="null";
                        }
                        // The state dropdown follows the same rule: hidden or empty gives the
                        // string "null", which is sent as @Crsubarea.
                        if (ddlState_lead.Visible)
                        {
                            if (ddlState_lead.SelectedItem.Text == "" || ddlState_lead.SelectedItem.Text == null)
                            {
                                Crsub = "null";
                            }
                            else
                            {
                                Crsub = ddlState_lead.SelectedItem.Text;
                                
                            }
                        }
                        else
                        {
                            Crsub = "null";
                        }
                        CrAddress = txtLaddrees.Text;
                        CrType = ddlLcustomerType.SelectedItem.Text;
                        CrCity = ddl_city_lead.SelectedItem.Text;
                        CrCountry = txtLcontry.Text;
                        CrWebSite = txtLwebsite.Text;
                        CrActivity = ddlLactivity.SelectedItem.Text;
                        CrPhone = txtMo.Text; 
                        Cremail = txtLemail.Text;
                        // A blank pincode box is sent as an empty string, never as null.
                        if (txtLPincode.Text != "")
                        {
                            Crpincode = txtLPincode.Text;

                        }
                        else
                        {
                            Crpincode="";
                        }
                        // TryParse leaves the ID at 0 when the selected value is not a number,
                        // such as a placeholder item. The lookup below then runs with StateId=0 or
                        // DistrictId=0.
                        int stateId;
                        int.TryParse(ddlState_lead.SelectedValue, out stateId);
                        int districtId;
                        int.TryParse(ddlDistrict_lead.SelectedValue, out districtId);
                        // @CrState and @district receive names looked up from the States and
                        // Districts tables by ID. @Crsubarea and @Crsubsubarea receive the
                        // dropdown texts chosen above.
                        CrState = dbconnect.ExecScal("select StateName from States where StateId=" + stateId + "");
                        Crdistrict = dbconnect.ExecScal("Select DistrictName from Districts where DistrictId=" + districtId + "");
                        CrCity = ddl_city_lead.SelectedItem.Text;

                        // Leading spaces are trimmed from the looked-up state name before it is
                        // copied into the hidden field that the enquiry or quotation step reads.
                        CrState = CrState.TrimStart(' ');
                        hf_lead_to_enq_quot_city.Value = CrCity;
                        hf_lead_to_enq_quot_state.Value = CrState;

                        // The connection string is assigned again before every Open in this
                        // handler, including the reopen for the person insert.
                        cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                        SqlCommand cmd = new SqlCommand("SpCustomerMaster_premium", cn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("@CrName", SqlDbType.VarChar).Value = CrName;
                        cmd.Parameters.Add("@CrCity", SqlDbType.VarChar).Value = CrCity;
                        cmd.Parameters.Add("@CrArea", SqlDbType.VarChar).Value = CrArea;
                        cmd.Parameters.Add("@CrAddress", SqlDbType.VarChar).Value = CrAddress;
                        cmd.Parameters.Add("@CrType", SqlDbType.VarChar).Value = CrType;
                        cmd.Parameters.Add("@CrCountry", SqlDbType.VarChar).Value = CrCountry;
                        cmd.Parameters.Add("@CrWebSite", SqlDbType.VarChar).Value = CrWebSite;
                        cmd.Parameters.Add("@CrState", SqlDbType.VarChar).Value = CrState;
                        cmd.Parameters.Add("@CrActivity", SqlDbType.VarChar).Value = CrActivity;
                        cmd.Parameters.Add("@email", SqlDbType.VarChar).Value = Cremail;
                        cmd.Parameters.Add("@Crsubarea", SqlDbType.VarChar).Value = Crsub;
                        cmd.Parameters.Add("@Crsubsubarea", SqlDbType.VarChar).Value = Crsarea;
                        cmd.Parameters.Add("@Pincode", SqlDbType.VarChar).Value = Crpincode;
                        cmd.Parameters.Add("@Phone", SqlDbType.VarChar).Value = CrPhone;
                        cmd.Parameters.Add("@district", SqlDbType.VarChar).Value = Crdistrict;
                        cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
                        cmd.Parameters.Add("@RegionStatus", SqlDbType.VarChar).Value = "0";
                        cmd.Parameters.Add("@Salutation", SqlDbType.VarChar).Value = "";
                        cmd.Parameters.Add("@chkkey", SqlDbType.VarChar).Value = "No";
                        cmd.Parameters.Add("@segment", SqlDbType.VarChar).Value = ddl_segment_leads.SelectedItem.Text; 
                        // The @result output parameter returns the new customer ID. After
                        // execution it is read as a string into CID and passed to the person
                        // procedure as @CID.
                        cmd.Parameters.Add("@result", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                        try
                        {
                            cn.Open();
                            cmd.ExecuteNonQuery();
                            // flagCust1 is cleared only after the customer procedure has run
                            // without throwing, so a failed insert leaves it at 1.
                            flagCust1 = 0;
                            CID = cmd.Parameters["@result"].Value.ToString();
                            cn.Close();                           

                            //----person
                            flagCust = 0;
                            // The same connection is reused for the person insert: it was closed
                            // just above, and here its connection string is set again before it is
                            // reopened.
                            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                            SqlCommand cmd1 = new SqlCommand("SpPersonMaster_premium", cn);
                            cmd1.CommandType = CommandType.StoredProcedure;
                            cmd1.Parameters.Add("@CID", SqlDbType.BigInt).Value = CID;
                            cmd1.Parameters.Add("@CrPName", SqlDbType.VarChar).Value = txtLpersonNm.Text;
                            cmd1.Parameters.Add("@CrPDesignation", SqlDbType.VarChar).Value = txtLdesignation.Text;
                            cmd1.Parameters.Add("@CrPDept", SqlDbType.VarChar).Value ="";
                            cmd1.Parameters.Add("@CrPEmail", SqlDbType.VarChar).Value = txtLPemail.Text;
                            cmd1.Parameters.Add("@CrPEmail1", SqlDbType.VarChar).Value = "";
                            cmd1.Parameters.Add("@CrPMob", SqlDbType.VarChar).Value = txtMo.Text;
                            cmd1.Parameters.Add("@CrPMob1", SqlDbType.VarChar).Value = "";
                            cmd1.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
                            // The person record takes its salutation from the title dropdown,
                            // while the customer procedure was sent an empty salutation.
                            cmd1.Parameters.Add("@Salutation", SqlDbType.VarChar).Value = ddl_title_lead.SelectedItem.Text;
                            cn.Open();
                            cmd1.ExecuteNonQuery();
                            cn.Close();
                            // The person name is copied back into the lead panel's name box and
                            // into PName, so both hold the name just saved.
                            txt_lead_person_name.Text = txtLpersonNm.Text;
                            PName = txtLpersonNm.Text;

                        }
                        catch (Exception ex1)
                        {
                            // An exception from either procedure is logged here and not rethrown.
                            // Execution then goes on to build the enquiry or quotation below.
                            ErrorLog.write(ex1);
                        }
                        finally
                        {
                            // Runs whether or not the inserts succeeded, closing and disposing the
                            // connection used for both of them.
                            cn.Close();
                            cn.Dispose();
                        }

                    }
                    catch (Exception ex5)
                    {
                        ErrorLog.write(ex5);
                    }
                }
                else
                {
                    // Existing-lead path. City comes from the district text box, state from the
                    // state list dropdown, and the person and customer names from the lead panel
                    // boxes.
                    flagCust1 = 0;
                    hf_lead_to_enq_quot_city.Value = txt_Dist.Text;
                    hf_lead_to_enq_quot_state.Value = ddl_state_list_lead.SelectedItem.Text;
                    PName = txt_lead_person_name.Text;
                    CrName = txtCustNm.Text;
                }
               
                status = "";

                // The enquiry and quotation branches build the same item list. They differ only in
                // the status string they set before calling submitquotation_enquiry.
                if (rb_convert_enquiry.Checked == true)
                {
                    status = "Enquiry";
                    int i = 0;
                    StringCollection I_collection = new System.Collections.Specialized.StringCollection();
                    // Items are collected only when hf_convert_to_quotation is empty and ViewState
                    // holds the "CurrentTable" item table.
                    if (hf_convert_to_quotation.Value == "")
                    {
                        if (ViewState["CurrentTable"] != null)
                        {
                            DataTable dt = (DataTable)ViewState["CurrentTable"];
                            if (dt.Rows.Count > 0)
                            {
                                // A table with exactly one row counts as having no submitted
                                // items. The user is asked to submit items first, and the handler
                                // returns before the reset code and before
                                // hf_show_lead_panel_for_convert_to_enq_quot is cleared. A new
                                // customer and person saved above stay saved when this return is
                                // taken.
                                if (dt.Rows.Count == 1)
                                {
                                    lblInsert0.Text = "First click on submit item button and then submit enquiry / Quotation.";
                                    return;
                                }
                                else
                                {
                                    // j counts table rows from 1 to Rows.Count, while a separate
                                    // counter starting at 0 indexes the grid rows. The grid
                                    // therefore needs at least as many rows as the table;
                                    // otherwise Rows[...] throws, and the outer catch logs it.
                                    for (int j = 1; j <= dt.Rows.Count; j++)
                                    {
                                        Label id1 = (Label)grid_conver_enq_qu.Rows[i].Cells[0].FindControl("lbl_pid_gv11");
                                        TextBox txtGrid1 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[1].FindControl("txt_product_desc_gridviewlead");
                                        TextBox txtGrid2 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[2].FindControl("txt_quantity_gvlead");
                                        TextBox txtGrid3 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[3].FindControl("txt_Price_gvlead1");
                                        Label txt33 = (Label)grid_conver_enq_qu.Rows[i].Cells[5].FindControl("txt_total_gvlead");
                                        TextBox uni_discount = (TextBox)grid_conver_enq_qu.Rows[i].Cells[4].FindControl("txt_mul_pro_discountlead");

                                        // A blank discount box is sent as "0", so every item
                                        // string has a numeric discount field.
                                        string dis_val = "";
                                        if (uni_discount.Text == "")
                                        {
                                            dis_val = "0";
                                        }
                                        else
                                        {
                                            dis_val = uni_discount.Text;
                                        }

                                        // Rows whose product ID label is empty are skipped. Each
                                        // kept row becomes one comma-joined string in the order
                                        // quantity, price, total, discount, product ID,
                                        // description. For example, quantity 2, price 150, total
                                        // 300, no discount, ID 17 and description Pump give
                                        // "2,150,300,0,17,Pump".
                                        if (id1.Text != "")
                                        {
                                            I_collection.Add(txtGrid2.Text + "," + txtGrid3.Text + "," + txt33.Text + "," + dis_val + "," + id1.Text + "," + txtGrid1.Text);
                                        }
                                        i++;

                                    }
                                    submitquotation_enquiry(I_collection);
                                    // The number and remarks boxes are cleared only after
                                    // submitquotation_enquiry has been called with the collected
                                    // items.
                                    txt_enq_quot_no.Text = "";
                                    txt_remarks.Text = "";
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The quotation branch repeats the enquiry item collection step for step,
                    // including the single-row early return. Only the status differs.
                    status = "Quotation";
                    int i = 0;
                    StringCollection I_collection = new System.Collections.Specialized.StringCollection();
                    if (hf_convert_to_quotation.Value == "")
                    {
                        if (ViewState["CurrentTable"] != null)
                        {
                            DataTable dt = (DataTable)ViewState["CurrentTable"];
                            if (dt.Rows.Count > 0)
                            {
                                if (dt.Rows.Count == 1)
                                {
                                    lblInsert0.Text = "First click on submit item button and then submit enquiry / Quotation.";
                                    return;
                                }
                                else
                                {
                                    for (int j = 1; j <= dt.Rows.Count; j++)
                                    {
                                        Label id1 = (Label)grid_conver_enq_qu.Rows[i].Cells[0].FindControl("lbl_pid_gv11");
                                        TextBox txtGrid1 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[1].FindControl("txt_product_desc_gridviewlead");
                                        TextBox txtGrid2 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[2].FindControl("txt_quantity_gvlead");
                                        TextBox txtGrid3 = (TextBox)grid_conver_enq_qu.Rows[i].Cells[3].FindControl("txt_Price_gvlead1");
                                        Label txt33 = (Label)grid_conver_enq_qu.Rows[i].Cells[5].FindControl("txt_total_gvlead");
                                        TextBox uni_discount = (TextBox)grid_conver_enq_qu.Rows[i].Cells[4].FindControl("txt_mul_pro_discountlead");

                                        string dis_val = "";
                                        if (uni_discount.Text == "")
                                        {
                                            dis_val = "0";
                                        }
                                        else
                                        {
                                            dis_val = uni_discount.Text;
                                        }
                                        // The same skip rule and field order as the enquiry branch
                                        // apply, so both statuses pass item strings in one format.
                                        if (id1.Text != "")
                                        {
                                            I_collection.Add(txtGrid2.Text + "," + txtGrid3.Text + "," + txt33.Text + "," + dis_val + "," + id1.Text + "," + txtGrid1.Text);
                                        }
                                        i++;

                                    }
                                    submitquotation_enquiry(I_collection);
                                    txt_enq_quot_no.Text = "";
                                    txt_remarks.Text = "";
                                }
                            }
                        }
                    }
                }
              
                // Selected employee names are joined with ", " and the trailing separator is
                // removed. Selecting A and B builds "A, B, ", TrimEnd(' ') gives "A, B," and
                // TrimEnd(',') gives "A, B". With nothing selected the result is empty.
                string emp_name = "";
                string rem = "";
                foreach (ListItem li in ddl_employee_lead.Items)
                {
                    if (li.Selected)
                    {
                        rem = li.Text;
                        emp_name = emp_name + rem + ',' + ' ';
                    }
                }
                string emp_name_new = emp_name.TrimEnd(' ');
                emp_name = emp_name_new.TrimEnd(',');

                // The reference text has the form "Enq.-No.:" or "Qtn.-No.:" plus the lead's
                // number, " - " and the date box text; number 45 gives "Enq.-No.:45 - " followed
                // by the date text. It is passed with the lead's row ID to
                // update_quotation_ref_to_enquiry_close only when the hidden row ID is not empty.
                if(rb_convert_enquiry.Checked)
                {
                   string enq_qty = "Enq.-No.:" + txt_lead_enquiry_no.Text + " - " + txt_lead_enquirydate.Text;
                   if(hf_lead_update_rowid.Value!="")
                   {
                        update_quotation_ref_to_enquiry_close(hf_lead_update_rowid.Value, enq_qty);
                        
                   }
                }
                else
                {
                    string  enq_qty = "Qtn.-No.:" + txt_lead_enquiry_no.Text + " - " + txt_lead_enquirydate.Text;
                     if(hf_lead_update_rowid.Value!="")
                   {
                        update_quotation_ref_to_enquiry_close(hf_lead_update_rowid.Value, enq_qty);
                        
                   }
                }           

                // After a conversion the form returns to new-lead layout. The caption goes back to
                // "Submit", the hidden row and convert fields are reset, the lead-entry fields are
                // shown again, the leads list is rebound without a date filter, and the states
                // list is rebound.
                ddl_lead_grade.ClearSelection();
                ddl_employee_lead.ClearSelection();
                PnlNewleadcust.Visible = false;
                if (status == "Enquiry")
                {
                    lblInsert1.Text = "Record successfully converted Lead to Enquiry.";
                }
                else
                {
                    lblInsert1.Text = "Record successfully converted Lead to Quotation.";                    
                }
                btnSubmit1.Text = "Submit";
                txtCustNm.Text = "";
                ddl_state_list_lead.ClearSelection();
                txt_Dist.Text = "";
                txt_lead_person_name.Text = "";
                txt_lead_enquiry_no.Text = "";
                txt_lead_enquirydate.Text = "";
                // The row ID field is reset to "0" here, not to an empty string.
                hf_lead_update_rowid.Value = "0";
                hf_lead_convert_enq_quot.Value = "";
                lead_person_name.Visible = false;
                lead_email_id.Visible = true;
                lead_mobileno.Visible = true;
                lead_subject.Visible = true;
                pnl_update_leads_qty_val.Visible = false;
                bind_leads_list("", "");
                RequiredFieldValidator21.Visible = true;
                ecl.bind_states_list(ddl_state_list_lead);
                txt_remarks.Text = "";
            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }
            // Runs after the conversion succeeds and after a caught exception. It is skipped only
            // by the single-row early return above.
            hf_show_lead_panel_for_convert_to_enq_quot.Value = "";
        }
        else
        {               
            // New-lead path. The lead is saved through SpEnquiryMaster_leads with status "Lead",
            // then each selected employee is registered against the row ID it returns.
            try
            {
                CrName = txtCustNm.Text;
                CrState = ddl_state_list_lead.SelectedItem.Text;                
                Crdistrict = txt_Dist.Text;
                mobile = txtMoNo1.Text;
                email = txtEmailId1.Text;
                sub = txtSub.Text;

                string emp_name = "";
                string rem = "";
                foreach (ListItem li in ddl_employee_lead.Items)
                {
                    if (li.Selected)
                    {
                        rem = li.Text;
                        emp_name = emp_name + rem + ',' + ' ';
                    }
                }
                string emp_name_new = emp_name.TrimEnd(' ');
                emp_name = emp_name_new.TrimEnd(',');

                cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                SqlCommand cmd1 = new SqlCommand("SpEnquiryMaster_leads", cn);
                cmd1.CommandType = CommandType.StoredProcedure;
                // A lead is sent with CID 0, PID 0, quantity 0, value 0 and empty product, model,
                // reference and number fields.
                cmd1.Parameters.Add("@CID", SqlDbType.Int).Value = 0;
                cmd1.Parameters.Add("@CName", SqlDbType.VarChar).Value = CrName;
                cmd1.Parameters.Add("@PName", SqlDbType.VarChar).Value = txt_lead_person_name.Text;
                cmd1.Parameters.Add("@CContact", SqlDbType.VarChar).Value = "";
                cmd1.Parameters.Add("@CrState", SqlDbType.VarChar).Value = CrState;
                cmd1.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
                cmd1.Parameters.Add("@district", SqlDbType.VarChar).Value = Crdistrict;
                cmd1.Parameters.Add("@mobile", SqlDbType.VarChar).Value = mobile;
                cmd1.Parameters.Add("@email", SqlDbType.VarChar).Value = email;
                cmd1.Parameters.Add("@sub", SqlDbType.VarChar).Value = sub;
                cmd1.Parameters.Add("@PGName", SqlDbType.VarChar).Value = "";
                cmd1.Parameters.Add("@PrName", SqlDbType.VarChar).Value = "";
                cmd1.Parameters.Add("@ModelName", SqlDbType.VarChar).Value = "";
                cmd1.Parameters.Add("@quantity", SqlDbType.BigInt).Value = 0;
                // The enquiry date is the server's current date formatted as dd-MMM-yyyy, not a
                // value entered on the form.
                cmd1.Parameters.Add("@EnquiredDate", SqlDbType.VarChar).Value = DateTime.Now.ToString("dd-MMM-yyyy");
                cmd1.Parameters.Add("@reference", SqlDbType.VarChar).Value = "";
                cmd1.Parameters.Add("@status", SqlDbType.VarChar).Value = "Lead";
                cmd1.Parameters.Add("@value", SqlDbType.Decimal).Value = 0;
                cmd1.Parameters.Add("@PID", SqlDbType.Int).Value = 0;
                cmd1.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
                cmd1.Parameters.Add("@enq_quo_no", SqlDbType.VarChar).Value = "";
                // For a multi-select list, SelectedValue returns the value of the first selected
                // item only. @EmpName carries the names of all selected employees joined above.
                cmd1.Parameters.Add("@EMP_code", SqlDbType.VarChar).Value = ddl_employee_lead.SelectedValue;
                cmd1.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = ddl_lead_grade.SelectedItem.Text;
                cmd1.Parameters.Add("@EmpName", SqlDbType.VarChar).Value = emp_name;
                cmd1.Parameters.Add("@Remarks", SqlDbType.VarChar).Value = txt_remarks.Text;
                // @result is the output parameter that returns the new lead's row ID.
                cmd1.Parameters.Add("@result", SqlDbType.BigInt);
                cmd1.Parameters["@result"].Direction = ParameterDirection.Output;
                cn.Open();
                cmd1.ExecuteNonQuery();
                cn.Close();

                int rowid;
                // If @result comes back unset, Value.ToString() is empty and int.Parse throws. The
                // catch logs it, no employee links are written, and the form is not cleared.
                rowid = int.Parse(cmd1.Parameters["@result"].Value.ToString());

                // For every selected employee, the EID is looked up by code within the current
                // user_id. A code with no match returns an empty string and that employee is
                // skipped. Single quotes in the code are doubled inside the query text.
                foreach (ListItem li in ddl_employee_lead.Items)
                {
                    string Ecode = "";
                    if (li.Selected == true)
                    {
                        Ecode = li.Value;
                        string eid = dbconnect.ExecScal("select EID from employeemaster where ECode='" + Ecode.Replace("'", "''") + "' and user_id=" + user_id + "");
                        if (eid != "")
                        {
                            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                            SqlCommand cmd = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("@Rowid", SqlDbType.Int).Value = rowid;
                            cmd.Parameters.Add("@Status", SqlDbType.VarChar).Value = "Lead";
                            cmd.Parameters.Add("@EID", SqlDbType.Int).Value = eid;
                            cmd.Parameters.Add("@ECode", SqlDbType.VarChar).Value = Ecode;
                            cmd.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;
                            // @sendflag is 0 when the employee's EID equals the page's EID field
                            // and 1 otherwise. The two are compared as strings, so they must match
                            // character for character.
                            if (EID == eid)
                            {
                                cmd.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                            }
                            else
                            {
                                cmd.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                            }

                            cn.Open();
                            cmd.ExecuteNonQuery();
                            cn.Close();

                        }
                    }
                }

                // The message and field clearing run only when the lead insert and every employee
                // link have succeeded; any exception jumps to the catch first.
                lblInsert1.Visible = true;
                lblInsert1.Text = "Record inserted successfully";
                txtCustNm.Text = "";
                ddl_state_list_lead.ClearSelection();
                txt_Dist.Text = "";
                txtEmailId1.Text = "";
                txtMoNo1.Text = "";
                txtSub.Text = "";
                ddl_employee_lead.ClearSelection();
                ddl_lead_grade.ClearSelection();
                txt_lead_person_name.Text = "";
                txt_remarks.Text = ""; 

            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }

            finally
            {
                // Closes the connection after success or a logged failure. Each Open above was
                // already paired with a Close, so this covers an exception thrown between them.
                cn.Close();
            }
        
        }
    }
    /// <summary>
    /// Sets per-row controls on the enquiry grid. The proforma-invoice link is shown only when
    /// user_id is 6, and rows whose customer ID label reads "0" are coloured blue. The
    /// convert-to-quotation link is hidden for query type "Excel", shown for any type other than
    /// "Report", and left as set in markup for "Report".
    /// </summary>
    protected void gvShowModelDetails_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Header and footer rows have a negative RowIndex, so they return here before FindControl
        // looks for item-template controls that exist only in data rows.
        if (e.Row.RowIndex < 0)
        {
            return;
        }
        try
        {
            LinkButton Lnk_create_pi = (LinkButton)e.Row.FindControl("lnk_create_proforma_invoice_enquiry");
            if (user_id == 6)
                Lnk_create_pi.Visible = true;
            else
                Lnk_create_pi.Visible = false;

            Label lbl = (Label)e.Row.FindControl("lblCrName");
            Label id = (Label)e.Row.FindControl("lbl_enq_quo_id");
            LinkButton lnk_cust = (LinkButton)e.Row.FindControl("lnkCustomer_Name_enquiry");
            Label lbl_rowid = (Label)e.Row.FindControl("lbl_rowid_enquiry");
            LinkButton lnk_convert_to_qu = (LinkButton)e.Row.FindControl("lnk_convert_enquiry_to_quotation");
            // Colouring has its own try so that a missing customer ID label, which makes cust_cid
            // null, is logged without skipping the link setup below.
            try
            {
                Label cust_cid = (Label)e.Row.FindControl("lbl_cust_cid_itemtemp");
                GridViewRow row = e.Row;
                if (cust_cid.Text == "0")
                {
                    row.ForeColor = Color.FromName("Blue");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }

            // When the query string has no "type" entry, ToString throws. The outer catch logs it
            // and the link keeps its markup visibility.
            string report_file = Request.QueryString["type"].ToString();
            if (report_file == "Excel")
            {
                lnk_convert_to_qu.Visible = false;
            }
            else if (report_file != "Report")
            {
                lnk_convert_to_qu.Visible = true;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Records "Lead" as the import type in a hidden field before the controls are switched, so
    /// later postbacks know which mode is active.
    /// </summary>
    protected void rb_leads_CheckedChanged(object sender, EventArgs e)
    {
        hf_excelTypeval.Value = "Lead";
        excel_lead_checked();
    }
    /// <summary>
    /// Switches the page to lead mode. It shows the lead search box and lead help link, hides the
    /// grade filter, customer search panel, model and employee panels and the lead date filters,
    /// and clears every message label. It unchecks the other three radio buttons but leaves
    /// rb_leads itself untouched.
    /// </summary>
    public void  excel_lead_checked()
    {
        txt_search_lead.Visible = true;
        Label59.Text = "Search value";
        ddl_search_lead.ClearSelection();
        ddl_employee_wise_search.ClearSelection();
        ddl_search_grade.Visible = false;
        pnl_search_cust.Visible = false;
        clear_search_control();
        pnl_search_cust.Visible = false;
        lbl_delete_up_enq_mag.Text = "";
        lbl_delete_up_lead_msg.Text = "";
        lbl_norecordes_found.Text = "";
        lblExcelError.Text = "";
        clear_labes();
        rb_Quotation.Checked = false;
        rb_EnquiryQuotation.Checked = false;
        rb_enquiry.Checked = false;
        hl_leads.Visible = true;
        hl_Enquiry.Visible = false;
        hl_Quotation.Visible = false;
        hl_Enquiry_quotation.Visible = false;
        lbl_compulsory.Visible = true;
        lbl_compulsory_enq_quo.Visible = false;
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        txt_lead_from_date_search.Visible = false;
        txt_lead_to_date_search.Visible = false;
        lbl_leads_date_msg.Visible = false;
    }
    /// <summary>
    /// Records "Enquiry" as the import type in the hidden field, then applies enquiry mode.
    /// </summary>
    protected void rb_enquiry_CheckedChanged(object sender, EventArgs e)
    {
        hf_excelTypeval.Value = "Enquiry";
        excel_enquiry_checked();
    }
    /// <summary>
    /// Switches to enquiry mode. It shows the import panel, hides the leads panel, leads grid and
    /// enquiry/quotation date filters, lists the compulsory enquiry import columns and checks only
    /// rb_enquiry. Unlike quotation mode, it leaves the grade filter's visibility and the model
    /// panel as they were.
    /// </summary>
    public void excel_enquiry_checked()
    {
        txt_enq_quot_from_date_search.Visible = false;
        txt_enq_quot_to_date_search.Visible = false;
        lbl_enq_quo_date_msg.Visible = false;

        pnlImport.Visible = true;
        pnlLeads.Visible = false;
        clear_search_control();
        pnl_search_cust.Visible = false;
        lbl_compulsory_enq_quo.Text = "2. Following fields are compulsory in attached excel file - <br/>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<b>Enquiry Date,Customer Name,State,Person Name,Model Name,Quantity,Amount,Employee Code</b>.";


        lbl_delete_up_enq_mag.Text = "";
        lbl_delete_up_lead_msg.Text = "";
        lbl_norecordes_found.Text = "";
        lblExcelError.Text = "";
        clear_labes();
        hl_Enquiry.Visible = true;
        hl_Quotation.Visible = false;
        hl_Enquiry_quotation.Visible = false;
        rb_leads.Checked = false;
        rb_Quotation.Checked = false;
        rb_EnquiryQuotation.Checked = false;
        rb_enquiry.Checked = true;
        hl_leads.Visible = false;
        lbl_compulsory.Visible = false;
        lbl_compulsory_enq_quo.Visible = true;
        pnlgvemp.Visible = false;
        pnl_show_leads_grid.Visible = false;
    }
    /// <summary>
    /// Resets the shared search controls: the text box is shown and emptied, and the search value,
    /// employee and grade dropdowns lose their selection. Grade filter visibility is not changed
    /// here.
    /// </summary>
    public void clear_search_control()
    {
        txt_search.Visible = true;
        ddl_search_value.ClearSelection();
        txt_search.Text = "";
        ddl_employee_wise_search.ClearSelection();
        ddl_search_grade.ClearSelection();
    }
    /// <summary>
    /// Records "Quotation" as the import type in the hidden field, then applies quotation mode.
    /// </summary>
    protected void rb_Quotation_CheckedChanged(object sender, EventArgs e)
    {
        hf_excelTypeval.Value = "Quotation";
        excel_quotation_checked();
    }
    /// <summary>
    /// Quotation mode matches enquiry mode except for the compulsory column list, which has
    /// Quotation Date near the end instead of Enquiry Date first. It also hides the grade filter
    /// and the model panel.
    /// </summary>
    public void excel_quotation_checked()
    {
        txt_enq_quot_from_date_search.Visible = false;
        txt_enq_quot_to_date_search.Visible = false;
        lbl_enq_quo_date_msg.Visible = false;
        ddl_search_grade.Visible = false;
        pnlImport.Visible = true;
        pnlLeads.Visible = false;
        clear_search_control();
        pnl_search_cust.Visible = false;
        lbl_compulsory_enq_quo.Text = "2. Following fields are compulsory in attached excel file - <br/>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<b>Customer Name,State,Person Name,Model Name,Quantity,Amount,Quotation Date,Employee Code</b>.";

        lbl_delete_up_enq_mag.Text = "";
        lbl_delete_up_lead_msg.Text = "";
        lbl_norecordes_found.Text = "";
        lblExcelError.Text = "";
        clear_labes();
        hl_Quotation.Visible = true;
        hl_Enquiry.Visible = false;
        hl_Enquiry_quotation.Visible = false;
        hl_leads.Visible = false;
        rb_leads.Checked = false;
        rb_Quotation.Checked = true;
        rb_EnquiryQuotation.Checked = false;
        rb_enquiry.Checked = false;
        hl_leads.Visible = false;
        lbl_compulsory.Visible = false;
        lbl_compulsory_enq_quo.Visible = true;
        pnlshowmodel.Visible = false;
        pnl_show_leads_grid.Visible = false;
    }
    /// <summary>
    /// Combined mode sets no hf_excelTypeval value and leaves the import panel, leads panel and
    /// search controls unchanged. It only clears messages, shows the combined help link, hides the
    /// model, leads and employee panels, and sets the radio buttons.
    /// </summary>
    protected void rb_EnquiryQuotation_CheckedChanged(object sender, EventArgs e)
    {
        lbl_delete_up_enq_mag.Text = "";
        lbl_delete_up_lead_msg.Text = "";
        lbl_norecordes_found.Text = "";
        lblExcelError.Text = "";
        clear_labes();
        hl_Enquiry_quotation.Visible = true;
        hl_Quotation.Visible = false;
        hl_Enquiry.Visible = false;
        hl_leads.Visible = false;
        rb_leads.Checked = false;
        rb_Quotation.Checked = false;
        rb_EnquiryQuotation.Checked = true;
        rb_enquiry.Checked = false;
        hl_leads.Visible = false;
        lbl_compulsory.Visible = false;
        lbl_compulsory_enq_quo.Visible = true;
        pnlshowmodel.Visible = false;
        pnl_show_leads_grid.Visible = false;
        pnlgvemp.Visible = false;
    }    
    /// <summary>
    /// Deleting sets e_q_delete=1 on the row whose Rowid is the link's CommandArgument, so the row
    /// stays in the table. A non-numeric argument parses to 0 and the update targets Rowid=0. The
    /// message and rebind appear only when at least one row changed.
    /// </summary>
    protected void lnkDelete_lead_Click(object sender, EventArgs e)
    {
        lblInsert1.Text = "";
        try
        {
            LinkButton lnkRemove = (LinkButton)sender;
            string str = lnkRemove.CommandArgument.ToString();
            long rowId;
            long.TryParse(str, out rowId);
            string Query_update_delete = "update EnquiryMaster set e_q_delete=1 where Rowid=" + rowId + "";
            int i = dbconnect.ExecuteNonQuery(Query_update_delete);
          if (i > 0)
          {
              lbl_delete_up_lead_msg.Text = "Record deleted successfully.";
              bind_leads_list("", "");
          }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }    
    /// <summary>
    /// Paging picks its date range in priority order. Session summary dates, when both are
    /// non-empty, rebind the pending-for-followup list. Otherwise both search date boxes filled
    /// filter the leads list. Otherwise hidden year and month fields give a whole month. Otherwise
    /// the leads list is shown unfiltered.
    /// </summary>
    protected void gv_leads_list_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {       
        lbl_lea.Text = "";
        lblInsert1.Text = "";
        gv_leads_list.PageIndex = e.NewPageIndex;
        string a_from_date = "";
        string a_to_date = "";        
        // Only the from-date session entry is tested for null; the to-date entry is read whenever
        // it exists.
        if (Session["summary_from_date"] != null)
        {
            a_from_date = Session["summary_from_date"].ToString();
            a_to_date = Session["summary_to_date"].ToString();
        }
        if ((a_from_date == "") || (a_to_date == ""))
        {
            if ((txt_lead_from_date_search.Text == "") || (txt_lead_to_date_search.Text == ""))
            {
                if ((hf_year_no.Value == "") || (hf_month_no.Value == ""))
                {
                    bind_leads_list("", "");
                }
                else
                {
                    // Month 2 of a leap year gives 29 days, so from_date is "1/2/" plus the year
                    // and to_date is "29/2/" plus the year. Both are day first, with no zero
                    // padding.
                    int year = Convert.ToInt32(hf_year_no.Value);
                    int month = Convert.ToInt32(hf_month_no.Value);
                    find_month(month.ToString());
                    int days = DateTime.DaysInMonth(year, month);
                    string to_date = days + "/" + month + "/" + year;
                    string from_date = 1 + "/" + month + "/" + year;
                    // The parsed values are written back, so a stored "02" becomes "2". The
                    // computed range is also kept in hf_from_date and hf_todate.
                    hf_year_no.Value = year.ToString();
                    hf_month_no.Value = month.ToString();
                    hf_from_date.Value = from_date;
                    hf_todate.Value = to_date;
                    bind_leads_list(from_date, to_date);
                }
            }
            else
            {               
                bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);               
            }
        }
        else
        {
            // The session dates are passed as stored, without the month calculation or the search
            // boxes.
            string str_from_date = Session["summary_from_date"].ToString();
            string str_to_date = Session["summary_to_date"].ToString();
            bind_lead_pending_for_followup_list(str_from_date, str_to_date);
        }
    }
}
