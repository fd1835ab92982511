/*
 * Tests two list pages, each opened through Site.SignIn and read through Site.Text on the grid's
 * rendered id. The task list test also uses Db to set a flag before opening the page and to read
 * it back afterwards. The last test checks that both lists send a visitor back to index.aspx when
 * User_id is empty or when a postback has no session cookie.
 */
namespace Project_Monitor.Tests;

public class ProjectListsTests
{
    [Fact]
    public async Task The_task_list_shows_the_admins_tasks_by_page_and_clears_the_new_task_flag()
    {
        // Raising the flag first means a 0 read back later can only come from the page clearing it
        // on open.
        Db.Scalar("update task_employee_info set admin_added_task=1 where emp_id=1");
        using var site = await Site.SignIn("html/AdminUploadedTaskList.aspx");
        var grid = site.Text("ctl00_ContentPlaceHolder1_gv_palnningdeatils");
        Assert.Contains("Send the invoice", grid);
        // The first grid page lacks the monthly report row; it appears only after paging.
        Assert.DoesNotContain("Own note", grid);
        Assert.DoesNotContain("Prepare the monthly report", grid);
        // Convert.ToInt64 makes the check hold whatever numeric type Db.Scalar returns, so it can
        // be compared with 0L.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select admin_added_task from task_employee_info where emp_id=1")));

        // Posts the grid's name as __EVENTTARGET with Page$2, as a pager link click does.
        await site.Post(eventTarget: "ctl00$ContentPlaceHolder1$gv_palnningdeatils", eventArgument: "Page$2");
        Assert.Contains("Prepare the monthly report", site.Text("ctl00_ContentPlaceHolder1_gv_palnningdeatils"));
    }

    [Fact]
    public async Task The_not_approved_list_shows_the_employees_sub_stages_and_their_count()
    {
        using var site = await Site.SignIn("html/ShowNotApprovedList.aspx");
        var grid = site.Text("ctl00_ContentPlaceHolder1_gv_palnningdeatils");
        Assert.Contains("Drawings", grid);
        Assert.DoesNotContain("Approval of drawings", grid);
        Assert.DoesNotContain("Foundation", grid);
        Assert.Equal("1", site.Text("ctl00_lbl_sub_stage_notapprvedcount"));
    }

    [Fact]
    public async Task Without_a_user_id_or_after_the_session_ended_the_lists_go_to_the_sign_in_page()
    {
        using var noUser = await Site.SignIn("html/ShowNotApprovedList.aspx", keys: new() { ["User_id"] = "" });
        Assert.EndsWith("/index.aspx", noUser.Url);

        using var site = await Site.SignIn("html/ShowNotApprovedList.aspx");
        // A new Site has an empty cookie container, so this posts the same form fields and address
        // without the session cookie.
        using var ended = new Site { Url = site.Url, Form = site.Form };   // a browser whose session has ended posts the page back
        await ended.Post();
        Assert.EndsWith("/index.aspx", ended.Url);

        using var tasks = await Site.SignIn("html/AdminUploadedTaskList.aspx");
        using var endedTasks = new Site { Url = tasks.Url, Form = tasks.Form };
        await endedTasks.Post(eventTarget: "ctl00$ContentPlaceHolder1$gv_palnningdeatils", eventArgument: "Page$2");
        Assert.EndsWith("/index.aspx", endedTasks.Url);
    }
}
