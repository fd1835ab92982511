/*
 * Lists open enquiries in the gvShowModelDetails grid, filtered by the logged-in user, a date
 * range, a search criterion and, for employee users, their assigned areas and products.
 * bind_enquiry_list first settles the date range, then turns search_value into one SQL predicate
 * (empand). Next it picks a query by Type: "E" and "VA" users get ad-hoc SQL limited by area and
 * assignment, and other users get stored procedures or simpler SQL. The result sets panel
 * visibility, labels and hidden count fields. The page fields user_id, EID, Type, show_EmpCode,
 * product_names, dt, dt1 and adt carry state into and out of this method, and every text value put
 * into SQL goes through escape_sql_text first.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;

public partial class Admin_EnquiryMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region function
    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example a'b
    /// becomes a''b, which SQL Server reads back as a'b.
    /// </summary>
    private static string escape_sql_text(string value)
    {
        // A null value comes back as null, so callers that concatenate the result get an empty
        // piece of text rather than an exception.
        if (value == null)
            return value;
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Fills the enquiry grid and the record-count labels. The from/to dates are dd/mm/yyyy
    /// strings, and empty strings mean no date filter. search_value is "1" to "9", or anything else
    /// for no search filter. emp_id is not read. Every exception is caught and written to ErrorLog,
    /// and the grid then keeps whatever it showed before.
    /// </summary>
    public void bind_enquiry_list(string emp_id, string search_value, string search_text, string from_date_enq, string to_date_enq)
    {
        try
        {
            // ssql holds the area list placed inside IN(...) for both CrState and district. It
            // stays empty unless search 9 or the E/VA branch sets it.
            string ssql = "";
            pnl_search_cust.Visible = true;
            lblInsert0.Text = "";
            bindcust();
            // Dates typed in the two search boxes take precedence over the arguments, but only
            // when both boxes are filled. If just one argument is empty, neither branch runs and
            // the pair is used as passed.
            if (txt_enq_quot_from_date_search.Text != "" && txt_enq_quot_to_date_search.Text != "")
            {
                from_date_enq = txt_enq_quot_from_date_search.Text;
                to_date_enq = txt_enq_quot_to_date_search.Text;
            }
            else if (from_date_enq == "" && to_date_enq == "")
            {
                // With no dates given, the range falls back to the whole month held in the hidden
                // year/month fields. If either hidden field is empty, both dates stay "" and the
                // queries below run without a date condition.
                string fromdt, todt;
                fromdt = "";
                todt = "";
                if (hf_year_no_enquiry.Value != "" && hf_month_no_enquiry.Value != "")
                {

                    // Convert.ToInt32 throws on non-numeric hidden values. The outer catch then
                    // logs it and nothing is bound.
                    int Cur_year = Convert.ToInt32(hf_year_no_enquiry.Value);
                    int cur_month = Convert.ToInt32(hf_month_no_enquiry.Value);
                    string year_no = Cur_year.ToString();
                    string month_name = find_month(cur_month.ToString());
                    // For month 4, DaysInMonth returns 30, so todt is 30/4/ followed by the year
                    // and fromdt is 1/4/ followed by the year. The day comes first to match style
                    // 103 in the SQL convert calls below.
                    int cur_last_date = DateTime.DaysInMonth(Cur_year, cur_month);
                    todt = cur_last_date + "/" + cur_month + "/" + Cur_year;
                    fromdt = 1 + "/" + cur_month + "/" + Cur_year;
                    // The hidden fields are written back in normalised numeric form, and the
                    // computed range is stored alongside them.
                    hf_year_no_enquiry.Value = Cur_year.ToString();
                    hf_month_no_enquiry.Value = cur_month.ToString();
                    hf_from_date_enquiry.Value = fromdt;
                    hf_todate_enquiry.Value = todt;
                }
                from_date_enq = fromdt;
                to_date_enq = todt;
            }
            // Both dates are spliced into quoted SQL literals, so they are escaped once here,
            // after all the fallbacks have chosen them.
            from_date_enq = escape_sql_text(from_date_enq);
            to_date_enq = escape_sql_text(to_date_enq);
            // empand is a complete predicate with a leading space, inserted after "and" in the
            // queries. It stays "" when search_value matches none of the cases, or when search 5
            // finds no states, and "" selects the unfiltered query variants.
            string empand;
            empand = "";
            // Searches 1 and 2 match the search box text anywhere inside the company or person
            // name.
            if (search_value == "1")
            {
                empand = " CName like '%" + escape_sql_text(txt_search.Text) + "%'";
            }
            else if (search_value == "2")
            {
                empand = " PName like '%" + escape_sql_text(txt_search.Text) + "%'";
            }
            else if (search_value == "3")
            {
                // An empty product selection gives like '%%', which matches every non-null PrName,
                // so it filters out only rows whose PrName is null.
                if (ddl_all_data.SelectedItem.Text == "")
                    empand = " PrName like '%%'";
                else
                    empand = " PrName like '%" + escape_sql_text(ddl_all_data.SelectedItem.Text) + "%'";
            }
            else if (search_value == "4")
            {
                // "-Select-" is the placeholder item. As in searches 6 and 7, it becomes like '%%'
                // rather than no predicate, so empand is non-empty and the filtered query variants
                // still run.
                if (ddl_model_name.SelectedItem.Text == "-Select-")
                    empand = " ModelName like '%%'";
                else
                    empand = " ModelName like '%" + escape_sql_text(ddl_model_name.SelectedItem.Text) + "%'";
            }
            else if (search_value == "5")
            {
                // Search 5 expands the chosen region into the distinct state names linked to it
                // for this user. The enquiries are then matched on CrState against that list.
                DataTable dt_stateList = dbconnect.getData("select distinct ss.StateName from DomesticState ds " +
                    "inner join States ss on ss.StateId=ds.StateId inner join Region r on r.AreaID=ds.RID " +
                    "where r.AreaID='" + escape_sql_text(ddl_AreaName_list.SelectedValue) + "' and ds.User_Id=" + user_id + "");
                // When the region has no states, empand stays empty and the search acts like no
                // filter at all.
                if (dt_stateList.Rows.Count > 0)
                {
                    string stateListIn = "";
                    foreach (DataRow dr in dt_stateList.Rows)
                    {
                        // Each state name is quoted and escaped, with a comma after it. For states
                        // X and Y, the loop builds 'X','Y', and TrimEnd leaves 'X','Y' for the IN
                        // list.
                        stateListIn += "'" + escape_sql_text(dr["StateName"].ToString()) + "',";
                    }
                    stateListIn = stateListIn.TrimEnd(',');
                    empand = " CrState in(" + stateListIn + ")";
                }
            }
            else if (search_value == "6")
            {
                if (ddl_state_enq_quotation_search.SelectedItem.Text == "-Select-")
                    empand = " CrState like '%%'";
                else
                    empand = " CrState like '%" + escape_sql_text(ddl_state_enq_quotation_search.SelectedItem.Text) + "%'";
            }
            else if (search_value == "7")
            {
                if (ddl_dist_city_enq_quotation_search.SelectedItem.Text == "-Select-")
                    empand = " district like '%%'";
                else
                    empand = " district like '%" + escape_sql_text(ddl_dist_city_enq_quotation_search.SelectedItem.Text) + "%'";
            }
            else if (search_value == "8")
            {
                // Grade search is an exact match on the selected text, unlike the substring
                // matches above.
                empand = " enq_grade='" + escape_sql_text(ddl_search_grade.SelectedItem.Text) + "'";
            }
            else if (search_value == "9")
            {
                // Search 9 filters on the chosen employee code. It also looks up that employee's
                // EID and builds that employee's area list into ssql. For Type "E" or "VA", the
                // block below replaces this ssql with the current user's own areas.
                empand = " EMP_code='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "' ";
                string empid = dbconnect.ExecScal(" select EID from EmployeeMaster where user_id=" + user_id + " and ECode='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "'");
                Area place = new Area();
                ssql = place.Areawise(empid, user_id, "E");
            }
           
            // "E" and "VA" users see only enquiries in their areas. ssql comes from Area.Areawise
            // for the current EID, and the same list is tested against both CrState and district.
            if (Type == "E" || Type == "VA")
            {
                Area place = new Area();
                ssql = place.Areawise(EID, user_id, Type);

                // product_names is used inside PrName in(...). When it is non-empty, every query
                // in this branch also limits enquiries to those products.
                product_names = ecl.bind_employee_assign_product_list(user_id.ToString(), EID);

                // Each query here also lets through rows whose Add_Multiple_ECode entry is the
                // user's own code, null or blank. distinct collapses duplicate rows produced by
                // the left joins.
                if (product_names != "")
                {
                    if (empand == "")
                    {
                        // With no full date range, every open enquiry in the user's areas and
                        // products is listed, newest first by em_date.
                        if (from_date_enq =="" || to_date_enq ==""){
                            dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName, (SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,district,e.leads,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  left join Add_Multiple_ECode a on e.Rowid=a.Rowid  where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and (a.ECode ='" + show_EmpCode + "' or  a.ECode is null or a.ECode='')and e.user_id = '" + user_id + "' and PrName in(" + product_names + ")  and e_q_close=0 and e_q_delete=0 order by em_date desc ");
                        }
                        else
                        {
                            // The date-range query converts both strings with style 103
                            // (dd/mm/yyyy) and uses BETWEEN, which includes both ends. It also
                            // joins the follow-up table and sorts by enq_quo_no after em_date.
                            dt1 = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and(e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and PrName in(" + product_names + ") and e_q_close=0 and e_q_delete=0 and (a.ECode ='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                        }
                    }
                    else 
                    {
                        // With a search predicate, the date range is not applied in this
                        // product-restricted path. Only empand, area, products and assignment
                        // filter the rows.
                        dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,e.district,e.leads ,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e.user_id = '" + user_id + "' and PrName in(" + product_names + ")    and " + empand + " and e_q_close=0 and e_q_delete=0 and (a.ECode ='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') order by em_date desc ");
                    }
                }
                else
                {
                    // ssdd becomes the quoted list of employee codes a "VA" user may see: the
                    // codes that report to the user, plus the user's own code.
                    string ssdd = "";
                    if (Type == "VA")
                    {
                        // This T-SQL batch finds the user's sign-in row. It reads the employee's
                        // user name and password from EmployeeMaster, then looks up the matching
                        // AdminSignin Rowid into @emp_no.
                        System.Text.StringBuilder select_manage_emp = new System.Text.StringBuilder("declare @emp_user_name  varchar(100); declare @emp_password  varchar(100); declare @emp_no  varchar(100);  ");
                        select_manage_emp.Append(" set @emp_user_name =(select EUname from EmployeeMaster where user_id=" + user_id + " and EID=" + EID + " )  ");
                        select_manage_emp.Append(" set @emp_password=( select EPwd from EmployeeMaster where user_id=" + user_id + " and EID=" + EID + ") ");
                        select_manage_emp.AppendLine(" set @emp_no=(select Rowid from AdminSignin where Username=@emp_user_name and Password=@emp_password and user_id=" + user_id + ") ");
                        // ESentTo is a comma-separated list, so commas are added on both sides
                        // before matching. With ESentTo 3,5,12, the test ',3,5,12,' like '%,5,%'
                        // matches for @emp_no 5, while 1 does not match ,12,.
                        select_manage_emp.AppendLine(" select ECode from EmployeeMaster where ','+ESentTo+',' like '%,'+@emp_no+',%'");

                        DataTable dt_manage_emp = new DataTable();
                        dt_manage_emp = dbconnect.getData(select_manage_emp.ToString());
                        foreach (DataRow dr in dt_manage_emp.Rows)
                        {
                            // Each code is escaped and quoted with a trailing comma. For reporting
                            // codes A1 and B2 and own code C3, the list ends as 'A1','B2','C3'
                            // after TrimEnd.
                            ssdd += "'" + escape_sql_text(dr["ECode"].ToString()) + "',";
                        }
                        // The user's own code is always added, so ssdd is never empty for "VA" and
                        // the IN(...) list stays valid.
                        ssdd += "'" + show_EmpCode + "',";
                        ssdd = ssdd.TrimEnd(',');
                    }
                    // Without a product assignment, "VA" matches Add_Multiple_ECode against the
                    // ssdd team list. "E" matches it against show_EmpCode alone.
                    if (empand == "")
                    {
                        if (from_date_enq == "" || to_date_enq == "")
                        {
                            // For "VA", the area test is required. For "E", a row whose assigned
                            // code is the user's own is listed even outside the user's areas,
                            // because the area test is ORed with a.ECode.
                            if (Type == "VA")
                                dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,PMobile_No,PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName, (SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,district,e.leads,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and (a.ECode in(" + ssdd + ") or  a.ECode is null or a.ECode='') and e.user_id = '" + user_id + "'  and e_q_close=0 and e_q_delete=0 order by em_date desc ");
                            else
                                dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,PMobile_No,PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName, (SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,district,e.leads,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and (a.ECode='" + show_EmpCode + "' or (e.CrState In(" + ssql + ") ) or (e.district in(" + ssql + "))) and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') and e.user_id = '" + user_id + "'  and e_q_close=0 and e_q_delete=0 order by em_date desc ");
                        }
                        else
                        {
                            // These date-range variants keep the same visibility rules and add a
                            // BETWEEN on EnquiredDate with style 103 dates, ordered by em_date and
                            // then enq_quo_no.
                            if (Type == "VA")
                                dt1 = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,e.EmpName,e.Product_Desc,e.EMP_code from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and (a.ECode in(" + ssdd + ")or  a.ECode is null or a.ECode='') and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 order by em_date desc,enq_quo_no desc");
                            else
                                dt1 = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  ( a.ECode='" + show_EmpCode + "' or (e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 order by em_date desc,enq_quo_no desc");
                        }
                    }
                    else
                    {
                        // With a search predicate and no date range, search 9 for "VA" drops
                        // empand. The team list in ssdd then limits which employees' rows appear.
                        if (from_date_enq == "" || to_date_enq == "")
                        {
                            if (Type == "VA")
                            {
                                // For search 9, only the area test and the ssdd list filter the
                                // rows. For other searches, empand is also required.
                                if (search_value == "9")
                                    dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,e.district,e.leads ,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e.user_id = '" + user_id + "'  and e_q_close=0 and e_q_delete=0 and (a.ECode in(" + ssdd + ") or a.ECode is null or a.ECode='') order by em_date desc ");
                                else
                                    dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,e.district,e.leads ,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e.user_id = '" + user_id + "'     and " + empand + " and e_q_close=0 and e_q_delete=0 and (a.ECode in(" + ssdd + ") or a.ECode is null or a.ECode='') order by em_date desc ");
                            }
                            else
                            {
                                // "E" users here also see enquiries whose own EMP_code is theirs,
                                // whatever area those enquiries fall in.
                                dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,e.district,e.leads ,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and (e.EMP_code='" + show_EmpCode + "' or (e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e.user_id = '" + user_id + "' and " + empand + " and e_q_close=0 and e_q_delete=0 and (a.ECode='" + show_EmpCode + "'or  a.ECode is null or a.ECode='') order by em_date desc ");   
                            }
                        }
                        else if (Type == "VA")
                        {
                            // With a date range for "VA", search 9 again replaces empand with the
                            // ssdd team restriction. Other searches combine empand with the date
                            // range.
                            if (search_value == "9") {
                                dt1 = dbconnect.getData("select distinct e.Rowid,CName,PName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,ModelName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy'))  as EnquiredDate11,reference,value,enq_quo_no,f.enq_quot_id,e.district,e.leads ,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e.user_id = '" + user_id + "'   and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and e_q_close=0 and e_q_delete=0 and (a.ECode in(" + ssdd + ") or a.ECode is null or a.ECode='') order by em_date desc ");
                            }
                            else
                            {
                                dt1 = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and " + empand + " and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  ((e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 and (a.ECode in(" + ssdd + ") or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                            }
                        }
                        else 
                        {
                            // The "E" branch with both a search and a date range requires empand,
                            // the date range, and either the user's EMP_code or an area match.
                            dt1 = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and " + empand + " and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  (e.EMP_code='" + show_EmpCode + "' or (e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 and (a.ECode='" + show_EmpCode + "' or  a.ECode is null or a.ECode='') order by em_date desc,enq_quo_no desc");
                        }
                    }
                }
                // The row count and a 1/0 found flag go into hidden fields. The grid is rebound
                // only when rows exist, otherwise it is hidden.
                hf_enq_quo_records_count.Value = dt1.Rows.Count.ToString();
                if (dt1.Rows.Count > 0)
                {
                    // Found rows use a 10px top margin for the pager block. The no-records layout
                    // below uses 80px.
                    div_enquiry_pre_next.Style.Add("margin-top", "10px");
                    hf_record_found_count.Value = "1";
                    lblInsert0.Text = "";
                    pnlshowmodel.Visible = true;
                    pnlgvemp.Visible = false;
                    gvEmp.Visible = false;
                    gvShowModelDetails.Visible = true;
                    closedenq.Visible = true;
                    gvShowModelDetails.DataSource = dt1;
                    gvShowModelDetails.DataBind();
                    lbl_no_search.Text = dt1.Rows.Count + " records found.";
                    lbl_norecordes_found.Text = dt1.Rows.Count + " records found.";
                }
                else
                {
                    // In this branch only, lblInsert0 also shows the no-records message; the other
                    // branch leaves it cleared.
                    div_enquiry_pre_next.Style.Add("margin-top", "80px");
                    hf_record_found_count.Value = "0";
                    gvShowModelDetails.Visible = false;
                    closedenq.Visible = false;
                    pnlshowmodel.Visible = true;
                    pnlgvemp.Visible = false;
                    lblInsert0.Text = "No records found.";
                    lbl_no_search.Text = "No records found.";
                    lbl_norecordes_found.Text = "No records found.";
                }
            }

            else
            {
                // Users whose Type is not "E" or "VA" are not limited by area or product. Here
                // results go into dt rather than dt1, and the hidden count fields are not updated.
                // Errors in this part are logged by the inner catch.
                try
                {
                    if (empand == "")
                    {
                        if (from_date_enq == "" || to_date_enq == "")
                        {
                            // With no search and no dates, the stored procedure receives only the
                            // user id, as bigint.
                            adt = new SqlDataAdapter("sp_select_enquiry_add_page", dbconnect.getConnection());
                            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = user_id;
                            dt = new DataTable();
                            adt.Fill(dt);
                        }
                        else
                        {
                            // With dates and no search, the other procedure receives the user id
                            // as varchar, Type 1, the two date strings and an empty CrState.
                            adt = new SqlDataAdapter("sp_select_Enquiry", dbconnect.getConnection());
                            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
                            adt.SelectCommand.Parameters.Add("@Type", SqlDbType.Int).Value = 1;
                            adt.SelectCommand.Parameters.Add("@date_from", SqlDbType.VarChar).Value = from_date_enq;
                            adt.SelectCommand.Parameters.Add("@date_to", SqlDbType.VarChar).Value = to_date_enq;
                            adt.SelectCommand.Parameters.Add("@CrState", SqlDbType.VarChar).Value = "";
                            dt = new DataTable();
                            adt.Fill(dt);
                        }
                    }
                    else if (from_date_enq == "" || to_date_enq == "")
                    {
                        // These queries search with empand across all of the user's enquiries,
                        // with no area or assignment test, except for search 9.
                        dt = new DataTable();
                       
                        // Search 9 shows enquiries assigned to the chosen employee, or with no
                        // assignment, that also fall in that employee's ssql areas or carry that
                        // employee's code.
                        if (search_value == "9")
                        {
                            dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and (a.ECode='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "'or  a.ECode is null or a.ECode='') and  ( a.ECode='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "' or (e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 order by em_date desc,enq_quo_no desc");
                        }
                        else
                        {
                            // For searches other than 9, empand, status, close and delete flags
                            // are the only filters, newest first.
                            dt = dbconnect.getData("select distinct CName,PName,ModelName,e.PMobile_No,e.PEmail_id,CrState,CContact,Quantity,PrName,PGName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,value,leads,district,e.Rowid,enq_quo_no,reference, (SELECT convert(datetime, EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.Rowid,e.EMP_code from EnquiryMaster  e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  where e.user_id = " + user_id + " and " + empand + " and status = 'Enquiry' and e_q_close=0 and e_q_delete=0 order by em_date desc");
                        }
                    }
                    else
                    {
                        // Same split as above, each with the style 103 BETWEEN date range added.
                        dt = new DataTable();
                        if (search_value == "9")
                        {
                            dt = dbconnect.getData("select distinct e.Rowid,e.CName,e.PName,e.PMobile_No,e.PEmail_id,e.CrState,e.CContact,e.Quantity,e.PrName,e.PGName,e.ModelName,(SELECT [dbo].[ufsFormat] (e.EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,e.reference,e.value,f.enq_quot_id,e.enq_quo_no,e.district,e.leads,e.CID,(SELECT convert(datetime, e.EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id,e.enq_grade,em.EName,e.Product_Desc,e.EMP_code,e.empname from EnquiryMaster e left join FillReport f on e.Rowid=f.enq_quot_id left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status = 'Enquiry' and e.user_id = " + user_id + " and (a.ECode='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "'or  a.ECode is null or a.ECode='') and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and  ( a.ECode='" + escape_sql_text(ddl_employee_wise_search.SelectedValue) + "' or (e.CrState In(" + ssql + ") ) or e.district in(" + ssql + ")) and e_q_close=0 and e_q_delete=0 order by em_date desc,enq_quo_no desc");
                        }
                        else
                        {
                            dt = dbconnect.getData("select distinct CName,e.PName,e.PMobile_No,e.PEmail_id,ModelName,CrState,CContact,Quantity,PrName,PGName,(SELECT [dbo].[ufsFormat] (EnquiredDate, 'dd Mmm yyyy')) as EnquiredDate11,value,leads,district,e.Rowid,enq_quo_no,reference, (SELECT convert(datetime, EnquiredDate, 111))as em_date,e.CID,f.enq_quot_id,e.enq_grade,e.EmpName,e.Product_Desc,e.Rowid,e.EMP_code from EnquiryMaster  e left join FillReport f on e.Rowid=f.enq_quot_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id  where e.user_id = " + user_id + " and (e.EnquiredDate between  (SELECT convert(datetime, '" + from_date_enq + "', 103)as d )  and  (SELECT convert(datetime, '" + to_date_enq + "', 103)as d )) and " + empand + " and status = 'Enquiry' and e_q_close=0 and e_q_delete=0 order by em_date desc");
                        }
                    }
                    // Results are bound the same way as in the E/VA branch, without setting the
                    // hidden count fields or lblInsert0.
                    if (dt.Rows.Count > 0)
                    {
                        div_enquiry_pre_next.Style.Add("margin-top", "10px");
                        pnlshowmodel.Visible = true;
                        pnlgvemp.Visible = false;
                        closedenq.Visible = true;
                        gvShowModelDetails.Visible = true;
                        gvShowModelDetails.DataSource = dt;
                        gvShowModelDetails.DataBind();
                        lbl_no_search.Text = dt.Rows.Count + " records found.";
                        lbl_norecordes_found.Text = dt.Rows.Count + " records found.";
                    }
                    else
                    {
                        div_enquiry_pre_next.Style.Add("margin-top", "80px");
                        closedenq.Visible = false;
                        gvShowModelDetails.Visible = false;
                        pnlshowmodel.Visible = true;
                        pnlgvemp.Visible = false;
                        lbl_no_search.Text = "No records found.";
                        lbl_norecordes_found.Text = "No records found.";
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged. The grid and labels then keep the state set before
                    // the error, which at minimum includes the search panel shown and lblInsert0
                    // cleared at the top.
                    ErrorLog.write(ex);
                }
            }


        }
        #endregion
        catch (Exception ex)
        {
            // Catches errors from the date parsing, search lookups and E/VA queries. Any panels
            // and labels set before the failure keep their new values.
            ErrorLog.write(ex);
        }
    }
}
