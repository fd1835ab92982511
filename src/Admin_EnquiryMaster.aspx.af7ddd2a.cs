using System;
using System.Data;
using System.Data.SqlClient;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Static fields hold one value for the whole application, so every request and user shares
    /// these flags, and a value set in one postback is seen by others.
    /// </summary>
    static int flagCust = 0;
    static int flagCust1 = 0;
    /// <summary>
    /// Instance fields start fresh on each request, because Web Forms builds a new page object per
    /// request.
    /// </summary>
    /// <summary>
    /// These import file settings are also static and application-wide.
    /// </summary>
    public static string FileName;
    public static string Extension;
    public static string FolderPath;
    public static string HDR;
    public static string FilePath;
    public static string CurrentDate;
    public string EID, area, Type, refernce, newDate;
    string pgdescription, CrName, CrCity, cust_name, CrAddress
        , CrCountry, CrWebSite, CrType, CrState, CrActivity, Crsarea, Crsub, Cremail,
        status, Crpincode, CrPhone, Crdistrict, sub, email, mobile;

    double price;
    public int quantity, year, month, day;
    DateTime dtOld;
    int cust_delete_count, product_delete, enquiry_insert_count;
    SqlDataAdapter adt;
    DataTable dt, dt1;
    private int duplicat_count = 0;
    private int count_date_null_formatcheck = 0;
    int new_product_pid;
    int current_month, current_year;
}
