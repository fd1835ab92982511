/*
 * Tests the stage progress page for project 1 through three graph types. Choose sets a dropdown
 * and posts it as __EVENTTARGET, as an AutoPostBack list does, and each response replaces the
 * site's Html and Form. The charts are checked by their flattened text, which gives series titles,
 * axis names and point pairs. Click posts a button through Send, so the site's state stays as it
 * was and only the final address after redirects is returned.
 */
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

public class StagewiseProgressTests
{
    /// <summary>
    /// The ids of controls inside the content placeholder carry prefix P, so helpers take the short
    /// id and add P.
    /// </summary>
    const string Page = "html/MainStagewiseProgress.aspx?pid=1", P = "ctl00_ContentPlaceHolder1_";

    /// <summary>An element's text with its white space runs made single spaces.</summary>
    static string Text(Site site, string id) => Regex.Replace(site.Text(P + id), "\\s+", " ");

    static async Task Choose(Site site, string list, string value)
    {
        site.Set(P + list, value);
        // NameOf turns the prefixed id into the control's $-separated name, which is the form that
        // __EVENTTARGET needs.
        await site.Post(eventTarget: site.NameOf(P + list));
    }

    /// <summary>Posts a button back and gives the address the browser ends up at.</summary>
    static async Task<string> Click(Site site, string button)
    {
        // Keyed by the button's name, so the server treats the post as a click on it.
        var fields = new Dictionary<string, string>(site.Form) { [site.NameOf(P + button)] = "x" };
        var r = await site.Send(new HttpRequestMessage(HttpMethod.Post, site.Url) { Content = new FormUrlEncodedContent(fields) });
        // The client follows redirects, so this is the address where the post finally ends up.
        return r.RequestMessage!.RequestUri!.PathAndQuery;
    }

    [Fact]
    public async Task Opening_a_project_shows_its_name_manager_client_and_main_stages()
    {
        using var site = await Site.SignIn(Page);
        Assert.Equal("Water Plant", Text(site, "lbl_p_n"));
        Assert.Equal("Ravi Kumar", Text(site, "lbl_e_n"));
        Assert.Equal("Western Builders", Text(site, "lbl_c_n"));
        // \s+ allows for any white space between the options' texts.
        Assert.Matches("-Select-\\s+Design\\s+Construction", Text(site, "ddl_projectmain_stage"));
    }

    [Fact]
    public async Task Each_graph_type_shows_its_charts_or_the_stage_lists()
    {
        using var site = await Site.SignIn(Page);
        await Choose(site, "ddl_graph_type", "Pie chart");
        Assert.Equal("Planned percentages X Y Design 40.00 Construction 60.00", Text(site, "Chart_actual"));
        Assert.Equal("Work progress percentages X Y Design 75.00 Construction 25.00", Text(site, "Chart_work_progress"));
        // With the pie chart chosen, the stage list is not rendered at all.
        Assert.DoesNotContain(P + "ddl_projectmain_stage", site.Html);

        await Choose(site, "ddl_graph_type", "Bar chart");
        // The bar chart holds both series in one element, so its text lists planned points before
        // work progress points.
        Assert.Equal("Planned percentages X Y Design 40.00 Construction 60.00 Work progress percentages X Y Design 30.00 Construction 15.00",
            Text(site, "Chart_dispaly_per_curr_prog"));
        Assert.DoesNotContain(P + "piechart_div", site.Html);

        await Choose(site, "ddl_graph_type", "Line graph");
        Assert.Contains(P + "ddl_projectmain_stage", site.Html);
        Assert.Contains(P + "ddl_sub_stages_list", site.Html);
        Assert.DoesNotContain(P + "pnl_bar_graph", site.Html);
    }

    [Fact]
    public async Task The_line_graph_shows_a_sub_stages_planned_and_actual_cumulative_progress()
    {
        using var site = await Site.SignIn(Page);
        await Choose(site, "ddl_graph_type", "Line graph");
        await Choose(site, "ddl_projectmain_stage", "1");
        // The sub-stage list is filled only after a main stage is chosen; its first entry has two
        // dashes, unlike the main list.
        Assert.Matches("-Select--\\s+Drawings\\s+Approval of drawings", Text(site, "ddl_sub_stages_list"));
        await Choose(site, "ddl_sub_stages_list", "2");
        var graph = Text(site, "target_achievement");
        // Each point reads as a day followed by its cumulative percentage, and the planned series
        // comes before the actual one.
        Assert.StartsWith("Planned Percentages(Days) X Y 11-07-2019 20 12-07-2019 40 13-07-2019 60", graph);
        Assert.Contains("15-07-2019 100 Work Progress percentages X Y 12-07-2019 25 14-07-2019 60", graph);
    }

    [Fact]
    public async Task The_three_report_buttons_go_to_the_clientwise_report_of_the_project()
    {
        using var site = await Site.SignIn(Page);
        await Choose(site, "ddl_graph_type", "Pie chart");
        // Each button is clicked after choosing its graph type, and every one of them must end at
        // the same report address.
        Assert.Equal("/html/ShowClientwiseReport.aspx?prid=1", await Click(site, "Button1"));
        await Choose(site, "ddl_graph_type", "Bar chart");
        Assert.Equal("/html/ShowClientwiseReport.aspx?prid=1", await Click(site, "Button2"));
        await Choose(site, "ddl_graph_type", "Line graph");
        await Choose(site, "ddl_projectmain_stage", "1");
        await Choose(site, "ddl_sub_stages_list", "1");
        Assert.Equal("/html/ShowClientwiseReport.aspx?prid=1", await Click(site, "Button3"));
    }
}
