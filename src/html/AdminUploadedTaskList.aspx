<%@ Page Language="C#" MasterPageFile="~/html/MasterPage.master" AutoEventWireup="true" Inherits="html_AdminUploadedTaskList" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Panel ID="pnl_show_stage_list_approval" runat="server">
        <asp:Panel ID="pnl_show_sub_stage_approval" runat="server">
            <asp:GridView ID="gv_palnningdeatils" runat="server" AllowPaging="true" PageSize="5" OnPageIndexChanging="gv_palnningdeatils_PageIndexChanging"></asp:GridView>
        </asp:Panel>
    </asp:Panel>
</asp:Content>
