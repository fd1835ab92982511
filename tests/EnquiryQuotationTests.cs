/*
 * Exercises the enquiry page's enquiry and quotation jobs through signed-in Site postbacks and
 * checks both the rendered grids and, through Db, the rows the database holds. Fill and FillForm
 * build a form, and Add submits it and asserts the insert message. List opens the report list and
 * narrows it to a date range, and Row finds a record's grid-row prefix by its Rowid so that the
 * row's links can be posted. Most record numbers carry a random suffix from Id and sit in a month
 * chosen per test; other tests use records of the starting data. searchRecords is built once and
 * shared by all search cases.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Project_Monitor.Tests;

/// <summary>The enquiry and quotation jobs of the enquiry page: add, the product popup, the lists, search, edit,
/// close, convert, the row links and a row's customer to the customer master. Each list is narrowed to a month
/// of the test's own records. Customers: 1 Sunrise Industries, 2 Deccan Engineering, 3 Western Builders;
/// products (PID): 1 Centrifugal Pump / CP-100, 2 CP-200, 3 Gate Valve / GV-50.</summary>
public class EnquiryQuotationTests
{
    const string Page = "Admin/EnquiryMaster.aspx";
    /// <summary>
    /// The first six hex digits of a fresh GUID, appended to record numbers so that each run's
    /// records can be told apart in lists and lookups.
    /// </summary>
    static string Id() => Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Convert.ToString gives an empty string for a null result, so a query that finds no row
    /// compares as "".
    /// </summary>
    static string Scalar(string sql) => Convert.ToString(Db.Scalar(sql)) ?? "";
    /// <summary>
    /// ExecuteScalar returns the first row's value, so the number must name one record, which the
    /// Id suffix provides.
    /// </summary>
    static string Rowid(string no) => Scalar($"select Rowid from EnquiryMaster where enq_quo_no = '{no}'");
    /// <summary>
    /// Only "e" means the enquiry grid; any other value, "q" included, means the quotation grid.
    /// </summary>
    static string Grid(string e) => e == "e" ? "gvShowModelDetails" : "gvEmp";
    /// <summary>
    /// Any value other than e or q gives the lead grid's row label, which the lead row links need.
    /// </summary>
    static string RowLabel(string e) => e == "e" ? "lbl_enq_rowid1" : e == "q" ? "lbl_quo_rowid" : "lbl_lead_rowid1";
    /// <summary>
    /// Invariant culture gives English month names in the "MMMM yyyy" form the month label shows,
    /// whatever the machine's culture.
    /// </summary>
    static string Month(int add) => DateTime.Now.AddMonths(add).ToString("MMMM yyyy", CultureInfo.InvariantCulture);

    /// <summary>The naming prefix (ctlNN) of the grid row whose number label shows this Rowid.</summary>
    static string Row(Site site, string grid, string label, string rowid) =>
        Regex.Match(site.Html, $"id=\"{grid}_(ctl\\d+)_{label}_\\d+\">{rowid}<").Groups[1].Value;

    /// <summary>
    /// Sets the value and posts with the control itself as event target, as a change of an
    /// auto-posting control would, so the page runs that control's handler.
    /// </summary>
    static async Task Choose(Site site, string name, string value)
    {
        site.Set(name, value);
        await site.Post(eventTarget: site.NameOf(name));
    }

    /// <summary>Picks the product and model of line n of the form, types its quantity and adds the line.</summary>
    internal static async Task AddLine(Site site, int n, string product, string model, string qty, string description = "")
    {
        // Lines are named ctlNN from ctl02. n = 0 fills gv_add_multiple_product$ctl02$ and posts
        // the ButtonAdd named under ctl03, the row after it; {n + 2:00} keeps two digits.
        var row = $"gv_add_multiple_product$ctl{n + 2:00}$";
        // The product is posted before the model, so the model is picked on the page returned for
        // that product.
        await Choose(site, row + "ddl_product_name_gv_mul", product);
        await Choose(site, row + "ddl_product_model_name", model);
        site.Set(row + "txt_quantity_gv", qty);
        site.Set(row + "txt_product_desc_gridview", description);
        // After the add, a blank entry row follows the lines, and then the footer with the total;
        // two lines put the footer at ctl05.
        await site.Post($"gv_add_multiple_product$ctl{n + 3:00}$ButtonAdd");
    }

    /// <summary>Fills the enquiry (e) or quotation (q) form: customer, its first person (the hidden fields the
    /// page's script fills when a person is picked), lines, number, date, employee and grade.</summary>
    static async Task<Site> Fill(string e, string customer, string no, string date, string employee, string grade, params (string, string, string)[] lines)
    {
        // e is "e" or "q", and the address opens the form in that mode.
        var site = await Site.SignIn(Page + "?type=Leads&e=" + e);
        await FillForm(site, customer, no, date, employee, grade, lines);
        return site;
    }

    internal static async Task FillForm(Site site, string customer, string no, string date, string employee, string grade, params (string, string, string)[] lines)
    {
        // The customer is chosen first; its postback fills the person list that the regex below
        // reads.
        await Choose(site, "ddlCrName", customer);
        for (int n = 0; n < lines.Length; n++) await AddLine(site, n, lines[n].Item1, lines[n].Item2, lines[n].Item3);
        // Takes the first option whose value is all digits, so an option without a digit value is
        // passed over. Group 1 is that option's value and group 2 its text.
        var person = Regex.Match(site.Html, "id=\"ddlPersonName\".*?<option value=\"(\\d+)\">([^<]+)<", RegexOptions.Singleline);
        site.Set("ddlPersonName", person.Groups[1].Value);
        site.Set("hf_person_id", person.Groups[1].Value);
        site.Set("hf_person_name", person.Groups[2].Value);
        site.Set("txt_enq_quot_no", no); site.Set("txtDate", date);
        site.Form["ddl_emplyee_list"] = employee;
        site.Set("ddl_enq_quot_grade", grade);
    }

    static async Task Add(string e, string customer, string no, string date, string employee, string grade, params (string, string, string)[] lines)
    {
        using var site = await Fill(e, customer, no, date, employee, grade, lines);
        // The site is disposed when Add returns, so callers open a new list to see the record.
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
    }

    /// <summary>The enquiry (e) or quotation (q) report list of this month, or of a typed date range.</summary>
    static async Task<Site> List(string e, string from, string to, int userId = 1)
    {
        var site = await Site.SignIn(Page + "?type=Report&tp=" + e, userId);
        var radio = e == "e" ? "rb_Enquiry_reoprt" : "rb_Quotation_report";
        site.Set("report", radio);
        // Posting the radio as its own event target switches the report list to enquiries or
        // quotations.
        await site.Post(eventTarget: radio);
        // With no from date the list stays on the current month. Otherwise the from date is set
        // without a postback, and choosing the to date posts both dates.
        if (from != "")
        {
            site.Set("txt_enq_quot_from_date_search", from);
            await Choose(site, "txt_enq_quot_to_date_search", to);
        }
        return site;
    }

    [Fact]
    public async Task An_enquiry_is_added_with_its_lines_employee_and_tour_plan_entry()
    {
        var no = "E1-" + Id();
        using var site = await Site.SignIn(Page + "?type=Leads&e=e");
        // Choosing customer 1 fills its persons and its area, state and city fields.
        await Choose(site, "ddlCrName", "1");
        Assert.Contains(">Anil Mehta</option>", site.Html);
        Assert.Equal("West Maharashtra Pune", $"{site.Form["txt_cust_area_name"]} {site.Form["txt_state_customer"]} {site.Form["txt_customer_city"]}");
        // Submitting before any line is added is refused with this message.
        await site.Post("btnSubmit");
        Assert.Equal("First click on submit item button and then submit enquiry / Quotation.", site.Text("lblInsert0"));

        await AddLine(site, 0, "1", "1", "3", "With motor");
        await AddLine(site, 1, "3", "3", "2");
        Assert.Equal("285000.00", site.Text("gv_add_multiple_product_ctl05_lbl_all_quo_total_-1"));
        site.Set("gv_add_multiple_product$ctl03$chk_delete", "on");
        await site.Post("btn_delete_item");
        Assert.Equal("255000", site.Text("gv_add_multiple_product_ctl04_lbl_all_quo_total_-1"));
        Assert.Equal("With motor", site.Form["gv_add_multiple_product$ctl02$txt_product_desc_gridview"]);

        // The person's hidden fields are set by hand here, as FillForm does for other tests.
        site.Set("ddlPersonName", "1"); site.Set("hf_person_id", "1"); site.Set("hf_person_name", "Anil Mehta");
        site.Set("txt_enq_quot_no", no); site.Set("txtDate", "15/07/2010"); site.Form["ddl_emplyee_list"] = "E002";
        // The follow-up date becomes the tour plan entry checked below, with the customer's city
        // as its place.
        site.Set("txt_followup_date", "20/07/2010");
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));

        using var list = await List("e", "01/07/2010", "31/07/2010");
        Assert.Contains($"Sunrise Industries Anil Mehta Centrifugal Pump CP-100 Maharashtra Pune 15 Jul 2010 {no} Ravi Kumar", list.Text("gvShowModelDetails"));
        var rowid = Rowid(no);
        // Exactly one line is stored, because the deleted line is gone, and that line keeps its
        // description.
        Assert.Equal("1 With motor", Scalar($"select count(*) from Enquiry_quotation_mul_item where en_quo_id = {rowid}") + " "
            + Scalar($"select product_desc_mul from Enquiry_quotation_mul_item where en_quo_id = {rowid}"));
        Assert.Equal("E002", Scalar($"select ECode from Add_Multiple_ECode where Rowid = {rowid}"));
        Assert.Equal("20/07/2010 Pune", Scalar($"select TP_Date + ' ' + TP_Place from TourPlanMaster where enq_quot_id = {rowid}"));
    }

    [Fact]
    public async Task A_line_edited_before_adding_the_next_keeps_its_edit_and_a_line_without_a_model_is_left_out()
    {
        var no = "E9-" + Id();
        using var site = await Site.SignIn(Page + "?type=Leads&e=e");
        await Choose(site, "ddlCrName", "1");
        // This line has a product but no model; it is still added and occupies ctl02.
        await Choose(site, "gv_add_multiple_product$ctl02$ddl_product_name_gv_mul", "1");   // no model picked
        await site.Post("gv_add_multiple_product$ctl03$ButtonAdd");
        await AddLine(site, 1, "1", "1", "3");
        site.Set("gv_add_multiple_product$ctl03$txt_quantity_gv", "4");
        await AddLine(site, 2, "3", "3", "2");
        Assert.Equal("4", site.Form["gv_add_multiple_product$ctl03$txt_quantity_gv"]);
        Assert.Equal("370000.00", site.Text("gv_add_multiple_product_ctl06_lbl_all_quo_total_-1"));
        site.Set("ddlPersonName", "1"); site.Set("hf_person_id", "1"); site.Set("hf_person_name", "Anil Mehta");
        site.Set("txt_enq_quot_no", no); site.Set("txtDate", "16/07/2010"); site.Form["ddl_emplyee_list"] = "E001";
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
        // Three lines are shown, but the line without a model is not stored: 2 lines with
        // quantities 4 + 2 = 6.
        Assert.Equal("2 6", Scalar($"select convert(varchar(5), count(*)) + ' ' + convert(varchar(5), sum(qty)) from Enquiry_quotation_mul_item where en_quo_id = {Rowid(no)}"));
    }

    [Fact]
    public async Task A_new_person_typed_on_the_form_is_stored_with_the_enquiry_and_offered_for_the_customer()
    {
        var id = Id();
        using var site = await Fill("e", "1", "NP-" + id, "03/03/2003", "E001", "Hot", ("1", "1", "1"));
        // Emptying the hidden person fields leaves the typed name as the only person given.
        site.Set("hf_person_id", ""); site.Set("hf_person_name", "");
        site.Set("txtperNm", "Priya " + id);
        // Runs the field's oninput script, as typing into it in a browser would.
        site.Run("txtperNm", "oninput");
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
        Assert.Equal("Priya " + id, Scalar($"select PName from EnquiryMaster where enq_quo_no = 'NP-{id}'"));
        using var form = await Site.SignIn(Page + "?type=Leads&e=e");
        await Choose(form, "ddlCrName", "1");
        // The new person is now offered for that customer on a fresh form.
        Assert.Contains($">Priya {id}</option>", form.Html);
    }

    [Fact]
    public async Task The_quotation_search_by_area_finds_every_state_of_the_area()
    {
        var id = Id();
        foreach (var state in new[] { "Maharashtra", "Gujarat" })
        {
            using var site = await Fill("q", "3", $"AR-{state}-{id}", "10/10/2008", "E001", "Hot", ("1", "1", "1"));
            // Overwriting the state field stores quotations of the same customer under two states.
            site.Set("txt_state_customer", state);
            await site.Post("btnSubmit");
            Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));
        }
        using var list = await List("q", "01/10/2008", "31/10/2008");
        // Search type 5 is set without posting; choosing area 1 then posts the search, which must
        // match both quotations.
        list.Set("ddl_search_value", "5");
        await Choose(list, "ddl_AreaName_list", "1");
        Assert.Equal("2 records found.", list.Text("lbl_no_search"));
    }

    [Fact]
    public async Task The_international_radio_lists_the_international_customers()
    {
        using var site = await Site.SignIn(Page + "?type=Leads&e=e");
        site.Set("region", "rdbinternatinal");
        // Posting the international radio replaces the customer list and the customers offered in
        // it.
        await site.Post(eventTarget: "rdbinternatinal");
        Assert.Contains(">Gulf Traders LLC</option>", site.Html);
        Assert.DoesNotContain(">Sunrise Industries</option>", site.Html);
        await Choose(site, "ddlCrName", "4");
        Assert.Contains(">Omar Haddad</option>", site.Html);
        Assert.Equal("Dubai", site.Form["txt_customer_city"]);
    }

    [Fact]
    public async Task A_quotation_naming_an_enquiry_closes_that_enquiry()
    {
        var id = Id();
        await Add("e", "2", "E2-" + id, "10/08/2010", "E003", "Warm", ("3", "3", "1"));
        using var site = await Fill("q", "2", "Q2-" + id, "12/08/2010", "E003", "Warm", ("1", "2", "1"));
        // In quotation mode the enquiry reference panel is rendered; its fields name the enquiry
        // this quotation answers.
        Assert.Contains("id=\"enqref\"", site.Html);
        site.Set("txt_quotation_Enquiry_no", "E2-" + id); site.Set("txt_quotation_enquiry_date", "10/08/2010"); site.Set("txtref", "Site visit");
        site.Set("ddlref", "Phone call");
        await site.Post("btnSubmit");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert0"));

        using var quotations = await List("q", "01/08/2010", "31/08/2010");
        Assert.Contains("Deccan Engineering Add to customers Kavya Rao Phone call Centrifugal Pump CP-200 Karnataka Bengaluru 12 Aug 2010",
            quotations.Text("gvEmp"));
        using var enquiries = await List("e", "01/08/2010", "31/08/2010");
        // The enquiry named by the quotation is closed: it leaves the enquiry list, and its
        // Quotation_ref holds the quotation's number and date.
        Assert.DoesNotContain("E2-" + id, enquiries.Text("gvShowModelDetails"));
        Assert.Equal($"Qtn.-No.:Q2-{id} - 12/08/2010", Scalar($"select Quotation_ref from EnquiryMaster where enq_quo_no = 'E2-{id}'"));
    }

    [Fact]
    public async Task The_product_popup_adds_a_product_and_refuses_a_model_that_exists()
    {
        var id = Id();
        using var site = await Site.SignIn(Page + "?type=Leads&e=e");
        // The new-product link opens the popup panel. btnAddgroupnam is pressed before the new
        // group, product, model and price are typed and saved with Button2.
        await site.Post(eventTarget: "lnknewproduct");
        Assert.Contains("<div id=\"pnl_new_product\">", site.Html);
        await site.Post("btnAddgroupnam");
        site.Set("txtGroupName", "Group " + id); site.Set("txtPName", "Motor " + id); site.Set("txtMName", "M-" + id); site.Set("txtPrice", "5000");
        await site.Post("Button2");
        Assert.Equal("Record inserted successfully", site.Text("lblInsert"));
        Assert.Contains($">Motor {id}</option>", site.Html);

        using var form = await Site.SignIn(Page + "?type=Leads&e=e");
        Assert.Contains($">Motor {id}</option>", form.Html);   // the product list of a new form's line
        await form.Post(eventTarget: "lnknewproduct");
        // Picks the same group, product and model again; the model's postback finds the model
        // already stored and shows the refusal.
        await Choose(form, "ddlgroupname_list", "Group " + id);
        await Choose(form, "ddlPName", "Motor " + id);
        await Choose(form, "txtMName", "M-" + id);
        Assert.Equal("This model already exist.Please enter another one", form.Text("lblInsert"));
        Assert.False(form.Run("Button2", "onclick"));   // Save does not post
    }

    [Theory]
    [InlineData("e", "btn_enquiry_previous_month", "btn_Enquiry_next")]
    [InlineData("q", "btn_Quotation_previous", "btn_quotation_next")]
    public async Task The_list_shows_this_month_the_previous_and_next_month_and_a_date_range(string e, string previous, string next)
    {
        var id = Id();
        // Day 5 of the previous month, as dd/MM/yyyy, gives a record that only the previous
        // month's list shows.
        var lastMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 5).AddMonths(-1).ToString("dd/MM/yyyy");
        await Add(e, "1", "L4a-" + id, DateTime.Now.ToString("dd/MM/yyyy"), "E001", "Hot", ("1", "1", "1"));
        await Add(e, "1", "L4b-" + id, lastMonth, "E001", "Hot", ("1", "1", "1"));
        // Empty dates leave the list on the current month, so the newer record is shown and the
        // older one is not.
        using var site = await List(e, "", "");
        Assert.Equal(Month(0), site.Text("lbl_show_enq_quotation_month_name"));
        Assert.Matches("^\\d+ records found\\.$", site.Text("lbl_no_search"));
        Assert.Contains("L4a-" + id, site.Text(Grid(e)));
        Assert.DoesNotContain("L4b-" + id, site.Text(Grid(e)));

        // The previous and next buttons move the list one month each way, with the month label
        // following.
        await site.Post(previous);
        Assert.Equal(Month(-1), site.Text("lbl_show_enq_quotation_month_name"));
        Assert.Contains("L4b-" + id, site.Text(Grid(e)));
        Assert.DoesNotContain("L4a-" + id, site.Text(Grid(e)));
        await site.Post(next);
        Assert.Equal(Month(0), site.Text("lbl_show_enq_quotation_month_name"));
        Assert.Contains("L4a-" + id, site.Text(Grid(e)));

        // A one-day range on the older record's day holds only that record.
        site.Set("txt_enq_quot_from_date_search", lastMonth);
        await Choose(site, "txt_enq_quot_to_date_search", lastMonth);
        Assert.Contains("L4b-" + id, site.Text(Grid(e)));
        Assert.DoesNotContain("L4a-" + id, site.Text(Grid(e)));
        site.Set("txt_enq_quot_from_date_search", "01/01/1990");
        await Choose(site, "txt_enq_quot_to_date_search", "31/01/1990");
        // A range with no records shows the no-records message and renders no grid.
        Assert.Equal("No records found.", site.Text("lbl_no_search"));
        Assert.DoesNotContain($"id=\"{Grid(e)}\"", site.Html);
    }

    [Fact]
    public async Task The_enquiry_list_pages_by_ten()
    {
        var id = Id();
        // Eleven enquiries on days 1 to 11 of one month, numbered P01 to P11.
        for (int day = 1; day <= 11; day++) await Add("e", "1", $"P{day:00}-{id}", $"{day:00}/02/2009", "E001", "Hot", ("1", "1", "1"));
        using var site = await List("e", "01/02/2009", "28/02/2009");
        Assert.Equal("11 records found.", site.Text("lbl_no_search"));
        // Each listed row renders one Rowid label, so counting the labels counts the rows on the
        // page.
        Assert.Equal(10, Regex.Matches(site.Html, "id=\"gvShowModelDetails_ctl\\d+_lbl_enq_rowid1").Count);
        // P01, the earliest, is missing from the first page, so that page holds the other ten.
        Assert.DoesNotContain("P01-" + id, site.Text("gvShowModelDetails"));
        // Page$2 is the grid's paging postback argument; the second page holds the one record
        // left.
        await site.Post(eventTarget: "gvShowModelDetails", eventArgument: "Page$2");
        Assert.Equal(1, Regex.Matches(site.Html, "id=\"gvShowModelDetails_ctl\\d+_lbl_enq_rowid1").Count);
        Assert.Contains("P01-" + id, site.Text("gvShowModelDetails"));
    }

    /// <summary>An enquiry and a quotation each of A (Deccan Engineering, Karnataka/Bengaluru, area South, Gate Valve
    /// GV-50, Cold, Sita Rao) and B (Western Builders, Nitin Shah, Maharashtra/Mumbai, Centrifugal Pump CP-200, Hot,
    /// Ravi Kumar), in September 2008.</summary>
    static readonly Lazy<Task> searchRecords = new(async () =>
    {
        // Lazy runs this body the first time Value is read, and later cases await the same task,
        // so the four records are added once.
        foreach (var e in new[] { "e", "q" })
        {
            await Add(e, "2", $"S-{e}-A", "10/09/2008", "E003", "Cold", ("3", "3", "1"));
            await Add(e, "3", $"S-{e}-B", "12/09/2008", "E002", "Hot", ("1", "2", "1"));
        }
    });

    [Theory]
    [InlineData("1", "txt_search", "Deccan", "", "", "A")]
    [InlineData("2", "txt_search", "Nitin", "", "", "B")]
    [InlineData("3", "ddl_all_data", "3", "", "", "A")]
    [InlineData("4", "ddl_all_data", "1", "ddl_model_name", "2", "B")]
    [InlineData("5", "ddl_AreaName_list", "2", "", "", "A")]
    [InlineData("6", "ddl_state_enq_quotation_search", "Karnataka", "", "", "A")]
    [InlineData("7", "ddl_dist_city_enq_quotation_search", "Mumbai", "", "", "B")]
    [InlineData("8", "ddl_search_grade", "Cold", "", "", "A")]
    [InlineData("9", "ddl_employee_wise_search", "E003", "", "", "A")]
    public async Task Enquiries_and_quotations_are_searched_by_each_search_type(string type, string control, string value, string then, string thenValue, string match)
    {
        // Every search case awaits the same four records, so none are added twice.
        await searchRecords.Value;
        foreach (var e in new[] { "e", "q" })
        {
            using var site = await List(e, "01/09/2008", "30/09/2008");
            // The search type is set without posting; choosing the control's value then posts the
            // search.
            site.Set("ddl_search_value", type);
            await Choose(site, control, value);
            // Type 4 needs a product and then a model, and only the model choice narrows the
            // result to record B.
            if (then != "") await Choose(site, then, thenValue);
            // Each case is built to match exactly one of A and B, in both the enquiry and the
            // quotation list.
            Assert.Equal("1 records found.", site.Text("lbl_no_search"));
            Assert.Contains($"S-{e}-{match}", site.Text(Grid(e)));
        }
    }

    [Theory]
    [InlineData("e", "ddl_update_customer_to_Enquiry", "ddlProduct_name", "ddl_modelName", "ddl_enquiry_state", "ddldistrict_enquiry", "ddl_enquiry_employee_update", "lbl_delete_up_enq_mag")]
    [InlineData("q", "ddl_update_customer_to_quotation", "ddlProduct_name_quotation", "ddl_modelName_quotation", "ddl_quotation_state", "ddldistrict_quotation", "ddl_quotation_employee_update", "lbl_quotation_up_dele_msg")]
    public async Task A_record_of_a_new_customer_is_edited_in_its_row(string e, string customer, string product, string model, string state, string city, string employees, string message)
    {
        // The starting data's ENQ-H1 / QTN-H1 of City Hospital (CID 0, not in the customer master), March 2018.
        using var site = await List(e, "01/03/2018", "31/03/2018");
        var row = Grid(e) + "$ctl02$";
        // Edit$0 puts the list's first row into edit mode, and its controls are named under ctl02.
        await site.Post(eventTarget: Grid(e), eventArgument: "Edit$0");
        // Only quotations first check that an update with no customer chosen still succeeds; the
        // row is then put back into edit mode.
        if (e == "q")
        {
            await site.Post(eventTarget: row + "ctl00");   // updated with the customer left on "-Select-"
            Assert.Equal("Record Updated successfully.", site.Text(message));
            await site.Post(eventTarget: Grid(e), eventArgument: "Edit$0");
        }
        site.Set(row + customer, "3");
        // The product is posted so that the model list matches it before model 2 is set.
        await Choose(site, row + product, "1");
        site.Set(row + model, "2"); site.Set(row + state, "1"); site.Set(row + city, "Mumbai");
        // Removing the $1 key unticks that employee box, and setting $2 to E003 ticks another box.
        site.Form.Remove(row + employees + "$1");
        site.Set(row + employees + "$2", "E003");
        await site.Post(eventTarget: row + "ctl00");   // the row's Update link
        Assert.Equal("Record Updated successfully.", site.Text(message));
        Assert.Matches("Western Builders .*Centrifugal Pump CP-200 Maharashtra Mumbai .*Sita Rao", site.Text(Grid(e)));
        // The record's CID in EnquiryMaster now points at customer 3, where it was 0.
        Assert.Equal("3", Scalar($"select CID from EnquiryMaster where enq_quo_no = '{(e == "e" ? "ENQ" : "QTN")}-H1'"));
    }

    [Fact]
    public async Task A_quotation_row_ticks_and_saves_an_employee_whose_code_is_inside_an_assigned_one()
    {
        Records.EmployeeE0010();
        var no = "EC-" + Id();
        await Add("q", "1", no, "11/11/2011", "E0010", "Hot", ("1", "1", "1"));
        using var site = await List("q", "01/11/2011", "30/11/2011");
        await site.Post(eventTarget: "gvEmp", eventArgument: "Edit$0");
        var employees = "gvEmp$ctl02$ddl_quotation_employee_update$";
        // Only box 3, which holds E0010, is ticked; E001 is a prefix of E0010 but is not ticked,
        // so the match is on the whole code.
        Assert.Equal(new[] { employees + "3" }, site.Form.Keys.Where(k => k.StartsWith(employees)));   // E0010 ticked, not E001
        site.Set(employees + "0", "E001");
        await site.Post(eventTarget: "gvEmp$ctl02$ctl00");
        Assert.Equal("Record Updated successfully.", site.Text("lbl_quotation_up_dele_msg"));
        // With E001 ticked as well, both codes are stored. As strings E001 sorts before E0010, so
        // MIN and MAX give "E001,E0010".
        Assert.Equal("E001,E0010", Scalar($"select MIN(ECode) + ',' + MAX(ECode) from Add_Multiple_ECode where Rowid = {Rowid(no)}"));
    }

    [Theory]
    [InlineData("e", "lnkclose1", "lbl_delete_up_enq_mag", "Enquiry closed successfully.", "chk", "closedenq", "selectrec")]
    [InlineData("q", "lnkclose", "lbl_quotation_up_dele_msg", "Quotation closed successfully.", "chk_Quotation", "close_quotation", "lbl_quot")]
    public async Task Records_are_closed_with_a_reason_from_their_row_or_checked(string e, string link, string label, string message, string check, string closeChecked, string checkedLabel)
    {
        var id = Id();
        await Add(e, "1", "C1-" + id, "10/04/2004", "E001", "Hot", ("1", "1", "1"));
        await Add(e, "1", "C2-" + id, "11/04/2004", "E001", "Hot", ("1", "1", "1"));
        using var site = await List(e, "01/04/2004", "30/04/2004");
        // The row's close link is posted as grid$ctlNN$link, with ctlNN found from the record's
        // Rowid.
        await site.Post(eventTarget: $"{Grid(e)}${Row(site, Grid(e), RowLabel(e), Rowid("C1-" + id))}${link}");
        Assert.Contains("<div id=\"pnl_delete_close\">", site.Html);
        site.Set("ddl_delete_close_reason", "1");
        await site.Post("btn_yes_delete_close");
        Assert.Equal(message, site.Text(label));
        Assert.DoesNotContain("C1-" + id, site.Text(Grid(e)));
        // Closing sets e_q_close to 1 and stores the chosen reason's text in Quotation_ref.
        Assert.Equal("1 Order lost to a competitor", Scalar($"select convert(varchar(1), e_q_close) + ' ' + Quotation_ref from EnquiryMaster where enq_quo_no = 'C1-{id}'"));

        using var list = await List(e, "01/04/2004", "30/04/2004");
        // The second record is closed by ticking its row box and pressing the close-checked
        // button, which opens the same reason popup.
        list.Set($"{Grid(e)}${Row(list, Grid(e), RowLabel(e), Rowid("C2-" + id))}${check}", "on");
        await list.Post(closeChecked);
        list.Set("ddl_delete_close_reason", "1");
        await list.Post("btn_yes_delete_close");
        Assert.Equal("Selected Record close successfully", list.Text(checkedLabel));
        Assert.DoesNotContain("C2-" + id, list.Text(Grid(e)));
    }

    [Fact]
    public async Task An_enquiry_is_converted_to_a_quotation_with_its_lines()
    {
        var id = Id();
        await Add("e", "2", "E8-" + id, "14/05/2005", "E003", "Warm", ("3", "3", "2"), ("1", "2", "1"));
        using var site = await List("e", "01/05/2005", "31/05/2005");
        var row = Row(site, "gvShowModelDetails", "lbl_enq_rowid1", Rowid("E8-" + id));
        await site.Post(eventTarget: $"gvShowModelDetails${row}$lnkCustomer_Name_enquiry");   // "Add to customers", not followed
        // The convert link opens the quotation form filled from the enquiry's customer, person,
        // place, number, date, employee and grade.
        await site.Post(eventTarget: $"gvShowModelDetails${row}$lnk_convert_enquiry_to_quotation");
        Assert.Equal("Quotation Master", site.Text("lbl_heading_top_msg"));
        Assert.Equal($"Deccan Engineering Kavya Rao Karnataka Bengaluru South E8-{id} 14/05/2005 E003 Warm",
            string.Join(" ", new[] { "ddlCrName", "ddlPersonName", "txt_state_customer", "txt_customer_city", "txt_cust_area_name",
                "txt_quotation_Enquiry_no", "txt_quotation_enquiry_date", "ddl_emplyee_list", "ddl_enq_quot_grade" }.Select(n => site.Form[n])));
        // Both enquiry lines come over with their models and quantities: 2 of GV-50 at ctl02 and 1
        // of CP-200 at ctl03.
        Assert.Equal("GV-50 2 CP-200 1", $"{site.Form["gv_add_multiple_product$ctl02$ddl_product_model_name"]} {site.Form["gv_add_multiple_product$ctl02$txt_quantity_gv"]} "
            + $"{site.Form["gv_add_multiple_product$ctl03$ddl_product_model_name"]} {site.Form["gv_add_multiple_product$ctl03$txt_quantity_gv"]}");
        Assert.Equal("150000.00", site.Text("gv_add_multiple_product_ctl05_lbl_all_quo_total_-1"));
        await Choose(site, "gv_add_multiple_product$ctl04$ddl_product_name_gv_mul", "1");   // a line with no model, then one more
        await site.Post("gv_add_multiple_product$ctl05$ButtonAdd");
        await AddLine(site, 3, "1", "1", "1");
        site.Set("txt_enq_quot_no", "Q8-" + id); site.Set("txtDate", "20/05/2005");
        await site.Post("btnSubmit");

        using var quotations = await List("q", "01/05/2005", "31/05/2005");
        Assert.Matches($"Deccan Engineering .*Gate Valve GV-50 Karnataka Bengaluru 20 May 2005 Q8-{id} Sita Rao", quotations.Text("gvEmp"));
        // Three lines are stored: the two converted lines and the last one added; the line without
        // a model is left out.
        Assert.Equal("3", Scalar($"select count(*) from Enquiry_quotation_mul_item where en_quo_id = {Rowid("Q8-" + id)}"));
        // The converted enquiry holds the new quotation's number and date.
        Assert.Equal($"Qtn.-No.:Q8-{id} - 20/05/2005", Scalar($"select Quotation_ref from EnquiryMaster where enq_quo_no = 'E8-{id}'"));
    }

    [Theory]
    [InlineData("e", 1, "07/2019", "enq_quo_no = 'ENQ-1'", "lnk_convert_Enquiry_to_order", "Orderbooking.aspx?orb={0}&e=e&page=manually", "")]
    [InlineData("q", 1, "07/2019", "enq_quo_no = 'QTN-1'", "lnk_convert_Quotation_to_order", "Orderbooking.aspx?orb={0}&e=q&page=manually", "")]
    [InlineData("l", 1, "07/2019", "sub = 'Pumps for the new plant'", "lnk_convert_lead_to_order", "Orderbooking.aspx?orb={0}&l=l&page=manually", "")]
    [InlineData("e", 6, "07/2019", "enq_quo_no = 'ENQ-6'", "lnk_create_proforma_invoice_enquiry", "Proformainvoice.aspx?orb={0}", "")]
    [InlineData("q", 1, "06/2006", "enq_quo_no = 'QTN-R1'", "lnk_Revise_Quotation", "NewQuotation.aspx?revise={0}", "enq_quo_no = 'QTN-R1-1'")]
    public async Task A_row_link_goes_to_the_address_it_builds(string e, int userId, string month, string record, string link, string address, string target)
    {
        // Starting data: the enquiry, quotation and lead of July 2019, company 6's enquiry (its lists offer the
        // proforma invoice), and QTN-R1 with its latest revision QTN-R1-1 (June 2006).
        Site site;
        // Leads use their own report radio and date fields, so they do not go through List.
        if (e == "l")
        {
            site = await Site.SignIn(Page + "?type=Report&tp=l", userId);
            site.Set("report", "rb_leads_report");
            await site.Post(eventTarget: "rb_leads_report");
            // month is MM/yyyy, so the range runs from day 01 to day 28 of that month.
            site.Set("txt_lead_from_date_search", "01/" + month);
            await Choose(site, "txt_lead_to_date_search", "28/" + month);
        }
        else site = await List(e, "01/" + month, "28/" + month, userId);
        using (site)
        {
            var rowid = Scalar("select Rowid from EnquiryMaster where " + record);
            var grid = e == "l" ? "gv_leads_list" : Grid(e);
            // A copy of the form with the row link as event target, so the Site's own form is left
            // as it is.
            var fields = new Dictionary<string, string>(site.Form) { ["__EVENTTARGET"] = $"{grid}${Row(site, grid, RowLabel(e), rowid)}${link}", ["__EVENTARGUMENT"] = "" };
            // Sent as a plain request, so the response's RequestMessage can be read for the
            // address reached after the link.
            var r = await site.Send(new HttpRequestMessage(HttpMethod.Post, site.Url) { Content = new FormUrlEncodedContent(fields) });
            // {0} is the row's own Rowid, except for the revise link, which expects the Rowid of
            // the latest revision.
            var expected = string.Format(address, target == "" ? rowid : Scalar("select Rowid from EnquiryMaster where " + target));
            Assert.Equal("/Admin/" + expected, r.RequestMessage!.RequestUri!.PathAndQuery);   // the page of the larger program is not here
        }
    }

    [Fact]
    public async Task A_rows_customer_goes_to_the_customer_master_form()
    {
        var no = "A10-" + Id();
        await Add("q", "2", no, "11/08/2007", "E001", "Hot", ("3", "3", "1"));
        var rowid = Rowid(no);
        using var site = await Site.SignIn(Page + "?type=Leads&e=q");
        // btnShowqut lists the quotations on the entry page itself, outside the report mode.
        await site.Post("btnShowqut");
        await site.Post(eventTarget: $"gvEmp${Row(site, "gvEmp", "lbl_quo_rowid", rowid)}$lnk_add_customer_master");
        Assert.Equal("Add_New_customer", site.Form["hf_customer_add_extrnal"]);
        // Prefixing a comma lets the first id in the list match ",rowid," too: "12,15," becomes
        // ",12,15,".
        Assert.Contains($",{rowid},", "," + site.Form["hf_external_cust_enq_quot_id"]);
        Assert.Matches("id=\"lnkNewCust\" href=\"[^\"]*CustomerMaster\\.aspx", site.Html);   // posts these fields to the customer master
        // Closing the popup clears the flag that marked a customer to be added.
        await site.Post(eventTarget: "lnkNewCustClose");
        Assert.Equal("", site.Form["hf_customer_add_extrnal"]);
    }
}
