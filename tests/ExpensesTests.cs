/*
 * Tests the expenses page, where choosing an employee from a dropdown by autopostback lists that
 * employee's daily expenses for one month, and previous and next buttons move that month.
 * ChooseEmployee sets the dropdown and posts with it as event target, so every grid read follows
 * that postback. The month label is read to steer to a seeded month before its rows are checked.
 * The last test calls the page's attachments web method with the JSON the page's own script sends.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

public class ExpensesTests
{
    const string Page = "ShowExpenses.aspx";

    /// <summary>
    /// Every employee change goes through here, so the grid and labels read afterwards belong to
    /// that employee.
    /// </summary>
    static async Task ChooseEmployee(Site site, string eid)
    {
        site.Set("ddlEName", eid);
        await site.Post(eventTarget: "ddlEName");
    }

    [Fact]
    public async Task Choosing_an_employee_shows_the_daily_expenses_or_says_there_are_none()
    {
        // Adds a last-day-of-month row for employee 3 with no travel or material cost; it is
        // inserted on each run, so the grid check below uses Contains rather than a count.
        Db.Scalar("insert into Work_progress (user_id, Empid, add_date, daily_expenses_cost, daily_expenses_description, TotalExpenses) values (1, 3, '2019-07-31', 80, 'Tea', 80)");
        using var site = await Site.SignIn(Page);
        using var other = await Site.SignIn(Page, userId: 2);   // another company's user opens the page meanwhile
        Assert.Matches("(?s)-Select-.*Ravi Kumar.*Sita Rao", site.Text("ddlEName"));
        await ChooseEmployee(site, "2");   // the current month has none of the July 2019 rows
        Assert.Equal("No search found for this Employee", site.Text("lblView"));
        // Steps back one month per postback until the label names the seeded month; the 1200-step
        // cap ends the loop if it never does.
        for (var i = 0; i < 1200 && site.Text("lblCurrentmonth") != "July 2019"; i++) await site.Post("btnPreEmp");

        await ChooseEmployee(site, "1");
        // Whitespace runs are collapsed so that the grid's cells can be matched as one spaced
        // string.
        Assert.Contains("12-07-2019 Admin User 0", Regex.Replace(site.Text("GridView1"), "\\s+", " "));

        await ChooseEmployee(site, "2");
        var grid = Regex.Replace(site.Text("GridView1"), "\\s+", " ");
        Assert.Contains("02-07-2019 Ravi Kumar 150 Lunch 300 0 Bus to site", grid);
        // The total is the day's costs added: 200 + 250 + 1000 = 1450.00.
        Assert.Contains("05-07-2019 Ravi Kumar 200 Lunch 250 1000 Taxi Paper rolls 1450.00", grid);
        // The no-results label is cleared once the chosen employee has rows.
        Assert.Equal("", site.Text("lblView"));

        await ChooseEmployee(site, "3");   // the last day of the month, with no travel or material cost
        Assert.Contains("31-07-2019 Sita Rao 80 Tea", Regex.Replace(site.Text("GridView1"), "\\s+", " "));
    }

    [Fact]
    public async Task Previous_and_next_move_the_month_and_next_stops_at_the_current_month()
    {
        // InvariantCulture keeps English month names whatever culture the machine uses.
        string Month(int back) => DateTime.Now.AddMonths(-back).ToString("MMMM yyyy", CultureInfo.InvariantCulture);
        using var site = await Site.SignIn(Page);
        Assert.Equal(Month(0), site.Text("lblCurrentmonth"));
        await site.Post("btnPreEmp");
        await site.Post("btnPreEmp");
        Assert.Equal(Month(2), site.Text("lblCurrentmonth"));
        await site.Post("btnNxtEmp");
        Assert.Equal(Month(1), site.Text("lblCurrentmonth"));
        await site.Post("btnNxtEmp");
        await site.Post("btnNxtEmp");
        Assert.Equal(Month(0), site.Text("lblCurrentmonth"));
        // Next from the current month leaves the label there and shows the end-of-records message.
        Assert.Equal("You have reached at end of the record.", site.Text("lbl_reoprt_end_records"));
    }

    [Fact]
    public async Task The_attachments_script_gets_the_employees_documents_from_the_page_method()
    {
        using var site = await Site.SignIn(Page);
        await ChooseEmployee(site, "2");
        Assert.Contains("xhr.open('POST', 'ShowExpenses.aspx/show_attachments'", site.Html);
        // what the page's script sends and reads
        var body = JsonSerializer.Serialize(new { user_id = site.Form["hf_user_id"], UploadedEID = site.Form["ddlEName"] });
        var r = await site.Send(new HttpRequestMessage(HttpMethod.Post, "ShowExpenses.aspx/show_attachments")
            { Content = new StringContent(body, Encoding.UTF8, "application/json") });
        // Page methods answer with their return value wrapped in a JSON object under d; here d is
        // an XML string of attachment records.
        var xml = JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement.GetProperty("d").GetString();
        Assert.Contains("<QuotationAttach>", xml);
        Assert.Contains("<DocumentName>Site photo</DocumentName>", xml);
        Assert.Contains("<FilePath>~/App_Data/site-photo.jpg</FilePath>", xml);
    }
}
