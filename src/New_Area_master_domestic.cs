using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// The domestic area lists of the new-customer form, each following the one above it: areas
/// (regions), the company's states in an area, its districts in a state and the cities in a
/// district. Each list starts with "-Select-".
/// </summary>
public class New_Area_master_domestic
{
    /// <summary>The areas of one main region (for instance "I"); values are area ids.</summary>
    public void bind_area_aegion_Name(ListControl list, string main_region)
    {
        Employee_company_list.bind_list(list, "-Select-", "AreaName", "AreaID", "select AreaID, AreaName from Region where MainRegion=@MainRegion order by AreaName",
            new SqlParameter("@MainRegion", main_region));
    }

    /// <summary>The company's states in one area, as "code - name"; values are state ids.</summary>
    public void bind_domistic_states_Name(ListControl list, string user_id, string area_id)
    {
        Employee_company_list.bind_list(list, "-Select-", "code_state_name", "StateId", "select ds.StateCode+' - '+s.StateName as code_state_name, ds.StateId from DomesticState ds inner join States s on ds.StateId=s.StateId where ds.User_Id=@user_id and ds.RID=@RID order by ds.StateCode",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@RID", Convert.ToInt64(area_id)));
    }

    /// <summary>The company's districts in one state, as "code - name"; values are district ids.</summary>
    public void bind_disrticts_Name_in_states(ListControl list, string user_id, string state_id)
    {
        Employee_company_list.bind_list(list, "-Select-", "dissrict_name", "DistrictId", "select dd.DistrictId, dd.DistrictsCode+' - '+d.DistrictName as dissrict_name from DomesticDistrict dd inner join Districts d on d.DistrictId=dd.DistrictId where dd.User_Id=@user_id and dd.SID=@SID order by dd.DistrictsCode",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@SID", Convert.ToInt64(state_id)));
    }

    /// <summary>The cities in one of the company's districts; values are city ids.</summary>
    public void bind_cities_Name_in_disrticts(ListControl list, string user_id, string district_id)
    {
        Employee_company_list.bind_list(list, "-Select-", "CityName", "CityId", "select c.CityId, c.CityName from Cities c inner join DomesticDistrict dd on dd.DistrictId=c.DistrictId where dd.User_Id=@user_id and c.DistrictId=@DistrictId order by c.CityName",
            new SqlParameter("@user_id", Convert.ToInt32(user_id)), new SqlParameter("@DistrictId", Convert.ToInt64(district_id)));
    }
}
