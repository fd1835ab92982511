<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Sign-in stand-in: the larger program's sign-in page is not part of this code. This form checks nothing:
     it sets the session keys that the pages read and goes on to the page asked for. --%>
<script runat="server">
    static readonly string[] keys = { "Admin", "User_id", "EID", "RowId", "summary_from_date", "summary_to_date", "search_Type", "search_value" };

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        foreach (string key in keys)
        {
            string value = Request.Form[key];
            if (!string.IsNullOrEmpty(value)) Session[key] = value;
        }
        Response.Redirect("~/" + txtPage.Text.TrimStart('~', '/'));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
<form id="form1" runat="server">
    <p>Sign-in stand-in: no password is checked.</p>
    <p>Admin <input name="Admin" value="admin" /></p>
    <p>User_id (company) <input name="User_id" value="1" /></p>
    <p>EID (employee) <input name="EID" value="1" /></p>
    <p>RowId <input name="RowId" value="1" /></p>
    <p>summary_from_date (dd/mm/yyyy, for the report links of the dashboard) <input name="summary_from_date" value="" /></p>
    <p>summary_to_date (dd/mm/yyyy) <input name="summary_to_date" value="" /></p>
    <p>search_Type (Customer, Employee, City or State filter by search_value; All: no filter) <input name="search_Type" value="All" /></p>
    <p>search_value <input name="search_value" value="" /></p>
    <p>Page <asp:TextBox ID="txtPage" runat="server" Text="Admin/EnquiryMaster.aspx?type=Leads" /></p>
    <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
</form>
</body>
</html>
