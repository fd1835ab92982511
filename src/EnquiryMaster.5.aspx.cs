/*
 * Handles postbacks for the enquiry master page. It pages the quotation report one month at a time
 * and runs date-range searches for leads, enquiries and quotations. It fills area, state, district
 * and city dropdowns in a cascade, limited to the employee's assigned areas for types "E" and
 * "VA". Row actions redirect with a record's row id, and the lead, enquiry and quotation grids can
 * be exported as downloadable .xls HTML. Checked-row close actions open a shared popup, and the
 * multi-product grid supports bulk deletion. Shared state lives in hidden fields, Session summary
 * dates, ViewState["CurrentTable"] and the class fields Type, EID, user_id and dt, and most
 * handlers log exceptions through ErrorLog.write instead of rethrowing.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// To Navigate to previous month records for Quotation reports
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btn_Quotation_previous_Click(object sender, EventArgs e)
    {

        // The quotation message is emptied here and hidden further down, so no text from an
        // earlier action is left behind.
        lbl_quot.Text = "";

        // The two paging buttons swap CSS classes, so the "myButtonclick" style marks Previous as
        // the last direction used.
        btn_Quotation_previous.CssClass = "myButtonclick";
        btn_quotation_next.CssClass = "myButton";

        // Every "select at least one record" prompt and the record selector are hidden, so a
        // prompt raised by a close action does not stay on screen while the month view changes.
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;


        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;


        try
        {
            // The Session summary range is reset before rebinding, so no custom from/to range kept
            // there stays attached to the month view.
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";

            // The sales-performance, heading and overall labels for the enquiry/quotation section
            // are blanked so the next bind fills them from scratch.
            lbl_heading_sales_performance_enq_quo.Text = "";
            lbl_heading_enq_quo.Text = "";
            lbl_headning_enq_quo.Text = "";
            lbl_Overall_enq_quo.Text = "";

            // After stepping back there is always a later month to return to, so Next is
            // re-enabled even if an earlier Next click disabled it.
            btn_quotation_next.Enabled = true;

            // If either hidden month or year is empty, which is the state
            // txt_enq_quot_to_date_search_TextChanged leaves, the report is bound with flag 0.
            // Otherwise flag 1 is used. Both calls use the "pre" direction.
            if (hf_year_no_Quotation.Value == "" || hf_month_no_quotation.Value == "")
            {
                // Both branches empty the date search boxes, so a typed range is not shown next to
                // a month-based view.
                txt_enq_quot_from_date_search.Text = "";
                txt_enq_quot_to_date_search.Text = "";
                bind_reoprt_monthwise_Quotation(0, "pre");
            }
            else
            {
                txt_enq_quot_from_date_search.Text = "";
                txt_enq_quot_to_date_search.Text = "";
                bind_reoprt_monthwise_Quotation(1, "pre");
            }

            // The record count is read after binding. Only the exact string "0" hides gvEmp and
            // shows "No Records Found."; an empty or other value leaves the grid as the bind left
            // it.
            if (hf_enq_quo_records_count.Value == "0")
            {
                gvEmp.Visible = false;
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
    /// Steps the quotation report one month forward, stopping at the current month.
    /// </summary>
    protected void btn_quotation_next_Click(object sender, EventArgs e)
    {
        // Styles Next as the active paging button and Previous as inactive, the mirror image of
        // the Previous handler.
        btn_Quotation_previous.CssClass = "myButton";
        btn_quotation_next.CssClass = "myButtonclick";

        // Hides the same prompts and selector as the Previous handler, so a close-action prompt
        // does not carry over into the new month.
        lbl_lea.Visible = false;
        lbl_chklead.Visible = false;


        lbl_chkenq.Visible = false;
        selectrec.Visible = false;
        lbl_chkquo.Visible = false;
        lbl_quot.Visible = false;

        try
        {

            // Resets the Session summary range and the section headings before any rebind, the
            // same as the Previous handler.
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";

            lbl_heading_sales_performance_enq_quo.Text = "";
            lbl_heading_enq_quo.Text = "";
            lbl_headning_enq_quo.Text = "";
            lbl_Overall_enq_quo.Text = "";


            // Builds the label text for the current month. For example, month "3" goes through
            // find_month to a name, and that name plus a space plus the year is compared with the
            // label.
            string crt_month = Convert.ToString(DateTime.Now.Month);
            string crt_year = Convert.ToString(DateTime.Now.Year);
            string show_month_name_year = find_month(crt_month);

            // The exact string match on the displayed month is the only stop. When it equals the
            // current month, Next is disabled and nothing is rebound, so the report never moves
            // past the current month.
            if (lbl_show_enq_quotation_month_name.Text == show_month_name_year + " " + crt_year)
            {
                btn_quotation_next.Enabled = false;
            }
            else
            {
                // Any other displayed month is advanced with flag 1 and "next", relying on the
                // month and year already in the hidden fields.
                bind_reoprt_monthwise_Quotation(1, "next");
            }


        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Rebinds the lead list for the typed from/to range whenever the to-date box changes.
    /// </summary>
    protected void txt_lead_to_date_search_TextChanged(object sender, EventArgs e)
    {
        try
        {
            // Blanks the lead summary labels so totals from a month view are not shown against the
            // new range.
            lbl_heading_sales_performance_lead.Text = "";
            lbl_summary_reoprt_lead.Text = "";
            lbl_headning_lead.Text = "";
            lbl_Overall_lead.Text = "";

            // Clears the lead month state and label, because the list is now driven by the typed
            // dates rather than a month.
            hf_year_no.Value = "";
            hf_month_no.Value = "";
            lbl_month_name_year.Text = "";
            // Both date boxes are passed as entered. An empty from date reaches bind_leads_list
            // unchanged.
            bind_leads_list(txt_lead_from_date_search.Text, txt_lead_to_date_search.Text);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Rebinds the enquiry or quotation list for the typed date range when the to-date box changes.
    /// </summary>
    protected void txt_enq_quot_to_date_search_TextChanged(object sender, EventArgs e)
    {
        try
        {
            // Drops the Session summary range and the heading labels before rebinding, as the
            // paging handlers do.
            Session["summary_from_date"] = "";
            Session["summary_to_date"] = "";

            lbl_heading_sales_performance_enq_quo.Text = "";
            lbl_heading_enq_quo.Text = "";
            lbl_headning_enq_quo.Text = "";
            lbl_Overall_enq_quo.Text = "";

            // Emptying these hidden values makes the next Previous click take its flag-0 branch
            // and clears the shown month name.
            hf_year_no_Quotation.Value = "";
            hf_month_no_quotation.Value = "";
            lbl_show_enq_quotation_month_name.Text = "";
            // The report radio button picks the grid. Enquiries go through bind_enquiry_list and
            // anything else through bind_emp_grid, and both receive the search column, search text
            // and both dates.
            if (rb_Enquiry_reoprt.Checked)
            {
                bind_enquiry_list(EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
            }
            else
            {
                bind_emp_grid(EID, ddl_search_value.SelectedValue, txt_search.Text, txt_enq_quot_from_date_search.Text, txt_enq_quot_to_date_search.Text);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Fills the lead city dropdown with the cities of the chosen district for this user.
    /// </summary>
    protected void ddlDistrict_lead_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            new_area.bind_cities_Name_in_disrticts(ddl_city_lead, user_id.ToString(), ddlDistrict_lead.SelectedValue.ToString());
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Refills the lead district dropdown when the state changes, limiting it for employee types.
    /// </summary>
    protected void ddlState_lead_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The old city choice belongs to the previous state, so it is cleared first.
            ddl_city_lead.ClearSelection();

            // Types "E" and "VA" see only the districts assigned to this employee. Other types get
            // every district of the state through new_area.
            if (Type == "E" || Type == "VA")
            {
                // The list is emptied and the "- Select -" placeholder put back first, so a state
                // with no matching assigned districts ends with only the placeholder.
                ddlDistrict_lead.Items.Clear();
                ddlDistrict_lead.Items.Insert(0, "- Select -");

                // The single DistrictId value from Employee_assign_areas is placed inside IN(...)
                // as it stands, so it is read as a comma-separated list of district ids.
                string DistrictIds = dbconnect.ExecScal("select DistrictId from Employee_assign_areas where EID=" + EID);
                // Convert.ToInt64 throws on a non-numeric selected value. That exception lands in
                // the catch and is only logged, so the list is left cleared with its placeholder.
                long stateId = Convert.ToInt64(ddlState_lead.SelectedValue);
                DataTable dt = dbconnect.getData("select dd.DistrictId,dd.DistrictsCode+' - '+d.DistrictName as dissrict_name from DomesticDistrict dd inner join Districts d on d.DistrictId=dd.DistrictId where dd.User_Id=" + user_id + " and dd.SID=" + stateId + "  and dd.DistrictId in(" + DistrictIds + ") order by d.DistrictsCode asc");

                // Binding happens only when rows come back; the display text is the district code,
                // a dash and the district name.
                if (dt.Rows.Count > 0)
                {
                    ddlDistrict_lead.DataTextField = "dissrict_name";
                    ddlDistrict_lead.DataValueField = "DistrictId";
                    ddlDistrict_lead.DataSource = dt;
                    ddlDistrict_lead.DataBind();
                }

            }
            else
            {
                new_area.bind_disrticts_Name_in_states(ddlDistrict_lead, user_id.ToString(), ddlState_lead.SelectedValue.ToString());
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Refills the lead state dropdown when the area changes, limiting it for employee types.
    /// </summary>
    protected void ddlArea_lead_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {


            // City and state choices depend on the area, so both are cleared before the state list
            // is rebuilt.
            ddl_city_lead.ClearSelection();
            ddlState_lead.ClearSelection();

            if (Type == "E" || Type == "VA")
            {
                // For "E" and "VA", the employee's StateId value is inserted into IN(...) as a
                // comma-separated id list, and states are also filtered by user and by the chosen
                // area (RID).
                string stateIds = dbconnect.ExecScal("select StateId from Employee_assign_areas where EID=" + EID);

                long areaId = Convert.ToInt64(ddlArea_lead.SelectedValue);
                DataTable dt = dbconnect.getData("select ds.StateCode+' - '+s.StateName as code_state_name ,ds.StateId from DomesticState ds inner join States s on ds.StateId=s.StateId where ds.User_Id=" + user_id + " and ds.RID=" + areaId + " and ds.StateId in(" + stateIds + ") order by ds.StateCode asc");

                // The state list is rebound only when the query returns rows, with "code - name"
                // as text and StateId as value.
                if (dt.Rows.Count > 0)
                {
                    ddlState_lead.DataTextField = "code_state_name";
                    ddlState_lead.DataValueField = "StateId";
                    ddlState_lead.DataSource = dt;
                    ddlState_lead.DataBind();
                }


            }
            else
            {
                // Other user types get every state of the area through new_area.
                new_area.bind_domistic_states_Name(ddlState_lead, user_id.ToString(), ddlArea_lead.SelectedValue.ToString());
            }


        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }
    /// <summary>
    /// Checks whether a customer with the typed name, chosen city and area already exists for this
    /// user, and warns through Label75.
    /// </summary>
    protected void ddl_city_lead_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Focus is set before the work, so the cursor returns to the city list after the postback
        // even if the check fails.
        ddl_city_lead.Focus();
        try
        {
            // The area takes part in the match only when its dropdown is visible and set to
            // something other than "-Select-". Otherwise it is compared as an empty string against
            // CrArea.
            string area = "";
            if (ddlArea_lead.Visible && ddlArea_lead.SelectedItem.Text != "-Select-")
            { area = ddlArea_lead.SelectedItem.Text; }
            // Single quotes in each text value are doubled before being placed in the SQL
            // literals. The query counts CustomerMaster rows matching name, city, area and user.
            DataTable dt_cust_chk = dbconnect.getData("select Count(*) as count from CustomerMaster where CrName = '" + txtCustNm.Text.Replace("'", "''") + "' and CrCity = '" + ddl_city_lead.SelectedItem.Text.Replace("'", "''") + "' and CrArea = '" + area.Replace("'", "''") + "' and user_id = '" + user_id + "'");
            if (dt_cust_chk.Rows.Count > 0)
            {
                // COUNT(*) with no GROUP BY returns one row, so the result comes down to the
                // count. Any non-zero count shows the warning and zero clears it.
                string cnt = dt_cust_chk.Rows[0]["count"].ToString();
                if (cnt != "0")
                {
                    Label75.Text = "This customer already exists.";
                }
                else
                {
                    Label75.Text = "";
                }
            }
            else
            {
                // When the query returns no rows at all, the warning is still cleared, so a stale
                // message never remains.
                Label75.Text = "";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }


    /// <summary>
    /// To bind the area of employee
    /// </summary>
    /// <param name="ddlarea_dropdown"></param>
    protected void bindarea(DropDownList ddlarea_dropdown)
    {
        // The dropdown is emptied first, so repeated calls do not append duplicate areas.
        try
        {
            ddlarea_dropdown.Items.Clear();

            // Both branches make the dropdown visible. They differ only in which areas are loaded.
            if (Type == "E" || Type == "VA")
            {
                ddlarea_dropdown.Visible = true;

                // Employee types "E" and "VA" get just the AreaIDs stored for this EID, with the
                // scalar result used as a comma-separated list inside IN(...).
                string areaIds = dbconnect.ExecScal("select AreaID from Employee_assign_areas where EID=" + EID);
                DataTable dt = new DataTable();
                dt = dbconnect.getData("select AreaID,AreaName from Region where AreaID in (" + areaIds + ")");

                // Areas are bound by AreaName and AreaID only when rows are returned, so an
                // employee with no matching regions gets an empty list.
                if (dt.Rows.Count > 0)
                {
                    ddlarea_dropdown.DataTextField = "AreaName";
                    ddlarea_dropdown.DataValueField = "AreaID";
                    ddlarea_dropdown.DataSource = dt;
                    ddlarea_dropdown.DataBind();
                }
            }
            else
            {
                ddlarea_dropdown.Visible = true;
                // Other user types get the full area list from new_area, called with the "I"
                // argument.
                new_area.bind_area_aegion_Name(ddlarea_dropdown, "I");
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Sends the clicked enquiry to order booking. The row id comes from the link's CommandArgument
    /// and is passed as orb, with e=e and page=manually.
    /// </summary>
    protected void lnk_convert_Enquiry_to_order_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = new LinkButton();
            lnk = (LinkButton)sender;
            string Rowid = lnk.CommandArgument.ToString();

            // The enquiry and quotation conversions differ only in e=e versus e=q, and the lead
            // conversion uses l=l instead of e.
            Response.Redirect("Orderbooking.aspx?orb=" + Rowid + "&e=e&page=manually");
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Opens the proforma invoice page for the clicked row, passing only its row id as orb.
    /// </summary>
    protected void lnk_create_proforma_invoice_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = new LinkButton();
            lnk = (LinkButton)sender;
            string Rowid = lnk.CommandArgument.ToString();
            Response.Redirect("Proformainvoice.aspx?orb=" + Rowid);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Sends the clicked quotation to order booking with e=q, so the target page receives the same
    /// orb value as for an enquiry but a different marker.
    /// </summary>
    protected void lnk_convert_Quotation_to_order_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = new LinkButton();
            lnk = (LinkButton)sender;
            string Rowid = lnk.CommandArgument.ToString();

            Response.Redirect("Orderbooking.aspx?orb=" + Rowid + "&e=q&page=manually");

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Sends the clicked lead to order booking with l=l in place of the e parameter.
    /// </summary>
    protected void lnk_convert_lead_to_order_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = new LinkButton();
            lnk = (LinkButton)sender;
            string Rowid = lnk.CommandArgument.ToString();
            Response.Redirect("Orderbooking.aspx?orb=" + Rowid + "&l=l&page=manually");
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void btnManualEntry_Click(object sender, EventArgs e)
    {
        // Reloads this page with type=Leads in the query string.
        Response.Redirect("EnquiryMaster.aspx?type=Leads");
    }
    /// <summary>
    /// This event is export data to excel
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The checked radio button picks the val sent with type=Excel: 1 for leads, 2 for
        // enquiries and 3 for quotations. When none is checked, val is left out entirely.
        if (rblLead.Checked)
        {
            Response.Redirect("EnquiryMaster.aspx?type=Excel&val=1");
        }
        else if (rblEnq.Checked)
        {
            Response.Redirect("EnquiryMaster.aspx?type=Excel&val=2");
        }
        else if (rblQuo.Checked)
        {
            Response.Redirect("EnquiryMaster.aspx?type=Excel&val=3");
        }
        else
        {
            Response.Redirect("EnquiryMaster.aspx?type=Excel");
        }
    }
    /// <summary>
    /// Opens the latest revision of a quotation for further revision, resolving the row id through
    /// revise_quo_id before redirecting to NewQuotation.aspx.
    /// </summary>
    protected void lnk_Revise_Quotation_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton lnk = new LinkButton();
            lnk = (LinkButton)sender;
            // Parsing to Int64 and back means only a numeric id reaches the SQL text. A
            // non-numeric CommandArgument throws into the catch and no redirect happens.
            string Rowid = Convert.ToInt64(lnk.CommandArgument.ToString()).ToString();
            string Rowid_revise_quo = "";
            StringBuilder strb_revise_no = new StringBuilder();

            // The batch first reads the clicked row's revise_quo_id. If that is empty, null or
            // '0', it returns the newest row whose revise_quo_id equals the clicked id. Otherwise
            // it returns the newest row sharing the clicked row's revise_quo_id. Example: row 10
            // has no revise_quo_id and rows 12 and 15 carry '10'. Clicking 10 or 12 both return
            // 15.
            strb_revise_no.Append("declare @revise_id varchar(100); ");
            strb_revise_no.Append("  set @revise_id=(select top 1 revise_quo_id from EnquiryMaster where user_id=" + user_id + " and Rowid=" + Rowid + " order by Rowid desc)");

            strb_revise_no.Append(" if(@revise_id='' or @revise_id is null or @revise_id='0')");
            strb_revise_no.Append(" select top 1 Rowid from EnquiryMaster where user_id=" + user_id + " and revise_quo_id='" + Rowid + "' order by Rowid desc; else");
            strb_revise_no.Append(" select top 1 Rowid from EnquiryMaster where user_id=" + user_id + " and revise_quo_id=@revise_id order by Rowid desc");

            // dt is a class-level field shared with other handlers, and it is overwritten with
            // this result.
            dt = new DataTable();
            dt = dbconnect.getData(strb_revise_no.ToString());
            if (dt.Rows.Count > 0)
            {
                Rowid_revise_quo = dt.Rows[0]["Rowid"].ToString();
            }
            // If the batch returns nothing, for example when row 10 has never been revised, Rowid
            // stays as the clicked id. A different id replaces it, and the same id changes
            // nothing.
            if (Rowid_revise_quo != "")
            {
                if (Rowid_revise_quo != Rowid)
                {
                    Rowid = Rowid_revise_quo;
                }
            }
            Response.Redirect("NewQuotation.aspx?revise=" + Rowid);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Downloads the lead grid as an HTML table named Leadlist.xls, with a coloured header and
    /// striped rows.
    /// </summary>
    protected void btn_export_Click(object sender, EventArgs e)
    {
        try
        {


            // Earlier buffered output is discarded and the attachment header and Excel content
            // type are set before anything is rendered, so the browser receives only the table as
            // a file.
            Response.ClearContent();
            Response.Buffer = true;
            Response.AddHeader("content-disposition",
             string.Format("attachment; filename={0}", "Leadlist.xls"));
            Response.ContentType = "application/ms-excel";
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite =
            new HtmlTextWriter(stringWrite);
            // Paging is turned off before rebinding with empty dates, so every lead row is
            // rendered rather than just the current page.
            gv_leads_list.AllowPaging = false;
            bind_lead_pending_for_followup_list("", "");    //function for binding the data
            // Columns at indexes 9 and 10 are hidden, so they are left out of the export.
            gv_leads_list.Columns[10].Visible = false;
            gv_leads_list.Columns[9].Visible = false;
            gv_leads_list.HeaderRow.Style.Add("background-color", "#FFFFFF");
            gv_leads_list.GridLines = GridLines.Both;
            // Each header cell gets its own background colour, because cell styles are what the
            // rendered HTML carries into the spreadsheet.
            for (int j = 0; j < gv_leads_list.HeaderRow.Cells.Count; j++)
            {
                gv_leads_list.HeaderRow.Cells[j].Style.Add("background-color", "#df5015");
            }
            // i counts from 1, so the odd values hit the first, third and fifth rows. For example,
            // with four rows, rows 1 and 3 get #EFF3FB and rows 2 and 4 stay white.
            int i = 1;
            foreach (GridViewRow row in gv_leads_list.Rows)
            {
                row.BackColor = System.Drawing.Color.White;

                if (i <= gv_leads_list.Rows.Count)
                {
                    if (i % 2 != 0)
                    {
                        for (int j = 0; j < row.Cells.Count; j++)
                        {
                            row.Cells[j].Style.Add("background-color", "#EFF3FB");
                        }
                    }
                }
                i++;
            }
            // Rendering a GridView outside the page's server form works only because
            // VerifyRenderingInServerForm is overridden below.
            gv_leads_list.RenderControl(htmlWrite);
            Response.Write(stringWrite.ToString());
            // Flushing and then suppressing content and completing the request stop the rest of
            // the page from being appended to the downloaded file.
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
            Response.End();
        }
        catch (Exception ex)
        { ErrorLog.write(ex); }
    }
    /// <summary>
    /// Left empty so that RenderControl can be called on a grid during export without ASP.NET
    /// demanding a surrounding server form.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }
    /// <summary>
    /// Downloads either the enquiry grid or the quotation grid as "enquiry&amp;qoutation.xls",
    /// styled the same way as the lead export.
    /// </summary>
    protected void btn_exp1_Click(object sender, EventArgs e)
    {
        try
        {
            // The response is cleared and set up as an attachment before either grid is bound, so
            // the headers apply to whichever grid is written.
            Response.ClearContent();
            Response.Buffer = true;
            Response.AddHeader("content-disposition",
             string.Format("attachment; filename={0}", "enquiry&qoutation" + ".xls"));
            Response.ContentType = "application/ms-excel";
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite =
            new HtmlTextWriter(stringWrite);

            // Either enquiry radio button selects gvShowModelDetails, which is rebound with empty
            // dates and loses columns 8 and 9. Otherwise gvEmp is rebound and loses columns 9 and
            // 10.
            if (rb_Enquiry_reoprt.Checked || rblEnq.Checked)
            {
                bind_enquiry_pending_for_followup_list("", "");    //function for binding the data  
                gvShowModelDetails.Columns[9].Visible = false;
                gvShowModelDetails.Columns[8].Visible = false;
            }
            else
            {
                bind_quotation_pending_for_followup_list("", "");    //function for binding the data 
                gvEmp.Columns[10].Visible = false;
                gvEmp.Columns[9].Visible = false;
            }
            // The same condition is tested again to pick which grid gets styled and rendered, so
            // both decisions always agree.
            if (rb_Enquiry_reoprt.Checked || rblEnq.Checked)
            {
                gvShowModelDetails.HeaderRow.Style.Add("background-color", "#FFFFFF");
                gvShowModelDetails.GridLines = GridLines.Both;
                for (int j = 0; j < gvShowModelDetails.HeaderRow.Cells.Count; j++)
                {
                    gvShowModelDetails.HeaderRow.Cells[j].Style.Add("background-color", "#df5015");
                }
                // Odd counts, meaning the first, third and following rows, receive the #EFF3FB
                // stripe, and the header cells are coloured before rendering.
                int i = 1;
                foreach (GridViewRow row in gvShowModelDetails.Rows)
                {
                    gvShowModelDetails.BackColor = System.Drawing.Color.White;
                    if (i <= gvShowModelDetails.Rows.Count)
                    {
                        if (i % 2 != 0)
                        {
                            for (int j = 0; j < row.Cells.Count; j++)
                            {
                                row.Cells[j].Style.Add("background-color", "#EFF3FB");
                            }
                        }
                    }
                    i++;
                }
                // The grid's HTML is written to the response, then output is flushed, suppressed
                // and the request completed, so the page markup does not follow the table.
                gvShowModelDetails.RenderControl(htmlWrite);
                Response.Write(stringWrite.ToString());
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                Response.Flush();
                Response.End();
            }
            else
            {
                // The quotation branch repeats the header colouring, grid lines and odd-row
                // striping for gvEmp.
                gvEmp.HeaderRow.Style.Add("background-color", "#FFFFFF");
                gvEmp.GridLines = GridLines.Both;
                for (int j = 0; j < gvEmp.HeaderRow.Cells.Count; j++)
                {
                    gvEmp.HeaderRow.Cells[j].Style.Add("background-color", "#df5015");
                }
                int i = 1;
                foreach (GridViewRow row in gvEmp.Rows)
                {
                    row.BackColor = System.Drawing.Color.White;

                    if (i <= gvEmp.Rows.Count)
                    {
                        if (i % 2 != 0)
                        {
                            for (int j = 0; j < row.Cells.Count; j++)
                            {
                                row.Cells[j].Style.Add("background-color", "#EFF3FB");
                            }
                        }
                    }
                    i++;
                }
                // After rendering gvEmp, the response is ended the same way as the enquiry branch.
                gvEmp.RenderControl(htmlWrite);
                Response.Write(stringWrite.ToString());
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest(); 
                Response.Flush();
                Response.End();

            }
        }
        catch (Exception ex)
        { ErrorLog.write(ex); }
    }
    /// <summary>
    /// Opens the close popup for enquiries when at least one row in gvShowModelDetails is checked.
    /// Otherwise it asks the user to select one.
    /// </summary>
    protected void close_Click(object sender, EventArgs e)
    {

        try
        {
            // Sets the type markers first: the lead/quotation/enquiry type is emptied and
            // en_qu_lead becomes "Enquiry".
            hf_lead_quo_enq_type.Value = "";
            selectrec.Visible = false;
            en_qu_lead.Value = "Enquiry";
            int number = 0;
            // For every checked row, the end-status list is rebound and the hidden fields are set
            // from the clicked button's CommandArgument rather than from the row. So several
            // checked rows write the same values and show the same popup more than once.
            foreach (GridViewRow row in gvShowModelDetails.Rows)
            {
                CheckBox chk = (CheckBox)row.Cells[1].FindControl("chk");

                if (chk.Checked)
                {
                    number++;
                    bind_enquiry_end_status();

                    Button bt = (Button)sender;
                    string Rowid = bt.CommandArgument.ToString();

                    HiddenField_close.Value = Rowid;
                    HiddenField_enq_id.Value = "";
                    hf_enq_or_quo.Value = "Enqu";
                    ModalPopupExtender_delete_close.Show();
                }
            }
            // number counts the checked rows. Zero shows the selection prompt, and any other count
            // hides it.
            if (number == 0)
            {
                lbl_chkenq.Visible = true;
                lbl_chkenq.Text = "Select at least one record,then click the button.";
            }
            else
            {
                lbl_chkenq.Visible = false;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void chk_CheckedChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Copies the header checkbox's state to the "chk" box in every enquiry row.
    /// </summary>
    protected void selectAll_CheckedChanged(object sender, EventArgs e)
    {

        foreach (GridViewRow row in gvShowModelDetails.Rows)
        {
            ((CheckBox)row.Cells[0].FindControl("chk")).Checked = ((CheckBox)sender).Checked;
        }

    }
    protected void chk_CheckedChangedlead(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Copies the header checkbox's state to the "chk_lead" box in every lead row.
    /// </summary>
    protected void selectAll_CheckedChangedlead(object sender, EventArgs e)
    {

        foreach (GridViewRow row in gv_leads_list.Rows)
        {
            ((CheckBox)row.Cells[0].FindControl("chk_lead")).Checked = ((CheckBox)sender).Checked;
        }

    }
    /// <summary>
    /// Copies the header checkbox's state to the "chk_Quotation" box in every quotation row.
    /// </summary>
    protected void selectAll_Quotation(object sender, EventArgs e)
    {

        foreach (GridViewRow row in gvEmp.Rows)
        {
            ((CheckBox)row.Cells[0].FindControl("chk_Quotation")).Checked = ((CheckBox)sender).Checked;
        }
    }
    protected void chk_Quotation(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Opens the close popup for leads when any lead row is checked. It marks the type as "Leads",
    /// en_qu_lead as "Lead" and hf_enq_or_quo as "lead".
    /// </summary>
    protected void close_lead_Click(object sender, EventArgs e)
    {
        try
        {
            lbl_lea.Visible = false;
            int number = 0;
            hf_lead_quo_enq_type.Value = "Leads";
            en_qu_lead.Value = "Lead";
            // As with enquiries, each checked row rebinds the end status and writes the button's
            // CommandArgument, so the hidden values do not depend on which rows are checked.
            foreach (GridViewRow row in gv_leads_list.Rows)
            {
                CheckBox chk_lead = (CheckBox)row.Cells[1].FindControl("chk_lead");     //To get checkbox from grid by index and findControl

                if (chk_lead.Checked)
                {
                    number++;

                    bind_enquiry_end_status();

                    Button bt = (Button)sender;
                    string Rowid = bt.CommandArgument.ToString();
                    HiddenField_close.Value = Rowid;
                    HiddenField_enq_id.Value = "";
                    hf_enq_or_quo.Value = "lead";
                    ModalPopupExtender_delete_close.Show();
                }
            }
            // With no checked lead rows, the lead prompt is shown instead of the popup.
            if (number == 0)
            {
                lbl_chklead.Visible = true;
                lbl_chklead.Text = "Select at least one record,then click the button.";
            }
            else
            {
                lbl_chklead.Visible = false;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Opens the close popup for quotations, leaving the type marker empty and setting en_qu_lead
    /// and hf_enq_or_quo to "Quotation".
    /// </summary>
    protected void close_quotation_Click(object sender, EventArgs e)
    {

        try
        {

            hf_lead_quo_enq_type.Value = "";
            lbl_quot.Visible = false;
            en_qu_lead.Value = "Quotation";
            int number = 0;
            // Each checked quotation row repeats the end-status bind and the popup setup with the
            // button's row id, and number records how many rows were checked.
            foreach (GridViewRow row in gvEmp.Rows)
            {
                CheckBox chk = (CheckBox)row.Cells[1].FindControl("chk_Quotation");

                if (chk.Checked)
                {
                    number++;
                    bind_enquiry_end_status();

                    Button bt = (Button)sender;
                    string Rowid = bt.CommandArgument.ToString();
                    HiddenField_close.Value = Rowid;
                    HiddenField_enq_id.Value = "";
                    hf_enq_or_quo.Value = "Quotation";
                    ModalPopupExtender_delete_close.Show();
                }
            }
            // With no checked quotation rows, the quotation prompt is shown instead of the popup.
            if (number == 0)
            {
                lbl_chkquo.Visible = true;
                lbl_chkquo.Text = "Select at least one record,then click the button.";
            }
            else
            {
                lbl_chkquo.Visible = false;
            }

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Prepares to add an external enquiry or quotation customer to the customer master. It
    /// collects every EnquiryMaster row id with the same customer name and district, then calls
    /// bindcust.
    /// </summary>
    protected void lnk_add_customer_master_Click(object sender, EventArgs e)
    {
        try
        {
            string cust_name = "";
            string district = "";
            string send_to = "";

            LinkButton lnk_add_customer_master = new LinkButton();
            lnk_add_customer_master = (LinkButton)sender;
            // The link sits inside a grid row, so its NamingContainer is that GridViewRow and the
            // row's labels can be found through it.
            GridViewRow grdv_row = (GridViewRow)lnk_add_customer_master.NamingContainer;

            if (grdv_row != null)
            {
                // This local EID hides the class field EID inside this method, and the value read
                // is the link's CommandArgument.
                string EID = lnk_add_customer_master.CommandArgument;
                string EnqType = lnk_add_customer_master.CommandName;
                // CommandName picks which labels are read. "Quotation" and "Enquiry" use different
                // name and send-to labels, and any other value leaves all three strings empty.
                if (EnqType == "Quotation")
                {
                    cust_name = ((Label)grdv_row.FindControl("lbl_cust_name_quot")).Text;
                    district = ((Label)grdv_row.FindControl("lbldistrict")).Text;
                    send_to = ((Label)grdv_row.FindControl("lblQuoteSendToPName6")).Text; ;
                }
                if (EnqType == "Enquiry")
                {
                    cust_name = ((Label)grdv_row.FindControl("lblCrName")).Text;
                    district = ((Label)grdv_row.FindControl("lbldistrict")).Text;
                    send_to = ((Label)grdv_row.FindControl("lblQuoteSendToPName")).Text;
                }
                hf_customer_add_extrnal.Value = "Add_New_customer";

                dt = new DataTable();
                StringBuilder strb_customers_enq_quo_ids = new StringBuilder();
                // Quotes are doubled in the name and district before the lookup. Each matching
                // Rowid is followed by a comma, so ids 4 and 9 give "4,9," and no match gives an
                // empty string.
                dt = dbconnect.getData("select Rowid from EnquiryMaster where CName='" + cust_name.Replace("'", "''") + "' and district='" + district.Replace("'", "''") + "' ");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        strb_customers_enq_quo_ids.Append(dr["Rowid"].ToString() + ",");
                    }
                }
                hf_external_cust_enq_quot_id.Value = strb_customers_enq_quo_ids.ToString();

                // flagCust is set before bindcust runs, so bindcust sees the add-new-customer
                // state together with the hidden fields set above.
                flagCust = 1;
                bindcust();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Removes the checked product rows from the multi-product grid by rebuilding its table from
    /// the current inputs. Nothing happens unless at least one delete box is checked.
    /// </summary>
    protected void btn_delete_item_Click(object sender, EventArgs e)
    {
        try
        {
            int number = 0;
            int row_count = 0;
            // Stops at the first checked delete box. number is 1 only if some row is checked, and
            // row_count tracks the zero-based index.
            for (int i = 1; i <= gv_add_multiple_product.Rows.Count; i++)
            {
                CheckBox chkBoxRows = (CheckBox)gv_add_multiple_product.Rows[row_count].FindControl("chk_delete");
                if (chkBoxRows.Checked)
                {
                    number = 1;
                    break;
                }
                row_count++;
            }
            if (number == 1)
            {
                // The rebuild runs only when ViewState already holds a current table; otherwise
                // only SetPreviousData runs.
                if (ViewState["CurrentTable"] != null)
                {
                    DataTable dt_gv_add_multiple_product = new DataTable();
                    DataRow dr_gv_add_multiple_product = null;

                    // The rebuilt table uses the same column names the grid binds to: pid, Column1
                    // to Column7, and a product_delete flag.
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("pid", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column1", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column2", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column3", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column4", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column5", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column6", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("Column7", typeof(string)));
                    dt_gv_add_multiple_product.Columns.Add(new DataColumn("product_delete", typeof(string)));

                    // The first row added is blank (Column7 stays unset), so the rebuilt grid
                    // always starts with an empty row ahead of the products.
                    dr_gv_add_multiple_product = dt_gv_add_multiple_product.NewRow();
                    dr_gv_add_multiple_product["Column1"] = string.Empty;
                    dr_gv_add_multiple_product["Column2"] = string.Empty;
                    dr_gv_add_multiple_product["Column3"] = string.Empty;
                    dr_gv_add_multiple_product["Column4"] = string.Empty;
                    dr_gv_add_multiple_product["Column5"] = string.Empty;
                    dr_gv_add_multiple_product["Column6"] = string.Empty;
                    dr_gv_add_multiple_product["pid"] = string.Empty;
                    dr_gv_add_multiple_product["product_delete"] = string.Empty;

                    dt_gv_add_multiple_product.Rows.Add(dr_gv_add_multiple_product);
                    if (dt_gv_add_multiple_product.Rows.Count > 0)
                    {
                        int rowIndex = 0;
                        for (int i = 1; i <= gv_add_multiple_product.Rows.Count; i++)
                        {
                            DropDownList ddl_product_model_name = (DropDownList)gv_add_multiple_product.Rows[i - 1].Cells[0].FindControl("ddl_product_model_name");
                            DropDownList ddl_product_name_gv_mul = (DropDownList)gv_add_multiple_product.Rows[i - 1].Cells[0].FindControl("ddl_product_name_gv_mul");
                            Label lbl_pid_gv = (Label)gv_add_multiple_product.Rows[i - 1].Cells[0].FindControl("lbl_pid_gv");
                            TextBox txt_quantity_gv = (TextBox)gv_add_multiple_product.Rows[i - 1].Cells[2].FindControl("txt_quantity_gv");
                            TextBox txt_Price_gv = (TextBox)gv_add_multiple_product.Rows[i - 1].Cells[3].FindControl("txt_Price_gv");
                            Label txt_total_gv = (Label)gv_add_multiple_product.Rows[i - 1].Cells[5].FindControl("txt_total_gv");
                            TextBox txt_product_desc_gridview = (TextBox)gv_add_multiple_product.Rows[i - 1].Cells[1].FindControl("txt_product_desc_gridview");
                            TextBox txt_mul_pro_discount = (TextBox)gv_add_multiple_product.Rows[i - 1].Cells[4].FindControl("txt_mul_pro_discount");
                            CheckBox chkBoxRows_delete = (CheckBox)gv_add_multiple_product.Rows[i - 1].FindControl("chk_delete");

                            // A blank discount is written back to the text box as "0". That keeps
                            // the later discount branch and Convert.ToDecimal from seeing an empty
                            // string.
                            if (txt_mul_pro_discount.Text == "")
                            {
                                txt_mul_pro_discount.Text = "0";
                            }

                            // A grid row is carried over if any of these is set: a product other
                            // than "-Select-", a model text, or a product id. Rows with none of
                            // them are dropped.
                            if (ddl_product_name_gv_mul.SelectedItem.Text != "-Select-" || ddl_product_model_name.Text != "" || lbl_pid_gv.Text != "")
                            {
                                dr_gv_add_multiple_product = dt_gv_add_multiple_product.NewRow();
                                dr_gv_add_multiple_product["Column4"] = ddl_product_model_name.Text;
                                dr_gv_add_multiple_product["Column5"] = ddl_product_name_gv_mul.SelectedItem.Text;
                                dr_gv_add_multiple_product["pid"] = lbl_pid_gv.Text.ToString();
                                dr_gv_add_multiple_product["Column6"] = txt_product_desc_gridview.Text;

                                // Blank quantity and price are also set to "0" on screen before
                                // use, so an empty row value becomes a zero total rather than a
                                // conversion error.
                                if (txt_quantity_gv.Text == "")
                                {
                                    txt_quantity_gv.Text = "0";
                                }
                                dr_gv_add_multiple_product["Column1"] = txt_quantity_gv.Text;
                                if (txt_Price_gv.Text == "")
                                {
                                    txt_Price_gv.Text = "0";
                                }
                                dr_gv_add_multiple_product["Column2"] = txt_Price_gv.Text;

                                // The total is quantity times price, less the discount percentage.
                                // For example, 3 × 50 = 150 with a 10 discount gives 150 − 15 =
                                // 135. "#.##" keeps up to two decimals and turns 0 into an empty
                                // string.
                                decimal total = (Convert.ToDecimal(txt_quantity_gv.Text) * Convert.ToDecimal(txt_Price_gv.Text));
                                string discount = "";
                                if (txt_mul_pro_discount.Text == "")
                                {
                                    discount = "0";
                                }
                                else
                                {
                                    discount = txt_mul_pro_discount.Text;
                                }
                                decimal discount_int = Convert.ToDecimal(discount);
                                decimal discount_per = ((total * discount_int) / 100);
                                total = total - discount_per;
                                string total2 = total.ToString("#.##");
                                dr_gv_add_multiple_product["Column3"] = total2;
                                dr_gv_add_multiple_product["Column7"] = txt_mul_pro_discount.Text;
                                // The delete checkbox is copied into product_delete as "1" or "0",
                                // so deletion can happen after all rows have been read.
                                if (chkBoxRows_delete.Checked)
                                {
                                    dr_gv_add_multiple_product["product_delete"] = "1";
                                }
                                else
                                {
                                    dr_gv_add_multiple_product["product_delete"] = "0";
                                }

                                // rowIndex counts the product rows added here, not counting the
                                // leading blank row.
                                rowIndex++;

                                dt_gv_add_multiple_product.Rows.Add(dr_gv_add_multiple_product);

                            }
                        }
                        // Flagged rows are deleted, and AcceptChanges removes each one at once,
                        // shifting later rows up. So i-- re-examines the same index, and rowIndex
                        // drops by one per deletion.
                        for (int i = 0; i < dt_gv_add_multiple_product.Rows.Count; i++) //for delete the row
                        {
                            string value = dt_gv_add_multiple_product.Rows[i]["product_delete"].ToString();
                            if (value == "1")
                            {
                                rowIndex--;
                                dt_gv_add_multiple_product.Rows[i].Delete();
                                dt_gv_add_multiple_product.AcceptChanges();
                                i--;
                            }
                        }
                        // The trimmed table becomes the new ViewState source before binding, so
                        // later postbacks rebuild from it.
                        ViewState["CurrentTable"] = dt_gv_add_multiple_product;
                        gv_add_multiple_product.DataSource = dt_gv_add_multiple_product;
                        gv_add_multiple_product.DataBind();

                        // Because of the leading blank row, rowIndex is the index of the last
                        // bound row. For example, with 3 products and 1 deleted, rowIndex is 2,
                        // which is the last row after the blank row at index 0.
                        GridViewRow row = gv_add_multiple_product.Rows[rowIndex];
                        DropDownList ddl_product_name_gv_mul_last = (DropDownList)row.FindControl("ddl_product_name_gv_mul");
                        // Only that last row's product dropdown is refilled. Type "A" gets the
                        // full product list, and other types get this employee's assigned products
                        // plus a "-Select-" placeholder at the top.
                        if (Type == "A")
                        {
                            bind_product_name_dropdown(ddl_product_name_gv_mul_last);
                        }
                        else
                        {
                            ecl.bind_employee_assing_product_name_list(ddl_product_name_gv_mul_last, user_id.ToString(), EID);
                            ddl_product_name_gv_mul_last.Items.Insert(0, "-Select-");
                        }
                    }
                }
                // SetPreviousData runs after the grid is rebound, and also when ViewState had no
                // table.
                SetPreviousData();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    protected void lnknewproduct_Click(object sender, EventArgs e)
    {

        // Clears the insert message before showing the mp1 popup, so an earlier result is not
        // displayed in the new dialog.
        lblInsert.Text = "";
        mp1.Show();
    }
}
