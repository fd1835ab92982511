using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// The enquiry page's lists of employees, states, cities, customers and products, each read from
/// the database for one company (user_id), and its tour-plan entry for a follow-up date.
/// </summary>
public class Employee_company_list
{
    /// <summary>
    /// Binds rows to a list. A null placeholder adds the rows to what the list holds; otherwise the
    /// list is emptied first and a non-empty placeholder is put on top.
    /// </summary>
    public static void bind_list(ListControl list, string placeholder, string text, string value, string sql, params SqlParameter[] parameters)
    {
        try
        {
            DataTable dt = dbconnect.getData(sql, parameters);
            if (placeholder != null)
            {
                list.Items.Clear();
            }
            foreach (DataRow dr in dt.Rows)
            {
                list.Items.Add(new ListItem(dr[text].ToString(), dr[value].ToString()));
            }
            if (!string.IsNullOrEmpty(placeholder))
            {
                list.Items.Insert(0, placeholder);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>The company's employees, with "-Select-" on top; values are employee codes.</summary>
    public void bind_Employee_list(ListControl list, string user_id)
    {
        bind_list(list, "-Select-", "EName", "ECode", "select EName, ECode from EmployeeMaster where user_id=@user_id order by EName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)));
    }

    /// <summary>The company's employees to tick (no placeholder); values are employee codes.</summary>
    public void bind_Employee_list1(ListControl list, string user_id)
    {
        bind_list(list, "", "EName", "ECode", "select EName, ECode from EmployeeMaster where user_id=@user_id order by EName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)));
    }

    /// <summary>Every state by name; values are state ids.</summary>
    public void bind_states_list(ListControl list)
    {
        bind_list(list, "", "StateName", "StateId", "select StateId, StateName from States order by StateName");
    }

    /// <summary>The names of the cities in the company's districts, for the edit rows.</summary>
    public void _bind_cities_name_list_update(ListControl list, string user_id)
    {
        bind_list(list, "", "CityName", "CityName", "select distinct c.CityName from Cities c inner join DomesticDistrict dd on dd.DistrictId=c.DistrictId where dd.User_Id=@user_id order by c.CityName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)));
    }

    /// <summary>
    /// The cities of the company's customers, with "-Select-" on top. A sales employee (type E or
    /// VA) gets only the customers in the states, districts and cities assigned to him.
    /// </summary>
    public void bind_customer_city_name_list(ListControl list, string user_id, string EID, string Type)
    {
        string sql = "select distinct CrCity from CustomerMaster where user_id=@user_id and CrCity<>''";
        if (Type == "E" || Type == "VA")
        {
            sql += " and (CrState in(" + Area.names_sql + ") or CrCity in(" + Area.names_sql + "))";
        }
        bind_list(list, "-Select-", "CrCity", "CrCity", sql + " order by CrCity",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@eid", Convert.ToInt32(EID)));
    }

    /// <summary>The states of the company's customers, with "-Select-" on top.</summary>
    public void bind_customer_states_name_list(ListControl list, string user_id)
    {
        bind_list(list, "-Select-", "CrState", "CrState", "select distinct CrState from CustomerMaster where user_id=@user_id and CrState<>'' order by CrState",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)));
    }

    /// <summary>The states assigned to one employee (Employee_assign_areas), with "-Select-" on top.</summary>
    public void bind_employee_wise_state_list(ListControl list, string user_id, string EID)
    {
        bind_list(list, "-Select-", "StateName", "StateId", "select s.StateId, s.StateName from Employee_assign_areas a inner join States s on ','+a.StateId+',' like '%,'+convert(varchar(10),s.StateId)+',%' where a.user_id=@user_id and a.EID=@eid order by s.StateName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@eid", Convert.ToInt32(EID)));
    }

    const string assigned_products_sql = "select min(p.PID) as PID, p.Product_Name from ProductMaster p inner join Employee_assign_products a on a.Product_Name=p.Product_Name and a.user_id=p.user_id where p.user_id=@user_id and a.EID=@eid group by p.Product_Name order by p.Product_Name";

    /// <summary>The product names assigned to one employee; values are product ids (PID).</summary>
    public void bind_employee_assing_product_name_list(ListControl list, string user_id, string EID)
    {
        bind_list(list, "", "Product_Name", "PID", assigned_products_sql,
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@eid", Convert.ToInt32(EID)));
    }

    /// <summary>The product names assigned to one employee as a quoted SQL list ('A','B'), "" if none.</summary>
    public string bind_employee_assign_product_list(string user_id, string EID)
    {
        string names = "";
        try
        {
            DataTable dt = dbconnect.getData(assigned_products_sql,
                new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@eid", Convert.ToInt32(EID)));
            foreach (DataRow dr in dt.Rows)
            {
                names += (names == "" ? "" : ",") + "'" + dr["Product_Name"].ToString().Replace("'", "''") + "'";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return names;
    }

    /// <summary>The company's international customers (RegionStatus 1), with "-Select-" on top; values are CIDs.</summary>
    public void bind_international_customer_list(ListControl list, int user_id)
    {
        bind_list(list, "-Select-", "CrName", "CID", "select CID, CrName from CustomerMaster where user_id=@user_id and RegionStatus=1 order by CrName",
            new SqlParameter("@user_id", user_id));
    }

    /// <summary>The persons of one customer, with "-Select-" on top; values are person ids.</summary>
    public void bind_customer_person_name_list(ListControl list, string user_id, string CID)
    {
        bind_list(list, "-Select-", "CrPName", "Rowid", "select Rowid, CrPName from PersonMaster where user_id=@user_id and CID=@CID order by CrPName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@CID", Convert.ToInt64(CID)));
    }

    /// <summary>
    /// Adds a tour-plan entry (SpTourPlanMaster) for a follow-up date, as the page's own
    /// add_followup_tourplan does, for the given user. The callers pass the status ("Enquiry" or
    /// "Quotation") as the reference; it also sets the follow-up count (2 for an enquiry, else 3).
    /// </summary>
    public void add_followup_tourplan(string date, string CrName, string cust_id, string CrPName, string PDesign, string VisitPurpose, string enq_quot_id, string status, string ecode, string person_id, string customer_city, int user_id)
    {
        SqlConnection cn = dbconnect.getConnection();
        try
        {
            DataTable emp = dbconnect.getData("select EID from EmployeeMaster where user_id=@user_id and ECode=@ECode",
                new SqlParameter("@user_id", user_id), new SqlParameter("@ECode", (object)ecode ?? DBNull.Value));
            string EID = emp.Rows.Count > 0 ? emp.Rows[0]["EID"].ToString() : null;
            string editdate1 = Convert.ToDateTime(date, System.Globalization.CultureInfo.GetCultureInfo("en-GB")).ToString("MM/dd/yyyy"); // typed day first, as the page's other dates
            SqlCommand cmd = new SqlCommand("SpTourPlanMaster", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@TP_Date", SqlDbType.VarChar).Value = date;
            cmd.Parameters.Add("@TP_Place", SqlDbType.VarChar).Value = customer_city;
            cmd.Parameters.Add("@TP_CName", SqlDbType.VarChar).Value = CrName;
            cmd.Parameters.Add("@TP_CPname", SqlDbType.VarChar).Value = CrPName;
            cmd.Parameters.Add("@TP_CPDesig", SqlDbType.VarChar).Value = PDesign;
            cmd.Parameters.Add("@TP_Purpose", SqlDbType.VarChar).Value = VisitPurpose;
            cmd.Parameters.Add("@objective", SqlDbType.VarChar).Value = "Enquiry / Quotation";
            cmd.Parameters.Add("@flag", SqlDbType.Int).Value = 2;
            cmd.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
            cmd.Parameters.Add("@CID", SqlDbType.Int).Value = cust_id;
            cmd.Parameters.Add("@editdate", SqlDbType.VarChar).Value = editdate1;
            cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = "Working";
            cmd.Parameters.Add("@reference", SqlDbType.VarChar).Value = status;
            cmd.Parameters.Add("@person_id", SqlDbType.BigInt).Value = person_id;
            cmd.Parameters.Add("@report_id", SqlDbType.BigInt).Value = 0;
            cmd.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_id;
            cmd.Parameters.Add("@followupcount", SqlDbType.BigInt).Value = status == "Enquiry" ? "2" : "3";
            cmd.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            cn.Open();
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        finally
        {
            cn.Close();
        }
    }
}
