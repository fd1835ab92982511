<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddEnquiryEndStatusMaster" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Enquiry end status</title></head>
<body>
<form id="form1" runat="server">
    <asp:Panel ID="pnlShow" runat="server"></asp:Panel>
    <asp:DropDownList ID="ddltitle" runat="server">
        <asp:ListItem Value="1">Enquiry/Quotation</asp:ListItem>
        <asp:ListItem Value="2">Leads</asp:ListItem>
        <asp:ListItem Value="5">Supply Order Monitoring</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="txtdesc_status" runat="server"></asp:TextBox>
    <asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" />
    <asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" />
    <asp:Label ID="lbl_message" runat="server"></asp:Label>
    <asp:Label ID="lbl_message1" runat="server"></asp:Label>
    <asp:Label ID="lbl_delete_update_msg" runat="server"></asp:Label>
    <asp:GridView ID="gv_end_status_details" runat="server" AutoGenerateColumns="false"
        OnRowEditing="gv_end_status_details_RowEditing" OnRowCancelingEdit="gv_end_status_details_RowCancelingEdit"
        OnRowUpdating="gv_end_status_details_RowUpdating">
        <Columns>
            <asp:TemplateField HeaderText="Id">
                <ItemTemplate><asp:Label ID="lbl_status_id" runat="server" Text='<%# Eval("status_id") %>'></asp:Label></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbl_status_id1" runat="server" Text='<%# Eval("status_id") %>'></asp:Label></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Type">
                <ItemTemplate><%# Eval("Status_Name") %></ItemTemplate>
                <EditItemTemplate>
                    <asp:DropDownList ID="ddltitle11" runat="server">
                        <asp:ListItem Value="2">Leads</asp:ListItem>
                        <asp:ListItem Value="1">Enquiry/Quotation</asp:ListItem>
                        <asp:ListItem Value="5">Supply Order Monitoring</asp:ListItem>
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Description">
                <ItemTemplate><%# Eval("status_desc") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_status_desc" runat="server" Text='<%# Eval("status_desc") %>'></asp:TextBox></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <ItemTemplate><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandName="Edit"></asp:LinkButton></ItemTemplate>
                <EditItemTemplate>
                    <asp:LinkButton ID="lnkUpdate" runat="server" Text="Update" CommandName="Update"></asp:LinkButton>
                    <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" CommandName="Cancel"></asp:LinkButton>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <ItemTemplate><asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandArgument='<%# Eval("status_id") %>' OnClick="lnkDelete_Click"></asp:LinkButton></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</form>
</body>
</html>
