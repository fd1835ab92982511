/*
 * Exercises the lead side of the enquiry page through posts from a signed-in Site, reading results
 * from labels and grid text and checking stored rows with Db queries. Row and Option search the
 * returned HTML for a grid row's naming-container prefix or an option's value, so tests can post
 * events on controls whose names depend on row order and on seeded ids. AddLead and AddLine wrap
 * the multi-step form filling; AddLine relies on each product choice being posted before the model
 * list is read. Most tests tag their names with a fresh six-character id so that their searches
 * find only their own rows.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

/// <summary>The lead jobs of the enquiry page: add, list, search, edit, delete, close, convert, the new-customer
/// sub-form and the newly sent leads. Tests that need an empty list of their own sign in as their own company.</summary>
public class LeadTests
{
    const string Page = "Admin/EnquiryMaster.aspx";
    /// <summary>
    /// Six hex characters of a new GUID, enough to keep one run's names apart from earlier runs.
    /// </summary>
    static string Id() => Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Read on each use, in the day/month/year form the page's date boxes take.
    /// </summary>
    static string Today => DateTime.Now.ToString("dd/MM/yyyy");
    static string Month(int add) => DateTime.Now.AddMonths(add).ToString("MMMM yyyy", CultureInfo.InvariantCulture);
    static string Grid(Site site) => site.Text("gv_leads_list");
    /// <summary>
    /// Counts rows by the rowid label each data row renders, so pager rows are not counted.
    /// </summary>
    static int Rows(Site site) => Regex.Matches(site.Html, "id=\"gv_leads_list_ctl\\d+_lbl_lead_rowid1").Count;
    static int Scalar(string sql) => Convert.ToInt32(Db.Scalar(sql));
    /// <summary>The naming-container prefix (gv_leads_list$ctlNN$) of the lead list's row that shows this text.</summary>
    static string Row(Site site, string text) => "gv_leads_list$ctl" + Regex.Match(site.Html,
        "gv_leads_list_ctl(\\d+)_lbl_lead_rowid1_\\d+\">\\d+</span></td><td>(?:(?!</tr>).)*" + Regex.Escape(text), RegexOptions.Singleline).Groups[1].Value + "$";

    /// <summary>The value of the option with this text in the list with this id.</summary>
    static string Option(Site site, string id, string text)
    {
        // Takes the inner HTML of the select with this id; the lazy match stops at its own closing
        // tag.
        var list = Regex.Match(site.Html, "<select[^>]*id=\"" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        // Returns an empty string when no option has exactly this text, which the close test uses
        // to assert that an option is absent.
        return Regex.Match(list, "value=\"([^\"]*)\">" + Regex.Escape(text) + "</option>").Groups[1].Value;
    }

    static async Task Choose(Site site, string name, string value)
    {
        // Posting with the control as event target stands in for its autopostback, so lists that
        // depend on it are refilled before the next read.
        site.Set(name, value);
        await site.Post(eventTarget: site.NameOf(name));
    }

    /// <summary>Fills the lead form (state 1 Maharashtra, 2 Karnataka, 3 Gujarat) and submits it.</summary>
    static async Task AddLead(Site site, string name, string district = "Pune", string state = "1", string grade = "Hot", params string[] employees)
    {
        site.Set("txtCustNm", name); site.Set("txt_Dist", district); site.Set("ddl_state_list_lead", state);
        site.Set("txtSub", "subject " + name); site.Set("txtEmailId1", "lead@example.com"); site.Set("txtMoNo1", "9811100000");
        site.Set("ddl_lead_grade", grade); site.Set("txt_remarks", "call back");
        // The employee list allows several choices: the old value is removed, the first choice
        // becomes the form value and the rest are sent as extra pairs with the same name, one pair
        // per chosen employee.
        site.Form.Remove("ddl_employee_lead");
        if (employees.Length > 0) site.Form["ddl_employee_lead"] = employees[0];
        await site.Post("btnSubmit1", null, "", employees.Skip(1).Select(e => ("ddl_employee_lead", e)).ToArray());
        // Every caller expects the insert to succeed, so a failed add stops the test here.
        Assert.Equal("Record inserted successfully", site.Text("lblInsert1"));
    }

    /// <summary>Shows the leads and searches them by customer name.</summary>
    static async Task ShowLeads(Site site, string name)
    {
        await site.Post("btn_show_leads");
        // Search type 1 matches the customer name; the search test uses 2 to match the subject.
        site.Set("ddl_search_lead", "1");
        await Choose(site, "txt_search_lead", name);
    }

    [Fact]
    public async Task A_lead_is_added_with_its_assigned_employees()
    {
        var name = "Lead add " + Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, name, "Pune", "1", "Hot", "E001", "E002");
        await ShowLeads(site, name);
        // After the contact fields and subject, the assigned employees' names are listed, joined
        // by commas.
        Assert.Contains($"Maharashtra Pune 9811100000 lead@example.com subject {name} Admin User, Ravi Kumar", Grid(site));
        var flag = $"select a.sendflag from Add_Multiple_ECode a join EnquiryMaster e on e.Rowid = a.Rowid where e.CName = '{name}' and a.Status = 'Lead' and a.ECode = ";
        // E001's link row keeps sendflag 0 while E002's gets 1; the newly-sent test below reads
        // this flag.
        Assert.Equal(0, Scalar(flag + "'E001'"));
        Assert.Equal(1, Scalar(flag + "'E002'"));
    }

    [Fact]
    public async Task The_lead_list_shows_all_leads_by_pages_by_month_and_by_date_range()
    {
        using var site = await Site.SignIn(Page + "?type=Leads", userId: 72);
        // Eleven leads, one more than a page of ten, so the list needs a second page.
        for (int i = 1; i <= 11; i++) await AddLead(site, $"List lead {i:00}");
        await site.Post("btn_show_leads");
        Assert.Equal("11 Records Found.", site.Text("lbl_search_lead_msg"));
        Assert.Equal(10, Rows(site));
        // The first lead added falls to page 2.
        Assert.DoesNotContain("List lead 01", Grid(site));
        await site.Post(eventTarget: "gv_leads_list", eventArgument: "Page$2");
        Assert.Equal(1, Rows(site));
        Assert.Contains("List lead 01", Grid(site));
        await site.Post("btn_export");
        // Export renders all records without paging, so all 11 distinct names appear; Distinct
        // allows for names that appear more than once.
        Assert.Equal(11, Regex.Matches(site.Html, "List lead \\d\\d").Select(m => m.Value).Distinct().Count());

        using var report = await Site.SignIn(Page + "?type=Report&tp=l", userId: 72);
        report.Set("txt_lead_from_date_search", "01/07/2019");
        await Choose(report, "txt_lead_to_date_search", "31/07/2019");
        // A range in an earlier month finds none of the leads added today.
        Assert.Equal("No Records Found.", report.Text("lbl_norecordes_found"));
        Assert.Equal(0, Rows(report));
        // Today[2..] drops the day digits, so prefixing 01 gives the first of the current month.
        report.Set("txt_lead_from_date_search", "01" + Today[2..]);
        await Choose(report, "txt_lead_to_date_search", Today);
        Assert.Equal("11 Records Found.", report.Text("lbl_search_lead_msg"));

        report.Set("report", "rb_leads_report");
        // Switching to the monthly report starts on the current month and lists its leads.
        await report.Post(eventTarget: "rb_leads_report");
        Assert.Equal(Month(0), report.Text("lbl_month_name_year"));
        Assert.Equal("11 Records Found.", report.Text("lbl_search_lead_msg"));
        await report.Post("btn_Previous_week");
        Assert.Equal(Month(-1), report.Text("lbl_month_name_year"));
        Assert.Equal("No Records Found.", report.Text("lbl_search_lead_msg"));
        Assert.Equal(0, Rows(report));
        await report.Post("btnNextWeek");
        Assert.Equal(Month(0), report.Text("lbl_month_name_year"));
        // Back on the current month, the grid shows its first page of 10.
        Assert.Equal(10, Rows(report));
        await report.Post("btnNextWeek");
        Assert.Equal(Month(0), report.Text("lbl_month_name_year"));
        // Next does not move past the current month, and the button renders disabled.
        Assert.Matches("<input[^>]*name=\"btnNextWeek\"[^>]*disabled=\"disabled\"", report.Html);
    }

    [Fact]
    public async Task Leads_are_searched_by_district_state_employee_grade_and_text()
    {
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, "Search A " + id, "Pune", "1", "Hot", "E001");
        await AddLead(site, "Search B " + id, "Bengaluru", "2", "Cold", "E002");
        await site.Post("btn_show_leads");
        // Each filter alone separates B from A: district, state by the option value read for
        // Karnataka, employee code and grade.
        foreach (var (list, value) in new[] { ("ddl_district_lead_search", "Bengaluru"), ("ddl_state_lead_search", Option(site, "ddl_state_lead_search", "Karnataka")),
                     ("ddl_employee_wise_leads_search", "E002"), ("ddl_lead_search_grade", "Cold") })
        {
            await Choose(site, list, value);
            Assert.Contains("Search B " + id, Grid(site));
            Assert.DoesNotContain("Search A " + id, Grid(site));
        }
        // Type 2 matches the subject, which AddLead sets to "subject " plus the name.
        site.Set("ddl_search_lead", "2");
        await Choose(site, "txt_search_lead", "subject Search A " + id);
        Assert.Equal("1 Records Found.", site.Text("lbl_search_lead_msg"));
        Assert.Contains("Search A " + id, Grid(site));
    }

    [Fact]
    public async Task A_lead_is_edited_in_its_row()
    {
        var name = "Edit lead " + Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, name, "Pune", "1", "Hot", "E001", "E002");
        await ShowLeads(site, name);
        // The searched lead is the grid's first data row, whose naming container is ctl02.
        Assert.Equal("gv_leads_list$ctl02$", Row(site, name));
        // Edit$0 puts row index 0 into edit mode.
        await site.Post(eventTarget: "gv_leads_list", eventArgument: "Edit$0");
        site.Set("gv_leads_list$ctl02$txt_lead_person_name", "Meera Joshi");
        // The edit row's state list is read from the rendered HTML to get Gujarat's option value.
        site.Set("gv_leads_list$ctl02$ddl_lead_state", Option(site, "gv_leads_list_ctl02_ddl_lead_state_0", "Gujarat"));
        site.Set("gv_leads_list$ctl02$ddldistrict_lead", "Ahmedabad");
        site.Set("gv_leads_list$ctl02$txt_lead_sub", "Valves instead");
        // Edit-row employee choices post one field per item index: dropping index 1 unassigns the
        // second employee and setting index 2 to E003 assigns the third.
        site.Form.Remove("gv_leads_list$ctl02$ddl_lead_employee_update$1");
        site.Form["gv_leads_list$ctl02$ddl_lead_employee_update$2"] = "E003";
        // ctl00 inside the edit row is its update button.
        await site.Post(eventTarget: "gv_leads_list$ctl02$ctl00");
        Assert.Equal("Record Updated successfully.", site.Text("lblInsert1"));
        Assert.Contains($"{name} Meera Joshi", Grid(site));
        Assert.Contains("Gujarat Ahmedabad 9811100000 lead@example.com Valves instead Admin User, Sita Rao", Grid(site));
        var codes = $"select count(*) from Add_Multiple_ECode a join EnquiryMaster e on e.Rowid = a.Rowid where e.CName = '{name}' and a.ECode = ";
        // E003 now has a link row and E002's is gone.
        Assert.Equal(1, Scalar(codes + "'E003'"));
        Assert.Equal(0, Scalar(codes + "'E002'"));
    }

    [Fact]
    public async Task A_lead_edit_matches_employees_by_their_whole_code()
    {
        // The lead is assigned only E0010, whose code begins with E001.
        Records.EmployeeE0010();
        var name = "Code lead " + Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, name, "Pune", "1", "Hot", "E0010");
        await ShowLeads(site, name);
        await site.Post(eventTarget: "gv_leads_list", eventArgument: "Edit$0");
        Assert.False(site.Form.ContainsKey("gv_leads_list$ctl02$ddl_lead_employee_update$0"));   // Admin User is not shown as assigned
        // Choosing the first item on update must store E001 as a link row of its own.
        site.Form["gv_leads_list$ctl02$ddl_lead_employee_update$0"] = "E001";
        await site.Post(eventTarget: "gv_leads_list$ctl02$ctl00");
        Assert.Equal(1, Scalar($"select count(*) from Add_Multiple_ECode a join EnquiryMaster e on e.Rowid = a.Rowid where e.CName = '{name}' and a.ECode = 'E001'"));
    }

    [Fact]
    public async Task A_lead_is_deleted_from_its_row()
    {
        // User 75 has a list of its own, so deleting both leads leaves no rows at all.
        using var site = await Site.SignIn(Page + "?type=Leads", userId: 75);
        await AddLead(site, "Kept lead");
        await AddLead(site, "Deleted lead");
        await site.Post("btn_show_leads");
        Assert.Contains("Deleted lead", Grid(site));
        // Row looks up the prefix by text, because row positions shift after each delete.
        await site.Post(eventTarget: Row(site, "Deleted lead") + "lnkDelete_lead");
        Assert.Equal("Record deleted successfully.", site.Text("lbl_delete_up_lead_msg"));
        Assert.DoesNotContain("Deleted lead", Grid(site));
        Assert.Contains("Kept lead", Grid(site));
        await site.Post(eventTarget: Row(site, "Kept lead") + "lnkDelete_lead");
        Assert.Equal(0, Rows(site));
    }

    [Fact]
    public async Task Leads_are_closed_with_an_end_status_from_a_row_or_the_checked_ones()
    {
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        for (int i = 1; i <= 4; i++) await AddLead(site, $"Close {id} {i}");
        await ShowLeads(site, "Close " + id);
        await site.Post("close_lead");
        // With no box checked, bulk close reports this message instead of opening the panel.
        Assert.Equal("Select at least one record,then click the button.", site.Text("lbl_chklead"));

        // A row's own close link opens the end-status panel.
        await site.Post(eventTarget: Row(site, $"Close {id} 4") + "lnkleadclose1");
        Assert.Contains("<div id=\"pnl_delete_close\">", site.Html);
        // An end-status name not set up for this company is not offered.
        Assert.Equal("", Option(site, "ddl_delete_close_reason", "Order lost to a competitor"));
        site.Set("ddl_delete_close_reason", Option(site, "ddl_delete_close_reason", "Customer not interested"));
        await site.Post("btn_yes_delete_close");
        Assert.DoesNotContain($"Close {id} 4", Grid(site));
        // The chosen reason is stored in Quotation_ref, with e_q_close set to 1.
        Assert.Equal("Customer not interested", Db.Scalar($"select Quotation_ref from EnquiryMaster where CName = 'Close {id} 4' and e_q_close = 1"));

        // Two checked boxes, then the bulk button closes both with one chosen reason.
        site.Set(Row(site, $"Close {id} 2") + "chk_lead", "on");
        site.Set(Row(site, $"Close {id} 3") + "chk_lead", "on");
        await site.Post("close_lead");
        site.Set("ddl_delete_close_reason", Option(site, "ddl_delete_close_reason", "Customer not interested"));
        await site.Post("btn_yes_delete_close");
        Assert.Equal("Selected Record close successfully", site.Text("lbl_lea"));
        // Of the four leads only lead 1 is still open.
        Assert.Equal($"1 Records Found.", site.Text("lbl_search_lead_msg"));
        Assert.Contains($"Close {id} 1", Grid(site));
        Assert.Equal(2, Scalar($"select count(*) from EnquiryMaster where CName in ('Close {id} 2', 'Close {id} 3') and e_q_close = 1 and Quotation_ref = 'Customer not interested'"));

        using var other = await Site.SignIn(Page + "?type=Leads", userId: 76);
        await AddLead(other, "Lead without end statuses");
        await other.Post("btn_show_leads");
        // User 76 has no end statuses, so its only row's close link gives the set-up message
        // instead of the panel.
        await other.Post(eventTarget: "gv_leads_list$ctl02$lnkleadclose1");
        Assert.Equal("Please go to enquiry/Quotation end status master. And fill reason.", other.Text("lbl_no_tour_msg"));
    }

    /// <summary>Adds a product line: product, then its model (which fills the price), the quantity, then "Add item".</summary>
    static async Task AddLine(Site site, int row, string product, string model, string quantity)
    {
        // Row N's fields sit in naming container ctl(N+2) and its Add button in the next one,
        // ctl(N+3): row 0 uses ctl02 and ctl03, row 1 uses ctl03 and ctl04.
        string name = $"grid_conver_enq_qu$ctl{row + 2:00}$", id = $"grid_conver_enq_qu_ctl{row + 2:00}_";
        // The product postback fills the model list that the next Option call reads.
        await Choose(site, name + "ddl_product_name_gv_mullead", Option(site, id + "ddl_product_name_gv_mullead_" + row, product));
        await Choose(site, name + "ddl_product_model_namelead", Option(site, id + "ddl_product_model_namelead_" + row, model));
        site.Set(name + "txt_quantity_gvlead", quantity);
        await site.Post($"grid_conver_enq_qu$ctl{row + 3:00}$ButtonAddlead11");
    }

    /// <summary>
    /// Reads the total label's text, whichever row renders it.
    /// </summary>
    static string Total(Site site) => Regex.Match(site.Html, "id=\"grid_conver_enq_qu_ctl\\d+_lbl_all_quo_totallead[^\"]*\">([^<]*)<").Groups[1].Value;

    [Fact]
    public async Task A_lead_is_converted_to_an_enquiry_or_a_quotation_with_product_lines()
    {
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, $"Convert {id} E", "Pune", "1", "Warm", "E001");
        await AddLead(site, $"Convert {id} Q", "Pune", "1", "Warm", "E001");
        await AddLead(site, $"Convert {id} kept");   // an empty list would show "No Records Found." in place of the message
        await ShowLeads(site, "Convert " + id);

        // Converting loads the lead into the form and opens the quantity and value panel.
        await site.Post(eventTarget: Row(site, $"Convert {id} E") + "lnk_convert_to_enquiry");
        Assert.Equal($"Convert {id} E", site.Form["txtCustNm"]);
        Assert.Contains("id=\"pnl_update_leads_qty_val\"", site.Html);
        site.Set("txt_lead_enquiry_no", "ENQ-" + id); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        // Submitting before any line is added is refused, and the lead stays an open Lead.
        Assert.Equal("First click on submit item button and then submit enquiry / Quotation.", site.Text("lblInsert0"));
        Assert.Equal(0, Scalar($"select count(*) from EnquiryMaster where CName = 'Convert {id} E' and (status <> 'Lead' or e_q_close = 1)"));
        await AddLine(site, 0, "Centrifugal Pump", "CP-100", "1");
        // Choosing the model fills its price of 85000.00, and with quantity 1 the total is the
        // same.
        Assert.Equal("85000.00", site.Form["grid_conver_enq_qu$ctl02$txt_Price_gvlead1"]);
        Assert.Equal("85000.00", Total(site));
        site.Set("grid_conver_enq_qu$ctl02$txt_quantity_gvlead", "2");   // an added line edited, then another added
        await AddLine(site, 1, "Gate Valve", "GV-50", "1");
        // The first line at quantity 2 plus one GV-50 at 15000 gives 2 × 85000 + 15000 =
        // 185000.00.
        Assert.Equal("185000.00", Total(site));
        await AddLine(site, 2, "Gate Valve", "GV-50", "2");
        site.Set("grid_conver_enq_qu$ctl03$chk_delete11", "on");
        site.Set("grid_conver_enq_qu$ctl04$chk_delete11", "on");
        await site.Post("btn_delete_itemlead");
        Assert.Equal("170000", Total(site));
        site.Set("txt_lead_enquiry_no", "ENQ-" + id); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        Assert.Equal("Record successfully converted Lead to Enquiry.", site.Text("lblInsert1"));
        Assert.DoesNotContain($"Convert {id} E", Grid(site));
        // The lead row stays status Lead, is closed, and Quotation_ref records the new enquiry's
        // number and date.
        Assert.Equal($"Enq.-No.:ENQ-{id} - {Today}", Db.Scalar($"select Quotation_ref from EnquiryMaster where CName = 'Convert {id} E' and status = 'Lead' and e_q_close = 1"));

        await site.Post("btnLead");   // the new-customer form, opened and closed again
        await site.Post("btnCloseLeadNew");
        await site.Post(eventTarget: Row(site, $"Convert {id} Q") + "lnk_convert_to_enquiry");
        site.Set("convert", "rb_convert_quotation");
        await site.Post(eventTarget: "rb_convert_quotation");
        // Choosing quotation relabels the number field.
        Assert.Equal("Quotation No:", site.Text("Label56"));
        // 3 × 15000 gives the 45000 total checked at the end.
        await AddLine(site, 0, "Gate Valve", "GV-50", "3");
        site.Set("txt_lead_enquiry_no", "QTN-" + id); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        Assert.Equal("Record successfully converted Lead to Quotation.", site.Text("lblInsert1"));
        Assert.DoesNotContain($"Convert {id} Q", Grid(site));

        // An enquiry then added from the form on the same page is stored as on a freshly opened page.
        site.Set("entry", "rblEnq");
        await site.Post(eventTarget: "rblEnq");
        await EnquiryQuotationTests.FillForm(site, "1", "AE-" + id, Today, "E002", "Hot", ("1", "2", "1"));
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
        // EmpName and the link table must both come from the one chosen employee, E002.
        Assert.Equal(1, Scalar($"select count(*) from EnquiryMaster e join Add_Multiple_ECode a on a.Rowid = e.Rowid where e.enq_quo_no = 'AE-{id}' and e.EmpName = 'Ravi Kumar' and a.ECode = 'E002'"));

        await site.Post("btnShow");
        site.Set("ddl_search_value", "1");
        await Choose(site, "txt_search", $"Convert {id} E");
        // The enquiry list shows the converted lead with its product, model, state and district.
        Assert.Contains($"Convert {id} E Centrifugal Pump CP-100 Maharashtra Pune", site.Text("gvShowModelDetails"));
        Assert.Contains("ENQ-" + id, site.Text("gvShowModelDetails"));
        await site.Post("btnShowqut");
        site.Set("ddl_search_value", "1");
        await Choose(site, "txt_search", $"Convert {id} Q");
        Assert.Contains("Gate Valve GV-50", site.Text("gvEmp"));
        Assert.Contains("QTN-" + id, site.Text("gvEmp"));
        var lines = "select count(*) from Enquiry_quotation_mul_item i join EnquiryMaster e on e.Rowid = i.en_quo_id where e.enq_quo_no = ";
        // The enquiry kept only its edited first line, and the quotation its single line of three.
        Assert.Equal(1, Scalar(lines + $"'ENQ-{id}' and i.qty = 2 and i.total = 170000"));
        Assert.Equal(1, Scalar(lines + $"'QTN-{id}' and i.qty = 3 and i.total = 45000"));
    }

    [Fact]
    public async Task An_enquiry_from_a_lead_goes_to_a_quotation_and_is_edited_with_its_own_lines_and_employees()
    {
        Records.EmployeeE0010();
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        await AddLead(site, $"Own {id} E", "Pune", "1", "Hot", "E0010");
        await AddLead(site, $"Own {id} kept");
        await ShowLeads(site, "Own " + id);
        site.Form["ddl_employee_lead"] = "E0010";   // the lists of several choices are posted with one choice here
        await site.Post(eventTarget: Row(site, $"Own {id} E") + "lnk_convert_to_enquiry");
        await AddLine(site, 0, "Gate Valve", "GV-50", "1");
        site.Set("txt_lead_enquiry_no", "OWN-" + id); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        Assert.Equal("Record successfully converted Lead to Enquiry.", site.Text("lblInsert1"));

        // On a quotation form with a line of its own, the enquiry goes to a quotation with its line and employee.
        using var form = await Site.SignIn(Page + "?type=Leads&e=q");
        await EnquiryQuotationTests.AddLine(form, 0, "1", "1", "1");
        // Every post drops ddl_emplyee_list from the form first, so the employee selection
        // rendered afterwards is the one the server sets.
        async Task Post(string? button, string? target = null, string argument = "") { form.Form.Remove("ddl_emplyee_list"); await form.Post(button, target, argument); }
        // Opens the enquiry list and searches it by customer name for the converted lead.
        async Task Find() { await Post("btnShow"); form.Set("ddl_search_value", "1"); form.Set("txt_search", $"Own {id} E"); await Post(null, "txt_search"); }
        await Find();
        await Post(null, "gvShowModelDetails$ctl02$lnk_convert_enquiry_to_quotation");
        Assert.Equal("Gate Valve", form.Form["gv_add_multiple_product$ctl03$ddl_product_name_gv_mul"]);
        // Collects the values of the selected options of the employee list, which must be exactly
        // E0010.
        var chosen = Regex.Matches(Regex.Match(form.Html, "id=\"ddl_emplyee_list\">.*?</select>", RegexOptions.Singleline).Value, "selected=\"selected\" value=\"(\\w+)\"");
        Assert.Equal("E0010", string.Join(",", chosen.Select(m => m.Groups[1].Value)));

        // Its row is edited with the customer picker left on -Select- and Admin User added.
        await Find();
        await Post(null, "gvShowModelDetails", "Edit$0");
        // Index 0 of the edit row's employee choices is set to E001 to add it on update.
        form.Form["gvShowModelDetails$ctl02$ddl_enquiry_employee_update$0"] = "E001";
        await Post(null, "gvShowModelDetails$ctl02$ctl00");
        Assert.Equal("Record Updated successfully.", form.Text("lbl_delete_up_enq_mag"));
        Assert.Equal(1, Scalar($"select count(*) from Add_Multiple_ECode a join EnquiryMaster e on e.Rowid = a.Rowid where e.enq_quo_no = 'OWN-{id}' and a.ECode = 'E001'"));
    }

    [Fact]
    public async Task A_lead_converted_from_the_report_list_keeps_its_follow_ups()
    {
        var name = "Report convert " + Id();
        // The form session is disposed before the report session opens.
        using (var form = await Site.SignIn(Page + "?type=Leads"))
        {
            await AddLead(form, name, "Pune", "1", "Warm", "E001");
            await AddLead(form, name + " kept");   // an empty list would show "No Records Found." in place of the message
        }
        // The new lead's Rowid, which the follow-up page method takes as enq_quot_id.
        var lead = Db.Scalar($"select Rowid from EnquiryMaster where CName = '{name}'")!.ToString()!;
        using var site = await Site.SignIn(Page + "?type=Report&tp=l");
        // Records a follow-up on the lead before conversion; the method must answer 0.
        Assert.Equal("0", await PageMethodTests.Call(site, "Add_Follow_up_updates", new
        {
            Disccusspoints = "Asked for a demo " + name, Person_name = "Anil Mehta", enq_quot_id = lead, EID = "1", FollowupDate = "", userid = "1"
        }));
        site.Set("ddl_search_lead", "1");
        await Choose(site, "txt_search_lead", name);
        await site.Post(eventTarget: Row(site, name) + "lnk_convert_to_enquiry");
        await AddLine(site, 0, "Centrifugal Pump", "CP-100", "1");
        // name[^6..] is the id suffix, giving a unique enquiry number.
        site.Set("txt_lead_enquiry_no", "RC-" + name[^6..]); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        Assert.Equal("Record successfully converted Lead to Enquiry.", site.Text("lblInsert1"));
        var enquiry = Db.Scalar($"select Rowid from EnquiryMaster where enq_quo_no = 'RC-{name[^6..]}'")!.ToString();
        // The follow-up is read back through the new enquiry's Rowid, so conversion carried it
        // over.
        Assert.Contains("<disccuss_points>Asked for a demo " + name, await PageMethodTests.Call(site, "bind_Lead_follow_up", new { enq_quot_lead = enquiry, userid = "1" }));
    }

    [Fact]
    public async Task The_generated_leads_summary_of_a_customer_lists_the_leads_under_its_name()
    {
        using (var form = await Site.SignIn(Page + "?type=Leads", userId: 78))
        {
            await AddLead(form, "Deccan Engineering");
            await AddLead(form, "Western Builders");
        }
        // The keys given at sign-in set the summary's date range and a customer filter, so only
        // one of the two customers' leads is listed.
        using var site = await Site.SignIn(Page + "?type=Report&tp=l&hlead=1&w=1", userId: 78, keys: new()
        {
            ["summary_from_date"] = Today, ["summary_to_date"] = Today, ["search_Type"] = "Customer", ["search_value"] = "2"
        });
        Assert.Contains("Deccan Engineering", Grid(site));
        Assert.DoesNotContain("Western Builders", Grid(site));
    }

    [Fact]
    public async Task A_new_customer_is_added_while_converting_a_lead_with_chained_lists()
    {
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads");
        // Only customer, district, state and subject are filled here, and the submit is not
        // checked.
        site.Set("txtCustNm", "Sunrise Industries"); site.Set("txt_Dist", "Pune"); site.Set("ddl_state_list_lead", "1"); site.Set("txtSub", "New customer " + id);
        await site.Post("btnSubmit1");
        await site.Post("btn_show_leads");
        await site.Post(eventTarget: Row(site, "New customer " + id) + "lnk_convert_to_enquiry");
        await site.Post("btnLead");
        // The new-customer panel replaces the customer panel and is prefilled with the lead's
        // customer name.
        Assert.Contains("id=\"PnlNewleadcust\"", site.Html);
        Assert.DoesNotContain("id=\"pnlCust\"", site.Html);
        Assert.Equal("Sunrise Industries", site.Form["txtLCustNm"]);
        // Each choice refills the next list: area gives states, state gives districts, district
        // gives cities.
        await Choose(site, "ddlArea_lead", Option(site, "ddlArea_lead", "West"));
        Assert.Equal("-Select- GJ - Gujarat MH - Maharashtra", site.Text("ddlState_lead"));
        await Choose(site, "ddlState_lead", Option(site, "ddlState_lead", "MH - Maharashtra"));
        Assert.Equal("-Select- MB - Mumbai PN - Pune", site.Text("ddlDistrict_lead"));
        await Choose(site, "ddlDistrict_lead", Option(site, "ddlDistrict_lead", "PN - Pune"));
        Assert.Equal("-Select- Pimpri-Chinchwad Pune", site.Text("ddl_city_lead"));
        await Choose(site, "ddl_city_lead", Option(site, "ddl_city_lead", "Pimpri-Chinchwad"));
        // The existence check runs on the city choice: this customer name has no record in
        // Pimpri-Chinchwad but one in Pune.
        Assert.Equal("", site.Text("Label75"));
        await Choose(site, "ddl_city_lead", Option(site, "ddl_city_lead", "Pune"));
        Assert.Equal("This customer already exists.", site.Text("Label75"));

        // Submitting the conversion adds the customer under the name given in the form, with its person.
        site.Set("txtLCustNm", "New customer " + id); site.Set("txtLpersonNm", "Kiran Patil"); site.Set("txtMo", "9822200000");
        await AddLine(site, 0, "Centrifugal Pump", "CP-200", "1");
        site.Set("txt_lead_enquiry_no", "ENQ-" + id); site.Set("txt_lead_enquirydate", Today);
        await site.Post("btnSubmit1");
        Assert.Equal("Record successfully converted Lead to Enquiry.", site.Text("lblInsert1"));
        // The customer is stored under the name typed in the form, with the chosen area, state
        // name and city, and the person is stored both in PersonMaster and in the enquiry's PName.
        Assert.Equal(1, Scalar($"select count(*) from EnquiryMaster e join CustomerMaster c on c.CID = e.CID join PersonMaster p on p.CID = c.CID where e.enq_quo_no = 'ENQ-{id}' "
            + $"and c.CrName = 'New customer {id}' and c.CrArea = 'West' and c.CrState = 'Maharashtra' and c.CrCity = 'Pune' and p.CrPName = 'Kiran Patil' and e.PName = 'Kiran Patil'"));
    }

    [Fact]
    public async Task Newly_sent_leads_are_listed_once_to_their_employee()
    {
        var name = "Sent lead " + Id();
        using (var admin = await Site.SignIn(Page + "?type=Leads")) await AddLead(admin, name, "Pune", "1", "Hot", "E003");
        var flag = $"select a.sendflag from Add_Multiple_ECode a join EnquiryMaster e on e.Rowid = a.Rowid where e.CName = '{name}' and a.ECode = 'E003'";
        // Assigning E003 sets its sendflag to 1.
        Assert.Equal(1, Scalar(flag));
        using var sita = await Site.SignIn(Page + "?type=showlead", eid: 3);
        Assert.Contains(name, Grid(sita));
        // Employee 3's showlead view lists the lead and clears the flag to 0, so a second visit no
        // longer lists it.
        Assert.Equal(0, Scalar(flag));
        using var again = await Site.SignIn(Page + "?type=showlead", eid: 3);
        Assert.DoesNotContain(name, Grid(again));
    }
}
