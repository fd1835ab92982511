/*
 * Filters enquiry and quotation lists from several search controls. Each change handler hides the
 * status labels, empties the summary dates in Session, works out a quotation month range and then
 * rebinds one of two grids. bind_enquiry_list is used when rb_enquiry or rb_Enquiry_reoprt is
 * checked or hf_show_en_quo holds "2", and it always gets empty date bounds. Otherwise
 * bind_emp_grid gets either the typed from/to dates or a whole month built from
 * hf_year_no_Quotation and hf_month_no_quotation. Values that must survive a postback are kept in
 * hidden fields, Session and control text. Any exception in the search step goes to
 * ErrorLog.write.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Created with no connection string, so its ConnectionString has to be set before Open is
    /// called on it.
    /// </summary>
    SqlConnection cn = new SqlConnection();
    ArrayList arrStates = new ArrayList();
    ArrayList arrStates1 = new ArrayList();
    /// <summary>
    /// ASP.NET builds a new page instance for every request, so these fields start empty on each
    /// postback. A value a handler stores here is not there on the next request unless it is
    /// written again.
    /// </summary>
    string CID = "";
    string PName = "";
    string contact = "";
    string PID = "";
    string PGName = "";
    string PrName = "";
    string ModelName = "";
    string show_EmpCode = "";
    string CrArea = "";
    string cust_deleteed_list = "";
    string product_delete_list = "";
    string input = "";
    string states = "";
    string grade_enq_quo = "";
    string EMP_code = "";
    string person_id = "";
    /// <summary>
    /// Helper objects are created with the page, so each request gets fresh instances.
    /// </summary>
    Convert_date_format convertdate = new Convert_date_format();
    string product_names = "";
    New_Area_master_domestic new_area = new New_Area_master_domestic();
    string input_Quotation = "";
    string _emp_code_val = "";
    /// <summary>
    /// Runs when a district or city is picked. It sends that choice as the search text to whichever
    /// grid matches the current enquiry/quotation mode.
    /// </summary>
    protected void ddl_dist_city_enq_quotation_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        
        // These resets come before the try, so labels and summary dates are cleared even if the
        // search step then throws.
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
        // The Session keys are set to empty strings, not removed, so code that reads them later
        // gets "" rather than null.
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
            // Both bounds stay "" unless both hidden month fields have values. In that case
            // bind_emp_grid further down gets empty strings as its date range.
            string to_date_quot="";
            string from_date_quot="";
            // Builds the first and last day of the chosen month. For example, month_no 4 gives
            // days = 30, so to_date_quot is "30/4/" plus the year and from_date_quot is "1/4/"
            // plus the year.
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                // Convert.ToInt32 throws FormatException on non-numeric text. DaysInMonth throws
                // ArgumentOutOfRangeException for a month outside 1–12 or a year outside 1–9999.
                // Either way control jumps to the catch and no grid is rebound.
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
             string months =  find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                // The parts are joined with no zero padding, in day/month/year order. So month 4
                // comes out as "4", not "04", and the day is never padded.
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                 // Writing the parsed numbers back turns text such as "04" into "4". It also
                 // stores the built range in hidden fields so the range goes out with the page and
                 // comes back on the next postback.
                 hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value =  month_no.ToString();
                 hf_from_date_quotation.Value =  from_date_quot;
                 hf_todate_quotation.Value =  to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            // Any one of the three conditions is enough to choose the enquiry listing. Only when
            // all three fail does the quotation grid get bound.
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
            {
                // There is no else here, so in enquiry mode this handler rebinds nothing unless
                // the search type reads "District/City".
                if (ddl_search_value.SelectedItem.Text == "District/City")
                {
                    // The dropdown text, trimmed at both ends, overwrites txt_search. The search
                    // box then shows, and the grid receives, the chosen district or city.
                    txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
            }
            else
            {
                if (ddl_search_value.SelectedItem.Text == "District/City")
                {
                    // If either typed date is empty, both typed dates are ignored and the month
                    // range from the hidden fields is used instead. That range may itself be
                    // empty.
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot,to_date_quot);
                    }
                    else
                    {
                        txt_search.Text = ddl_dist_city_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
                }
            }
            // Clears the label again after binding. If binding throws, this line is skipped and
            // the label keeps whatever was put in it meanwhile.
            lblInsert0.Text = "";
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed, so the postback finishes and the page renders
            // with the earlier resets already applied.
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Same flow as the district handler, keyed on the "State" search type. It differs in enquiry
    /// mode, where a search type other than "State" still rebinds the enquiry list with the current
    /// txt_search text.
    /// </summary>
    protected void ddl_state_enq_quotation_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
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
            string to_date_quot = "";
            string from_date_quot = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
                string months = find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value = month_no.ToString();
                hf_from_date_quotation.Value = from_date_quot;
                hf_todate_quotation.Value = to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
            {
                // When "State" is selected, the state dropdown text replaces the search box
                // contents before binding.
                if (ddl_search_value.SelectedItem.Text == "State")
                {
                    txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
                else
                {
                    // Rebinds with whatever txt_search already holds, so a change here refreshes
                    // the enquiry list even when another search type is active.
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
            }
            else
            {
                // In quotation mode nothing is rebound unless the search type is "State".
                if (ddl_search_value.SelectedItem.Text == "State")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot,to_date_quot);
                    }
                    else
                    {
                        txt_search.Text = ddl_state_enq_quotation_search.SelectedItem.Text.TrimEnd().TrimStart();
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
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
    /// Handles a model name pick. In both modes, when the search type is "Model Name", the chosen
    /// model text becomes the search term.
    /// </summary>
    protected void ddl_model_name_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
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
            string to_date_quot = "";
            string from_date_quot = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
                string months = find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value = month_no.ToString();
                hf_from_date_quotation.Value = from_date_quot;
                hf_todate_quotation.Value = to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
            {
                if (ddl_search_value.SelectedItem.Text == "Model Name")
                {
                    txt_search.Text = ddl_model_name.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
                else
                {
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
            }
            else
            {
                if (ddl_search_value.SelectedItem.Text == "Model Name")
                {
                    // Here the search box is overwritten before the date check, so both date
                    // branches below pass the model name.
                    txt_search.Text = ddl_model_name.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        // With no typed range, the month from the hidden fields is used. If that
                        // is also absent, both bounds are "".
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot, to_date_quot);
                    }
                    else
                    {
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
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
    /// Handles the employee dropdown. Unlike the district, state and model handlers, it never
    /// copies the dropdown text into txt_search, so the grids receive the search box text as it
    /// already is.
    /// </summary>
    protected void ddl_employee_wise_search_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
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
            string to_date_quot = "";
            string from_date_quot = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
                string months = find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value = month_no.ToString();
                hf_from_date_quotation.Value = from_date_quot;
                hf_todate_quotation.Value = to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
            {
                // Both branches make the same call, so in enquiry mode the list is rebound
                // whatever the search type.
                if (ddl_search_value.SelectedItem.Text == "Employee Wise")
                {
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
                else
                {
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
            }
            else
            {
                // In quotation mode the grid is rebound only when the search type reads "Employee
                // Wise".
                if (ddl_search_value.SelectedItem.Text == "Employee Wise")
                {
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot, to_date_quot);
                    }
                    else
                    {
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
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
    /// Runs when the area list changes. The search text it copies comes from ddl_all_data, not from
    /// ddl_AreaName_list, so whatever ddl_all_data has selected is what gets searched.
    /// </summary>
    protected void ddl_AreaName_list_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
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
            string to_date_quot = "";
            string from_date_quot = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
                string months = find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value = month_no.ToString();
                hf_from_date_quotation.Value = from_date_quot;
                hf_todate_quotation.Value = to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
            {
                if (ddl_search_value.SelectedItem.Text == "Area/Region")
                {
                    // Fails with a NullReferenceException, which is caught and logged, if
                    // ddl_all_data has no selected item.
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
                else
                {
                    bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                }
            }
            else
            {
                if (ddl_search_value.SelectedItem.Text == "Area/Region")
                {
                    // The area text is copied once, before the date check, so both quotation
                    // branches use it.
                    txt_search.Text = ddl_all_data.SelectedItem.Text.TrimEnd().TrimStart();
                    if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                    {
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot, to_date_quot);
                    }
                    else
                    {
                        bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                    }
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
        /// Grade filter handler. Like the employee handler, it leaves txt_search unchanged and
        /// relies on the text already in it.
        /// </summary>
        protected void ddl_search_grade_SelectedIndexChanged(object sender, EventArgs e)
    {
            lbl_lea.Visible = false;
            lbl_chklead.Visible = false;
            lbl_chkenq.Visible = false;
            selectrec.Visible = false;
            lbl_chkquo.Visible = false;
            lbl_quot.Visible = false;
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
                string to_date_quot = "";
                string from_date_quot = "";
                if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
                {
                    int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                    int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                    string years = year_no.ToString();
                    string months = find_month(month_no.ToString());
                    int days = DateTime.DaysInMonth(year_no, month_no);
                    to_date_quot = days + "/" + month_no + "/" + year_no;
                    from_date_quot = 1 + "/" + month_no + "/" + year_no;
                    hf_year_no_Quotation.Value = year_no.ToString();
                    hf_month_no_quotation.Value = month_no.ToString();
                    hf_from_date_quotation.Value = from_date_quot;
                    hf_todate_quotation.Value = to_date_quot;
                }
                lblInsert0.Text = "";
                lbl_no_search.Text = "";
                pnlgvemp.Visible = true;
                if (rb_enquiry.Checked == true || rb_Enquiry_reoprt.Checked == true || hf_show_en_quo.Value=="2")
                {
                    // Both branches are the same call, so the enquiry list is refreshed for any
                    // search type.
                    if (ddl_search_value.SelectedItem.Text == "Grade")
                    {
                        bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                    }
                    else
                    {
                        bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
                    }
                }
                else
                {
                    // The quotation grid is refreshed only when the search type reads "Grade". For
                    // any other type it keeps its previous rows.
                    if (ddl_search_value.SelectedItem.Text == "Grade")
                    {
                        if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                        {
                            bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot, to_date_quot);
                        }
                        else
                        {
                            bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
                        }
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
    /// Runs when the search box text changes. It rebinds whatever is typed without checking the
    /// search type, so the current ddl_search_value selection decides how the text is read.
    /// </summary>
    protected void txt_search_TextChanged(object sender, EventArgs e)
    {
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;
        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;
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
            string to_date_quot = "";
            string from_date_quot = "";
            if (hf_year_no_Quotation.Value != "" && hf_month_no_quotation.Value != "")
            {
                int year_no = Convert.ToInt32(hf_year_no_Quotation.Value);
                int month_no = Convert.ToInt32(hf_month_no_quotation.Value);
                string years = year_no.ToString();
                string months = find_month(month_no.ToString());
                int days = DateTime.DaysInMonth(year_no, month_no);
                to_date_quot = days + "/" + month_no + "/" + year_no;
                from_date_quot = 1 + "/" + month_no + "/" + year_no;
                hf_year_no_Quotation.Value = year_no.ToString();
                hf_month_no_quotation.Value = month_no.ToString();
                hf_from_date_quotation.Value = from_date_quot;
                hf_todate_quotation.Value = to_date_quot;
            }
            lblInsert0.Text = "";
            lbl_no_search.Text = "";
            pnlgvemp.Visible = true;
            // In enquiry mode the typed text is passed with empty date bounds. The quotation date
            // boxes play no part in the enquiry search.
            if (rb_enquiry.Checked==true || rb_Enquiry_reoprt.Checked==true || hf_show_en_quo.Value == "2")
            {
                bind_enquiry_list(EID,ddl_search_value.SelectedValue, txt_search.Text, "","");
            }
            else
            {
                // Typed dates win only when both are filled in; otherwise the month range from the
                // hidden fields is used.
                if (txt_enq_quot_from_date_search.Text == "" || txt_enq_quot_to_date_search.Text == "")
                {
                    bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, from_date_quot, to_date_quot);
                }
                else
                {
                    bind_emp_grid(EID,ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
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
    /// Plain data holder for a person row: a numeric id, a name, and area, city and state text.
    /// Person_id defaults to 0 and the strings to null until they are set.
    /// </summary>
    public class PersonDetails
    {
        public int Person_id { get; set; }
        public string Person_Name { get; set; }
        public string _CrArea { get; set; }
        public string _CrCity { get; set; }
        public string _CrState { get; set; }
    }
    /// <summary>
    /// Holds a contact's id, name, mobile number and email as set properties. Nothing in it
    /// validates or formats the values.
    /// </summary>
    public class PersonDetailsnew
    {
        public int CID_id { get; set; }
        public string personname { get; set; }
        public string mobile_No { get; set; }
        public string Email_id { get; set; }
    }
    /// <summary>
    /// Pairs a numeric id with a model name. PID defaults to 0 until it is assigned.
    /// </summary>
    public class Product_model
    {
        public int PID { get; set; }
        public string ModelName { get; set; }
    }  
}
