/*
 * Checks that a page opened with no session lands on the sign-in page, and that after sign-in the
 * master page shows its form.
 */
namespace Project_Monitor.Tests;

public class SignInTests
{
    [Fact]
    public async Task A_page_opened_without_a_session_lands_on_the_sign_in_page()
    {
        using var site = new Site();
        await site.Get("Add_enqurr_end_status_code.aspx");
        Assert.EndsWith("/index.aspx", site.Url);
        Assert.Contains("btnSignIn", site.Html);
    }

    [Fact]
    public async Task After_signing_in_the_end_status_master_opens_with_its_form()
    {
        using var site = await Site.SignIn("Add_enqurr_end_status_code.aspx");
        Assert.EndsWith("/Add_enqurr_end_status_code.aspx", site.Url);
        // Form keys come from the parsed inputs, so this shows the controls were rendered.
        Assert.Contains("ddltitle", site.Form.Keys);
        Assert.Contains("txtdesc_status", site.Form.Keys);
    }
}
