/*
 * Loads the admin enquiry page's list of open leads into a grid, filtered by date range, by one
 * search option and by the current user's type. If the month and year hidden fields are set, their
 * whole month replaces the date range passed in. The chosen search option becomes a WHERE fragment
 * in input. The method then picks one of several SQL texts or stored procedures, depending on
 * whether Type is "E" or "VA", whether a date range exists and whether a filter exists. Finally it
 * binds the rows and sets the panel, label and count fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Doubles every single quote so the text stays one T-SQL string literal when pasted between
    /// quotes, e.g. O'Neil becomes O''Neil. Null is returned as null, and % or _ in the text still
    /// act as LIKE wildcards.
    /// </summary>
    private static string sql_text(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    public void bind_leads_list(string from_date_lead, string todate_lead)
    {
        try
        {
            // bindcust runs inside the try block, so an exception from it is logged and ends the
            // method before any query runs.
            bindcust();
            var fromDate = "";
            var todate = "";
            // Both hidden fields must be non-empty for the month to win; otherwise the caller's
            // dates are used as given.
            if (hf_year_no.Value != "" && hf_month_no.Value != "")
            {
                // A non-numeric value makes Convert.ToInt32 throw, and the catch below only logs
                // it, so the grid keeps its previous contents.
                int year = Convert.ToInt32(hf_year_no.Value);
                int month = Convert.ToInt32(hf_month_no.Value);
                var years = year.ToString();
                var month_name = find_month(month.ToString());
                            // DaysInMonth throws for a month outside 1 to 12. For month 4 it gives
                            // 30, so todate becomes "30/4/" plus the year and fromDate becomes
                            // "1/4/" plus the year.
                            int daysinmonth = DateTime.DaysInMonth(year, month);
                            // The parts have no zero padding. The queries read them with CONVERT
                            // style 103, which is day/month/year.
                            todate = daysinmonth + "/" + month + "/" + year;
                fromDate = 1 + "/" + month + "/" + year;
                // Writing the parsed numbers back normalises them (for example "04" becomes "4")
                // and keeps the range for later postbacks.
                hf_year_no.Value = year.ToString();
                hf_month_no.Value = month.ToString();
                hf_from_date.Value = fromDate;
                hf_todate.Value = todate;
                // Overwriting the parameters means a month selection always replaces the dates the
                // caller passed.
                from_date_lead = fromDate;
                todate_lead = todate;

            }

            //defining the actions based on the dropdown selection

            if (ddl_search_lead.SelectedItem.Text != "-Select-")
            {
                // Each option sets input to a WHERE fragment without a leading AND. If no option
                // matches, input keeps whatever value it already had, and the branches below test
                // it against "".
                if (ddl_search_lead.SelectedValue.ToString() == "1")
                {
                    // Option 1 matches the text anywhere in CName. For example, "ram" matches
                    // "Shriram Traders".
                    input = " CName like '%" + sql_text(txt_search_lead.Text) + "%'";
                }
                else if (ddl_search_lead.SelectedValue.ToString() == "2")
                {
                    // Option 2 is a substring match on sub.
                    input = " sub like '%" + sql_text(txt_search_lead.Text) + "%'";
                }
                else if (ddl_search_lead.SelectedValue.ToString() == "3")
                {
                    // The district text is trimmed at both ends before the substring match, so
                    // padding in the list item text does not stop a match.
                    input = " district like '%" + sql_text(ddl_district_lead_search.SelectedItem.Text.TrimEnd().TrimStart()) + "%'";
                }
                else if (ddl_search_lead.SelectedValue.ToString() == "4")
                {
                    // Option 4 is a substring match on CrState using the selected state's display
                    // text.
                    input = " CrState like '%" + sql_text(ddl_state_lead_search.SelectedItem.Text) + "%'";
                }
                else if (ddl_search_lead.SelectedValue.ToString() == "6")
                {
                    // Option 6 filters by the selected employee's code. The queries for this
                    // option mostly use that code against a.ECode instead of appending input.
                    input = " EMP_code='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'";
                    // Looks up the selected employee's EID within the same user_id so that their
                    // areas can be loaded.
                    var eid = dbconnect.ExecScal(" select EID from EmployeeMaster where user_id=" + user_id + " and ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'");
                    Area a = new Area();

                    // Sets states to the selected employee's areas with type "E". The sales-user
                    // branch below recomputes states and replaces this value, so only the other
                    // user types keep it.
                    states = a.Areawise(eid, user_id, "E");

                }
                else if (ddl_search_lead.SelectedValue.ToString() == "5")
                {
                    // Option 5 is an exact match on enq_grade.
                    input = " enq_grade='" + sql_text(ddl_lead_search_grade.SelectedItem.Text) + "'";
                }
            }

            //_______________________states cond implementation
            
                if (Type == "E" || Type == "VA")
                {
                    //Sales user
                    Area a = new Area();
                    // states is pasted unquoted inside IN(...) in every query of this branch, so
                    // Areawise must return text that is already a valid SQL list.
                    states = a.Areawise(EID, user_id, Type);
                    
                    // EmpCodes is only filled for "VA". For "E" the queries use show_EmpCode
                    // alone.
                    var EmpCodes = "";
                    if (Type == "VA")
                    {
                        // This batch reads the VA employee's login name and password from
                        // EmployeeMaster. It uses them to find the matching AdminSignin Rowid,
                        // then returns the ECode of every employee whose ESentTo list contains
                        // that Rowid.
                        StringBuilder lstESentTo = new StringBuilder("declare @emp_user_name  varchar(100); declare @emp_password  varchar(100); declare @emp_no  varchar(100);  ");
                        lstESentTo.Append(" set @emp_user_name =(select EUname from EmployeeMaster where user_id="+user_id+" and EID="+EID+" )  ");
                        lstESentTo.Append(" set @emp_password=( select EPwd from EmployeeMaster where user_id="+user_id+" and EID="+EID+") ");
                        lstESentTo.AppendLine(" set @emp_no=(select Rowid from AdminSignin where Username=@emp_user_name and Password=@emp_password and user_id="+user_id+") ");
                        // Wrapping ESentTo in commas makes the LIKE match whole items only. With
                        // Rowid 5, ESentTo "15,5" becomes ",15,5," and matches "%,5,%", while "15"
                        // becomes ",15," and does not.
                        lstESentTo.AppendLine(" select ECode from EmployeeMaster where ','+ESentTo+',' like '%,'+@emp_no+',%'");

                        DataTable DT = new DataTable();
                        DT = dbconnect.getData(lstESentTo.ToString());
                        foreach (DataRow dr in DT.Rows)
                        {
                            // Each code is quoted and followed by a comma, building text such as
                            // 'A1','B2',.
                            EmpCodes = EmpCodes + "'" + sql_text(dr["ECode"].ToString()) + "',";
                        }
                        // The user's own code is always added, so the list has at least one item
                        // and IN(...) never comes out empty.
                        EmpCodes = EmpCodes + "'" + sql_text(show_EmpCode) + "',";
                        // Removes the trailing comma, e.g. 'A1','B2','C3', becomes 'A1','B2','C3'.
                        EmpCodes = EmpCodes.TrimEnd(',');
                    }

                    // If either date is empty, no date condition is applied and all open leads
                    // from the start are considered.
                    if (from_date_lead == "" || todate_lead == "")
                    {
                       // All records from Begining
                        
                        if (input == "")
                        {
                            if (Type == "VA")
                            {
                                // VA without a filter returns leads with status Lead that are not
                                // deleted or closed. A lead qualifies if it is assigned to the
                                // user or lies in one of the user's states or districts. Its
                                // assignment must also be in the team list or absent. en_date
                                // parses EnquiredDate as day/month/year so sorting is by real
                                // date.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade " +
                                       " from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster ee on " +
                                       "ee.ECode=em.EMP_code and ee.user_id=em.user_id  left join Add_Multiple_ECode a on em.Rowid=a.Rowid where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id +
                                       " and (a.ECode='" + sql_text(show_EmpCode) + "'" + "or CrState In(" + states + ") or district in(" + states + ")) " +
                                       "and (a.ECode in(" + EmpCodes + ") or  a.ECode is null)" + "order by en_date desc");
                            }
                            else
                            {
                                // For "E" without a filter the query is the same, but the second
                                // condition allows only the user's own code or no assignment. The
                                // joins to follow-ups and multiple codes can yield several rows
                                // per lead, and DISTINCT merges only rows whose selected columns
                                // are all equal.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade,em.empname " +
                                       "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster ee on " +
                                       "ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id +
                                       " and (a.ECode='" + sql_text(show_EmpCode) + "'" + "or (CrState In(" + states + ") ) or district in(" + states + ")) and (a.ECode='" + sql_text(show_EmpCode) + "'" + " or  a.ECode is null) order by en_date desc");
                            }
                        }
                        else
                        {
                            if (Type == "VA")
                            {
                                // For VA with the employee option, the selected employee's code
                                // takes the place of both show_EmpCode and the team list, and
                                // input is not appended.
                                if (ddl_search_lead.SelectedValue.ToString() == "6")
                                {
                                    dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade  " +
                                       "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id " +
                                       "left join EmployeeMaster ee on ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid " +
                                       "where em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id + " and (a.ECode ='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + " or CrState In(" + states + ") " +
                                       " or district in(" + states + ")) " + "and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + "or  a.ECode is null) order by en_date desc");
                                }
                                else
                                {	// employee select other options                             
                                    // For VA with any other option, input is ANDed onto the area
                                    // and assignment conditions, and the team list limits the
                                    // assigned codes.
                                    dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade  " +
                                    "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id " +
                                    "left join EmployeeMaster ee on ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid " +
                                    "where em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id + " and (a.ECode ='" + sql_text(show_EmpCode) + "'" + " or CrState In(" + states + ") " +
                                    " or district in(" + states + ")) " + "and " + input + " and (a.ECode in(" + EmpCodes + ")" + "or  a.ECode is null) order by en_date desc");
                                }
                            }
                            else
                            {	// employee select other options                             
                                // For "E" with any other option, input is ANDed in, and the
                                // assignment must be the user's own code or absent.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.enq_grade,em.EmpName  " +
                                "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  em.Rowid=ef.Enq_quo_lead_id " +
                                "left join EmployeeMaster ee on ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid " +
                                "where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id + " and (a.ECode='" + sql_text(show_EmpCode) + "'" + "or (CrState In(" + states + ") ) or district in(" + states + ")) " +
                                "and " + input + " and (a.ECode='" + sql_text(show_EmpCode) + "'" + "or  a.ECode is null) order by en_date desc");
                            }
                        }
                    }
                    else
                    {
                        //Based upon the selected date range
                        if (input == "")
                        {
                            // With a date range and no filter, EnquiredDate must lie between the
                            // two dates, both parsed as day/month/year (BETWEEN includes both
                            // ends). The alias names are swapped here: e is EnquiryMaster and em
                            // is EmployeeMaster. em_date uses style 111 for sorting. The team list
                            // is EmpCodes for "VA" and only show_EmpCode otherwise.
                            dt = dbconnect.getData("select distinct CName,e.PName,EnquiredDate,CrState,district,e.mobile,sub,email,e.Rowid " +
                                 ",(SELECT convert(datetime, EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id ,EMP_code,e.EmpName,e.enq_grade " +
                                " from EnquiryMaster e left join tb_enquiry_quotation_lead_follwup ef on  e.Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id " +
                                " left join Add_Multiple_ECode a on e.Rowid=a.Rowid where e.status='Lead' " +
                                "and e_q_delete=0 and e_q_close=0 and e.user_id=" + user_id + "" +
                                "  and (EnquiredDate between (SELECT convert(datetime, '" + sql_text(from_date_lead) + "', 103)as d1 )" +
                                "  and  (SELECT convert(datetime, '" + sql_text(todate_lead) + "', 103)as d ))" + " and ( a.ECode='" + sql_text(show_EmpCode) + "'" + "or CrState In(" + states + ") or district in(" + states + "))" + "and (a.ECode in(" + (Type == "VA" ? EmpCodes : "'" + sql_text(show_EmpCode) + "'") + ")" + "or  a.ECode is null) order by em_date desc");
                        }
                        else
                        {
                            #region dropdown selection
                            // The employee option with dates is handled the same way for both "E"
                            // and "VA": the selected code replaces the user's code and the team
                            // list.
                            if (ddl_search_lead.SelectedValue.ToString() == "6")
                            {
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid " +
                                   ",(SELECT convert(datetime, EnquiredDate, 103))as em_date,ef.Enq_quo_lead_id ,EMP_code,e.EName,em.enq_grade,em.EmpName " +
                                   " from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster e on e.ECode=em.EMP_code and em.user_id=e.user_id" +
                                   " left join Add_Multiple_ECode a on em.Rowid=a.Rowid where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id=" + user_id + "" +
                                   "  and (EnquiredDate between (SELECT convert(datetime, '" + sql_text(from_date_lead) + "', 103)as d1 )" +
                                   "  and  (SELECT convert(datetime, '" + sql_text(todate_lead) + "', 103)as d ))" + " and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'"
                                   + "or  CrState In(" + states + ") or district in(" + states + "))" + "  and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'"
                                   + "or a.ECode is null) " + " order by em_date desc");
                            }
                            else
                            {
                                // Other options with dates do not join Add_Multiple_ECode. This
                                // query matches the unqualified ECode against _emp_code_val
                                // instead of show_EmpCode, has no condition admitting unassigned
                                // leads, and ANDs input at the end.
                                dt = dbconnect.getData("select distinct CName,e.PName,EnquiredDate,CrState,district,e.mobile,sub,email,Rowid " +
                               ",(SELECT convert(datetime, EnquiredDate, 111))as em_date,ef.Enq_quo_lead_id ,EMP_code,e.EmpName,e.enq_grade " +
                               " from EnquiryMaster e left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster em on em.ECode=e.EMP_code and em.user_id=e.user_id" +
                               " where  status='Lead' and e_q_delete=0 and e_q_close=0 and e.user_id=" + user_id + "" +
                               "  and (EnquiredDate between (SELECT convert(datetime, '" + sql_text(from_date_lead) + "', 103)as d1 )" +
                               "  and  (SELECT convert(datetime, '" + sql_text(todate_lead) + "', 103)as d ))" + " and (ECode='" + sql_text(_emp_code_val) + "' or CrState In(" + states + ") or district in(" + states + ")) " +
                               "and " + input + "" + "  order by em_date desc");
                            }
                            #endregion
                        }
                    }
                }
                //All records WITHOUT States cond implema
                else
                {
                    //All records from Begining and no emp is selected
                    if (from_date_lead == "" || todate_lead == "")
                    {
                        // For all other user types, with no dates and no filter, the list comes
                        // from the sp_select_leads_details stored procedure for the user_id.
                        if (input == "")
                        {
                            adt = new SqlDataAdapter("sp_select_leads_details", dbconnect.getConnection());
                            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                            // AddWithValue takes the enum as the parameter's value; the chained
                            // .Value assignment then replaces it with user_id.
                            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
                            // Fill adds rows to the table it is given, so a fresh table is made
                            // each time to avoid mixing in rows from an earlier bind.
                            dt = new DataTable();
                            adt.Fill(dt);
                        }
                        //when type==admin but atleast an employee is selected
                        else
                        {
                            // When one employee is chosen, the area condition uses states as set
                            // by the option-6 lookup above, together with the selected code.
                            if (ddl_search_lead.SelectedValue.ToString() == "6")
                            {
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade,em.empname " +
                           "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster ee on " +
                           "ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id +
                           " and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + "or (CrState In(" + states + ") ) or district in(" + states + ")) " +
                           "and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + " or  a.ECode is null) order by en_date desc");
                            }
                            else
                            {
                                // Other options for these user types apply only input, with no
                                // area or assignment condition and no join to Add_Multiple_ECode.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date " +
                            ",ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade  from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id" +
                            " left join EmployeeMaster ee on ee.ECode=em.EMP_code and ee.user_id=em.user_id " +
                            "  where  status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id + " and  " + input + " order by en_date desc");
                            }
                        }
                    }
                    //When the date range is given in Seacrh panel
                    else
                    {
                        if (input == "")
                        {
                            // The datewise procedure receives the dates as varchar in the same
                            // d/m/yyyy form built above, with @Type fixed at 1 and @CrState empty.
                            adt = new SqlDataAdapter("sp_select_leads_details_datewise", dbconnect.getConnection());
                            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                            adt.SelectCommand.Parameters.AddWithValue("@user_id", SqlDbType.Int).Value = user_id;
                            adt.SelectCommand.Parameters.Add("@Type", SqlDbType.Int).Value = 1;
                            adt.SelectCommand.Parameters.Add("@date_from", SqlDbType.VarChar).Value = from_date_lead;
                            adt.SelectCommand.Parameters.Add("@date_to", SqlDbType.VarChar).Value = todate_lead;
                            adt.SelectCommand.Parameters.Add("@CrState", SqlDbType.VarChar).Value = "";
                            dt = new DataTable();
                            adt.Fill(dt);
                        }
                        else
                        {
                            if (ddl_search_lead.SelectedValue.ToString() == "6")
                            {
                                // Same as the employee query without dates, plus a BETWEEN on
                                // EnquiredDate with both ends parsed by style 103.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,em.Rowid,(SELECT convert(datetime, EnquiredDate, 103) )as en_date,ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade,em.empname " +
                           "from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster ee on " +
                           "ee.ECode=em.EMP_code and ee.user_id=em.user_id left join Add_Multiple_ECode a on em.Rowid=a.Rowid where  em.status='Lead' and e_q_delete=0 and e_q_close=0 and em.user_id= " + user_id +
                           " and (EnquiredDate between (SELECT convert(datetime, '" + sql_text(from_date_lead) + "', 103)as d )" +
                           "  and  (SELECT convert(datetime, '" + sql_text(todate_lead) + "', 103)as d ))" + " and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + "or (CrState In(" + states + ") ) or district in(" + states + "))" + "" +
                           " and (a.ECode='" + sql_text(ddl_employee_wise_leads_search.SelectedValue) + "'" + " or  a.ECode is null) order by en_date desc");
                            }
                            else
                            {
                                // Same as the filtered query without dates, plus the date range
                                // condition.
                                dt = dbconnect.getData("select distinct CName,em.PName,EnquiredDate,CrState,district,em.mobile,sub,email,Rowid" +
                                 ",(SELECT convert(datetime, EnquiredDate, 103) )as en_date " +
                                 ",ef.Enq_quo_lead_id,EMP_code,em.EmpName,em.enq_grade " +
                                    " from EnquiryMaster em left join tb_enquiry_quotation_lead_follwup ef on  Rowid=ef.Enq_quo_lead_id left join EmployeeMaster ee on ee.ECode=em.EMP_code and ee.user_id=em.user_id " +
                                    "  where  status='Lead' and e_q_delete=0 and e_q_close=0  and em.user_id= " + user_id + "" +
                                " and (EnquiredDate between (SELECT convert(datetime, '" + sql_text(from_date_lead) + "', 103)as d )" +
                                "  and  (SELECT convert(datetime, '" + sql_text(todate_lead) + "', 103)as d ))" + " and  " + input + "" +
                                " order by en_date desc");
                            }
                        }

                    }
                }
            

            // The count is stored even when it is zero, so the page always holds the size of the
            // last result.
            hf_leads_count_records.Value = dt.Rows.Count.ToString();
            // When rows are found, the grid and close control are shown and the pager gets a small
            // top margin.
            if (dt.Rows.Count > 0)
            {
                div_lead_previ_next.Style.Add("margin-top", "10px");
                gv_leads_list.Visible = true;
                close_lead.Visible = true;
                pnl_show_leads_grid.Visible = true;
                gv_leads_list.DataSource = dt;
                gv_leads_list.DataBind();
                // The message shows the count of rows after DISTINCT, which is not necessarily the
                // number of distinct leads.
                lbl_search_lead_msg.Text = dt.Rows.Count + " Records Found.";
            }
            else
            {

                // With no rows the pager is pushed down to leave room for the message.
                div_lead_previ_next.Style.Add("margin-top", "150px");
                // hf_search_click "1" marks a bind started by a search. The message goes to the
                // search label, and the flag is reset to "0" so the next bind without a search
                // uses the other labels.
                if (hf_search_click.Value == "1")
                {
                    pnl_show_leads_grid.Visible = true;
                    gv_leads_list.Visible = false;
                    close_lead.Visible = false;
                    lbl_search_lead_msg.Text = "No Records Found.";
                    hf_search_click.Value = "0";
                }
                else
                {
                    // Outside a search, the panel stays visible but the grid is hidden, and both
                    // general labels show the message.
                    pnl_show_leads_grid.Visible = true;
                    gv_leads_list.Visible = false;
                    close_lead.Visible = false;
                    lbl_norecordes_found.Text = "No Records Found.";
                    lblInsert1.Text = "No Records Found.";
                }
            }

        }

        catch (Exception ex)
        {
            // Every failure is logged and swallowed. Controls keep their earlier state, though
            // hidden fields written before the failure keep their new values.
            ErrorLog.write(ex);
        }
    }

}
