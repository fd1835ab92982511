/*
 * Creates today's leads, enquiries and quotations through the EnquiryMaster forms, each under a
 * random name, and then checks that the name shows up where it should. Records fills and posts the
 * forms, opens a report by its radio button and finds a record's table row. ReportTests builds one
 * record per case and checks three things: the current month's report lists it, Previous removes
 * it and Next brings it back; dashboard summaries driven by session keys list it; and the Excel
 * export contains its row. Every check looks for the unique name, so records left over from
 * earlier runs do not matter.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

/// <summary>Makes today's records through the page's own forms, each under a unique name, assigned to E001.</summary>
public static class Records
{
    const string Page = "Admin/EnquiryMaster.aspx";

    /// <summary>
    /// "N" formats the Guid as 32 hex digits without hyphens; the first 8 give names such as
    /// "Person 3f2a9c1b".
    /// </summary>
    public static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    /// <summary>A lead of the customer <paramref name="customer"/> in Pune.</summary>
    public static async Task Lead(string customer, string remark = "")
    {
        using var site = await Site.SignIn(Page + "?type=Leads");
        site.Set("txtCustNm", customer);
        site.Set("txt_Dist", "Pune");
        site.Set("ddl_state_list_lead", "1");
        site.Set("txt_lead_person_name", "Anil Mehta");
        site.Set("txtSub", "Pumps");
        site.Set("txt_remarks", remark);
        site.Set("ddl_employee_lead", "E001");
        await site.Post("btnSubmit1");
        // Fails here if the insert did not report success, so a later test does not misread a
        // missing row.
        Assert.Equal("Record inserted successfully", site.Text("lblInsert1"));
    }

    /// <summary>An enquiry ("e") or quotation ("q") of Deccan Engineering to <paramref name="person"/>: two GV-50 valves.</summary>
    public static async Task Entry(string e, string person)
    {
        // Name prefix shared by the controls of the first product row in the grid.
        const string line = "gv_add_multiple_product$ctl02$";
        using var site = await Site.SignIn(Page + "?type=Leads&e=" + e);
        site.Set("ddlCrName", "2");
        // Each dropdown is posted back before the next one is set, because each post reloads Form
        // from the response, and the next list's choices come from that response.
        await site.Post(eventTarget: "ddlCrName");
        site.Set(line + "ddl_product_name_gv_mul", "3");
        await site.Post(eventTarget: line + "ddl_product_name_gv_mul");
        site.Set(line + "ddl_product_model_name", "3");
        await site.Post(eventTarget: line + "ddl_product_model_name");
        site.Set(line + "txt_quantity_gv", "2");
        // The add button sits under the next row's prefix, ctl03, not under ctl02.
        await site.Post("gv_add_multiple_product$ctl03$ButtonAdd");
        // Set writes straight into Form, so a hidden field can be filled without any script.
        site.Set("hf_person_name", person);
        site.Set("ddl_emplyee_list", "E001");
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
    }

    /// <summary>Opens this month's report of leads ("l"), enquiries ("e") or quotations ("q").</summary>
    public static async Task<Site> Report(string tp)
    {
        // Any tp other than "l" or "e" opens the quotation report.
        string radio = tp switch { "l" => "rb_leads_report", "e" => "rb_Enquiry_reoprt", _ => "rb_Quotation_report" };
        var site = await Site.SignIn(Page + "?type=Report&tp=" + tp);
        // "report" is the radio group's name; its value is the id of the chosen radio.
        site.Set("report", radio);
        await site.Post(eventTarget: radio);
        return site;
    }

    /// <summary>The list row that shows <paramref name="text"/>.</summary>
    public static string Row(string html, string text)
    {
        // Singleline lets . span line breaks, and the lazy .*? stops at the first </tr>, so each
        // match is one row; a null result means no row contains the text.
        var row = Regex.Matches(html, "<tr.*?</tr>", RegexOptions.Singleline).FirstOrDefault(m => m.Value.Contains(text));
        // Asserting before row.Value gives a readable failure instead of a null dereference.
        Assert.True(row != null, text + " should be listed");
        return row.Value;
    }

    /// <summary>The Rowid that the Follow-ups link of the row showing <paramref name="text"/> hands to the page's script.</summary>
    public static string RowId(string html, string text) => Regex.Match(Row(html, text), @"followups\('\w+', '(\d+)'\)").Groups[1].Value;

    /// <summary>
    /// Lazy runs the insert at most once per test process, however many tests call EmployeeE0010.
    /// </summary>
    static readonly Lazy<object?> e0010 = new(() => Db.Scalar("insert into EmployeeMaster (user_id, EName, ECode, ESentTo, Type) values (1, 'Zoya Khan', 'E0010', '', 'E')"));

    /// <summary>Adds, once, the employee Zoya Khan, E0010: a code that holds E001.</summary>
    public static void EmployeeE0010() => _ = e0010.Value;
}

/// <summary>The reports: month by month with Previous and Next, the dashboard summaries, and the Excel export.</summary>
public class ReportTests
{
    const string Page = "Admin/EnquiryMaster.aspx";

    /// <summary>
    /// AddMonths rolls the year over, so -1 in January gives December of the year before;
    /// InvariantCulture keeps the month name in English.
    /// </summary>
    static string Month(int add) => DateTime.Now.AddMonths(add).ToString("MMMM yyyy", CultureInfo.InvariantCulture);

    static async Task<string> NewRecord(string tp)
    {
        // Leads are found by their customer name, enquiries and quotations by the person's name.
        string name = Records.Unique(tp == "l" ? "Lead of" : "Person");
        if (tp == "l") await Records.Lead(name);
        else await Records.Entry(tp, name);
        return name;
    }

    [Theory]
    // report, its Previous and Next buttons, the month label, the count label
    [InlineData("l", "btn_Previous_week", "btnNextWeek", "lbl_month_name_year", "lbl_search_lead_msg")]
    [InlineData("e", "btn_enquiry_previous_month", "btn_Enquiry_next", "lbl_show_enq_quotation_month_name", "lbl_no_search")]
    [InlineData("q", "btn_Quotation_previous", "btn_quotation_next", "lbl_show_enq_quotation_month_name", "lbl_no_search")]
    public async Task A_report_lists_a_month_and_pages_with_previous_and_next(string tp, string previous, string next, string month, string count)
    {
        string name = await NewRecord(tp);
        using var site = await Records.Report(tp);
        Assert.Equal(Month(0), site.Text(month));
        // Lowercasing ignores the label's casing; the pattern requires a count of at least 1 with
        // no leading zero.
        Assert.Matches("^[1-9][0-9]* records found\\.$", site.Text(count).ToLowerInvariant());
        Records.Row(site.Html, name);

        await site.Post(previous);
        Assert.Equal(Month(-1), site.Text(month));
        // The record was made today, so it must be missing from last month's report.
        Assert.DoesNotContain(name, site.Html);

        await site.Post(next);
        Assert.Equal(Month(0), site.Text(month));
        Records.Row(site.Html, name);
    }

    [Theory]
    // report, dashboard key, period (w), heading, count label
    [InlineData("l", "hlead", "1", "lbl_headning_lead", "Leads Generated (last 1 week)-", "lbl_search_lead_msg")]
    [InlineData("l", "hleadpen", "2", "lbl_headning_lead", "Pending for follow up (last 1-2 weeks)-", "lbl_search_lead_msg")]
    [InlineData("e", "henq", "3", "lbl_headning_enq_quo", "Enquiries Generated (last 2-4 weeks)-", "lbl_norecordes_found")]
    [InlineData("e", "henqpen", "4", "lbl_headning_enq_quo", "Pending for follow up (last 1-2 months)-", "lbl_norecordes_found")]
    [InlineData("q", "hquot", "5", "lbl_headning_enq_quo", "Quotations Sent (last 2-3 months)-", "lbl_no_search")]
    [InlineData("q", "hquotpen", "6", "lbl_headning_enq_quo", "Pending for follow up (beyond 3 months)-", "lbl_no_search")]
    public async Task A_dashboard_summary_lists_the_records_of_the_session_period_and_search(string tp, string key, string w, string headingLabel, string heading, string count)
    {
        string name = await NewRecord(tp);
        // From and to are both today, so the summary covers just the day the record was made.
        string today = DateTime.Now.ToString("dd/MM/yyyy");
        // The summary reads its dates, search type and search value from session keys, which are
        // passed in through sign-in.
        using var site = await Site.SignIn($"{Page}?type=Report&tp={tp}&{key}=1&w={w}", keys: new()
        {
            ["summary_from_date"] = today, ["summary_to_date"] = today, ["search_Type"] = "Employee", ["search_value"] = "1"
        });
        Assert.Equal(heading, site.Text(headingLabel));
        Assert.Matches("^[1-9][0-9]* records found\\.$", site.Text(count).ToLowerInvariant());
        Records.Row(site.Html, name);
    }

    [Theory]
    // report, export button, file name
    [InlineData("l", "btn_export", "Leadlist.xls")]
    [InlineData("e", "btn_exp1", "enquiry&qoutation.xls")]
    [InlineData("q", "btn_exp1", "enquiry&qoutation.xls")]
    public async Task The_export_downloads_the_listed_rows_as_an_Excel_file(string tp, string button, string file)
    {
        string name = await NewRecord(tp);
        using var site = await Records.Report(tp);
        // Adding the button name to a copy of the form makes this a click on that export button.
        var fields = new Dictionary<string, string>(site.Form) { [button] = "x" };
        // Send is used because the response headers are needed, and it leaves site's Url, Html and
        // Form unchanged.
        var r = await site.Send(new HttpRequestMessage(HttpMethod.Post, site.Url) { Content = new FormUrlEncodedContent(fields) });
        string body = await r.Content.ReadAsStringAsync();
        // GetValues may return more than one value; joining them compares the header as one
        // string.
        Assert.Equal("attachment; filename=" + file, string.Join("", r.Content.Headers.GetValues("Content-Disposition")));
        Assert.Equal("application/ms-excel", r.Content.Headers.ContentType?.MediaType);
        // The body must begin with a div and hold no form, so the download is only the rendered
        // list, not the whole page.
        Assert.StartsWith("<div>", body.Trim());
        Assert.DoesNotContain("<form", body);
        Records.Row(body, name);
    }
}
