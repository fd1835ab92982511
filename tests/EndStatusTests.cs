/*
 * Drives the end-status page through a signed-in Site. Add fills the type and description and
 * posts submit. Link reads a row's postback target out of the rendered grid, so edit, update and
 * delete can be posted as the row's own links would post them. Each test then checks page labels
 * and grid text after the postback. The edit test changes the fields of the row in edit mode
 * before it posts that row's Update link.
 */
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

public class EndStatusTests
{
    const string Page = "Add_enqurr_end_status_code.aspx";

    /// <summary>
    /// Returns the site as the submit postback left it, so callers read the message and grid from
    /// it; userId picks the signed-in user, and the list differs per user, as the Show test shows.
    /// </summary>
    static async Task<Site> Add(string description, string type, int userId)
    {
        var site = await Site.SignIn(Page, userId);
        site.Set("ddltitle", type);
        site.Set("txtdesc_status", description);
        await site.Post("btn_submit");
        return site;
    }

    /// <summary>The postback target of a link in the grid row that shows this text.</summary>
    static string Link(Site site, string rowText, string linkId)
    {
        // First throws when no row contains rowText, which fails the test. The target is matched
        // in its HTML-encoded form, where &#39; is the quote around __doPostBack's argument, and
        // the captured name must end with linkId.
        var row = Regex.Matches(site.Html, "<tr>(.*?)</tr>", RegexOptions.Singleline).First(r => r.Value.Contains(rowText)).Value;
        return Regex.Match(row, "__doPostBack\\(&#39;([^&]*" + linkId + ")&#39;").Groups[1].Value;
    }

    [Fact]
    public async Task Adding_a_status_reports_it_and_lists_it()
    {
        using var site = await Add("Budget not approved", "2", 1);
        Assert.Equal("End status submitted successfully.", site.Text("lbl_message"));
        Assert.Contains("Budget not approved", site.Text("gv_end_status_details"));
    }

    [Fact]
    public async Task Show_counts_the_statuses_or_says_there_are_none()
    {
        using var site = await Site.SignIn(Page, userId: 1);
        await site.Post("btnShow");
        // Every <tr> is counted, so one is taken off for the header row; the label must report
        // exactly that number.
        var rows = Regex.Matches(site.Html, "<tr>").Count - 1;
        Assert.True(rows >= 2);
        Assert.Equal($"{rows} records found.", site.Text("lbl_message1"));

        // User 77 has no statuses, so the grid is not rendered at all and its id is absent.
        using var other = await Site.SignIn(Page, userId: 77);
        await other.Post("btnShow");
        Assert.Equal("No records found.", other.Text("lbl_message1"));
        Assert.DoesNotContain("gv_end_status_details", other.Html);
    }

    [Fact]
    public async Task A_postback_after_the_session_ended_goes_to_the_sign_in_page()
    {
        using var site = await Site.SignIn(Page);
        // This Site has the signed-in page's address and form fields but never signed in itself.
        using var ended = new Site { Url = site.Url, Form = site.Form };   // a browser whose session has ended
        await ended.Post("btnShow");
        Assert.EndsWith("/index.aspx", ended.Url);
    }

    [Fact]
    public async Task Editing_a_row_updates_its_type_and_description()
    {
        using var site = await Add("Price too high", "1", 5);
        await site.Post(eventTarget: Link(site, "Price too high", "lnkEdit"));
        // The edit row's controls carry generated ids; the one containing ddltitle11 is the type
        // list, and NameOf gives the form key under which its value is posted.
        var type = site.NameOf(Regex.Match(site.Html, "id=\"([^\"]*ddltitle11[^\"]*)\"").Groups[1].Value);
        Assert.Equal("1", site.Form[type]);
        // Per the grid assertion below, type 5 shows as Supply Order Monitoring before the
        // description.
        site.Form[type] = "5";
        site.Set(Regex.Match(site.Html, "id=\"([^\"]*txt_status_desc[^\"]*)\"").Groups[1].Value, "Price far too high");
        await site.Post(eventTarget: Link(site, "Price too high", "lnkUpdate"));
        Assert.Equal("Record Updated successfully.", site.Text("lbl_delete_update_msg"));
        var grid = site.Text("gv_end_status_details");
        Assert.Contains("Supply Order Monitoring Price far too high", grid);
        Assert.DoesNotContain("Price too high", grid);

        // The type is left as it is and only the description changes; the grid shows type 2 as
        // Leads.
        using var lead = await Add("Wrong contact", "2", 5);   // a Leads row, its description only
        await lead.Post(eventTarget: Link(lead, "Wrong contact", "lnkEdit"));
        lead.Set(Regex.Match(lead.Html, "id=\"([^\"]*txt_status_desc[^\"]*)\"").Groups[1].Value, "Wrong contact person");
        await lead.Post(eventTarget: Link(lead, "Wrong contact", "lnkUpdate"));
        Assert.Contains("Leads Wrong contact person", lead.Text("gv_end_status_details"));
    }

    [Fact]
    public async Task Deleting_a_row_removes_it()
    {
        using var site = await Add("Project dropped", "2", 6);
        await site.Post(eventTarget: Link(site, "Project dropped", "lnkDelete"));
        Assert.Equal("Record deleted successfully.", site.Text("lbl_delete_update_msg"));
        Assert.DoesNotContain("Project dropped", site.Html);
    }
}
