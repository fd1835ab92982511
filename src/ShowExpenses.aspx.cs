/*
 * Lists one employee's daily expense, travel and material entries from Work_progress for a single
 * month, and lets the user step backward or forward one month at a time. The selected month is
 * kept in hidden fields that survive postbacks: year, month number, from date and to date.
 * bindData_Emp fills them with the current month on first load, and bind_reoprt_monthwise_Emp
 * moves them. bindadvance reads the from and to dates, together with the employee chosen in
 * ddlEName, to fill the grid. show_attachments is a static page method that returns uploaded
 * document names and paths as DataSet XML.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
public partial class ShowExpenses : System.Web.UI.Page
{
    SqlConnection cn = new SqlConnection();
    System.Collections.ArrayList arr = new System.Collections.ArrayList();
    int user_id;
    public int k;
    public int j;
    public int empid;
    public string link;
    public string EID;
    protected void Page_Load(object sender, EventArgs e)
    {

        // Only Admin and User_id are required here. Response.Redirect ends the response, so the
        // parse below never runs when a key is missing.
        if (Session["Admin"] == null || Session["User_id"] == null)
        {
            Response.Redirect("~/index.aspx");

        }
        user_id = int.Parse(Session["User_id"].ToString());
        if (!IsPostBack)
        {
            // Written on first load only. A HiddenField keeps its value across postbacks and is
            // rendered into the page, where client script can read it.
            hf_user_id.Value = user_id.ToString();         
            bindData_Emp();
        }
    }

    /// <summary>
    /// Fetches rows for the employee selected in ddlEName within the range held in
    /// hf_from_date_enquiry and hf_todate_enquiry. Both values are day-first strings, which SQL
    /// Server style 103 reads as dd/mm/yyyy.
    /// </summary>
    protected void bindadvance() 

    {
        try 
        {
            // The end bound is the start of the day after @to_date and is exclusive, so entries
            // made at any time on the last day are included. For example, a to date of 30/4/Y
            // becomes the test add_date < 1/5/Y. DISTINCT drops rows that repeat on every selected
            // column.
            SqlDataAdapter da = new SqlDataAdapter("select distinct (select CONVERT(CHAR(10),add_date,105)) as add_date,e.ename,daily_expenses_cost,daily_expenses_description, daily_travel_cost,daily_mtrl_cost,daily_travel_description,daily_mtrl_description ,TotalExpenses from Work_progress wp inner join employeemaster e on e.EID=wp.empid where wp.user_id = @user_id and wp.Empid = @empid  and add_date >= convert(datetime, @from_date, 103) AND add_date < dateadd(day, 1, convert(datetime, @to_date, 103))", dbconnect.getConnection());
            da.SelectCommand.Parameters.AddWithValue("@user_id", user_id);
            da.SelectCommand.Parameters.AddWithValue("@empid", ddlEName.SelectedValue);
            da.SelectCommand.Parameters.AddWithValue("@from_date", hf_from_date_enquiry.Value);
            da.SelectCommand.Parameters.AddWithValue("@to_date", hf_todate_enquiry.Value);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                int.TryParse(dt.Rows[0]["daily_expenses_cost"].ToString(), out int v1);
                int.TryParse(dt.Rows[0]["daily_travel_cost"].ToString(), out int v2);
                int.TryParse(dt.Rows[0]["daily_mtrl_cost"].ToString(), out int v3);
                Panel4.Visible = true;
                GridView1.DataSource = dt;
                GridView1.DataBind();
                // Clearing the label removes a "No search found" message left over from an earlier
                // search.
                lblView.Text = "";
            }
            else
            {
                Panel4.Visible = false;
                lblView.Text = "No search found for this Employee";
            }
        }
        catch (Exception e) { ErrorLog.write(e); }
    }


    protected void clear()
    {
        ddlEName.ClearSelection();
    }
    
    /// <summary>
    /// Changing the employee is what rebinds the grid. It uses whatever month range the hidden
    /// fields hold at that moment.
    /// </summary>
    protected void ddlEName_SelectedIndexChanged(object sender, EventArgs e)
    {

        bindadvance();
    }

    /// <summary>
    /// Sets the range to the current month so far. The from date is the 1st of the month with no
    /// zero padding, such as "1/4/Y", while the to date is today in dd/MM/yyyy form. Both strings
    /// are day-first.
    /// </summary>
    public void bindData_Emp()
    {
        try
        {
            string currentdate = "";
            string month_no = "";
            string year_no = "";
            string cur_month_name = "";
            string monthnum = "";
            string year = "";

            System.DateTime now_date = System.DateTime.Now;
            currentdate = now_date.ToString("dd/MM/yyyy");

            System.DateTime currentdate1 = System.DateTime.Now;
            month_no = Convert.ToString(currentdate1.Month);
            System.DateTime year1 = System.DateTime.Now;
            year_no = Convert.ToString(year1.Year);
            year = year_no;
            monthnum = "1" + "/" + month_no + "/" + year_no;

            hf_year_no_enquiry.Value = year_no.ToString();
            hf_month_no_enquiry.Value = month_no.ToString();
            hf_from_date_enquiry.Value = monthnum;
            hf_todate_enquiry.Value = currentdate;
            cur_month_name = find_month(month_no);


            if ((month_no != "11") && (month_no != "12") && (month_no != "10"))
            {
                month_no = '0' + month_no;
            }

            // btnNxtEmp_Click compares its own month-and-year string against this label text.
            lblCurrentmonth.Text = cur_month_name + " " + year;

        }
        catch (Exception error) { ErrorLog.write(error); }

    }
    /// <summary>
    /// Maps the strings "1" through "12" to English month names by exact comparison. Any other
    /// input, including a zero-padded "04", returns an empty string.
    /// </summary>
    public string find_month(string monthnumber)
    {
        string month = "";
        if (monthnumber == "1")
        {
            month = "January";
        }
        else if (monthnumber == "2")
        {
            month = "February";

        }
        else if (monthnumber == "3")
        {
            month = "March";

        }
        else if (monthnumber == "4")
        {
            month = "April";

        }
        else if (monthnumber == "5")
        {
            month = "May";

        }
        else if (monthnumber == "6")
        {
            month = "June";

        }
        else if (monthnumber == "7")
        {
            month = "July";

        }
        else if (monthnumber == "8")
        {
            month = "August";

        }
        else if (monthnumber == "9")
        {
            month = "September";

        }
        else if (monthnumber == "10")
        {
            month = "October";

        }
        else if (monthnumber == "11")
        {
            month = "November";

        }
        else if (monthnumber == "12")
        {
            month = "December";
        }

        return month;
    }



    /// <summary>
    /// Steps back one month. Next is re-enabled because an earlier month can always move forward
    /// again.
    /// </summary>
    protected void btnPreEmp_Click(object sender, EventArgs e)
    {
        try
        {
            txtFrmEmp.Text = "";
            txtToEmp.Text = "";
            btnNxtEmp.Enabled = true;

            // If either hidden field is empty, month_no 0 resets the range to the current month
            // instead of stepping back.
            if (hf_year_no_enquiry.Value == "" || hf_month_no_enquiry.Value == "")
            {
                txtFrmEmp.Text = "";
                txtToEmp.Text = "";
                bind_reoprt_monthwise_Emp(0, "pre");
            }
            else
            {
                bind_reoprt_monthwise_Emp(1, "pre");
            }
            // "No Records Found." appears only when hf_enq_quo_records_count holds exactly "0".
            // Any other value, including an empty one, clears the label.
            if (hf_enq_quo_records_count.Value == "0")
            {
                lblView.Visible = true;
                lblView.Text = "No Records Found.";
            }
            else
            {
                lblView.Text = "";
            }
        }
        catch (Exception error) { ErrorLog.write(error); }
    }

    /// <summary>
    /// Next stops at the current month by comparing the label with the current month name and year.
    /// The label must therefore keep the exact "&lt;Month&gt; &lt;year&gt;" form written by
    /// bind_reoprt_monthwise_Emp.
    /// </summary>
    protected void btnNxtEmp_Click(object sender, EventArgs e)
    {
        try
        {
            txtToEmp.Text = "";
            txtFrmEmp.Text = "";
            string current_month_year_no = Convert.ToString(System.DateTime.Now.Month);
            string current_year_no = Convert.ToString(System.DateTime.Now.Year);
            string cur_month_name = find_month(current_month_year_no);
            if (lblCurrentmonth.Text == (cur_month_name + " " + current_year_no))
            {
                lbl_reoprt_end_records.Text = "You have reached at end of the record.";
                btnNxtEmp.Enabled = false;

            }
            else
            {
                lbl_reoprt_end_records.Text = "";               
                bind_reoprt_monthwise_Emp(1, "next");
            }
        }
        catch (Exception error) { ErrorLog.write(error); }
    }

    /// <summary>
    /// With month_no 0, the range resets to the current month up to today. Otherwise "pre" or
    /// "next" moves the month stored in hf_month_no_enquiry and hf_year_no_enquiry by one. Any
    /// other pre_next value leaves the fields alone but sets the label to a blank month and year
    /// and empties hf_date_enquiry.
    /// </summary>
    public void bind_reoprt_monthwise_Emp(int month_no, string pre_next)
    {
        try
        {

            string currentdate = "";
            string month_no1 = "";
            string fromdate = "";
            string month1 = "";
            string cur_month_name = "";
            string year_no = "";
            string year = "";
            int current_month_year_no;
            int current_month_no;
            int current_year_no;
            int days1;
            int current_month_year_no1;
            int current_month_no1;
            int current_year_no1;
            int days2;
            if (month_no == 0)
            {
                System.DateTime now_date = System.DateTime.Now;
                currentdate = now_date.ToString("dd/MM/yyyy");

                System.DateTime currentdate1 = System.DateTime.Now;
                month_no1 = Convert.ToString(currentdate1.Month);

                System.DateTime year1 = System.DateTime.Now;
                year_no = Convert.ToString(year1.Year);
                year = year_no;
                fromdate = "1" + "/" + month_no1 + "/" + year_no;
                hf_year_no_enquiry.Value = year_no.ToString();
                hf_month_no_enquiry.Value = month_no1.ToString();
                hf_from_date_enquiry.Value = fromdate;
                hf_todate_enquiry.Value = currentdate;
                cur_month_name = find_month(month_no1);

            }
            else if (pre_next == "pre")
            {
                // An empty hidden field makes Convert.ToInt32 throw a FormatException. The catch
                // below logs it, and the stored month stays as it was.
                current_year_no = Convert.ToInt32(hf_year_no_enquiry.Value);
                current_month_no = Convert.ToInt32(hf_month_no_enquiry.Value);
                current_month_no--;              
                // Wraps month 1 back to month 12 of the previous year: month 1 of year Y becomes
                // month 12 of year Y-1.
                if (current_month_no == 0)
                {
                    current_month_no = 12;
                    current_year_no--;
                }

                year = current_year_no.ToString();
                cur_month_name = find_month((current_month_no).ToString());
               // The to date is the last day of the month, for example 29 for February in a leap
               // year. A past month is therefore covered in full, whereas the month_no 0 branch
               // stops at today.
               days1 = DateTime.DaysInMonth(current_year_no, current_month_no);

                currentdate = days1 + "/" + current_month_no + "/" + current_year_no;
                fromdate = "1" + "/" + current_month_no + "/" + current_year_no;
                hf_year_no_enquiry.Value = current_year_no.ToString();
                hf_month_no_enquiry.Value = current_month_no.ToString();
                hf_from_date_enquiry.Value = fromdate;
                hf_todate_enquiry.Value = currentdate;

            }
            else if (pre_next == "next")
            {
                current_year_no1 = Convert.ToInt32(hf_year_no_enquiry.Value);
                current_month_no1 = Convert.ToInt32(hf_month_no_enquiry.Value);
                current_month_no1++;
                // Wraps forward: month 12 of year Y becomes month 1 of year Y+1. The last day is
                // then found as in the "pre" branch.
                if (current_month_no1 == 13)
                {
                    current_month_no1 = 1;
                    current_year_no1++;
                }
                year = current_year_no1.ToString();
               cur_month_name = find_month((current_month_no1).ToString());
               days2 = DateTime.DaysInMonth(current_year_no1, current_month_no1);
                currentdate = days2 + "/" + current_month_no1 + "/" + current_year_no1;
                fromdate = "1" + "/" + current_month_no1 + "/" + current_year_no1;
                hf_year_no_enquiry.Value = current_year_no1.ToString();
                hf_month_no_enquiry.Value = current_month_no1.ToString();
                hf_from_date_enquiry.Value = fromdate;
                hf_todate_enquiry.Value = currentdate;
            }

            if ((month_no1 != "11") && (month_no1 != "12") && (month_no1 != "10"))
            {
                month_no1 = '0' + month_no1;
            }

            // This text is exactly what btnNxtEmp_Click checks to decide whether the current month
            // has been reached.
            lblCurrentmonth.Text = cur_month_name + " " + year;

            // Holds the 1st of the displayed month. It is empty when no branch above ran.
            hf_date_enquiry.Value = fromdate;
        }
        catch (Exception error) { ErrorLog.write(error); }

    }
    /// <summary>
    /// A page method that client script can call with session access. Documents are filtered by the
    /// session's User_id; the user_id argument is not used in the query.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string show_attachments(string user_id, string UploadedEID)
    {


        DataSet ds = new DataSet();
        SqlDataAdapter adap = new SqlDataAdapter();
        DataTable dt = new DataTable();
        try
        {

            adap.SelectCommand = new SqlCommand("select FilePath,DocumentName from uploaddocuments where   user_id=@user_id and UploadedEID=@UploadedEID", dbconnect.getConnection());
            adap.SelectCommand.Parameters.AddWithValue("@user_id", HttpContext.Current.Session["User_id"]);
            adap.SelectCommand.Parameters.AddWithValue("@UploadedEID", UploadedEID);
            adap.Fill(dt);
            dt.TableName = "QuotationAttach";

            // The table is added only when it has rows. A search with no matches and a logged
            // exception both return XML for a dataset with no tables, so the client sees the same
            // shape in either case.
            if (dt.Rows.Count > 0)
            {
                ds.Tables.Add(dt);
            }
        }
        catch (Exception e) { ErrorLog.write(e); }
        return ds.GetXml();


    }

}
