/*
 * These tests drive the page's web methods by POSTing JSON to the same URLs the page's script
 * uses, then reading the "d" member of the answer. Each test signs in or opens a report through
 * the Site and Records helpers, takes a row id from the rendered HTML, and calls a method through
 * Call. It then checks the answer text, or checks the database through Db.Scalar. Some cases rely
 * on seeded rows (lead 1, enquiry 2, quotation 3), and others first create their own records with
 * names made by Records.Unique.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

/// <summary>The page's [WebMethod]s, called as the page's own script calls them from the row links of its lists.</summary>
public class PageMethodTests
{
    /// <summary>
    /// Path relative to the site; Call appends "/" and the method name to it.
    /// </summary>
    const string Page = "Admin/EnquiryMaster.aspx";

    /// <summary>Posts what the page's script posts (JSON of the parameters, to EnquiryMaster.aspx/method); the answer's "d".</summary>
    internal static async Task<string> Call(Site site, string method, object args)
    {
        // A string argument is sent as it stands, so a test can give the exact JSON. Any other
        // object is serialized with its property names as parameter names, so new { Rowid = id }
        // becomes {"Rowid":"…"}.
        var json = args as string ?? JsonSerializer.Serialize(args);
        var r = await site.Send(new HttpRequestMessage(HttpMethod.Post, Page + "/" + method) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        string body = await r.Content.ReadAsStringAsync();
        // The body is the failure message, so any server error text appears in the test output.
        Assert.True(r.IsSuccessStatusCode, body);
        var d = JsonDocument.Parse(body).RootElement.GetProperty("d");
        // A string "d" is unwrapped, such as XML text like "<Remarks>…". Any other kind comes back
        // as raw JSON, which is why some cases expect fragments like "\"ModelName\":\"CP-100\"".
        return d.ValueKind == JsonValueKind.String ? d.GetString()! : d.GetRawText();
    }

    [Fact]
    public async Task The_page_script_calls_every_page_method()
    {
        using var site = await Site.SignIn(Page + "?type=Leads");
        // The ScriptManager's PageMethods proxy names every [WebMethod] of the page.
        var methods = Regex.Matches(site.Html, @"PageMethods\.(\w+)= function").Select(m => m.Groups[1].Value).ToList();
        // Proves the regex found the proxy; otherwise an empty list would make the loop below pass
        // with nothing checked.
        Assert.Contains("Add_Follow_up_updates", methods);
        // The doubled brace yields a literal "{", so each method must appear as a call like
        // pm('Show_Remark', { in the page.
        foreach (var method in methods) Assert.Contains($"pm('{method}', {{", site.Html);
    }

    [Theory]
    // method, its arguments as the script sends them, what the answer holds (the starting data's lead 1, enquiry 2, quotation 3)
    [InlineData("bind_Lead_follow_up_list_val", "{\"enq_quot_lead\":\"1\"}", "<LeadFollowup>", "Called; a visit is planned")]
    [InlineData("bind_Enquiry_follow_up", "{\"enq_quot_lead\":\"2\"}", "<EnquiryFollowup>", "Sent the catalogue")]
    [InlineData("bind_Quotation_follow_up", "{\"enq_quot_lead\":\"3\"}", "<QuotationFollowup>", "Discussed the price")]
    [InlineData("bind_enq_quot_product_details", "{\"enq_quot_id\":\"2\",\"userid\":\"1\"}", "<products>", "<product_desc_mul>Flanged, cast iron<")]
    [InlineData("bind_enq_quot_product_detailsBudgetary_Offer", "{\"enq_quot_id\":\"3\"}", "<productsBudgetary>", "<product_desc_mul>With motor<")]
    [InlineData("bind_Product_model_name_list", "{\"PID\":\"1\"}", "\"ModelName\":\"CP-100\"", "\"ModelName\":\"CP-200\"")]
    [InlineData("bind_customer_person_list", "{\"_CID_val\":\"1\",\"userid\":\"1\"}", "\"Person_Name\":\"Anil Mehta\"", "\"_CrCity\":\"Pune\"")]
    [InlineData("bind_person_list", "{\"_CID_val\":\"1\",\"userid\":\"1\"}", "\"personname\":\"Anil Mehta\"", "\"mobile_No\":\"9800000001\"")]
    [InlineData("find_person_mobile_no", "{\"CID\":\"2\",\"user_id\":\"1\"}", "<PersonMobile>", "<CrPMob>9800000002<")]
    [InlineData("Getmployeelist", "{\"userid\":\"1\"}", "<employeeList>", "<EName>Ravi Kumar</EName>")]
    public async Task A_page_method_answers_with_the_rows_of_the_record(string method, string args, string table, string text)
    {
        // Signing in first gives the calls a session; without it the methods are not reached as
        // the page's script reaches them.
        using var site = await Site.SignIn(Page + "?type=Leads");
        string d = await Call(site, method, args);
        // The table text marks the answer's shape (an XML element or a JSON key), and the second
        // text is a value from the seeded record.
        Assert.Contains(table, d);
        Assert.Contains(text, d);
    }

    [Fact]
    public async Task The_remark_link_of_a_lead_shows_its_remark()
    {
        string customer = Records.Unique("Remark of"), remark = Records.Unique("Call after the budget meeting");
        await Records.Lead(customer, remark);
        using var site = await Records.Report("l");
        string id = Records.RowId(site.Html, customer);
        // The row's remark link must carry the same id that the report row exposes.
        Assert.Contains($"remark('{id}')", Records.Row(site.Html, customer));
        Assert.Contains($"<Remarks>{remark}</Remarks>", await Call(site, "Show_Remark", new { Rowid = id, user_id = "1" }));
    }

    [Theory]
    // record, the history it lists, the tour plan's place (a lead's district, a customer's city)
    [InlineData("l", "bind_Lead_follow_up_list_val", "Pune", "Lead")]
    [InlineData("q", "bind_Quotation_follow_up", "Bengaluru", "Quotation")]
    public async Task Saving_a_follow_up_with_a_next_date_stores_it_with_a_tour_plan_visit(string tp, string history, string place, string status)
    {
        string name = Records.Unique("Follow-up of"), points = Records.Unique("Asked for a revised offer");
        // Leads are made through Records.Lead, and the other kinds through Records.Entry with the
        // report letter.
        if (tp == "l") await Records.Lead(name); else await Records.Entry(tp, name);
        using var site = await Records.Report(tp);
        string id = Records.RowId(site.Html, name);

        Assert.Equal("0", await Call(site, "Add_Follow_up_updates", new
        {
            Disccusspoints = points, Person_name = "Anil Mehta", enq_quot_id = id, EID = "1", FollowupDate = "2030-01-15", userid = "1"
        }));
        // Exactly one follow-up row with these unique points must exist for the record.
        Assert.Equal(1, Convert.ToInt32(Db.Scalar($"select count(*) from tb_enquiry_quotation_lead_follwup where Enq_quo_lead_id = {id} and disccuss_points = '{points}'")));
        // Concatenation yields place, date and status; for the lead case, "Pune 01/15/2030 Lead",
        // with the posted 2030-01-15 read back in month/day/year form.
        Assert.Equal($"{place} 01/15/2030 {status}", Db.Scalar($"select TP_Place + ' ' + editdate + ' ' + reference from TourPlanMaster where enq_quot_id = {id} and TP_Date = '2030-01-15'"));
        Assert.Contains($"<disccuss_points>{points}</disccuss_points>", await Call(site, history, new { enq_quot_lead = id }));
    }

    [Fact]
    public async Task A_quotation_made_from_an_enquiry_shows_the_enquiry_follow_ups()
    {
        string person = Records.Unique("Converted for"), points = Records.Unique("Sent the drawings");
        await Records.Entry("e", person);
        using var site = await Records.Report("e");
        string enquiry = Records.RowId(site.Html, person);
        // An empty FollowupDate saves the follow-up without a next visit date.
        await Call(site, "Add_Follow_up_updates", new { Disccusspoints = points, Person_name = person, enq_quot_id = enquiry, EID = "1", FollowupDate = "", userid = "1" });
        // Posts back with the row's convert link as the event target, matched by its generated
        // name with the ctl number of the row.
        await site.Post(eventTarget: Regex.Match(Records.Row(site.Html, person), @"gvShowModelDetails\$ctl\d+\$lnk_convert_enquiry_to_quotation").Value);
        await site.Post("btnSubmit");

        using var quotations = await Records.Report("q");
        string quotation = Records.RowId(quotations.Html, person);
        // The quotation is a new record, so its id must differ from the enquiry's.
        Assert.NotEqual(enquiry, quotation);
        // The quotation keeps the enquiry it came from (convert_ref_id); both methods follow that link.
        foreach (var (method, table) in new[] { ("bind_Enquiry_convert_follow_up", "EnquiryFollowup"), ("bind_Lead_follow_up", "LeadFollowup") })
        {
            string d = await Call(site, method, new { enq_quot_lead = quotation, userid = "1" });
            Assert.Contains($"<{table}>", d);
            Assert.Contains($"<disccuss_points>{points}</disccuss_points>", d);
        }
    }

    [Fact]
    public async Task Assigning_employees_to_a_quotation_stores_exactly_those_employees()
    {
        string person = Records.Unique("Assigned for");
        await Records.Entry("q", person);
        using var site = await Records.Report("q");
        string id = Records.RowId(site.Html, person);
        Assert.Contains($"employees('{id}')", Records.Row(site.Html, person));

        // With two codes stored, MIN and MAX return both of them, and a count of 2 shows no other
        // rows remain for the id.
        Assert.Equal("0", await Call(site, "update_quotation_assign_employee_list", new { enq_quot_id = id, _EmpCode = "E002,E003", userid = "1" }));
        Assert.Equal("E002,E003", Db.Scalar($"select MIN(ECode) + ',' + MAX(ECode) from Add_Multiple_ECode where Rowid = {id} and Status = 'Quotation'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar($"select count(*) from Add_Multiple_ECode where Rowid = {id}")));

        Records.EmployeeE0010();   // E001 is then added beside E0010, whose code holds it
        await Call(site, "update_quotation_assign_employee_list", new { enq_quot_id = id, _EmpCode = "E0010", userid = "1" });
        // After only E0010 is stored, assigning E001,E0010 must yield MIN E001 and MAX E0010,
        // which requires a separate E001 row.
        await Call(site, "update_quotation_assign_employee_list", new { enq_quot_id = id, _EmpCode = "E001,E0010", userid = "1" });
        Assert.Equal("E001,E0010", Db.Scalar($"select MIN(ECode) + ',' + MAX(ECode) from Add_Multiple_ECode where Rowid = {id}"));
    }
}
