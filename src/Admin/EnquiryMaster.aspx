<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_EnquiryMaster" EnableEventValidation="false" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%-- EnableEventValidation is off: the export handlers render grids outside the form, and lists are filled by page script. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Leads / Enquiries / Quotations</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
<asp:HiddenField ID="hf_user_id" runat="server" />
<asp:HiddenField ID="hf_type_value" runat="server" />
<asp:HiddenField ID="hf_employee_id" runat="server" />
<asp:HiddenField ID="hf_customer_id" runat="server" />
<asp:HiddenField ID="hf_show_report" runat="server" />
<asp:HiddenField ID="hf_excelTypeval" runat="server" />
<asp:HiddenField ID="hf_excelsheet_upload" runat="server" />
<asp:HiddenField ID="hf_ennq_quot_check" runat="server" />
<asp:HiddenField ID="hf_Enq_quo_Type" runat="server" />
<asp:HiddenField ID="hf_load_postback_check" runat="server" />
<asp:HiddenField ID="hf_load_postback_eq_quot_check" runat="server" />
<asp:HiddenField ID="hf_show_en_quo" runat="server" />
<asp:HiddenField ID="hf_leads_count_records" runat="server" />
<asp:HiddenField ID="hf_record_found_count" runat="server" />
<asp:HiddenField ID="hf_enq_quo_records_count" runat="server" />
<asp:HiddenField ID="hf_search_click" runat="server" />
<asp:HiddenField ID="hf_year_no" runat="server" />
<asp:HiddenField ID="hf_month_no" runat="server" />
<asp:HiddenField ID="hf_from_date" runat="server" />
<asp:HiddenField ID="hf_todate" runat="server" />
<asp:HiddenField ID="hf_date" runat="server" />
<asp:HiddenField ID="hf_year_no_enquiry" runat="server" />
<asp:HiddenField ID="hf_month_no_enquiry" runat="server" />
<asp:HiddenField ID="hf_from_date_enquiry" runat="server" />
<asp:HiddenField ID="hf_todate_enquiry" runat="server" />
<asp:HiddenField ID="hf_date_enquiry" runat="server" />
<asp:HiddenField ID="hf_year_no_Quotation" runat="server" />
<asp:HiddenField ID="hf_month_no_quotation" runat="server" />
<asp:HiddenField ID="hf_from_date_quotation" runat="server" />
<asp:HiddenField ID="hf_todate_quotation" runat="server" />
<asp:HiddenField ID="hf_date_quotation" runat="server" />
<asp:HiddenField ID="hf_convert_to_quotation" runat="server" />
<asp:HiddenField ID="hf_customer_add_extrnal" runat="server" />
<asp:HiddenField ID="hf_external_cust_enq_quot_id" runat="server" />
<asp:HiddenField ID="hf_flag_enquiry" runat="server" />
<asp:HiddenField ID="hf_flag_quotation" runat="server" />
<asp:HiddenField ID="hf_lead_update_rowid" runat="server" />
<asp:HiddenField ID="hf_lead_convert_enq_quot" runat="server" />
<asp:HiddenField ID="hf_lead_to_enq_quot_state" runat="server" />
<asp:HiddenField ID="hf_lead_to_enq_quot_city" runat="server" />
<asp:HiddenField ID="hf_show_lead_panel_for_convert_to_enq_quot" runat="server" />
<asp:HiddenField ID="hf_show_pending_convert_enq_to_quot" runat="server" />
<asp:HiddenField ID="hf_enquiry_rowid_close" runat="server" />
<asp:HiddenField ID="hf_connvert_CID" runat="server" />
<asp:HiddenField ID="hf_connvert_EMP_code" runat="server" />
<asp:HiddenField ID="hf_convert_enq_pid" runat="server" />
<asp:HiddenField ID="hf_person_name" runat="server" />
<asp:HiddenField ID="hf_person_id" runat="server" />
<asp:HiddenField ID="hf_new_person_existing" runat="server" />
<asp:HiddenField ID="hf_add_new_product" runat="server" />
<asp:HiddenField ID="hf_value_edit" runat="server" />
<asp:HiddenField ID="hf_enq_or_quo" runat="server" />
<asp:HiddenField ID="hf_lead_quo_enq_type" runat="server" />
<asp:HiddenField ID="en_qu_lead" runat="server" />
<asp:HiddenField ID="HiddenField_close" runat="server" />
<asp:HiddenField ID="HiddenField_enq_id" runat="server" />

<h2><asp:Label ID="lbl_heading_top_msg" runat="server" /></h2>

<%-- Top buttons: manual entry, Excel upload, and the entry type that both use. --%>
<asp:Panel ID="Btns" runat="server">
    <asp:Button ID="btnManualEntry" runat="server" Text="Manual Entry" CssClass="myButton" OnClick="btnManualEntry_Click" />
    <asp:Button ID="btnExcel" runat="server" Text="Excel" CssClass="myButton" OnClick="btnExcel_Click" />
    <asp:RadioButton ID="rblLead" runat="server" Text="Lead" GroupName="entry" AutoPostBack="true" OnCheckedChanged="rblLead_CheckedChanged" />
    <asp:RadioButton ID="rblEnq" runat="server" Text="Enquiry" GroupName="entry" AutoPostBack="true" OnCheckedChanged="rblEnq_CheckedChanged" />
    <asp:RadioButton ID="rblQuo" runat="server" Text="Quotation" GroupName="entry" AutoPostBack="true" OnCheckedChanged="rblQuo_CheckedChanged" />
</asp:Panel>

<%-- Excel upload --%>
<asp:Panel ID="pnlImport" runat="server" Visible="false">
    <asp:RadioButton ID="rb_leads" runat="server" Text="Leads" GroupName="excel" AutoPostBack="true" OnCheckedChanged="rb_leads_CheckedChanged" />
    <asp:RadioButton ID="rb_enquiry" runat="server" Text="Enquiry" GroupName="excel" AutoPostBack="true" OnCheckedChanged="rb_enquiry_CheckedChanged" />
    <asp:RadioButton ID="rb_Quotation" runat="server" Text="Quotation" GroupName="excel" AutoPostBack="true" OnCheckedChanged="rb_Quotation_CheckedChanged" />
    <asp:RadioButton ID="rb_EnquiryQuotation" runat="server" Text="Enquiry and Quotation" GroupName="excel" AutoPostBack="true" OnCheckedChanged="rb_EnquiryQuotation_CheckedChanged" />
    <asp:Panel ID="Panel2" runat="server">
        <asp:HyperLink ID="hl_leads" runat="server" Text="Sample lead file" Visible="false" />
        <asp:HyperLink ID="hl_Enquiry" runat="server" Text="Sample enquiry file" Visible="false" />
        <asp:HyperLink ID="hl_Quotation" runat="server" Text="Sample quotation file" Visible="false" />
        <asp:HyperLink ID="hl_Enquiry_quotation" runat="server" Text="Sample enquiry and quotation file" Visible="false" />
        <asp:Label ID="lbl_compulsory" runat="server" Visible="false" Text="2. Following fields are compulsory in attached excel file - Customer Name, District, State, Subject." />
        <asp:Label ID="lbl_compulsory_enq_quo" runat="server" Visible="false" />
    </asp:Panel>
    <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="btnUpload_excel" runat="server" Text="Upload" OnClick="btnUpload_excel_Click" />
    <asp:Button ID="btn_cancel" runat="server" Text="Cancel" OnClick="btn_cancel_Click" />
    <asp:Button ID="btn_show_Add_data" runat="server" Text="Show all" OnClick="btn_show_Add_data_Click" />
    <asp:Label ID="lblExcelError" runat="server" />
    <asp:Label ID="lbl_product_delete" runat="server" />
    <asp:Label ID="lblDeletedCompulasory" runat="server" />
    <asp:Label ID="lblCustDeleted" runat="server" />
    <asp:Label ID="lbl_duplicate_msg" runat="server" />
    <asp:Label ID="lbl_insert_count" runat="server" />
    <asp:Label ID="lbl_count_date_format_wrong" runat="server" />
    <asp:Label ID="lblTest0" runat="server" />
</asp:Panel>

<%-- Lead form: a new lead, or converting a lead to an enquiry/quotation --%>
<asp:Panel ID="pnlLeads" runat="server" Visible="false">
    <asp:Panel ID="pnlCust" runat="server">
        Customer <asp:TextBox ID="txtCustNm" runat="server" />
        <asp:Button ID="btnLead" runat="server" Text="New customer" OnClick="btnLead_Click" />
        District/City <asp:TextBox ID="txt_Dist" runat="server" />
        State <asp:DropDownList ID="ddl_state_list_lead" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator21" runat="server" ControlToValidate="ddl_state_list_lead" InitialValue="-Select-" ValidationGroup="lead" ErrorMessage="Select a state." />
    </asp:Panel>
    <asp:Panel ID="PnlNewleadcust" runat="server" Visible="false">
        <asp:Label ID="LblLType" runat="server" />
        Customer <asp:TextBox ID="txtLCustNm" runat="server" />
        Type <asp:DropDownList ID="ddlLcustomerType" runat="server"><asp:ListItem>-Select-</asp:ListItem></asp:DropDownList>
        Activity <asp:DropDownList ID="ddlLactivity" runat="server"><asp:ListItem>-Select-</asp:ListItem></asp:DropDownList>
        Segment <asp:DropDownList ID="ddl_segment_leads" runat="server"><asp:ListItem>-Select-</asp:ListItem></asp:DropDownList>
        Area <asp:DropDownList ID="ddlArea_lead" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlArea_lead_SelectedIndexChanged" />
        State <asp:DropDownList ID="ddlState_lead" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_lead_SelectedIndexChanged" />
        District <asp:DropDownList ID="ddlDistrict_lead" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlDistrict_lead_SelectedIndexChanged" />
        City <asp:DropDownList ID="ddl_city_lead" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_city_lead_SelectedIndexChanged" />
        <asp:Label ID="Label75" runat="server" />
        Area <asp:TextBox ID="txtLArea" runat="server" />
        Address <asp:TextBox ID="txtLaddrees" runat="server" />
        Country <asp:TextBox ID="txtLcontry" runat="server" />
        Pincode <asp:TextBox ID="txtLPincode" runat="server" />
        Website <asp:TextBox ID="txtLwebsite" runat="server" />
        Email <asp:TextBox ID="txtLemail" runat="server" />
        Title <asp:DropDownList ID="ddl_title_lead" runat="server"><asp:ListItem>Mr.</asp:ListItem><asp:ListItem>Ms.</asp:ListItem><asp:ListItem>Dr.</asp:ListItem></asp:DropDownList>
        Person <asp:TextBox ID="txtLpersonNm" runat="server" />
        Designation <asp:TextBox ID="txtLdesignation" runat="server" />
        Mobile <asp:TextBox ID="txtMo" runat="server" />
        Person email <asp:TextBox ID="txtLPemail" runat="server" />
        <asp:Button ID="btnCloseLeadNew" runat="server" Text="Close" OnClick="btnCloseLeadNew_Click" />
    </asp:Panel>
    <asp:Panel ID="lead_person_name" runat="server">Person <asp:TextBox ID="txt_lead_person_name" runat="server" /></asp:Panel>
    <asp:Panel ID="lead_email_id" runat="server">Email <asp:TextBox ID="txtEmailId1" runat="server" /><asp:Label ID="lblEmail" runat="server" /></asp:Panel>
    <asp:Panel ID="lead_mobileno" runat="server">Mobile <asp:TextBox ID="txtMoNo1" runat="server" /><asp:Label ID="lblMoNo1" runat="server" /></asp:Panel>
    <asp:Panel ID="lead_subject" runat="server">Subject <asp:TextBox ID="txtSub" runat="server" /></asp:Panel>
    Grade <asp:DropDownList ID="ddl_lead_grade" runat="server"><asp:ListItem>-Select Grade-</asp:ListItem><asp:ListItem>Hot</asp:ListItem><asp:ListItem>Warm</asp:ListItem><asp:ListItem>Cold</asp:ListItem></asp:DropDownList>
    Employees <asp:ListBox ID="ddl_employee_lead" runat="server" SelectionMode="Multiple" />
    Remarks <asp:TextBox ID="txt_remarks" runat="server" TextMode="MultiLine" />
    <asp:Panel ID="pnl_update_leads_qty_val" runat="server" Visible="false">
        <asp:RadioButton ID="rb_convert_enquiry" runat="server" Text="Enquiry" GroupName="convert" AutoPostBack="true" OnCheckedChanged="rb_convert_enquiry_CheckedChanged" />
        <asp:RadioButton ID="rb_convert_quotation" runat="server" Text="Quotation" GroupName="convert" AutoPostBack="true" OnCheckedChanged="rb_convert_quotation_CheckedChanged" />
        <asp:Label ID="Label56" runat="server" Text="Enquiry No" /> <asp:TextBox ID="txt_lead_enquiry_no" runat="server" />
        <asp:Label ID="Label55" runat="server" Text="Enquiry Date" /> <asp:TextBox ID="txt_lead_enquirydate" runat="server" />
        <asp:GridView ID="grid_conver_enq_qu" runat="server" AutoGenerateColumns="false" ShowFooter="true">
            <Columns>
                <asp:TemplateField HeaderText="Product / Model">
                    <ItemTemplate>
                        <asp:Label ID="lbl_pid_gv11" runat="server" />
                        <asp:DropDownList ID="ddl_product_name_gv_mullead" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_product_name_gv_mullead_SelectedIndexChanged" />
                        <asp:DropDownList ID="ddl_product_model_namelead" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_product_model_namelead_SelectedIndexChanged" />
                    </ItemTemplate>
                    <FooterTemplate><asp:Button ID="ButtonAddlead11" runat="server" Text="Add item" OnClick="ButtonAddlead11_Click" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Description"><ItemTemplate><asp:TextBox ID="txt_product_desc_gridviewlead" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="txt_quantity_gvlead" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Price"><ItemTemplate><asp:TextBox ID="txt_Price_gvlead1" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Discount %"><ItemTemplate><asp:TextBox ID="txt_mul_pro_discountlead" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Total">
                    <ItemTemplate><asp:Label ID="txt_total_gvlead" runat="server" /> <asp:CheckBox ID="chk_delete11" runat="server" /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbl_all_quo_totallead" runat="server" /></FooterTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btn_delete_itemlead" runat="server" Text="Delete checked items" OnClick="btn_delete_itemlead_Click" />
    </asp:Panel>
    <asp:Button ID="btnSubmit1" runat="server" Text="Submit" OnClick="btnSubmit1_Click" ValidationGroup="lead" />
    <asp:Label ID="lblInsert1" runat="server" />
</asp:Panel>

<%-- The customer's state and city: every enquiry / quotation submit reads them, a lead's conversion from the report list too. --%>
State <asp:TextBox ID="txt_state_customer" runat="server" />
City <asp:TextBox ID="txt_customer_city" runat="server" />

<%-- Manual entry: the enquiry / quotation form --%>
<asp:Panel ID="pnlManual" runat="server" Visible="false">
    <asp:Panel ID="pnlall" runat="server">
        <asp:Button ID="btnLeads" runat="server" Text="Lead form" OnClick="btnLeads_Click" />
        <asp:Button ID="btnImport" runat="server" Text="Enquiry form" OnClick="btnImport_Click" />
        <asp:Button ID="btnImport0" runat="server" Text="Quotation form" OnClick="btnImport0_Click" />
        <asp:Button ID="btn_excel_import" runat="server" Text="Excel import" OnClick="btn_excel_import_Click" />
        <asp:Button ID="btn_show_leads" runat="server" Text="Show leads" OnClick="btn_show_leads_Click" />
        <asp:Button ID="btnShow" runat="server" Text="Show enquiries" OnClick="btnShow_Click" />
        <asp:Button ID="btnShowqut" runat="server" Text="Show quotations" OnClick="btnShowqut_Click" />
    </asp:Panel>
    <asp:Panel ID="pnl_addrecord" runat="server">
        <asp:Label ID="lbl_enquiry_heading" runat="server" Text="New enquiry" />
        <asp:Label ID="lbl_quotation_heading" runat="server" Text="New quotation" Visible="false" />
        <asp:Panel ID="pnlcustDDL" runat="server">
            <asp:RadioButton ID="rdbdoestic" runat="server" Text="Domestic" GroupName="region" Checked="true" AutoPostBack="true" OnCheckedChanged="rdbdoestic_CheckedChanged" />
            <asp:RadioButton ID="rdbinternatinal" runat="server" Text="International" GroupName="region" AutoPostBack="true" OnCheckedChanged="rdbinternatinal_CheckedChanged" />
            Region <asp:DropDownList ID="ddlmainregion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlmainregion_SelectedIndexChanged" />
            Sub area <asp:DropDownList ID="ddlsubarea" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlsubarea_SelectedIndexChanged" />
            Customer <asp:DropDownList ID="ddlCrName" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlCrName_SelectedIndexChanged" />
            <asp:LinkButton ID="lnkNewCust" runat="server" Text="New customer" />
            <asp:LinkButton ID="lnkNewCustClose" runat="server" Text="Close" OnClick="lnkNewCustClose_Click" />
            Person <asp:DropDownList ID="ddlPersonName" runat="server" onchange="personChosen(this)" />
            <script type="text/javascript">
                // The submit reads the chosen person from hf_person_id / hf_person_name; mobile and e-mail come from bind_person_list.
                function personChosen(list) {
                    document.getElementById('hf_person_id').value = list.value;
                    document.getElementById('hf_new_person_existing').value = '';
                    document.getElementById('hf_person_name').value = list.selectedIndex > 0 ? list.options[list.selectedIndex].text : '';
                    var x = new XMLHttpRequest();
                    x.open('POST', 'EnquiryMaster.aspx/bind_person_list');
                    x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
                    x.onload = function () { var p = JSON.parse(x.responseText).d[0] || {}; document.getElementById('txtMob').value = p.mobile_No || ''; document.getElementById('txtemailidp').value = p.Email_id || ''; };
                    x.send(JSON.stringify({ _CID_val: list.value, userid: document.getElementById('hf_user_id').value }));
                }
            </script>
            New person <asp:TextBox ID="txtperNm" runat="server" oninput="document.getElementById('hf_new_person_existing').value = this.value ? 'NewPerson' : '';" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator_Person_Name" runat="server" ControlToValidate="txtperNm" Enabled="false" ValidationGroup="enq" ErrorMessage="Enter the person's name." />
            Mobile <asp:TextBox ID="txtMob" runat="server" />
            Email <asp:TextBox ID="txtemailidp" runat="server" />
            Area <asp:TextBox ID="txt_cust_area_name" runat="server" />
        </asp:Panel>
        <asp:Panel ID="enqref" runat="server" Visible="false">
            Enquiry reference <asp:DropDownList ID="ddlref" runat="server" AppendDataBoundItems="true" />
            <asp:TextBox ID="txtotherref" runat="server" />
            Enquiry No <asp:TextBox ID="txt_quotation_Enquiry_no" runat="server" />
            Enquiry date <asp:TextBox ID="txt_quotation_enquiry_date" runat="server" />
        </asp:Panel>
        Reference <asp:TextBox ID="txtref" runat="server" />
        No <asp:TextBox ID="txt_enq_quot_no" runat="server" />
        Date <asp:TextBox ID="txtDate" runat="server" />
        <asp:Label ID="lbl_grade" runat="server" Text="Enquiry Grade" />
        <asp:DropDownList ID="ddl_enq_quot_grade" runat="server"><asp:ListItem>-Select Grade-</asp:ListItem><asp:ListItem>Hot</asp:ListItem><asp:ListItem>Warm</asp:ListItem><asp:ListItem>Cold</asp:ListItem></asp:DropDownList>
        Employees <asp:ListBox ID="ddl_emplyee_list" runat="server" SelectionMode="Multiple" />
        Follow-up date <asp:TextBox ID="txt_followup_date" runat="server" />
        Remarks <asp:TextBox ID="txt_remark_enq" runat="server" TextMode="MultiLine" />
        <asp:GridView ID="gv_add_multiple_product" runat="server" AutoGenerateColumns="false" ShowFooter="true">
            <Columns>
                <asp:TemplateField HeaderText="Product / Model">
                    <ItemTemplate>
                        <asp:Label ID="lbl_pid_gv" runat="server" />
                        <asp:DropDownList ID="ddl_product_name_gv_mul" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_product_name_gv_mul_SelectedIndexChanged" />
                        <asp:DropDownList ID="ddl_product_model_name" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_product_model_name_SelectedIndexChanged" />
                    </ItemTemplate>
                    <FooterTemplate><asp:Button ID="ButtonAdd" runat="server" Text="Add item" OnClick="ButtonAdd_Click" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Description"><ItemTemplate><asp:TextBox ID="txt_product_desc_gridview" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:TextBox ID="txt_quantity_gv" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Price"><ItemTemplate><asp:TextBox ID="txt_Price_gv" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Discount %"><ItemTemplate><asp:TextBox ID="txt_mul_pro_discount" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Total">
                    <ItemTemplate><asp:Label ID="txt_total_gv" runat="server" /> <asp:CheckBox ID="chk_delete" runat="server" /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbl_all_quo_total" runat="server" /></FooterTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btn_delete_item" runat="server" Text="Delete checked items" OnClick="btn_delete_item_Click" />
        <asp:LinkButton ID="lnknewproduct" runat="server" Text="New product" OnClick="lnknewproduct_Click" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" ValidationGroup="enq" />
        <asp:Label ID="lblInsert0" runat="server" />
    </asp:Panel>
</asp:Panel>

<%-- Report: which list, its summary headings and dates --%>
<asp:Panel ID="pln_show_Enq_Quo_reoprt" runat="server">
    <asp:RadioButton ID="rb_leads_report" runat="server" Text="Leads" GroupName="report" AutoPostBack="true" OnCheckedChanged="rb_leads_report_CheckedChanged" />
    <asp:RadioButton ID="rb_Enquiry_reoprt" runat="server" Text="Enquiries" GroupName="report" AutoPostBack="true" OnCheckedChanged="rb_Enquiry_reoprt_CheckedChanged" />
    <asp:RadioButton ID="rb_Quotation_report" runat="server" Text="Quotations" GroupName="report" AutoPostBack="true" OnCheckedChanged="rb_Quotation_report_CheckedChanged" />
    <asp:Label ID="lbl_heading_sales_performance_lead" runat="server" />
    <asp:Label ID="lbl_summary_reoprt_lead" runat="server" />
    <asp:Label ID="lbl_headning_lead" runat="server" />
    <asp:Label ID="lbl_Overall_lead" runat="server" />
    <asp:Label ID="lbl_heading_sales_performance_enq_quo" runat="server" />
    <asp:Label ID="lbl_heading_enq_quo" runat="server" />
    <asp:Label ID="lbl_headning_enq_quo" runat="server" />
    <asp:Label ID="lbl_Overall_enq_quo" runat="server" />
    <asp:Label ID="lbl_leads_date_msg" runat="server" Text="Lead dates (dd/mm/yyyy)" />
    <asp:TextBox ID="txt_lead_from_date_search" runat="server" />
    <asp:TextBox ID="txt_lead_to_date_search" runat="server" AutoPostBack="true" OnTextChanged="txt_lead_to_date_search_TextChanged" />
    <asp:Label ID="lbl_enq_quo_date_msg" runat="server" Text="Enquiry / quotation dates (dd/mm/yyyy)" />
    <asp:TextBox ID="txt_enq_quot_from_date_search" runat="server" />
    <asp:TextBox ID="txt_enq_quot_to_date_search" runat="server" AutoPostBack="true" OnTextChanged="txt_enq_quot_to_date_search_TextChanged" />
    <asp:Label ID="lbl_norecordes_found" runat="server" />
</asp:Panel>
<div id="div_lead_previ_next" runat="server">
    <asp:Button ID="btn_Previous_week" runat="server" Text="Previous month" CssClass="myButton" OnClick="btn_Previous_week_Click" />
    <asp:Label ID="lbl_month_name_year" runat="server" />
    <asp:Button ID="btnNextWeek" runat="server" Text="Next month" CssClass="myButton" OnClick="btnNextWeek_Click" />
</div>
<div id="div_enquiry_pre_next" runat="server">
    <asp:Button ID="btn_enquiry_previous_month" runat="server" Text="Previous month" CssClass="myButton" OnClick="btn_enquiry_previous_month_Click" />
    <asp:Button ID="btn_Enquiry_next" runat="server" Text="Next month" CssClass="myButton" OnClick="btn_Enquiry_next_Click" />
</div>
<div id="div_quotation_previ_next" runat="server">
    <asp:Button ID="btn_Quotation_previous" runat="server" Text="Previous month" CssClass="myButton" OnClick="btn_Quotation_previous_Click" />
    <asp:Button ID="btn_quotation_next" runat="server" Text="Next month" CssClass="myButton" OnClick="btn_quotation_next_Click" />
</div>
<asp:Label ID="lbl_show_enq_quotation_month_name" runat="server" />

<%-- Lead list and its search --%>
<asp:Panel ID="pnl_show_leads_grid" runat="server" Visible="false">
    Search <asp:DropDownList ID="ddl_search_lead" runat="server">
        <asp:ListItem>-Select-</asp:ListItem>
        <asp:ListItem Value="1">Customer Name</asp:ListItem>
        <asp:ListItem Value="2">Subject</asp:ListItem>
        <asp:ListItem Value="3">District/City</asp:ListItem>
        <asp:ListItem Value="4">State</asp:ListItem>
        <asp:ListItem Value="5">Grade</asp:ListItem>
        <asp:ListItem Value="6">Employee Wise</asp:ListItem>
    </asp:DropDownList>
    <asp:Label ID="Label59" runat="server" Text="Search value" />
    <asp:TextBox ID="txt_search_lead" runat="server" AutoPostBack="true" OnTextChanged="txt_search_lead_TextChanged" />
    <asp:DropDownList ID="ddl_district_lead_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_district_lead_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_state_lead_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_state_lead_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_employee_wise_leads_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_employee_wise_leads_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_lead_search_grade" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_lead_search_grade_SelectedIndexChanged"><asp:ListItem>-Select Grade-</asp:ListItem><asp:ListItem>Hot</asp:ListItem><asp:ListItem>Warm</asp:ListItem><asp:ListItem>Cold</asp:ListItem></asp:DropDownList>
    <asp:Button ID="btn_export" runat="server" Text="Export to Excel" OnClick="btn_export_Click" />
    <asp:Label ID="lbl_search_lead_msg" runat="server" />
    <asp:Label ID="lbl_delete_up_lead_msg" runat="server" />
    <asp:Label ID="lbl_lea" runat="server" />
    <asp:Label ID="lbl_chklead" runat="server" />
    <asp:GridView ID="gv_leads_list" runat="server" AutoGenerateColumns="false" AllowPaging="true"
        OnPageIndexChanging="gv_leads_list_PageIndexChanging" OnRowEditing="gv_leads_list_RowEditing"
        OnRowUpdating="gv_leads_list_RowUpdating" OnRowCancelingEdit="gv_leads_list_RowCancelingEdit">
        <Columns>
            <asp:TemplateField HeaderText="No.">
                <HeaderTemplate><asp:CheckBox ID="chk_all_lead" runat="server" AutoPostBack="true" OnCheckedChanged="selectAll_CheckedChangedlead" /></HeaderTemplate>
                <ItemTemplate><asp:CheckBox ID="chk_lead" runat="server" OnCheckedChanged="chk_CheckedChangedlead" /><asp:Label ID="lbl_lead_rowid1" runat="server" Text='<%# Eval("Rowid") %>' /></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbl_lead_rowid" runat="server" Text='<%# Eval("Rowid") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Customer">
                <ItemTemplate><%# Eval("CName") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_lead_cust_name" runat="server" Text='<%# Eval("CName") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Person">
                <ItemTemplate><%# Eval("PName") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_lead_person_name" runat="server" Text='<%# Eval("PName") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Date"><ItemTemplate><%# Eval("EnquiredDate") %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="State">
                <ItemTemplate><%# Eval("CrState") %></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lblstate_lead" runat="server" Text='<%# Eval("CrState") %>' Visible="false" /><asp:DropDownList ID="ddl_lead_state" runat="server" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="District/City">
                <ItemTemplate><%# Eval("district") %></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbllead_city_edit" runat="server" Text='<%# Eval("district") %>' Visible="false" /><asp:DropDownList ID="ddldistrict_lead" runat="server" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Mobile / Email">
                <ItemTemplate><%# Eval("mobile") %> <%# Eval("email") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_lead_mobile" runat="server" Text='<%# Eval("mobile") %>' /><asp:TextBox ID="txt_lead_email" runat="server" Text='<%# Eval("email") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Subject">
                <ItemTemplate><%# Eval("sub") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_lead_sub" runat="server" Text='<%# Eval("sub") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Employee">
                <ItemTemplate><%# Eval("EmpName") %></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbl_employee_code_val_lead" runat="server" Text='<%# Eval("EMP_code") %>' Visible="false" /><asp:CheckBoxList ID="ddl_lead_employee_update" runat="server" ClientIDMode="AutoID" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lnk_convert_to_enquiry" runat="server" Text="Convert" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_convert_to_enquiry_Click" />
                    <asp:LinkButton ID="lnk_convert_lead_to_order" runat="server" Text="Order" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_convert_lead_to_order_Click" />
                    <asp:LinkButton ID="lnkleadclose1" runat="server" Text="Close" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnkleadclose1_Click1" />
                    <asp:LinkButton ID="lnkDelete_lead" runat="server" Text="Delete" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnkDelete_lead_Click" />
                    <a href="#" onclick="return followups('Lead', '<%# Eval("Rowid") %>')">Follow-ups</a>
                    <a href="#" onclick="return remark('<%# Eval("Rowid") %>')">Remark</a>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="close_lead" runat="server" Text="Close selected" OnClick="close_lead_Click" Visible="false" />
</asp:Panel>

<%-- Enquiry / quotation search --%>
<asp:Panel ID="pnl_search_cust" runat="server" Visible="false">
    Search <asp:DropDownList ID="ddl_search_value" runat="server">
        <asp:ListItem>-Select-</asp:ListItem>
        <asp:ListItem Value="1">Customer Name</asp:ListItem>
        <asp:ListItem Value="2">Person Name</asp:ListItem>
        <asp:ListItem Value="3">Product Name</asp:ListItem>
        <asp:ListItem Value="4">Model Name</asp:ListItem>
        <asp:ListItem Value="5">Area/Region</asp:ListItem>
        <asp:ListItem Value="6">State</asp:ListItem>
        <asp:ListItem Value="7">District/City</asp:ListItem>
        <asp:ListItem Value="8">Grade</asp:ListItem>
        <asp:ListItem Value="9">Employee Wise</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="txt_search" runat="server" AutoPostBack="true" OnTextChanged="txt_search_TextChanged" />
    <asp:DropDownList ID="ddl_all_data" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_all_data_SelectedIndexChanged" />
    <asp:Label ID="lbl_model_name_dropdown" runat="server" />
    <asp:DropDownList ID="ddl_model_name" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_model_name_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_AreaName_list" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddl_AreaName_list_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_state_enq_quotation_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_state_enq_quotation_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_dist_city_enq_quotation_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dist_city_enq_quotation_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_employee_wise_search" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_employee_wise_search_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_search_grade" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_search_grade_SelectedIndexChanged"><asp:ListItem>-Select Grade-</asp:ListItem><asp:ListItem>Hot</asp:ListItem><asp:ListItem>Warm</asp:ListItem><asp:ListItem>Cold</asp:ListItem></asp:DropDownList>
    <asp:Button ID="btn_search_quotation" runat="server" Text="Search" OnClick="btn_search_quotation_Click" />
    <asp:Button ID="btn_exp1" runat="server" Text="Export to Excel" OnClick="btn_exp1_Click" />
    <asp:Label ID="lbl_no_search" runat="server" />
</asp:Panel>

<%-- Enquiry list --%>
<asp:Panel ID="pnlshowmodel" runat="server" Visible="false">
    <asp:Label ID="lbl_delete_up_enq_mag" runat="server" />
    <asp:Label ID="lbl_chkenq" runat="server" />
    <asp:Label ID="selectrec" runat="server" />
    <asp:GridView ID="gvShowModelDetails" runat="server" AutoGenerateColumns="false" AllowPaging="true"
        OnRowDataBound="gvShowModelDetails_RowDataBound" OnPageIndexChanging="gvShowModelDetails_PageIndexChanging"
        OnRowEditing="gvShowModelDetails_RowEditing" OnRowCancelingEdit="gvShowModelDetails_RowCancelingEdit"
        OnRowUpdating="gvShowModelDetails_RowUpdating">
        <Columns>
            <asp:TemplateField HeaderText="No.">
                <HeaderTemplate><asp:CheckBox ID="chk_all" runat="server" AutoPostBack="true" OnCheckedChanged="selectAll_CheckedChanged" /></HeaderTemplate>
                <ItemTemplate><asp:CheckBox ID="chk" runat="server" OnCheckedChanged="chk_CheckedChanged" /><asp:Label ID="lbl_enq_rowid1" runat="server" Text='<%# Eval("Rowid") %>' /></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbl_enq_rowid" runat="server" Text='<%# Eval("Rowid") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Customer">
                <ItemTemplate><asp:Label ID="lblCrName" runat="server" Text='<%# Eval("CName") %>' /></ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lbl_cust_cid" runat="server" Text='<%# Eval("CID") %>' Visible="false" />
                    <asp:Label ID="lbl_cust_name_enquiry" runat="server" Text='<%# Eval("CName") %>' />
                    <asp:DropDownList ID="ddl_update_customer_to_Enquiry" runat="server" DataTextField="CrName" DataValueField="CID" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Person">
                <ItemTemplate><asp:Label ID="lblQuoteSendToPName" runat="server" Text='<%# Eval("PName") %>' /></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_PName_enq" runat="server" Text='<%# Eval("PName") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Mobile / Email">
                <ItemTemplate><%# Eval("PMobile_No") %> <%# Eval("PEmail_id") %></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_PrMobile_No" runat="server" Text='<%# Eval("PMobile_No") %>' /><asp:TextBox ID="txt_PrEmail_id" runat="server" Text='<%# Eval("PEmail_id") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Product / Model">
                <ItemTemplate><%# Eval("PrName") %> <%# Eval("ModelName") %></ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lblPrName_edit" runat="server" Text='<%# Eval("PrName") %>' Visible="false" />
                    <asp:Label ID="lblMName1_edit" runat="server" Text='<%# Eval("ModelName") %>' Visible="false" />
                    <asp:DropDownList ID="ddlProduct_name" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_name_SelectedIndexChanged" />
                    <asp:DropDownList ID="ddl_modelName" runat="server" AppendDataBoundItems="true" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="State / District">
                <ItemTemplate><%# Eval("CrState") %> <asp:Label ID="lbldistrict" runat="server" Text='<%# Eval("district") %>' /></ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lblstate_enqu" runat="server" Text='<%# Eval("CrState") %>' Visible="false" />
                    <asp:Label ID="lbllead_city_edit_enqu" runat="server" Text='<%# Eval("district") %>' Visible="false" />
                    <asp:DropDownList ID="ddl_enquiry_state" runat="server" />
                    <asp:DropDownList ID="ddldistrict_enquiry" runat="server" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Date"><ItemTemplate><%# Eval("EnquiredDate11") %> <asp:Label ID="lbl_enq_quo_id" runat="server" Text='<%# Eval("enq_quo_no") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Employee">
                <ItemTemplate><%# Eval("EmpName") %></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lbl_employee_code_val" runat="server" Text='<%# Eval("EMP_code") %>' Visible="false" /><asp:CheckBoxList ID="ddl_enquiry_employee_update" runat="server" ClientIDMode="AutoID" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:Label ID="lbl_rowid_enquiry" runat="server" Text='<%# Eval("Rowid") %>' Visible="false" />
                    <asp:Label ID="lbl_cust_cid_itemtemp" runat="server" Text='<%# Eval("CID") %>' Visible="false" />
                    <asp:LinkButton ID="lnk_convert_enquiry_to_quotation" runat="server" Text="To quotation" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_convert_enquiry_to_quotation_Click" />
                    <asp:LinkButton ID="lnk_convert_Enquiry_to_order" runat="server" Text="Order" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_convert_Enquiry_to_order_Click" />
                    <asp:LinkButton ID="lnk_create_proforma_invoice_enquiry" runat="server" Text="Proforma invoice" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_create_proforma_invoice_Click" />
                    <asp:LinkButton ID="lnkCustomer_Name_enquiry" runat="server" Text="Add to customers" CommandName="Enquiry" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_add_customer_master_Click" />
                    <asp:LinkButton ID="lnkclose1" runat="server" Text="Close" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnkclose1_Click" />
                    <a href="#" onclick="return followups('Enquiry', '<%# Eval("Rowid") %>')">Follow-ups</a>
                    <a href="#" onclick="return products('<%# Eval("Rowid") %>')">Products</a>
                    <a href="#" onclick="return persons('<%# Eval("CID") %>')">Persons</a>
                    <a href="#" onclick="return mobiles('<%# Eval("Rowid") %>')">Mobiles</a>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="closedenq" runat="server" Text="Close selected" OnClick="close_Click" Visible="false" />
    <asp:Button ID="follwup_update_submit" runat="server" Text="Follow-up" Visible="false" />
</asp:Panel>

<%-- Quotation list --%>
<asp:Panel ID="pnlgvemp" runat="server">
    <asp:Label ID="lbl_quotation_up_dele_msg" runat="server" />
    <asp:Label ID="lbl_chkquo" runat="server" />
    <asp:Label ID="lbl_quot" runat="server" />
    <asp:GridView ID="gvEmp" runat="server" AutoGenerateColumns="false"
        OnRowEditing="gvEmp_RowEditing" OnRowUpdating="gvEmp_RowUpdating"
        OnRowCancelingEdit="gvEmp_RowCancelingEdit" OnRowDataBound="gvEmp_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="No.">
                <HeaderTemplate><asp:CheckBox ID="chk_all_quotation" runat="server" AutoPostBack="true" OnCheckedChanged="selectAll_Quotation" /></HeaderTemplate>
                <ItemTemplate><asp:CheckBox ID="chk_Quotation" runat="server" OnCheckedChanged="chk_Quotation" /><asp:Label ID="lbl_quo_rowid" runat="server" Text='<%# Eval("Rowid") %>' /></ItemTemplate>
                <EditItemTemplate><asp:Label ID="lblRowid_quotation" runat="server" Text='<%# Eval("Rowid") %>' /><asp:Label ID="lbl_quo_rowid1" runat="server" Text='<%# Eval("Rowid") %>' Visible="false" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Customer">
                <ItemTemplate>
                    <asp:Label ID="lbl_cust_name_quot" runat="server" Text='<%# Eval("CName") %>' />
                    <asp:LinkButton ID="lnk_add_customer_master" runat="server" Text="Add to customers" CommandName="Quotation" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_add_customer_master_Click" />
                </ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lbl_cid" runat="server" Text='<%# Eval("cid") %>' Visible="false" />
                    <asp:Label ID="llbl_cust_name" runat="server" Text='<%# Eval("CName") %>' />
                    <asp:DropDownList ID="ddl_update_customer_to_quotation" runat="server" DataTextField="CrName" DataValueField="CID" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Person">
                <ItemTemplate><asp:Label ID="lblQuoteSendToPName6" runat="server" Text='<%# Eval("PName") %>' /></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="txt_person_name" runat="server" Text='<%# Eval("PName") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Mobile / Email / Reference">
                <ItemTemplate><%# Eval("PMobile_NO") %> <%# Eval("PEmail_id") %> <%# Eval("reference") %></ItemTemplate>
                <EditItemTemplate>
                    <asp:TextBox ID="txt_PrMobile_No_quo" runat="server" Text='<%# Eval("PMobile_NO") %>' />
                    <asp:TextBox ID="txt_PrEmail_id_quo" runat="server" Text='<%# Eval("PEmail_id") %>' />
                    <asp:TextBox ID="txt_Reference" runat="server" Text='<%# Eval("reference") %>' />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Product / Model">
                <ItemTemplate><%# Eval("PrName") %> <%# Eval("ModelName") %></ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lblPrName_edit_quotation" runat="server" Text='<%# Eval("PrName") %>' Visible="false" />
                    <asp:Label ID="lblMName1_edit_quotation" runat="server" Text='<%# Eval("ModelName") %>' Visible="false" />
                    <asp:DropDownList ID="ddlProduct_name_quotation" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_name_quotation_SelectedIndexChanged" />
                    <asp:DropDownList ID="ddl_modelName_quotation" runat="server" AppendDataBoundItems="true" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="State">
                <ItemTemplate><%# Eval("CrState") %></ItemTemplate>
                <EditItemTemplate>
                    <asp:Label ID="lblstate_quotation" runat="server" Text='<%# Eval("CrState") %>' Visible="false" />
                    <asp:Label ID="lbllead_city_edit_quottion" runat="server" Text='<%# Eval("district") %>' Visible="false" />
                    <asp:DropDownList ID="ddl_quotation_state" runat="server" />
                    <asp:DropDownList ID="ddldistrict_quotation" runat="server" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="District/City"><ItemTemplate><asp:Label ID="lbldistrict" runat="server" Text='<%# Eval("district") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Quotation">
                <ItemTemplate>
                    <%# Eval("enq_quo_date") %>
                    <asp:Label ID="lbl_quotation_no" runat="server" Text='<%# Eval("enq_quo_no") %>' Visible="false" />
                    <asp:HyperLink ID="hyper_pdflink" runat="server" Text="PDF" NavigateUrl='<%# Eval("pdf_url") %>' />
                    <asp:Label ID="lbl_pdf" runat="server" Text='<%# Eval("pdf_url") %>' Visible="false" />
                    <asp:Label ID="lbl_cid_zero_check" runat="server" Text='<%# Eval("cid") %>' Visible="false" />
                    <asp:Label ID="lbl_enq_quo_id" runat="server" Text='<%# Eval("enq_quo_no") %>' Visible="false" />
                    <asp:Label ID="lbl_rowid_e_q" runat="server" Text='<%# Eval("Rowid") %>' Visible="false" />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Employee">
                <ItemTemplate><%# Eval("EmpName") %></ItemTemplate>
                <EditItemTemplate><asp:CheckBoxList ID="ddl_quotation_employee_update" runat="server" ClientIDMode="AutoID" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lnk_Revise_Quotation" runat="server" Text="Revise" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_Revise_Quotation_Click" />
                    <asp:LinkButton ID="lnk_convert_Quotation_to_order" runat="server" Text="Order" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnk_convert_Quotation_to_order_Click" />
                    <asp:LinkButton ID="lnkclose" runat="server" Text="Close" CommandArgument='<%# Eval("Rowid") %>' OnClick="lnkclose_Click" />
                    <a href="#" onclick="return followups('Quotation', '<%# Eval("Rowid") %>')">Follow-ups</a>
                    <a href="#" onclick="return products('<%# Eval("Rowid") %>')">Products</a>
                    <a href="#" onclick="return budgetary('<%# Eval("Rowid") %>')">Budgetary offer</a>
                    <a href="#" onclick="return persons('<%# Eval("cid") %>')">Persons</a>
                    <a href="#" onclick="return mobiles('<%# Eval("Rowid") %>')">Mobiles</a>
                    <a href="#" onclick="return employees('<%# Eval("Rowid") %>')">Employees</a>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="close_quotation" runat="server" Text="Close selected" OnClick="close_quotation_Click" Visible="false" />
</asp:Panel>

<%-- Popup: close a lead / enquiry / quotation with a reason --%>
<asp:Panel ID="pnl_delete_close" runat="server">
    Reason <asp:DropDownList ID="ddl_delete_close_reason" runat="server" AppendDataBoundItems="true" />
    <asp:Label ID="lbl_no_tour_msg" runat="server" />
    <asp:Button ID="btn_yes_delete_close" runat="server" Text="Close it" OnClick="btn_yes_delete_close_Click" />
    <asp:Button ID="btn_no_delete_close" runat="server" Text="Cancel" OnClick="btn_no_delete_close_Click" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="ModalPopupExtender_delete_close" runat="server" PopupControlID="pnl_delete_close" />

<%-- Popup: add a product group / product / model --%>
<asp:Panel ID="pnl_new_product" runat="server">
    Group <asp:DropDownList ID="ddlgroupname_list" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlgroupname_list_SelectedIndexChanged" />
    <asp:TextBox ID="txtGroupName" runat="server" Visible="false" />
    <asp:Button ID="btnAddgroupnam" runat="server" Text="New group" OnClick="btnAddgroupname_Click" />
    <asp:Button ID="btnshowexist" runat="server" Text="Existing groups" OnClick="btnshowexist_Click" />
    Product <asp:DropDownList ID="ddlPName" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlPName_SelectedIndexChanged" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="ddlPName" InitialValue="-Select-" ValidationGroup="product" ErrorMessage="Select a product." />
    <asp:TextBox ID="txtPName" runat="server" Visible="false" />
    <asp:Button ID="btnAddProductName" runat="server" Text="New product" OnClick="btnAddProductName_Click" />
    <asp:Button ID="btnExistproduct" runat="server" Text="Existing products" OnClick="btnExistproduct_Click" />
    Model <asp:TextBox ID="txtMName" runat="server" AutoPostBack="true" OnTextChanged="txtMName_TextChanged" />
    Make <asp:TextBox ID="txt_product_make" runat="server" />
    Code <asp:TextBox ID="txt_product_code" runat="server" />
    Tax <asp:TextBox ID="txt_product_tax" runat="server" />
    Description <asp:TextBox ID="txtDescription" runat="server" />
    Price <asp:TextBox ID="txtPrice" runat="server" />
    <asp:HiddenField ID="hf_model_name_exist" runat="server" />
    <asp:Button ID="Button2" runat="server" Text="Save" OnClick="Button2_Click" ValidationGroup="product" OnClientClick="if (document.getElementById('hf_model_name_exist').value == '1') return false;" />
    <asp:LinkButton ID="Linknewproductclose" runat="server" Text="Close" OnClick="Linknewproductclose_Click" />
    <asp:Label ID="lblInsert" runat="server" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mp1" runat="server" PopupControlID="pnl_new_product" />

<%-- Page methods: the row links of the lists open this panel; the script posts JSON ({parameter: value}) to
     EnquiryMaster.aspx/<method> and shows the answer ({"d": a DataSet's XML, an array, or "0" after a save}). --%>
<div id="pm_panel" hidden>
    <b id="pm_title"></b> <a href="#" onclick="pm_get('pm_panel').hidden = true; return false;">Close</a>
    <div id="pm_out"></div>
    <div id="pm_followup" hidden>
        Discussion points <textarea id="pm_points"></textarea>
        Person <input id="pm_person" />
        Next follow-up date <input id="pm_next" type="date" />
        <input type="button" value="Save follow-up" onclick="addFollowup()" />
    </div>
    <div id="pm_assign" hidden>
        <select id="pm_employees" multiple></select>
        <input type="button" value="Assign" onclick="assignEmployees()" />
    </div>
</div>
<script type="text/javascript">
    var row = {};   // the record the panel shows: kind (Lead, Enquiry, Quotation) and Rowid
    function pm_get(id) { return document.getElementById(id); }
    function user() { return pm_get('hf_user_id').value; }
    function pm(method, args, done) {
        var x = new XMLHttpRequest();
        x.open('POST', 'EnquiryMaster.aspx/' + method);
        x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        x.onload = function () { done(x.status == 200 ? JSON.parse(x.responseText).d : [{ error: x.status + ' ' + x.statusText }]); };
        x.send(JSON.stringify(args));
        return false;
    }
    // The rows of an answer, each as {column: text}: a DataSet's XML has one element per row, an array one object.
    function rows(d) {
        if (typeof d != 'string') return d;
        var list = [], doc = new DOMParser().parseFromString(d, 'text/xml');
        for (var r = doc.documentElement.firstElementChild; r; r = r.nextElementSibling) {
            var o = {};
            for (var c = r.firstElementChild; c; c = c.nextElementSibling) o[c.tagName] = c.textContent;
            list.push(o);
        }
        return list;
    }
    function show(heading, d, link) {
        var div = pm_get('pm_out').appendChild(document.createElement('div')), list = rows(d);
        div.appendChild(document.createElement('b')).textContent = heading + (list.length ? '' : ': none');
        list.forEach(function (o) {
            var li = div.appendChild(document.createElement('li'));
            li.textContent = Object.keys(o).filter(function (k) { return k != '__type'; }).map(function (k) { return o[k]; }).join(' | ') + ' ';
            if (link) {
                var a = li.appendChild(document.createElement('a'));
                a.href = '#'; a.textContent = link.text; a.onclick = function () { return link.go(o); };
            }
        });
    }
    function openPanel(kind, id, title) {
        row = { kind: kind, id: id };
        pm_get('pm_title').textContent = kind + ' ' + id + ': ' + title;
        pm_get('pm_out').innerHTML = '';
        pm_get('pm_followup').hidden = pm_get('pm_assign').hidden = true;
        pm_get('pm_panel').hidden = false;
    }
    function followups(kind, id) {
        openPanel(kind, id, 'follow-ups');
        pm_get('pm_followup').hidden = false;
        if (kind == 'Lead') pm('bind_Lead_follow_up_list_val', { enq_quot_lead: id }, function (d) { show('Follow-ups', d); });
        if (kind == 'Enquiry') {
            pm('bind_Enquiry_follow_up', { enq_quot_lead: id }, function (d) { show('Follow-ups', d); });
            pm('bind_Lead_follow_up', { enq_quot_lead: id, userid: user() }, function (d) { show('Follow-ups of the lead it came from', d); });
        }
        if (kind == 'Quotation') {
            pm('bind_Quotation_follow_up', { enq_quot_lead: id }, function (d) { show('Follow-ups', d); });
            pm('bind_Enquiry_convert_follow_up', { enq_quot_lead: id, userid: user() }, function (d) { show('Follow-ups of the enquiry it came from', d); });
        }
        return false;
    }
    function addFollowup() {
        pm('Add_Follow_up_updates', { Disccusspoints: pm_get('pm_points').value, Person_name: pm_get('pm_person').value, enq_quot_id: row.id,
            EID: pm_get('hf_employee_id').value, FollowupDate: pm_get('pm_next').value, userid: user() }, function () {
            pm_get('pm_points').value = pm_get('pm_person').value = pm_get('pm_next').value = '';
            followups(row.kind, row.id);
        });
    }
    function remark(id) {
        openPanel('Lead', id, 'remark');
        return pm('Show_Remark', { Rowid: id, user_id: user() }, function (d) { show('Remark', d); });
    }
    function products(id) {
        openPanel('Record', id, 'product lines');
        return pm('bind_enq_quot_product_details', { enq_quot_id: id, userid: user() }, function (d) {
            show('Product lines', d, { text: 'Models', go: function (o) { return models(o.pid); } });
        });
    }
    function budgetary(id) {
        openPanel('Quotation', id, 'budgetary offer');
        return pm('bind_enq_quot_product_detailsBudgetary_Offer', { enq_quot_id: id }, function (d) {
            show('Budgetary offer items', d, { text: 'Models', go: function (o) { return models(o.pid); } });
        });
    }
    function models(pid) {
        return pm('bind_Product_model_name_list', { PID: pid }, function (d) { show('Models of the product', d); });
    }
    function persons(cid) {
        openPanel('Customer', cid, 'persons');
        return pm('bind_customer_person_list', { _CID_val: cid, userid: user() }, function (d) {
            show('Persons', d, { text: 'Details', go: function (o) { return person(String(o.Person_id)); } });
        });
    }
    function person(id) {
        return pm('bind_person_list', { _CID_val: id, userid: user() }, function (d) { show('Person ' + id, d); });
    }
    function mobiles(id) {
        openPanel('Record', id, 'mobile numbers');
        return pm('find_person_mobile_no', { CID: id, user_id: user() }, function (d) { show("Mobile numbers of the customer's persons", d); });
    }
    function employees(id) {
        openPanel('Quotation', id, 'employees');
        pm_get('pm_assign').hidden = false;
        return pm('Getmployeelist', { userid: user() }, function (d) {
            var list = pm_get('pm_employees');
            list.innerHTML = '';
            rows(d).forEach(function (o) { list.add(new Option(o.EName + ' (' + o.ECode + ')', o.ECode)); });
        });
    }
    function assignEmployees() {
        var codes = [].filter.call(pm_get('pm_employees').options, function (o) { return o.selected; }).map(function (o) { return o.value; });
        pm('update_quotation_assign_employee_list', { enq_quot_id: row.id, _EmpCode: codes.join(','), userid: user() }, function () {
            show('Assigned', [{ codes: codes.join(', ') }]);
        });
    }
</script>
</form>
</body>
</html>
