/*
 * Shows stage-wise progress charts for one project, taken from the pid query string and scoped to
 * the session user. On first load it fills the header labels (project, manager, client) and the
 * main-stage dropdown. The graph-type dropdown calls Bind_chart_data, which shows the pie, bar or
 * line controls, and then Chart_dispaly_per_assignPer_prog, which binds the per-stage
 * planned-versus-progress chart. For the line graph, the user picks a main stage, which fills the
 * sub-stage list. Picking a sub-stage calls line_graph_dattes, which plots cumulative daily
 * planned percentages against cumulative recorded work progress. prid and User_id are re-read on
 * every request because field values do not survive postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Text;

public partial class html_MainStagewiseProgress : System.Web.UI.Page
{
    /// <summary>
    /// Declared here but not opened by the shown methods; queries run through dbconnect.getData.
    /// </summary>
    public SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString);
    public DataTable dt;
    SqlDataReader dr;
    SqlCommand cmd;
    public string project_name;
    public string emp_name;
    public string Client_name;
    int User_id;
    public int prid;
    /// <summary>
    /// Point lists for the line graph: dates with cumulative planned percentages, and progress
    /// dates with cumulative progress. Only line_graph_dattes fills them.
    /// </summary>
    ArrayList Mainstageassign_dates = new ArrayList();
    ArrayList Mainstageassign_per_target = new ArrayList();
    ArrayList sub_stage_progress_date = new ArrayList();
    ArrayList sub_stage_progress_percentages = new ArrayList();

    /// <summary>
    /// Redirects when the session lacks Admin or User_id; the redirect ends the request, so the
    /// parsing below does not run.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (Session["Admin"] == null || Session["User_id"] == null)
            {
                Response.Redirect("~/index.aspx");
            }
            if (!IsPostBack)
            {
                project_name = "";
                if (Request.QueryString["pid"] != null)
                {
                    prid = Convert.ToInt32(Request.QueryString["pid"].ToString());
                }
                // prid and User_id must both be set before bind_project_all_details, because every
                // query there filters on them.
                User_id = int.Parse(Session["User_id"].ToString());
                if (Request.QueryString["pid"] != null)
                {
                    prid = Convert.ToInt32(Request.QueryString["pid"].ToString());
                }
                bind_project_all_details();
            }
            // Repeated for postbacks so that event handlers running after Page_Load see the
            // current user and project; without pid, prid stays 0.
            User_id = int.Parse(Session["User_id"].ToString());
            if (Request.QueryString["pid"] != null)
            {
                prid = Convert.ToInt32(Request.QueryString["pid"].ToString());
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Loads the user's projects with project_status=1 into the dt field.
    /// </summary>
    public void bind_project_namelist()
    {
        try
        {
            string str = "SELECT [PrID], [PName] FROM [Project_master] where user_id=" + User_id + " and project_status=1 ";
            dt = new DataTable();
            dt = dbconnect.getData(str);
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Fills the header labels and the main-stage dropdown for prid.
    /// </summary>
    public void bind_project_all_details()
    {
        try
        {
            string str = "select PName from Project_master where PrID=" + prid + " and user_id=" + User_id + " ";

            dt = new DataTable();
            dt = dbconnect.getData(str);
            // With no matching project, Rows[0] throws; the catch logs it and pnl_showinfo stays
            // hidden.
            project_name = dt.Rows[0]["PName"].ToString();
            lbl_p_n.Text = project_name;
            pnl_showinfo.Visible = true;
            #region manager_name
            string strprm = "select EName from EmployeeMaster e inner join  Project_master p on p.projectmanager_id=e.EID  where PrID=" + prid + " and p.user_id=" + User_id;

            dt = new DataTable();
            dt = dbconnect.getData(strprm);
            if (dt.Rows.Count > 0)
            {
                var manager = Convert.ToString(dt.Rows[0]["EName"].ToString());
                emp_name = manager;
                lbl_e_n.Text = emp_name;
            }
            #endregion
            #region client
            string strc = "select CName from ClientMaster e inner join  Project_master p on p.c_id=e.CID where PrID=" + prid + " and p.user_id=" + User_id;

            DataTable dt1 = new DataTable();
            dt1 = dbconnect.getData(strc);
            if (dt1.Rows.Count > 0)
            {
                var clientm = Convert.ToString(dt1.Rows[0]["CName"].ToString());
                Client_name = clientm;
                lbl_c_n.Text = Client_name;
            }
            #endregion

            // The dropdown is cleared and given a "-Select-" entry at index 0 before the user's
            // stages for this project are bound, ordered by Mainstage_ID.
            ddl_projectmain_stage.Items.Clear();
            ddl_projectmain_stage.Items.Insert(0, new ListItem("-Select-"));

            string strmainstagedt = "SELECT [Mainstage_ID],[Mainstage_name] FROM [Project_Monitor].[dbo].[ProjectMain_stages] where ([user_id] = " + User_id + ") and prid=" + prid + "  order by [Mainstage_ID]";
            dt = new DataTable();
            dt = dbconnect.getData(strmainstagedt);

            ddl_projectmain_stage.DataSource = dt;
            ddl_projectmain_stage.DataBind();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }



    /// <summary>
    /// Loads each main stage's name, progress as a share of its planned percentage, and planned
    /// percentage, then shows the controls for the chosen chart type.
    /// </summary>
    public void Bind_chart_data(int pri_id, string type)
    {
        try
        {

            // t_percenates is 100 × progress ÷ planned; for example 30 progress against 60 planned
            // gives 50.00. nullif turns a zero plan into NULL rather than a divide-by-zero error.
            string str1 = "select Mainstage_name,(convert(decimal(10,2),((100 * mainstage_progress_percentages)/nullif(per_days_percentages,0)))) as t_percenates,per_days_percentages from ProjectMain_stages where prid=" + pri_id + " and user_id=" + User_id;
            dt = new DataTable();
            dt = dbconnect.getData(str1);

            if (type == "Pie chart")

            {

                string[] x = new string[dt.Rows.Count];
                int[] y = new int[dt.Rows.Count];
                int[] y1 = new int[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    x[i] = dt.Rows[i][0].ToString();
                    string perc_plan = dt.Rows[i][1].ToString();
                    // A NULL column becomes "" through ToString, so it is stored as 0. Otherwise
                    // Convert.ToInt32 rounds the decimal to the nearest whole number.
                    if (perc_plan == "")
                    {
                        int g = 0;
                        y[i] = g;
                    }
                    else
                    {
                        y[i] = Convert.ToInt32(dt.Rows[i][1]);
                    }

                    string perc = dt.Rows[i][2].ToString();
                    if (perc == "")
                    {
                        int g=0;
                        y1[i] = g;
                    }
                    else
                    {
                        y1[i] = Convert.ToInt32(dt.Rows[i][2]);
                    }


                }

                // Both pie charts bind directly to the query's table.
                Chart_actual.DataSource = dt;
                Chart_actual.DataBind();

                Chart_work_progress.DataSource = dt;
                Chart_work_progress.DataBind();
                piechart_div.Visible = true;
                pnl_bar_graph.Visible = false;
                pnl_line_graph.Visible = false;
                lbl_main_stage.Visible = false;
                ddl_projectmain_stage.Visible = false;
                lbl_select_sub_stage.Visible = false;
                ddl_sub_stages_list.Visible = false;
            }

            if (type == "Bar chart")
            {
                piechart_div.Visible = false;
                pnl_bar_graph.Visible = true;
                pnl_line_graph.Visible = false;
                lbl_main_stage.Visible = false;
                ddl_projectmain_stage.Visible = false;
                lbl_select_sub_stage.Visible = false;
                ddl_sub_stages_list.Visible = false;


            }
            // The line-graph choice only reveals the stage selectors. pnl_line_graph stays hidden
            // until a sub-stage is picked.
            if (type == "Line graph")
            {
                piechart_div.Visible = false;
                pnl_bar_graph.Visible = false;
                pnl_line_graph.Visible = false;
                lbl_main_stage.Visible = true;
                ddl_projectmain_stage.Visible = true;
                lbl_select_sub_stage.Visible = true;
                ddl_sub_stages_list.Visible = true;
            }


        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// After switching chart type, the per-stage bar data is rebound for every type.
    /// </summary>
    protected void ddl_graph_type_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string i = ddl_graph_type.SelectedItem.ToString();
            Bind_chart_data(prid, i);
            Chart_dispaly_per_assignPer_prog(prid);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }


    /// <summary>
    /// Builds the planned and actual cumulative lines for one sub-stage of the selected main stage
    /// and adds them to target_achievement.
    /// </summary>
    public void line_graph_dattes(int sub_stage_id)
    {
        try
        {
            StringBuilder strsubstage = new StringBuilder();

          int Mainstage_id=System.Convert.ToInt32(ddl_projectmain_stage.SelectedValue.ToString());

          // Returns the sub-stage only if it belongs to the selected main stage, so the loop runs
          // at most for the matching rows.
          string multiestagedates = "select substage_id from Project_Sub_stages where Mainstage_ID=" + Mainstage_id + " and substage_id=" + sub_stage_id;
            dt = new DataTable();
            dt = dbconnect.getData(multiestagedates);
            int int_sub_stage;
            foreach (DataRow dr in dt.Rows)
            {
                int_sub_stage = Convert.ToInt32(dr["substage_id"].ToString());
            
            // Each variable name is suffixed with the sub-stage id, keeping declarations unique
            // inside the single batch sent below.
            strsubstage.Append(" DECLARE @StartDate" + int_sub_stage + " DATETIME ");
            strsubstage.Append(" set @StartDate" + int_sub_stage + "=(select start_date from Project_Sub_stages where substage_id="+int_sub_stage+") ");

            strsubstage.Append(" DECLARE @EndDate" + int_sub_stage + " DATETIME  ");
            strsubstage.Append(" SET @EndDate" + int_sub_stage + " =(select PDC_date from Project_Sub_stages where substage_id=" + int_sub_stage + ") ");

            strsubstage.Append(" declare @days_total" + int_sub_stage + " decimal ");
            // Counts the days inclusively: total_days 9 gives 10, so @percent is 100/10 = 10.00
            // per day.
            strsubstage.Append(" set @days_total" + int_sub_stage + "=1+(select total_days from Project_Sub_stages where substage_id=" + int_sub_stage + ") ");

            strsubstage.Append(" DECLARE @TableOfDates" + int_sub_stage + " TABLE(DateValue DATETIME,percenatges decimal(10,2)) ");

            strsubstage.Append(" DECLARE @CurrentDate" + int_sub_stage + " DATETIME ");
            strsubstage.Append(" declare @percent" + int_sub_stage + " decimal(10,2)  ");
            strsubstage.Append("  set @percent" + int_sub_stage + " =100/@days_total"+int_sub_stage+"");
           
            // Loops from start_date to PDC_date inclusive, adding one row per day carrying the
            // daily percentage.
            strsubstage.Append(" SET @CurrentDate" + int_sub_stage + " = @startDate" + int_sub_stage + " WHILE @CurrentDate" + int_sub_stage + " <= @endDate" + int_sub_stage + "  ");
            strsubstage.Append("  BEGIN  INSERT INTO @TableOfDates" + int_sub_stage + "(DateValue,percenatges) VALUES (@CurrentDate" + int_sub_stage + ",@percent" + int_sub_stage + ")  SET @CurrentDate" + int_sub_stage + " = DATEADD(DAY, 1, @CurrentDate" + int_sub_stage + ")END  ");

            // Style 105 formats dates as dd-mm-yyyy, matching the add_date format of the progress
            // query below.
            strsubstage.Append("  SELECT convert(char(10),DateValue,105) as DateValue,percenatges FROM @TableOfDates" + int_sub_stage + " ");
            }
            dt = new DataTable();
            dt = dbconnect.getData(strsubstage.ToString());

            double sumpercentage_total = 0;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string mainstagedate = dr["DateValue"].ToString();
                    string subtagedatepercentages = dr["percenatges"].ToString();
                    // The running sum turns daily shares into a cumulative planned line: 10, 20, …
                    // up to 100 over ten days.
                    sumpercentage_total = Convert.ToDouble(subtagedatepercentages.ToString()) + sumpercentage_total;

                    Mainstageassign_dates.Add(mainstagedate);
                    Mainstageassign_per_target.Add(sumpercentage_total);

                }

            }
            // Progress entries are summed in the order the query returns them, giving a cumulative
            // actual line keyed by entry date.
            string sqlqyr = "select progress_percentages,convert(char(10),add_date,105) as add_date from Work_progress where substage_id=" + sub_stage_id;
            dt = new DataTable();
            dt = dbconnect.getData(sqlqyr);
            double sum1 = 0;


            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sum1 = sum1 + Convert.ToDouble(dr["progress_percentages"].ToString());
                    string progess_dt = dr["add_date"].ToString();
                    sub_stage_progress_percentages.Add(sum1);
                    sub_stage_progress_date.Add(progess_dt);

                }
            }
            // The Y axis is capped at 100 so the planned and actual series share a percentage
            // scale.
            target_achievement.ChartAreas[0].AxisY.Maximum = 100;
            target_achievement.Series.Add("Series1").Points.DataBindXY(Mainstageassign_dates, Mainstageassign_per_target);
            target_achievement.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Line;
            target_achievement.Series["Series1"].LegendText = "Planned Percentages(Days)";

            target_achievement.Series.Add("Series2");
            target_achievement.Series["Series2"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Line;
            target_achievement.Series["Series2"].Points.DataBindXY(sub_stage_progress_date, sub_stage_progress_percentages);
            target_achievement.Series["Series2"].LegendText = "Work Progress percentages";
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

   
    /// <summary>
    /// Binds Chart_dispaly_per_curr_prog to one row per main stage joined with mainstage_per_cost,
    /// holding the planned and progress percentages.
    /// </summary>
    public void Chart_dispaly_per_assignPer_prog(int pid)
    {
        try
        {
            #region old working code 
            string selectquery = "select pms.Mainstage_ID,pms.Mainstage_name,mpc.mainstage_percentage,mpc.mainstage_cost,per_days_percentages,mainstage_progress_percentages from ProjectMain_stages pms inner join mainstage_per_cost mpc on mpc.mainstage_id=pms.Mainstage_ID and pms.prid=mpc.prid where pms.prid=" + pid + " and pms.user_id=" + User_id + "";
            dt = new DataTable();
            dt = dbconnect.getData(selectquery);
            if (dt.Rows.Count > 0)
            {
                ArrayList an = new ArrayList();
                ArrayList an1 = new ArrayList();
                ArrayList an2 = new ArrayList();
                ArrayList an3 = new ArrayList();
                ArrayList an4 = new ArrayList();


                double x = 0;
                double x1 = 0;
                double y = 0;
                double y1 = 0;
                an3.Clear();
                an4.Clear();
                // The copy table has untyped columns so that blank values can be written as 0
                // instead of left empty.
                DataTable dt1 = new DataTable();
                dt1.Columns.Add("per_days_percentages");
                dt1.Columns.Add("Mainstage_name");
                dt1.Columns.Add("mainstage_progress_percentages");
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // An empty row is appended first and filled through index i, so i must advance
                    // once per source row.
                    dt1.Rows.Add();
                    string vgt1 = dr["per_days_percentages"].ToString();
                    if (vgt1 != "")
                    {
                        x = Convert.ToDouble(vgt1);
                        x1 = x + x1;
                        an.Add(vgt1);
                        // an3 and an4 keep running totals of planned and progress percentages; a
                        // blank progress adds 0, so an4 still gets an entry for that stage.
                        an3.Add(x1);
                        dt1.Rows[i]["per_days_percentages"] = vgt1;

                    }
                    else
                    {
                           dt1.Rows[i]["per_days_percentages"] =  0;
                           an.Add("0");
                    }

                    an2.Add(dr["Mainstage_name"].ToString());
                    dt1.Rows[i]["Mainstage_name"] = dr["Mainstage_name"].ToString();

                    string vgt = dr["mainstage_progress_percentages"].ToString();
                    if (vgt != "")
                    {
                        y = Convert.ToDouble(vgt);
                        y1 = y + y1;
                        an1.Add(vgt);
                        an4.Add(y1);
                        dt1.Rows[i]["mainstage_progress_percentages"] = vgt;
                    }
                    else
                    {
                        y = 0;
                        y1 = y + y1;
                        an4.Add(y1);
                        an1.Add("0");
                        dt1.Rows[i]["mainstage_progress_percentages"] = 0;

                    }
                    i++;


                }
                // The chart's Y axis is capped at 100 before binding the cleaned table.
                Chart_dispaly_per_curr_prog.ChartAreas[0].AxisY.Maximum = 100;
                Chart_dispaly_per_curr_prog.DataSource = dt1;
                Chart_dispaly_per_curr_prog.DataBind();



            }

            #endregion
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Shows the line-graph panel and draws it for the chosen sub-stage.
    /// </summary>
    protected void ddl_sub_stages_list_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            pnl_line_graph.Visible = true;
            // The "-Select--" placeholder's value is its text, so choosing it makes the conversion
            // throw; the error is caught and logged.
            int sub_stage_id = Convert.ToInt32(ddl_sub_stages_list.SelectedValue.ToString());
            line_graph_dattes(sub_stage_id);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Hides any drawn line graph and reloads the sub-stages of the chosen main stage for this user
    /// and project.
    /// </summary>
    protected void ddl_projectmain_stage_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            pnl_line_graph.Visible = false;

            string strrr = "select [sub_stage_desc],[start_date],[PDC_date],substage_id from [Project_Sub_stages] where [Mainstage_ID]=" + Convert.ToInt32(ddl_projectmain_stage.SelectedValue.ToString()) + "  and user_id=" + User_id + " and Prid=" + prid;
            dt = new DataTable();
            dt = dbconnect.getData(strrr);

            ddl_sub_stages_list.DataSource = dt;
            ddl_sub_stages_list.DataBind();
            // The placeholder is inserted after DataBind so that it sits at index 0, ahead of the
            // bound sub-stages.
            ddl_sub_stages_list.Items.Insert(0, new ListItem("-Select--"));
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// All three buttons redirect to the client-wise report with the current prid.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        Response.Redirect("ShowClientwiseReport.aspx?prid="+prid);
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        Response.Redirect("ShowClientwiseReport.aspx?prid="+prid);
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Redirect("ShowClientwiseReport.aspx?prid="+prid);
    }
}
