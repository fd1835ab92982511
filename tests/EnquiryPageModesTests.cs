/*
 * Signs in straight onto the enquiry page with each query string and checks which controls the
 * page renders. A control the server hides leaves no id in the markup, so presence and absence of
 * ids stand for shown and hidden. Each theory row pairs a query with the expected heading, the
 * panels present and absent, one posted form value and one text. The other tests post a radio or a
 * button and check the address the page sends the browser to, and the panels found there.
 */
namespace Project_Monitor.Tests;

/// <summary>The enquiry page opens in each mode that its Page_Load reads, and its top buttons lead to those modes.</summary>
public class EnquiryPageModesTests
{
    const string Page = "Admin/EnquiryMaster.aspx";

    /// <summary>
    /// True only when an element with exactly this id is in the HTML.
    /// </summary>
    static bool Shown(Site site, string id) => site.Html.Contains($"id=\"{id}\"");

    [Theory]
    // query, heading, panels shown, panels hidden, a form value ("name=value"), a text on the page
    [InlineData("", "", "pln_show_Enq_Quo_reoprt div_lead_previ_next", "Btns pnlManual pnlLeads pnlImport", "", "")]
    [InlineData("?type=Leads", "Lead / Enquiry / Quotation", "Btns pnlManual pnlLeads lead_person_name lead_subject",
        "pnlImport pln_show_Enq_Quo_reoprt pnl_update_leads_qty_val div_lead_previ_next", "", "Ravi Kumar")]
    [InlineData("?type=Leads&e=e", "Enquiry Master", "Btns pnlManual lbl_enquiry_heading gv_add_multiple_product",
        "pnlLeads enqref lbl_quotation_heading pln_show_Enq_Quo_reoprt", "entry=rblEnq", "Western Builders")]
    [InlineData("?type=Leads&e=q", "Quotation Master", "Btns pnlManual lbl_quotation_heading enqref ddlref gv_add_multiple_product",
        "pnlLeads lbl_enquiry_heading pln_show_Enq_Quo_reoprt", "hf_flag_quotation=1", "Centrifugal Pump")]
    [InlineData("?type=Excel&val=1", "Lead / Enquiry / Quotation Excel Uploading", "Btns pnlImport hl_leads lbl_compulsory",
        "pnlManual pnlLeads pln_show_Enq_Quo_reoprt div_lead_previ_next hl_Enquiry", "excel=rb_leads", "Subject")]
    [InlineData("?type=Excel&val=2", "Lead / Enquiry / Quotation Excel Uploading", "Btns pnlImport hl_Enquiry lbl_compulsory_enq_quo",
        "pnlManual pnlLeads pln_show_Enq_Quo_reoprt hl_leads", "excel=rb_enquiry", "Enquiry Date")]
    [InlineData("?type=Excel&val=3", "Lead / Enquiry / Quotation Excel Uploading", "Btns pnlImport hl_Quotation lbl_compulsory_enq_quo",
        "pnlManual pnlLeads pln_show_Enq_Quo_reoprt hl_leads", "excel=rb_Quotation", "Quotation Date")]
    [InlineData("?type=Report&tp=l", "Leads / Enquiries / Quotations Report", "pln_show_Enq_Quo_reoprt div_lead_previ_next div_enquiry_pre_next div_quotation_previ_next",
        "Btns pnlManual pnlImport", "hf_Enq_quo_Type=Lead", "")]
    [InlineData("?type=Report&tp=e", "Leads / Enquiries / Quotations Report", "pln_show_Enq_Quo_reoprt div_enquiry_pre_next",
        "Btns pnlManual pnlImport", "hf_Enq_quo_Type=enq", "")]
    [InlineData("?type=Report&tp=q", "Leads / Enquiries / Quotations Report", "pln_show_Enq_Quo_reoprt div_quotation_previ_next",
        "Btns pnlManual pnlImport", "hf_Enq_quo_Type=Quot", "")]
    [InlineData("?type=showlead", "", "pnl_show_leads_grid gv_leads_list close_lead",
        "pnlLeads pnl_search_cust ddl_district_lead_search div_lead_previ_next", "report=rb_leads_report", "Pumps for the new plant")]
    [InlineData("?type=showEnquiry", "", "pnlshowmodel gvShowModelDetails",
        "pnlLeads pnl_search_cust ddl_district_lead_search div_lead_previ_next", "report=rb_Enquiry_reoprt", "Deccan Engineering")]
    [InlineData("?type=ShowQuotation", "", "pnlgvemp gvEmp", "pnlLeads pnl_search_cust ddl_district_lead_search div_lead_previ_next", "", "QTN-1")]
    public async Task The_page_opens_in_each_mode_with_its_panels(string query, string heading, string shown, string hidden, string formValue, string text)
    {
        // Page + query, e.g. Admin/EnquiryMaster.aspx?type=Excel&val=2; the empty query opens the
        // page with no mode.
        using var site = await Site.SignIn(Page + query);
        // Ending on the requested address shows that the page served this mode and did not send
        // the browser elsewhere.
        Assert.EndsWith(Page + query, site.Url);
        // Rows with an empty heading expect the heading label to show no text.
        Assert.Equal(heading, site.Text("lbl_heading_top_msg"));
        foreach (var id in shown.Split(' ')) Assert.True(Shown(site, id), id + " should be shown");
        foreach (var id in hidden.Split(' ')) Assert.False(Shown(site, id), id + " should be hidden");
        // An empty formValue skips the check. Otherwise it is split at '=': "excel=rb_leads"
        // expects the excel radio group to post rb_leads. GetValueOrDefault gives null for a
        // missing key, so an absent field fails the equality and does not throw.
        if (formValue != "")
        {
            var kv = formValue.Split('=');
            Assert.Equal(kv[1], site.Form.GetValueOrDefault(kv[0]));
        }
        // An empty text is contained in any string, so rows with "" always pass this line.
        Assert.Contains(text, site.Html);
    }

    [Theory]
    [InlineData("rblLead", "1", "rb_leads")]
    [InlineData("rblEnq", "2", "rb_enquiry")]
    [InlineData("rblQuo", "3", "rb_Quotation")]
    public async Task The_Excel_button_opens_the_upload_of_the_chosen_entry_type(string radio, string val, string excelRadio)
    {
        // The Leads mode holds the entry-type radios. Each radio is posted as its own event
        // target, so the page handles the change before btnExcel is pressed.
        using var site = await Site.SignIn(Page + "?type=Leads");
        site.Set("entry", radio);
        await site.Post(eventTarget: radio);
        await site.Post("btnExcel");
        // The val in the address follows the chosen radio: rblLead gives 1, rblEnq 2 and rblQuo 3.
        // The upload mode then preselects the matching excel radio.
        Assert.EndsWith(Page + "?type=Excel&val=" + val, site.Url);
        Assert.Equal(excelRadio, site.Form.GetValueOrDefault("excel"));
        Assert.True(Shown(site, "pnlImport"));
    }

    [Fact]
    public async Task The_manual_entry_button_opens_the_lead_form()
    {
        using var site = await Site.SignIn(Page + "?type=Excel&val=1");
        // From the lead Excel upload mode, this button returns to ?type=Leads, where the lead
        // panel replaces the import panel.
        await site.Post("btnManualEntry");
        Assert.EndsWith(Page + "?type=Leads", site.Url);
        Assert.True(Shown(site, "pnlLeads"));
        Assert.False(Shown(site, "pnlImport"));
    }
}
