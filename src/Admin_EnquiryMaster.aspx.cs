/*
 * Fills the grid gvEmp with EnquiryMaster rows whose status is 'Quotation' and which are neither
 * deleted (e_q_delete=0) nor closed (e_q_close=0), then sets the page's count fields, labels and
 * panels to match the result. bind_emp_grid first turns the chosen search option into one SQL
 * condition held in the shared member input_Quotation. It then picks a query by the viewer's Type:
 * "A" sees all of the account's quotations, narrowed only by the search and dates, while other
 * types are limited to their areas from Area.Areawise, to assigned products when there are any,
 * and to enquiries assigned to them or to no one. Queries are built as text and run through
 * dbconnect.getData, apart from one stored-procedure path, and several branches run a second query
 * when the first returns no rows. Any exception is only logged, so the grid keeps its previous
 * state.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Text;
using System.Web.Services.Protocols;
using System.Net.Mail;
using AjaxControlToolkit;



public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// emp_id feeds Area.Areawise for Type "E" and "VA". search_value "1" to "9" selects which
    /// control supplies the filter. The two dates are text that SQL Server parses with style 103
    /// (dd/mm/yyyy), and an empty string in either one drops the date range entirely. The result
    /// lands in the shared member dt, which is then bound to gvEmp.
    /// </summary>
    public void bind_emp_grid(string emp_id, string search_value, string search_text, string from_date_quo, string to_date_quo)
    {
        // Holds the area list that is spliced straight into the IN( ) clauses below. Whatever
        // Areawise returns must therefore already read as comma-separated SQL literals. It stays
        // empty unless search option 9 or the Type check further down assigns it.
        string areaLCDValue = "";

        try
        {
            // Doubling each single quote keeps a typed apostrophe inside the quoted literal that
            // the dated queries wrap around these values. A null date passes through unchanged.
            // Because null is not equal to "", a null date later takes the dated branches rather
            // than the undated ones.
            if (from_date_quo != null)
            {
                from_date_quo = from_date_quo.Replace("'", "''");
            }
            if (to_date_quo != null)
            {
                to_date_quo = to_date_quo.Replace("'", "''");
            }

            // Each option writes one SQL condition into input_Quotation. For a search_value
            // outside "1" to "9", the member keeps whatever it held before this call. The branches
            // below only test it against "".
            if (search_value == "1")
            {
                // Options 1 and 2 are substring matches on the typed text: typing abc yields CName
                // like '%abc%'. An empty box gives like '%%', which matches every row whose column
                // is not null.
                input_Quotation = " CName like '%" + txt_search.Text.Replace("'", "''") + "%'";
            }
            else if (search_value == "2")
            {
                input_Quotation = " PName like '%" + txt_search.Text.Replace("'", "''") + "%'";
            }
            else if (search_value == "3")
            {
                // An empty item text means no product was picked. like '%%' then keeps every row
                // whose PrName is not null instead of removing the condition, so input_Quotation
                // is non-empty and the filtered branches still run.
                if (ddl_all_data.SelectedItem.Text == "")
                {
                    input_Quotation = " PrName like '%%'";
                }
                else
                {
                    input_Quotation = " PrName like '%" + ddl_all_data.SelectedItem.Text.Replace("'", "''") + "%'";
                }
            }
            else if (search_value == "4")
            {

                // "-Select-" is the placeholder item and maps to like '%%', which still excludes
                // rows where ModelName is null. Options 6 and 7 below treat their own placeholders
                // the same way for CrState and district.
                if (ddl_model_name.SelectedItem.Text == "-Select-")
                {

                    input_Quotation = " ModelName like '%%'";
                }
                else
                {

                    input_Quotation = " ModelName like '%" + ddl_model_name.SelectedItem.Text.Replace("'", "''") + "%'";
                }


            }
            else if (search_value == "5")
            {
                // Option 5 resolves the chosen area record (the RID in DomesticState for this
                // user_id) to the names of its states through the States table. It then filters
                // CrState against that list of names.
                DataTable dt_area = dbconnect.getData("select s.StateName from DomesticState ds inner join States s  on ds.StateId=s.StateId  where USER_ID=" + user_id + " and ds.RID='" + ddl_AreaName_list.SelectedValue.Replace("'", "''") + "'");
                // When the area has no state rows, input_Quotation is not assigned here and keeps
                // its earlier value.
                if (dt_area.Rows.Count > 0)
                {
                    string val = "";
                    // Joins the state names with commas; the conditional puts a comma only between
                    // names, never in front of the first one.
                    foreach (DataRow dr in dt_area.Rows)
                        val += (val == "" ? "" : ",") + dr["StateName"];
                    // Doubles quotes, then turns each comma into ',' so that the surrounding
                    // in('…') becomes a literal list. For example, states Alpha and Beta give val
                    // = "Alpha,Beta", then Alpha','Beta, and finally CrState in('Alpha','Beta'). A
                    // state name that itself contains a comma would be split into two items by
                    // this step.
                    string areawise = val.Replace("'", "''").Replace(",", "','");

                    input_Quotation = " CrState in('" + areawise + "')";
                }

            }
            else if (search_value == "6")
            {

                // Option 6 matches the selected state text as a substring of CrState. The
                // "-Select-" placeholder falls back to like '%%'.
                if (ddl_state_enq_quotation_search.SelectedItem.Text == "-Select-")
                {

                    input_Quotation = " CrState like '%%'";
                }
                else
                {

                    input_Quotation = " CrState like '%" + ddl_state_enq_quotation_search.SelectedItem.Text.Replace("'", "''") + "%'";
                }


            }
            else if (search_value == "7")
            {

                // Option 7 does the same for district, using the city/district drop-down's text.
                if (ddl_dist_city_enq_quotation_search.SelectedItem.Text == "-Select-")
                {

                    input_Quotation = " district like '%%'";
                }
                else
                {

                    input_Quotation = " district like '%" + ddl_dist_city_enq_quotation_search.SelectedItem.Text.Replace("'", "''") + "%'";
                }


            }
            else if (search_value == "8")
            {
                // Grade is an exact match, not a pattern, so only rows whose enq_grade equals the
                // selected text pass.
                input_Quotation = " enq_grade='" + ddl_search_grade.SelectedItem.Text.Replace("'", "''") + "'";
            }
            else if (search_value == "9")
            {
                // Option 9 filters by the selected employee code. For Type "A" the condition names
                // the alias am, which only the option-9 admin queries join (to
                // Add_Multiple_ECode). This condition therefore must only reach those queries.
                // Other types compare the enquiry's own EMP_code instead.
                if (Type == "A")
                {
                    input_Quotation = " am.ECode='" + ddl_employee_wise_search.SelectedValue.Replace("'", "''") + "' ";
                    // Looks up the EID for the selected ECode and asks Area.Areawise, with "E",
                    // for that employee's areas. The admin option-9 queries use this list to add
                    // unassigned enquiries that lie in those areas.
                    string emp_id_fetch = dbconnect.ExecScal(" select EID from EmployeeMaster where user_id=" + user_id + " and ECode='" + ddl_employee_wise_search.SelectedValue.Replace("'", "''") + "'");
                    Area ar = new Area();
                    areaLCDValue = ar.Areawise(emp_id_fetch, user_id, "E");
                }
                else
                {
                    // For non-admin types, the areaLCDValue set here is overwritten further down
                    // when Type is "E" or "VA". Those viewers are therefore filtered by their own
                    // areas, not by the selected employee's.
                    input_Quotation = " EMP_code='" + ddl_employee_wise_search.SelectedValue.Replace("'", "''") + "' ";
                    string emp_id_fetch = dbconnect.ExecScal(" select EID from EmployeeMaster where user_id=" + user_id + " and ECode='" + ddl_employee_wise_search.SelectedValue.Replace("'", "''") + "'");
                    Area ar = new Area();
                    areaLCDValue = ar.Areawise(emp_id_fetch, user_id, "E");
                }

            }

            // Type "A" takes this branch. No area, product or assignment limits apply, only the
            // search condition and the optional date range.
            if (Type == "A")
            {
                if (input_Quotation == "")
                {
                    // Either date empty means no date range. Rows are ordered by em_date, a
                    // datetime conversion of enq_quo_date, rather than by the formatted
                    // enq_quo_date column. enq_quo_no breaks ties within the same date.
                    if ((from_date_quo == "") || (to_date_quo == ""))
                    {
                        // The left joins keep enquiries that have no FillReport row or no matching
                        // EmployeeMaster row. f.enq_quot_id is either e.Rowid or null, so several
                        // reports for one enquiry produce identical rows that DISTINCT merges into
                        // one.
                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade," +
           " e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id where status = 'Quotation' and e.user_id = " + user_id + " and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");
                    }
                    else
                    {
                        // With no search condition but both dates given, the admin case hands the
                        // work to the stored procedure sp_select_Quotation with typed parameters.
                        // @Type 1 and an empty @CrState are fixed values. The date strings already
                        // had their quotes doubled at the top of the method.
                        adt = new SqlDataAdapter("sp_select_Quotation", dbconnect.getConnection());
                        adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                        adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
                        adt.SelectCommand.Parameters.Add("@Type", SqlDbType.Int).Value = 1;
                        adt.SelectCommand.Parameters.Add("@date_from", SqlDbType.VarChar).Value = from_date_quo;
                        adt.SelectCommand.Parameters.Add("@date_to", SqlDbType.VarChar).Value = to_date_quo;
                        adt.SelectCommand.Parameters.Add("@CrState", SqlDbType.VarChar).Value = "";
                        // SqlDataAdapter.Fill opens the connection if it is closed and returns it
                        // to that state afterwards, so this path has no explicit Open or Close.
                        dt = new DataTable();
                        adt.Fill(dt);
                    }

                }
                else if ((from_date_quo == "") || (to_date_quo == ""))
                {
                    // Option 9 for admins merges two sources. The first is rows linked to the
                    // chosen code in Add_Multiple_ECode. The second is rows with no link for this
                    // account whose district or CrState lies in that employee's areas. UNION drops
                    // duplicates, and its ORDER BY can name em_date only because em_date appears
                    // in both select lists.
                    if (search_value == "9")
                    {

                        // The second half keeps only enquiries absent from Add_Multiple_ECode for
                        // this user_id. An enquiry linked to any other employee is therefore never
                        // added by area alone.
                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id inner join Add_Multiple_ECode am on am.Rowid=e.Rowid" +
          " where e.status = 'Quotation' and e.user_id = '" + user_id + "' and " + input_Quotation + " and e_q_delete=0 and e_q_close=0 union select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id, e.enq_quo_no,district, " +
          " (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no" +
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode am on am.Rowid=e.Rowid where e.Rowid not in(select Rowid from "+
          " Add_Multiple_ECode where user_id="+user_id+") and"+
          "  e.status = 'Quotation' and e.user_id = '" + user_id + "' and ( district in(" + areaLCDValue + ") or CrState in(" + areaLCDValue + ")) and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc ");
                    }
                    else
                    {
                        // Any other search option adds one AND condition to the plain admin query.
                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id," +
          " e.enq_quo_no,district,(SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no" +
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id" +
          "  where status = 'Quotation' and e.user_id = '" + user_id + "' and " + input_Quotation + " and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");
                    }
                }
                else
                {

                    // Same two-part union as the undated option-9 query, with both halves also
                    // limited to enq_quo_date between the two dates parsed with style 103. BETWEEN
                    // includes both ends, but the converted to date is midnight. If enq_quo_date
                    // carries a time of day, later times on that day fall outside the range.
                    if (search_value == "9")
                    {
                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no" +
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade," +
          " e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id inner join Add_Multiple_ECode am on am.Rowid=e.Rowid" +
          " where e.status = 'Quotation' and e.user_id = '" + user_id + "' and (e.enq_quo_date between (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
          " and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd ))" +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 " +
          " union select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,    PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,   e.enq_quo_no,district, " +
          " (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no" +
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode am on am.Rowid=e.Rowid where e.Rowid not in(select Rowid from " +
          " Add_Multiple_ECode where user_id=" + user_id + ") and"+
          "  e.status = 'Quotation' and e.user_id = '" + user_id + "' and (e.enq_quo_date between (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
          " and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd ))  " +
          " and ( district in(" + areaLCDValue + ") or CrState in(" + areaLCDValue + ")) and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");

                    }
                    else
                    {

                        // Dated admin search: the date range and input_Quotation both apply, still
                        // with no area or assignment limits.
                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no" +
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id " +
          " where status = 'Quotation' and e.user_id = '" + user_id + "' and (e.enq_quo_date between (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
          " and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )) and " + input_Quotation + " and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");

                    }
                }
            }
            else
            {
                // Every non-admin Type reaches this branch. Only "E" and "VA" recompute
                // areaLCDValue from the caller's emp_id. For any other Type it keeps the list that
                // option 9 set, or stays empty.
                string ss = "E";
                if (Type == "E" || Type == "VA")
                {
                    Area a = new Area();
                    areaLCDValue = a.Areawise(emp_id, user_id, ss);
                }
                // bind_employee_assign_product_list returns the products assigned to EID, and the
                // result is spliced into PrName in( ). A non-empty value must therefore read as
                // SQL literals. An empty result means no product limit, and the else branch
                // further down runs instead.
                product_names = ecl.bind_employee_assign_product_list(user_id.ToString(), EID);
                if (product_names != "")
                {
                    // Each query in this product branch also requires (a.ECode = show_EmpCode or
                    // a.ECode is null or a.ECode = ''). Enquiries linked only to other employees
                    // in Add_Multiple_ECode are dropped, while unlinked ones pass. The left join
                    // yields one row per link and a.ECode is not selected, so DISTINCT folds an
                    // enquiry's surviving rows into one.
                    if (input_Quotation == "")
                    {
                        if ((from_date_quo == "") || (to_date_quo == ""))
                        {

                            // Undated, no search: an enquiry qualifies if it is linked to the
                            // viewer or lies in the viewer's areas (by CrState or district), and
                            // its PrName is one of the assigned products.
                            dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date ,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
           " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
           " where  e.user_id = '" + user_id + "' and e.status = 'Quotation'  and (a.ECode='" + show_EmpCode + "' or(e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and PrName in(" + product_names + ")" +
           " and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");

                            // When the first query returns no rows, dt is replaced by the result
                            // of a second query.
                            if (dt.Rows.Count <= 0)
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid " +
           " ,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
           " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
           " where  e.user_id = '" + user_id + "' and e.status = 'Quotation' and (a.ECode='" + show_EmpCode + "' or(e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + "))" +
           " and PrName in(" + product_names + ")and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");

                            }
                        }
                        else
                        {

                            // The dated query also left joins tb_enquiry_quotation_lead_follwup.
                            // ef.Enq_quo_lead_id equals e.Rowid whenever a follow-up exists, so
                            // several follow-ups produce identical rows that DISTINCT collapses.
                            // Here being linked to the viewer is not enough: the row must lie in
                            // the viewer's areas.
                            dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_NO,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,CONVERT(VARCHAR(11),e.EnquiredDate,103) as EnquiredDate,e.reference,e.CID,e.value," +
           " f.enq_quot_id,e.enq_quo_no,e.pdf_url,e.district,(SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.quotation_enquiry_no" +
           " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11 ,ef.Enq_quo_lead_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join" +
           " tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
           " where e.user_id = " + user_id + " and e.status = 'Quotation' and(e.enq_quo_date between (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)  as ddd)  )" +
           "and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and PrName in(" + product_names + ") and (a.ECode ='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') and e_q_close=0 and e_q_delete=0 order by em_date desc , enq_quo_no desc");

                            // If the area-only match finds nothing, the retry also accepts
                            // enquiries linked to the viewer through Add_Multiple_ECode, still
                            // within the dates and assigned products.
                            if (dt.Rows.Count <= 0)
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_NO,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,CONVERT(VARCHAR(11),e.EnquiredDate,103) as EnquiredDate,e.reference,e.CID,e.value," +
           " f.enq_quot_id,e.enq_quo_no,e.pdf_url,e.district,(SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date" +
           " ,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11 ,ef.Enq_quo_lead_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join" +
           " tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a" +
           " on e.Rowid=a.Rowid where e.status = 'Quotation' and e.user_id = " + user_id + " and (e.enq_quo_date between " +
           " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  )and (a.ECode='" + show_EmpCode + "' or (e.CrState In(" + areaLCDValue + ") or e.district in(" + areaLCDValue + "))) and PrName in(" + product_names + ")" +
           " and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') and e_q_close=0 and e_q_delete=0 order by em_date desc , enq_quo_no desc");

                            }
                        }
                    }
                    else
                    {


                        // With a search condition, area, search, product and assignment conditions
                        // must all hold together.
                        if ((from_date_quo == "") || (to_date_quo == ""))
                        {
                            dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
          " where  e.user_id = '" + user_id + "' and e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + "))" +
          " and "+ input_Quotation + " and PrName in(" + product_names + ") and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");
                            // The retry keeps the same search, product and assignment conditions
                            // but matches the area on district alone.
                            if (dt.Rows.Count <= 0)
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where  e.user_id = '" + user_id + "' and e.status = 'Quotation' and district In(" + areaLCDValue + ") " +
          " and "+ input_Quotation + " and PrName in(" + product_names + ") and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");


                            }
                        }
                        else
                        {
                            // Dated form of the filtered query: the same four conditions plus
                            // enq_quo_date between the two style-103 dates.
                            dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
          " where  e.user_id = '" + user_id + "' and e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + "))" +
          " and (e.enq_quo_date between " +
           " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
          " and "+ input_Quotation + " and PrName in(" + product_names + ") and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') " +
          " and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");

                            // As in the undated case, the retry matches the area on district alone
                            // and keeps the dates and other conditions.
                            if (dt.Rows.Count <= 0)
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,CName,e.PName,e.PMobile_NO,PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where  e.user_id = '" + user_id + "' and e.status = 'Quotation' and district In(" + areaLCDValue + ") " +
          " and (e.enq_quo_date between " +
           " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
          " and "+ input_Quotation + " and PrName in(" + product_names + ") and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='')" +
          " and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");
                            }

                        }
                    }
                }
                else
                {
                    // empAssign_view is read only by the "VA" queries. For other types it stays
                    // empty.
                    string empAssign_view = "";
                    if (Type == "VA")
                    {
                        // The batch runs as one command. It reads the login name and password
                        // stored for EID and finds the AdminSignin Rowid with those same
                        // credentials. It then returns the ECode of each employee whose ESentTo
                        // list contains that Rowid. If no AdminSignin row matches, @emp_no is
                        // null, the LIKE pattern becomes null under SQL Server's default null
                        // concatenation, and no codes come back.
                        System.Text.StringBuilder strEmpVu = new StringBuilder("declare @emp_user_name  varchar(100); declare @emp_password  varchar(100); declare @emp_no  varchar(100); ");

                        strEmpVu.Append(" set @emp_user_name =(select EUname from EmployeeMaster where user_id=" + user_id + " and EID=" + EID + " ) ");
                        strEmpVu.Append(" set @emp_password=( select EPwd from EmployeeMaster where user_id=" + user_id + " and EID=" + EID + ") ");
                        strEmpVu.AppendLine(" set @emp_no=(select Rowid from AdminSignin where Username=@emp_user_name and Password=@emp_password and user_id=" + user_id + ") ");
                        // Wrapping both sides in commas makes the LIKE match whole items only.
                        // ESentTo '3,12' becomes ',3,12,', which matches ',12,' for Rowid 12 but
                        // not ',2,' for Rowid 2.
                        strEmpVu.AppendLine(" select ECode from EmployeeMaster where ','+ESentTo+',' like '%,'+@emp_no+',%'");

                        DataTable dt_passCode = new DataTable();
                        dt_passCode = dbconnect.getData(strEmpVu.ToString());

                        // Builds a quoted list for IN( ). Codes E1 and E2 plus the viewer's own
                        // code E9 give 'E1','E2','E9', and TrimEnd removes the trailing comma. The
                        // viewer's code is always appended, so the list is never empty even when
                        // the batch returned no rows.
                        foreach (DataRow dr in dt_passCode.Rows)
                        {
                            empAssign_view = empAssign_view + (@"'" + dr["ECode"].ToString()) + "',";
                        }

                        empAssign_view = empAssign_view + (@"'" + show_EmpCode) + "',";
                        empAssign_view = empAssign_view.TrimEnd(',');
                    }

                    // Without product assignments, "VA" viewers see enquiries in their areas that
                    // are unlinked or linked to any code in empAssign_view. Other types see
                    // enquiries that are linked to them or in their areas, minus those linked only
                    // to someone else.
                    if (input_Quotation == "")
                    {
                        if ((from_date_quo == "") || (to_date_quo == ""))
                        {
                            if (Type == "VA")
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date ,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
           " ,e.EmpName,e.Product_Desc,e.EMP_code,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
           " where e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') " +
           " and e.user_id = '" + user_id + "' and e_q_delete=0 and e_q_close=0 order by em_date desc,enq_quo_no desc");
                            }
                            else
                            {
                                // The select lists in this no-product branch add em.EName, the
                                // name from EmployeeMaster, next to e.empname. Earlier branches
                                // return e.EmpName but no EName column.
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
           " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid " +
           " ,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e " +
           " left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Quotation' and (a.ECode='" + show_EmpCode + "' or (e.CrState In(" + areaLCDValue + ") or e.district in(" + areaLCDValue + "))) and e.user_id = '" + user_id + "' and e_q_delete=0 and e_q_close=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                            }
                        }
                        else
                        {
                            // The dated variants add the follow-up join and the range between the
                            // two style-103 dates.
                            if (Type == "VA")
                            {
                                dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_NO,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,CONVERT(VARCHAR(11),e.EnquiredDate,103) as EnquiredDate,e.reference,e.CID,e.value," +
               " f.enq_quot_id,e.enq_quo_no,e.pdf_url,e.district,(SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
               " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.quotation_enquiry_no" +
               " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11 ,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join " +
               "  tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
               " where e.status = 'Quotation' and e.user_id = " + user_id + " and(e.enq_quo_date between (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
               "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)  as ddd)  )" +
               "and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e_q_close=0 and e_q_delete=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc , enq_quo_no desc");
                            }
                            else
                            {
                                // This dated query matches the viewer through the enquiry's own
                                // EMP_code, whereas the undated query above uses the
                                // Add_Multiple_ECode link a.ECode.
                                dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_NO,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,CONVERT(VARCHAR(11),e.EnquiredDate,103) as EnquiredDate,e.reference,e.CID,e.value," +
               " f.enq_quot_id,e.enq_quo_no,e.pdf_url,e.district,(SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
               " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.quotation_enquiry_no" +
               " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11 ,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join " +
               "  tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
               " where e.status = 'Quotation' and e.user_id = " + user_id + " and (e.enq_quo_date between " +
               " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
               "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  )and (e.EMP_code='" + show_EmpCode + "' or (e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e_q_close=0 and e_q_delete=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc , enq_quo_no desc");

                            }
                        }
                    }
                    else
                    {
                        // With a search condition and no dates, "VA" viewers get area plus
                        // empAssign_view filtering. Option 9 runs a single query with no retry.
                        if ((from_date_quo == "") || (to_date_quo == ""))
                        {
                            if (Type == "VA")
                            {
                                if (search_value == "9")
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date "+
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade"+
          " ,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "'" +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                                }
                                else
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          "  ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "'" +
          " and "+input_Quotation+" and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                    // The retry narrows the area match to district and keeps the
                                    // search and empAssign_view conditions.
                                    if (dt.Rows.Count <= 0)
                                    {
                                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date  " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no"+
          " ,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where e.status = 'Quotation' and district In(" + areaLCDValue + ") and e.user_id = '" + user_id + "'" +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                    }
                                }

                            }
                            else
                            {
                                // Other types: the enquiry must be linked to the viewer or lie in
                                // their areas, and must meet the search condition. The assignment
                                // check still excludes enquiries linked only to others.
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
          " ,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where e.status = 'Quotation' and (a.ECode='" + show_EmpCode + "' or (e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "'" +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                                // The retry matches enquiries linked to the viewer or whose
                                // district is in the viewer's areas.
                                if (dt.Rows.Count <= 0)
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,PMobile_NO,PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date" +
         " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade" +
         " ,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
         " where e.status = 'Quotation' and(a.ECode='" + show_EmpCode + "' or  district In(" + areaLCDValue + ")) and e.user_id = '" + user_id + "'" +
         " and "+input_Quotation+" and e_q_delete=0 and e_q_close=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                }
                            }
                        }
                        else
                        {
                            // Dated search for "VA": the same area, search and empAssign_view
                            // conditions as the undated case, plus the date range.
                            if (Type == "VA")
                            {
                                if (search_value == "9")
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          "  where e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "' and (e.enq_quo_date between " +
          " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                                }
                                else
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
          " where e.status = 'Quotation' and ((e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "' and (e.enq_quo_date between " +
          " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                    // The retry keeps the dates, search and empAssign_view
                                    // conditions and matches the area on district alone.
                                    if (dt.Rows.Count <= 0)
                                    {
                                        dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
          " where e.status = 'Quotation' and district In(" + areaLCDValue + ")and (e.enq_quo_date between " +
           " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) and e.user_id = '" + user_id + "'" +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode in(" + empAssign_view + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                    }
                                }

                            }
                            else
                            {
                                // Dated search for other types: linked to the viewer or in their
                                // areas, within the dates, meeting the search condition.
                                dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
          " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName" +
          ",e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid" +
          " where e.status = 'Quotation' and (a.ECode='" + show_EmpCode + "' or (e.CrState In(" + areaLCDValue + ") ) or e.district in(" + areaLCDValue + ")) and e.user_id = '" + user_id + "' and (e.enq_quo_date between" +
           " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
          " and "+ input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                                // The retry matches enquiries linked to the viewer or whose
                                // district is in the viewer's areas, still within the dates.
                                if (dt.Rows.Count <= 0)
                                {
                                    dt = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_NO,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,CONVERT(VARCHAR(11),EnquiredDate,103) as EnquiredDate,reference,value,f.enq_quot_id,e.enq_quo_no,district, (SELECT [dbo].[ufsFormat] (e.enq_quo_date, 'dd Mmm yyyy')) as enq_quo_date " +
         " ,(SELECT convert(datetime, e.enq_quo_date, 111))as em_date,e.cid,e.quotation_enquiry_no,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname,e.pdf_url from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid " +
         " where e.status = 'Quotation' and (a.ECode='" + show_EmpCode + "' or  district In(" + areaLCDValue + "))and (e.enq_quo_date between " +
          " (SELECT convert(datetime, '" + from_date_quo + "', 103)as d ) " +
           "  and (SELECT convert(datetime, '" + to_date_quo + "', 103)as ddd )  ) " +
         " and e.user_id = '" + user_id + "' and " + input_Quotation + " and e_q_delete=0 and e_q_close=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");

                                }
                            }

                        }
                    }

                }
            }

            // Every branch above assigns dt unless a query throws, so the row count written here,
            // including 0, always belongs to the query that just ran.
            hf_enq_quo_records_count.Value = dt.Rows.Count.ToString();
            if (dt.Rows.Count > 0)
            {
                // hf_record_found_count holds "1" or "0" to record whether rows exist.
                // close_quotation becomes visible only in this branch.
                hf_record_found_count.Value = "1";
                pnl_search_cust.Visible = true;
                lblInsert0.Text = "";
                lbl_no_search.Text = "";
                pnlshowmodel.Visible = false;
                close_quotation.Visible = true;
                pnlgvemp.Visible = true;
                gvEmp.Visible = true;
                // The DataTable is bound as it is, so each column the grid binds to must appear in
                // the select list of whichever query ran.
                gvEmp.DataSource = dt;
                gvEmp.DataBind();
                // Both labels get the same text, such as "12 records found.". This overwrites the
                // empty lbl_no_search set a few steps earlier.
                lbl_no_search.Text = dt.Rows.Count + " records found.";
                lbl_norecordes_found.Text = dt.Rows.Count + " records found.";
            }
            else
            {
                // With no rows, the grid is hidden but pnlgvemp stays visible so the no-records
                // labels can show. The 80px top margin on div_quotation_previ_next is added only
                // in this case.
                div_quotation_previ_next.Style.Add("margin-top", "80px");
                hf_record_found_count.Value = "0";
                pnlshowmodel.Visible = false;
                close_quotation.Visible = false;
                pnlgvemp.Visible = true;
                gvEmp.Visible = false;
                lbl_no_search.Text = "No records found.";
                lblInsert0.Text = "No records found.";
                lbl_norecordes_found.Text = "No records found.";
                pnl_search_cust.Visible = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure in building or running a query is logged here and not rethrown. For
            // example, an empty areaLCDValue leaves an IN( ) list with nothing in it, which SQL
            // Server rejects. The result handling above is then skipped, so the grid and labels
            // keep their previous state.
            ErrorLog.write(ex);
        }
    }
}
