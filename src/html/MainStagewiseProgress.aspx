<%@ Page Language="C#" MasterPageFile="~/html/MasterPage.master" AutoEventWireup="true" Inherits="html_MainStagewiseProgress" %>
<%@ Register Assembly="System.Web.DataVisualization" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="asp" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Panel ID="pnl_showinfo" runat="server" Visible="false">
        Project: <asp:Label ID="lbl_p_n" runat="server"></asp:Label>
        Manager: <asp:Label ID="lbl_e_n" runat="server"></asp:Label>
        Client: <asp:Label ID="lbl_c_n" runat="server"></asp:Label>
    </asp:Panel>
    Graph type:
    <asp:DropDownList ID="ddl_graph_type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_graph_type_SelectedIndexChanged">
        <asp:ListItem>-Select-</asp:ListItem>
        <asp:ListItem>Pie chart</asp:ListItem>
        <asp:ListItem>Bar chart</asp:ListItem>
        <asp:ListItem>Line graph</asp:ListItem>
    </asp:DropDownList>
    <asp:Label ID="lbl_main_stage" runat="server" Text="Main stage:"></asp:Label>
    <asp:DropDownList ID="ddl_projectmain_stage" runat="server" AutoPostBack="true" AppendDataBoundItems="true"
        DataTextField="Mainstage_name" DataValueField="Mainstage_ID" OnSelectedIndexChanged="ddl_projectmain_stage_SelectedIndexChanged"></asp:DropDownList>
    <asp:Label ID="lbl_select_sub_stage" runat="server" Text="Sub stage:"></asp:Label>
    <asp:DropDownList ID="ddl_sub_stages_list" runat="server" AutoPostBack="true"
        DataTextField="sub_stage_desc" DataValueField="substage_id" OnSelectedIndexChanged="ddl_sub_stages_list_SelectedIndexChanged"></asp:DropDownList>
    <div id="piechart_div" runat="server" visible="false">
        <asp:Chart ID="Chart_actual" runat="server">
            <Series><asp:Series Name="Planned" ChartType="Pie" XValueMember="Mainstage_name" YValueMembers="per_days_percentages" LegendText="Planned percentages"></asp:Series></Series>
            <ChartAreas><asp:ChartArea Name="ChartArea1"></asp:ChartArea></ChartAreas>
        </asp:Chart>
        <asp:Chart ID="Chart_work_progress" runat="server">
            <Series><asp:Series Name="Progress" ChartType="Pie" XValueMember="Mainstage_name" YValueMembers="t_percenates" LegendText="Work progress percentages"></asp:Series></Series>
            <ChartAreas><asp:ChartArea Name="ChartArea1"></asp:ChartArea></ChartAreas>
        </asp:Chart>
        <asp:Button ID="Button1" runat="server" Text="Report" OnClick="Button1_Click" />
    </div>
    <asp:Panel ID="pnl_bar_graph" runat="server" Visible="false">
        <asp:Chart ID="Chart_dispaly_per_curr_prog" runat="server">
            <Series>
                <asp:Series Name="Planned" XValueMember="Mainstage_name" YValueMembers="per_days_percentages" LegendText="Planned percentages"></asp:Series>
                <asp:Series Name="Progress" XValueMember="Mainstage_name" YValueMembers="mainstage_progress_percentages" LegendText="Work progress percentages"></asp:Series>
            </Series>
            <ChartAreas><asp:ChartArea Name="ChartArea1"></asp:ChartArea></ChartAreas>
        </asp:Chart>
        <asp:Button ID="Button2" runat="server" Text="Report" OnClick="Button2_Click" />
    </asp:Panel>
    <asp:Panel ID="pnl_line_graph" runat="server" Visible="false">
        <asp:Chart ID="target_achievement" runat="server">
            <ChartAreas><asp:ChartArea Name="ChartArea1"></asp:ChartArea></ChartAreas>
        </asp:Chart>
        <asp:Button ID="Button3" runat="server" Text="Report" OnClick="Button3_Click" />
    </asp:Panel>
</asp:Content>
