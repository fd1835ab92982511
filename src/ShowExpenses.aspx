<%@ Page Language="C#" AutoEventWireup="true" Inherits="ShowExpenses" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Expenses</title></head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:HiddenField ID="hf_user_id" runat="server" />
    <asp:HiddenField ID="hf_employee_id" runat="server" />
    <asp:HiddenField ID="hf_date" runat="server" />
    <asp:HiddenField ID="hf_month_no" runat="server" />
    <asp:HiddenField ID="hf_year_no" runat="server" />
    <asp:HiddenField ID="hf_from_date_enquiry" runat="server" />
    <asp:HiddenField ID="hf_todate_enquiry" runat="server" />
    <asp:HiddenField ID="hf_date_enquiry" runat="server" />
    <asp:HiddenField ID="hf_month_no_enquiry" runat="server" />
    <asp:HiddenField ID="hf_year_no_enquiry" runat="server" />
    <asp:HiddenField ID="hf_enq_quo_records_count" runat="server" />
    <asp:Label ID="Label5" runat="server" Text="Month:"></asp:Label>
    <asp:Label ID="lblCurrentmonth" runat="server"></asp:Label>
    <asp:Label ID="Label13" runat="server" Text="Employee:"></asp:Label>
    <asp:DropDownList ID="ddlEName" runat="server" DataSourceID="SqlDataSource4" DataTextField="EName" DataValueField="EID"
        AppendDataBoundItems="true" AutoPostBack="true" CausesValidation="true" OnSelectedIndexChanged="ddlEName_SelectedIndexChanged">
        <asp:ListItem Value="0">-Select-</asp:ListItem>
    </asp:DropDownList>
    <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="ddlEName" InitialValue="0" ErrorMessage="Select an employee."></asp:RequiredFieldValidator>
    <asp:SqlDataSource ID="SqlDataSource4" runat="server" ConnectionString="<%$ ConnectionStrings:Project_monitorConnectionString %>"
        SelectCommand="SELECT EID, EName FROM EmployeeMaster WHERE user_id = @User_id ORDER BY EName">
        <SelectParameters><asp:SessionParameter Name="User_id" SessionField="User_id" /></SelectParameters>
    </asp:SqlDataSource>
    <asp:TextBox ID="txtFrmEmp" runat="server"></asp:TextBox>
    <ajaxToolkit:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender5" runat="server" TargetControlID="txtFrmEmp" WatermarkText="From date" />
    <ajaxToolkit:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txtFrmEmp" Format="dd/MM/yyyy" />
    <asp:TextBox ID="txtToEmp" runat="server"></asp:TextBox>
    <ajaxToolkit:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender6" runat="server" TargetControlID="txtToEmp" WatermarkText="To date" />
    <ajaxToolkit:CalendarExtender ID="CalendarExtender4" runat="server" TargetControlID="txtToEmp" Format="dd/MM/yyyy" />
    <asp:Button ID="btnPreEmp" runat="server" Text="Previous" CausesValidation="false" OnClick="btnPreEmp_Click" />
    <asp:Button ID="btnNxtEmp" runat="server" Text="Next" CausesValidation="false" OnClick="btnNxtEmp_Click" />
    <asp:Label ID="lbl_reoprt_end_records" runat="server"></asp:Label>
    <asp:Label ID="lblView" runat="server"></asp:Label>
    <asp:Panel ID="Panel4" runat="server" Visible="false">
        <asp:GridView ID="GridView1" runat="server"></asp:GridView>
        <input type="button" value="Attachments" onclick="show_attachments()" />
    </asp:Panel>
    <asp:Panel ID="Panel1" runat="server">
        <asp:Label ID="lblheading" runat="server" Text="Attachments"></asp:Label>
        <asp:HiddenField ID="hfS_P_I_D" runat="server" />
        <asp:Label ID="lbl_attch_record" runat="server"></asp:Label>
        <asp:Label ID="lbl_no_of_attachments" runat="server"></asp:Label>
        <asp:HiddenField ID="hf_chk_flag" runat="server" />
        <asp:HiddenField ID="hf_upload" runat="server" />
        <asp:HiddenField ID="hf_name_type" runat="server" />
        <asp:Panel ID="pnl" runat="server"></asp:Panel>
        <asp:Button ID="Button1" runat="server" Text="Close" OnClientClick="document.getElementById('Panel1').style.display='none'; return false;" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ModalPopupExtender1" runat="server" TargetControlID="hf_employee_id" PopupControlID="Panel1" CancelControlID="Button1" />
</form>
<script>
    // Lists the documents that the chosen employee uploaded, from the page method show_attachments (XML of table QuotationAttach).
    function show_attachments() {
        var eid = document.getElementById('ddlEName').value;
        document.getElementById('hf_employee_id').value = eid;
        var xhr = new XMLHttpRequest();
        xhr.open('POST', 'ShowExpenses.aspx/show_attachments', true);
        xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        xhr.onload = function () {
            var xml = new DOMParser().parseFromString(JSON.parse(xhr.responseText).d, 'text/xml');
            var docs = xml.getElementsByTagName('QuotationAttach'), html = '';
            for (var i = 0; i < docs.length; i++) {
                var path = docs[i].getElementsByTagName('FilePath')[0], name = docs[i].getElementsByTagName('DocumentName')[0];
                html += '<p><a href="' + (path ? path.textContent.replace('~/', '') : '') + '">' + (name ? name.textContent : '') + '</a></p>';
            }
            document.getElementById('pnl').innerHTML = html;
            document.getElementById('lbl_no_of_attachments').innerHTML = docs.length + ' attachment(s)';
            document.getElementById('Panel1').style.display = '';
        };
        xhr.send(JSON.stringify({ user_id: document.getElementById('hf_user_id').value, UploadedEID: eid }));
    }
</script>
</body>
</html>
