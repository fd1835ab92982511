/*
 * Drives the enquiry page's Excel upload from end to end. Each test builds a workbook in memory
 * with Xlsx, signs in through Site with a query string that picks the entry type, posts the bytes
 * to the upload button and reads the result labels by control id. Posting the same sheet a second
 * time checks duplicate detection, because the rows from the first post are then already stored.
 * Show all is posted afterwards to check that inserted rows reach the list grid, and Db queries
 * check the stored product lines directly. Names and numbers carry a fresh six-character suffix,
 * so a run never matches rows left by earlier runs.
 */
using System.IO.Compression;
using System.Security;

namespace Project_Monitor.Tests;

/// <summary>The Excel upload of the enquiry page: a sheet of leads, enquiries, quotations or both is imported,
/// reported, and then listed by "Show all".</summary>
public class ExcelImportTests
{
    /// <summary>
    /// Tests append type=Excel and a val that picks the entry type: the lead test uses 1, the
    /// enquiry case 2 and the quotation cases 3.
    /// </summary>
    const string Page = "Admin/EnquiryMaster.aspx";
    /// <summary>
    /// Day/month/year text, fixed once when the type initialises; follow-up, quotation and enquiry
    /// dates go into the sheet as this text, while enq_date goes in as a real date cell.
    /// </summary>
    static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

    [Fact]
    public async Task A_lead_sheet_inserts_its_leads_with_their_employees_and_reports_blank_rows_and_duplicates()
    {
        // Six hex characters of a new GUID make the customer names unique, so the second upload's
        // duplicate count only covers this run's two leads.
        string tag = Guid.NewGuid().ToString("N")[..6];
        // Header plus three rows: the first mobile is a numeric cell and the second a string,
        // lead_id is empty throughout, and the third row has no customer name, which the asserts
        // below expect to be dropped as a missing compulsory value.
        var sheet = Xlsx(
            ["Cust_name", "Person_Name", "District", "State", "Subject", "Email_Id", "Mobile_ No", "lead_id", "EMP_code", "Remarks", "enq_grade"],
            ["Lead A " + tag, "Asha", "Pune", "Maharashtra", "Pumps", "a@x.example", 9811111111, null, "E002,E003", "Call", "Hot"],
            ["Lead B " + tag, "Bala", "Mumbai", "Maharashtra", "Valves", "b@x.example", "9822222222", null, "E002", null, "Warm"],
            [null, "Nobody", "Pune", "Maharashtra", "No customer", null, null, null, "E002", null, null]);
        using var site = await Site.SignIn(Page + "?type=Excel&val=1");
        await site.PostFile("btnUpload_excel", "FileUpload1", "leads.xlsx", sheet);
        // Two leads stored and one row dropped; each outcome is read from its own label, and the
        // texts are matched exactly.
        Assert.Equal("-2 Records inserted successfully.", site.Text("lbl_insert_count"));
        Assert.StartsWith("- 1 Number(s) of rows deleted", site.Text("lblDeletedCompulasory"));

        // The same bytes again: both leads now exist, so both count as duplicates and the insert
        // label comes back empty.
        await site.PostFile("btnUpload_excel", "FileUpload1", "leads.xlsx", sheet);
        Assert.Equal("- 2 Duplicate records deleted.", site.Text("lbl_duplicate_msg"));
        Assert.Equal("", site.Text("lbl_insert_count"));

        // Grid text is the cells joined by spaces, so the checks below fix the column order:
        // customer and person, then mobile, email, subject and the names of employees E002 and
        // E003 joined by a comma.
        await site.Post("btn_show_Add_data");
        string list = site.Text("gv_leads_list");
        Assert.Contains($"Lead A {tag} Asha", list);
        // The first mobile was written as a number cell and must come back as plain digits.
        Assert.Contains("9811111111 a@x.example Pumps Ravi Kumar, Sita Rao", list);
        Assert.Contains($"Lead B {tag} Bala", list);
    }

    /// <summary>
    /// Each case gives the val for the entry type, an optional radio posted before upload, the
    /// number prefix, the sheet's header columns in order, and the grid that Show all fills; the
    /// third case's radio takes a shorter column set with no mobile, email, remarks, grade,
    /// employee or follow-up columns.
    /// </summary>
    [Theory]
    [InlineData("2", "", "XE-", "En_qu_id Cust_name Product_name PMobile_No PEmail_id Remarks model_name qty enq_date enq_ref Person_name value state enq_no district enq_grade EMP_code follow_up_date", "gvShowModelDetails")]
    [InlineData("3", "", "XQ-", "En_qu_id Cust_name Product_name PMobile_No PEmail_id model_name qty Person_name quota_ref quota_date value state quota_no district Enquiry_no enquiry_date enq_grade EMP_code follow_up_date", "gvEmp")]
    [InlineData("3", "rb_EnquiryQuotation", "XQ-", "En_qu_id Cust_name Product_name model_name qty enq_date enq_ref Person_name quota_ref quota_date value state quota_no district", "gvEmp")]
    public async Task An_enquiry_or_quotation_sheet_inserts_its_records_with_product_lines_and_reports_what_it_leaves_out(
        string val, string radio, string prefix, string columns, string list)
    {
        // Used for both enq_no and quota_no, so whichever column the case has, the stored record
        // can be found by this number in the Db check.
        string number = prefix + Guid.NewGuid().ToString("N")[..6];
        string[] heads = columns.Split(' ');
        // Builds one row in header order from a full set of defaults with one column replaced; the
        // default empty column name only adds an unused key, so Row() is the all-defaults row.
        object?[] Row(string column = "", object? value = null)
        {
            var v = new Dictionary<string, object?>
            {
                ["En_qu_id"] = 1, ["Cust_name"] = "Sunrise Industries", ["Product_name"] = "Centrifugal Pump", ["PMobile_No"] = 9800000001,
                ["PEmail_id"] = "anil@sunrise.example", ["Remarks"] = "Sheet", ["model_name"] = "CP-100", ["qty"] = 2, ["enq_date"] = DateTime.Today,
                ["enq_ref"] = "Expo", ["Person_name"] = "Anil Mehta", ["value"] = 5000, ["state"] = "Maharashtra", ["enq_no"] = number,
                ["district"] = "Pune", ["enq_grade"] = "Hot", ["EMP_code"] = "E002,E003", ["follow_up_date"] = Today, ["quota_ref"] = "Visit",
                ["quota_date"] = Today, ["quota_no"] = number, ["Enquiry_no"] = null, ["enquiry_date"] = Today,
            };
            v[column] = value;
            // The quotation-only column set has no enq_date, so the bad date is mirrored into
            // quota_date to give every case exactly one bad-date row.
            if (column == "enq_date") v["quota_date"] = value;
            // A header that is not a key above would throw KeyNotFoundException, so every name in
            // the InlineData strings must appear in the defaults.
            return heads.Select(h => v[h]).ToArray();
        }
        // One good row and four rows with a single fault each: an unknown customer, an unknown
        // model, a date string with day and month out of range (sent as a string cell, so it
        // arrives as text), and an empty state.
        var sheet = Xlsx(heads, Row(), Row("Cust_name", "Nobody " + number), Row("model_name", "ZZ-" + number), Row("enq_date", "31/31/2026"), Row("state", null));
        using var site = await Site.SignIn(Page + "?type=Excel&val=" + val);
        // For the radio case, the group value is set and a postback is sent with the radio as
        // event target before uploading, as its change would cause in a browser.
        if (radio != "") { site.Set("excel", radio); await site.Post(eventTarget: radio); }
        await site.PostFile("btnUpload_excel", "FileUpload1", "sheet.xlsx", sheet);
        // Only the all-defaults row is stored; each of the four bad rows is reported under its own
        // label below.
        Assert.Equal("-1 Record(s) inserted successfully.", site.Text("lbl_insert_count"));
        Assert.Contains("Nobody " + number, site.Text("lblCustDeleted"));
        // A rejected product is reported as the product name followed by the model in parentheses.
        Assert.Contains($"Centrifugal Pump (ZZ-{number})", site.Text("lbl_product_delete"));
        Assert.Equal("-1Record(s) deleted because date format did not match.", site.Text("lbl_count_date_format_wrong"));
        Assert.StartsWith("- 1 Number(s) of rows deleted", site.Text("lblDeletedCompulasory"));
        // Exactly one product line must exist with qty 2 and total 5000, equal to the sheet's
        // value column, so with qty 2 and value 5000 the stored total is 5000, not 2 × 5000.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar($"select count(*) from Enquiry_quotation_mul_item i join EnquiryMaster e on e.Rowid = i.en_quo_id where e.enq_quo_no = '{number}' and i.qty = 2 and i.total = 5000")));

        await site.PostFile("btnUpload_excel", "FileUpload1", "sheet.xlsx", sheet);
        // Only the one stored row from the first upload counts as a duplicate.
        Assert.Equal("- 1 Duplicate records deleted.", site.Text("lbl_duplicate_msg"));

        await site.Post("btn_show_Add_data");
        // The row must show customer, person, product and model, then the date in dd MMM yyyy form
        // and the number; employee names are expected only when the sheet had an EMP_code column.
        Assert.Matches($"Sunrise Industries .*Anil Mehta .*Centrifugal Pump CP-100 .*{DateTime.Today:dd MMM yyyy} {number}{(heads.Contains("EMP_code") ? " Ravi Kumar, Sita Rao" : "")}", site.Text(list));
    }

    [Fact]
    public async Task The_upload_asks_for_an_Excel_file_for_a_file_and_for_a_type()
    {
        using var site = await Site.SignIn(Page + "?type=Excel&val=2");
        // A file named .csv is refused by its extension; this test's first two messages both
        // appear in the product-delete label.
        await site.PostFile("btnUpload_excel", "FileUpload1", "list.csv", "a,b"u8.ToArray());
        Assert.Equal("Please select an Excel file (.xls or .xlsx)", site.Text("lbl_product_delete"));
        // An empty file name with no content is posted as the upload with no file chosen.
        await site.PostFile("btnUpload_excel", "FileUpload1", "", null);
        Assert.Equal("Please select a file", site.Text("lbl_product_delete"));
        // The enquiry import's 18 columns with Notes added, 19 in all.
        var extra = "En_qu_id Cust_name Product_name PMobile_No PEmail_id Remarks model_name qty enq_date enq_ref Person_name value state enq_no district enq_grade EMP_code follow_up_date Notes".Split(' ');
        // The header list is also the only data row, so the workbook is well formed and only its
        // column count is wrong.
        await site.PostFile("btnUpload_excel", "FileUpload1", "enquiries.xlsx", Xlsx(extra, extra));   // a column more than the import's table
        Assert.Equal("Column missmatch", site.Text("lblExcelError"));

        using var untyped = await Site.SignIn(Page + "?type=Excel");   // the Excel button with no entry type chosen
        await untyped.PostFile("btnUpload_excel", "FileUpload1", "leads.xlsx", Xlsx(["Cust_name"]));
        // The type message comes even though the sheet itself is valid.
        Assert.Equal("Please select Leads or Enquiry/Quotation Type", untyped.Text("lbl_product_delete"));
    }

    /// <summary>A one-sheet .xlsx (a zip of the parts a reader needs): strings as inline strings, numbers as numbers, dates as
    /// date cells (numbers in a date style), null as an empty cell.</summary>
    static byte[] Xlsx(params object?[][] rows)
    {
        // The Open XML namespaces for the SpreadsheetML main schema, package relationships and
        // officeDocument relationships.
        const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", rels = "http://schemas.openxmlformats.org/package/2006/relationships",
            r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        // The archive writes its central directory only when disposed, and it closes this stream
        // then; MemoryStream.ToArray still works on a closed stream, so the bytes are read after
        // the using block.
        var file = new MemoryStream();
        using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
        {
            // The writer's using flushes and closes each entry before the next CreateEntry, since
            // an archive in Create mode allows only one open entry at a time.
            void Part(string name, string xml) { using var w = new StreamWriter(zip.CreateEntry(name).Open()); w.Write(xml); }
            // The package root relationship tells a reader where the workbook part is.
            Part("_rels/.rels", $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"r1\" Type=\"{r}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            // One sheet, bound through relationship r1 of the workbook's own rels part rather than
            // the package rels.
            Part("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"{r}\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>");
            Part("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"{rels}\"><Relationship Id=\"r1\" Type=\"{r}/worksheet\" Target=\"worksheets/sheet1.xml\"/>"
                + $"<Relationship Id=\"r2\" Type=\"{r}/styles\" Target=\"styles.xml\"/></Relationships>");
            // Two cell formats: index 0 is general and index 1 uses built-in number format 14, a
            // date format, which date cells select with s="1".
            Part("xl/styles.xml", $"<styleSheet xmlns=\"{main}\"><cellXfs><xf numFmtId=\"0\"/><xf numFmtId=\"14\" applyNumberFormat=\"1\"/></cellXfs></styleSheet>");
            // Rows and cells carry no r references, so cells take columns in the order written,
            // and an empty null cell still takes its column; strings are inline and XML-escaped,
            // so no shared-string part is needed; dates are written as OLE automation serials, and
            // other values as their ToString text, plain digits for the tests' integers.
            Part("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>" + string.Concat(rows.Select(row => "<row>" + string.Concat(row.Select(v => v switch
            {
                null => "<c/>",
                string s => $"<c t=\"inlineStr\"><is><t>{SecurityElement.Escape(s)}</t></is></c>",
                DateTime d => $"<c s=\"1\"><v>{d.ToOADate()}</v></c>",
                _ => $"<c><v>{v}</v></c>",
            })) + "</row>")) + "</sheetData></worksheet>");
        }
        return file.ToArray();
    }
}
