using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>The places assigned to an employee (Employee_assign_areas), for the area-wise lists.</summary>
public class Area
{
    /// <summary>
    /// Names of the states, districts and cities of the districts assigned to employee @eid of
    /// company @user_id (Employee_assign_areas keeps comma-separated id lists).
    /// </summary>
    public const string names_sql = "select s.StateName as name from Employee_assign_areas a inner join States s on ','+a.StateId+',' like '%,'+convert(varchar(10),s.StateId)+',%' where a.user_id=@user_id and a.EID=@eid"
        + " union select d.DistrictName from Employee_assign_areas a inner join Districts d on ','+a.DistrictId+',' like '%,'+convert(varchar(10),d.DistrictId)+',%' where a.user_id=@user_id and a.EID=@eid"
        + " union select c.CityName from Employee_assign_areas a inner join Cities c on ','+a.DistrictId+',' like '%,'+convert(varchar(10),c.DistrictId)+',%' where a.user_id=@user_id and a.EID=@eid";

    /// <summary>
    /// The employee's places as a quoted SQL list ('A','B') for "CrState In(...)" and
    /// "district in(...)"; '' when none, so the list is never empty. The type (E or VA) gives the
    /// same places.
    /// </summary>
    public string Areawise(string eid, int user_id, string type)
    {
        string names = "";
        try
        {
            DataTable dt = dbconnect.getData(names_sql, new SqlParameter("@user_id", user_id), new SqlParameter("@eid", Convert.ToInt32(eid)));
            foreach (DataRow dr in dt.Rows)
            {
                names += (names == "" ? "" : ",") + "'" + dr["name"].ToString().Replace("'", "''") + "'";
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return names == "" ? "''" : names;
    }
}
