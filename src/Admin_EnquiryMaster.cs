/*
 * Backs an admin enquiry page in two parts: postback handlers that run a product-entry popup, and
 * static [WebMethod] page methods that answer client script with DataSet XML or object arrays. The
 * popup toggle handlers set which inputs are visible, and Button2_Click later reads those Visible
 * flags to choose between typed and picked values, so the toggles and the save must stay in step.
 * Many queries go through GetParameterizedData, and GetParameterizedScalar reduces a query to one
 * string with "0" meaning no result. Session-enabled page methods overwrite their user id argument
 * with Session["User_id"], and their queries filter on that value.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.UI.WebControls;

public partial class Admin_EnquiryMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Runs a parameterised SELECT into a fresh DataTable. The adapter's Fill opens the connection
    /// if it is closed and closes it again afterwards, so callers never open or close anything
    /// themselves. Parameter types are inferred from the values passed in, so a user id taken from
    /// the session as a string is sent as text.
    /// </summary>
    private static DataTable GetParameterizedData(string query, params SqlParameter[] parameters)
    {
        SqlDataAdapter adapter = new SqlDataAdapter(query, dbconnect.getConnection());
        adapter.SelectCommand.Parameters.AddRange(parameters);
        DataTable table = new DataTable();
        adapter.Fill(table);
        return table;
    }

    /// <summary>
    /// Returns the first column of the first row as text, or "0" when there are no rows or that
    /// cell is NULL. Callers test for "0" to mean not found, so a stored value of 0 looks the same
    /// as no match. For example, an EnquiryMaster row whose CID is 0 makes find_person_mobile_no
    /// skip the mobile lookup.
    /// </summary>
    private static string GetParameterizedScalar(string query, params SqlParameter[] parameters)
    {
        DataTable table = GetParameterizedData(query, parameters);
        if (table.Rows.Count > 0 && table.Rows[0][0] != DBNull.Value)
        {
            return table.Rows[0][0].ToString();
        }
        return "0";
    }

    /// <summary>
    /// Switches the popup to entering both a new group and a new product. The group and product
    /// text boxes are shown empty and the matching drop-downs are hidden. Button2_Click checks
    /// txtGroupName.Visible and txtPName.Visible to decide where to read from, so in this state the
    /// save uses the typed names. The group list is still rebound, so it is current if the user
    /// switches back.
    /// </summary>
    protected void btnAddgroupname_Click(object sender, EventArgs e)
    {
        try
        {
            RequiredFieldValidator3.Visible = false;
            txtGroupName.Text = "";
            txtGroupName.Visible = true;
            ddlgroupname_list.Visible = false;
            btnAddgroupnam.Visible = false;
            btnExistproduct.Visible = true;
            btnAddProductName.Visible = false;
            txtPName.Visible = true;
            ddlPName.Visible = false;
            productgrpname_bind();
            mp1.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Returns to picking an existing group and product. Hiding the text boxes makes Button2_Click
    /// take ddlPName.Text and ddlgroupname_list.SelectedValue instead. The group list is not
    /// rebound here, so it keeps the items from the last bind.
    /// </summary>
    protected void btnExistproduct_Click(object sender, EventArgs e)
    {
        txtPName.Visible = false;
        ddlPName.Visible = true;
        ddlgroupname_list.Visible = true;
        txtGroupName.Visible = false;
        btnExistproduct.Visible = false;
        btnAddProductName.Visible = true;
        btnAddgroupnam.Visible = true;
        mp1.Show();
    }

    /// <summary>
    /// Rebinds the group list from ProductMaster for the current user and shows it in place of the
    /// group text box. Only the group controls change; the product name inputs keep their current
    /// visibility.
    /// </summary>
    protected void btnshowexist_Click(object sender, EventArgs e)
    {
        productgrpname_bind();
        txtGroupName.Visible = false;
        ddlgroupname_list.Visible = true;
        btnshowexist.Visible = false;
        btnAddgroupnam.Visible = true;
        btnExistproduct.Visible = true;
        mp1.Show();
    }

    /// <summary>
    /// Reloads the product names for the group just chosen, filtered to the current user. The
    /// selected item's text serves as the group name, which matches the way productgrpname_bind
    /// fills the list with DataTextField only.
    /// </summary>
    protected void ddlgroupname_list_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            mp1.Show();
            ddlPName.Items.Clear();
            ddlPName.Items.Insert(0, "-Select-");
            // DISTINCT lists each product name once even when several ProductMaster rows share it.
            DataTable products = GetParameterizedData(
                "select distinct Product_Name from ProductMaster where user_id=@user_id and [Product Group Name] = @group_name",
                new SqlParameter("@user_id", user_id),
                new SqlParameter("@group_name", Convert.ToString(ddlgroupname_list.SelectedItem)));
            // On an empty result binding is skipped, and the list keeps what the clear and insert
            // above left.
            if (products.Rows.Count > 0)
            {
                ddlPName.DataTextField = "Product_Name";
                ddlPName.DataSource = products;
                ddlPName.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Stores the chosen product in Session["Pid"]. The list is bound with DataTextField only, so
    /// each item's value equals its text, and the stored value is the product name rather than a
    /// numeric id.
    /// </summary>
    protected void ddlPName_SelectedIndexChanged(object sender, EventArgs e)
    {
        mp1.Show();
        string productId = ddlPName.SelectedValue;
        Session["Pid"] = productId;
    }

    /// <summary>
    /// Only makes lnknewproduct visible again; no other popup state is reset.
    /// </summary>
    protected void Linknewproductclose_Click(object sender, EventArgs e)
    {
        lnknewproduct.Visible = true;
    }

    /// <summary>
    /// Fills the group drop-down with each distinct product group name owned by the current user.
    /// DataTextField is set without DataValueField, so item values equal the group names, and
    /// Button2_Click reads them through SelectedValue. Errors are logged and leave the list in
    /// whatever state it had reached.
    /// </summary>
    protected void productgrpname_bind()
    {
        try
        {
            ddlgroupname_list.Items.Clear();
            ddlgroupname_list.Items.Insert(0, "--Select--");
            DataTable groups = GetParameterizedData(
                "select distinct [Product Group Name] from  ProductMaster where user_id =@user_id",
                new SqlParameter("@user_id", user_id));
            if (groups.Rows.Count > 0)
            {
                ddlgroupname_list.DataTextField = "Product Group Name";
                ddlgroupname_list.DataSource = groups;
                ddlgroupname_list.DataBind();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Saves one product through SpProductMaster_premium. Product and group names come from the
    /// text boxes when those are visible and from the drop-downs otherwise, following the state the
    /// toggle handlers set. A blank tax or price becomes 0. Text that cannot be parsed throws
    /// inside Convert and is logged by the outer catch before anything is sent to the database.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        try
        {
            // ListControl.Text returns the selected value, which for ddlPName is the product name
            // as bound in ddlgroupname_list_SelectedIndexChanged.
            string productName = txtPName.Visible ? txtPName.Text.Trim() : ddlPName.Text.Trim();
            string productMake = txt_product_make.Text;
            string productCode = txt_product_code.Text;
            // Worked example: "18" gives 18m and "" gives 0m. Text that is not a number, such as
            // "abc", throws and is caught by the outer handler.
            decimal productTax = txt_product_tax.Text == "" ? 0m : Convert.ToDecimal(txt_product_tax.Text);
            string groupName = txtGroupName.Text.Trim();
            string description = txtDescription.Text;
            string modelName = txtMName.Text.Trim();
            double price = txtPrice.Text != "" ? Convert.ToDouble(txtPrice.Text) : 0d;

            // Only the product name and model name are required; group, make, code, description,
            // price and tax may be empty. The check runs before any database work, so an
            // incomplete form returns with only the label text changed.
            if (productName == "" || modelName == "")
            {
                lblInsert.Text = "Please add compulsory field’s values.";
                return;
            }

            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            SqlCommand command = new SqlCommand("SpProductMaster_premium", cn);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@PName", SqlDbType.VarChar).Value = productName;
            command.Parameters.Add("@PGroupName", SqlDbType.VarChar).Value = txtGroupName.Visible ? groupName : ddlgroupname_list.SelectedValue;
            command.Parameters.Add("@Pdescri", SqlDbType.VarChar).Value = description;
            command.Parameters.Add("@PMName", SqlDbType.VarChar).Value = modelName;
            command.Parameters.Add("@PPrice", SqlDbType.Decimal).Value = price;
            command.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            command.Parameters.Add("@Product_tax", SqlDbType.Decimal).Value = productTax;
            command.Parameters.Add("@Product_make", SqlDbType.VarChar).Value = productMake;
            command.Parameters.Add("@Product_code", SqlDbType.VarChar).Value = productCode;
            command.Parameters.Add("@result", SqlDbType.BigInt).Direction = ParameterDirection.Output;
            try
            {
                // The success label and the form reset run only if ExecuteNonQuery returns without
                // throwing. A database error is logged by the inner catch, and the form keeps the
                // values the user entered.
                cn.Open();
                command.ExecuteNonQuery();
                cn.Close();
                lblInsert.Visible = true;
                lblInsert.Text = "Record inserted successfully";
                // After the inputs are cleared, the ddl_product_name_gv_mul drop-down in the last
                // row of gv_add_multiple_product is passed to bind_product_name_dropdown. The cast
                // assumes that row holds a DropDownList with that id.
                clear_product_add();
                GridViewRow lastRow = gv_add_multiple_product.Rows[gv_add_multiple_product.Rows.Count - 1];
                DropDownList productList = (DropDownList)lastRow.FindControl("ddl_product_name_gv_mul");
                bind_product_name_dropdown(productList);
            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }
            finally
            {
                cn.Close();
                cn.Dispose();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Resets every input of the product popup after a successful save by clearing the selections
    /// and emptying the text boxes. Visibility is left as it is, so the popup stays in the same
    /// typed-or-picked mode.
    /// </summary>
    public void clear_product_add()
    {
        ddlgroupname_list.ClearSelection();
        txtGroupName.Text = "";
        ddlPName.ClearSelection();
        txtPName.Text = "";
        txtMName.Text = "";
        txt_product_make.Text = "";
        txt_product_code.Text = "";
        txtDescription.Text = "";
        txtPrice.Text = "";
        txt_product_tax.Text = "";
    }

    /// <summary>
    /// When the model text changes, checks whether the current user already has this model for the
    /// product and stores the answer in hf_model_name_exist as "1" or "0". Any returned row counts
    /// as a match. The product comes from ddlPName.SelectedValue, so a name typed into txtPName
    /// plays no part in the check. Focus then moves to the description box.
    /// </summary>
    protected void txtMName_TextChanged(object sender, EventArgs e)
    {
        try
        {
            mp1.Show();
            adt = new SqlDataAdapter("sp_check_product_exsit", dbconnect.getConnection());
            adt.SelectCommand.CommandType = CommandType.StoredProcedure;
            adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;
            adt.SelectCommand.Parameters.Add("@product_name", SqlDbType.VarChar).Value = ddlPName.SelectedValue;
            adt.SelectCommand.Parameters.Add("@product_model", SqlDbType.VarChar).Value = txtMName.Text;
            dt = new DataTable();
            adt.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                hf_model_name_exist.Value = "1";
                lblInsert.Visible = true;
                lblInsert.Text = "This model already exist.Please enter another one";
            }
            else
            {
                hf_model_name_exist.Value = "0";
                lblInsert.Text = "";
            }
            txtDescription.Focus();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Switches to typing a new product name under an existing group. The product text box is shown
    /// empty, the group drop-down stays in use and the group text box is hidden. Nothing is rebound
    /// here.
    /// </summary>
    protected void btnAddProductName_Click(object sender, EventArgs e)
    {
        try
        {
            RequiredFieldValidator3.Visible = false;
            txtPName.Text = "";
            txtPName.Visible = true;
            ddlPName.Visible = false;
            btnExistproduct.Visible = true;
            btnAddProductName.Visible = false;
            ddlgroupname_list.Visible = true;
            btnAddgroupnam.Visible = true;
            txtGroupName.Visible = false;
            mp1.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Page method that returns, as DataSet XML, the non-null mobile numbers of the persons linked
    /// to one enquiry's customer. The user_id argument is replaced by the session value, so the
    /// value the client sends has no effect. The CID argument is used as the EnquiryMaster Rowid.
    /// That row's CID is read first, and personmaster is then searched for it.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string find_person_mobile_no(string CID, string user_id)
    {
        user_id = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        try
        {
            string customerId = GetParameterizedScalar(
                "select CID from EnquiryMaster where user_id=@user_id and Rowid=@Rowid",
                new SqlParameter("@user_id", user_id),
                new SqlParameter("@Rowid", CID));
            // A "0" from GetParameterizedScalar stands for no matching enquiry or a NULL CID. In
            // that case the mobile lookup is skipped and the DataSet stays empty.
            if (customerId != "0")
            {
                DataTable mobiles = GetParameterizedData(
                    "select CrPMob from personmaster where CID=@CID and CrPMob is not null",
                    new SqlParameter("@CID", customerId));
                // TableName becomes the element name of each row in the GetXml output, so client
                // script looks for PersonMobile elements. A table is added only when it has rows,
                // so an empty result contains no such elements.
                mobiles.TableName = "PersonMobile";
                if (mobiles.Rows.Count > 0)
                {
                    result.Tables.Add(mobiles);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns the Remarks of one enquiry row as XML rows named leadsremark. The session user id
    /// replaces the argument and is part of the WHERE clause, so a Rowid that belongs to another
    /// user returns nothing.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string Show_Remark(string Rowid, string user_id)
    {
        user_id = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        try
        {
            DataTable remarks = GetParameterizedData(
                "select Remarks from EnquiryMaster where user_id=@user_id and Rowid=@Rowid",
                new SqlParameter("@user_id", user_id),
                new SqlParameter("@Rowid", Rowid));
            remarks.TableName = "leadsremark";
            if (remarks.Rows.Count > 0)
            {
                result.Tables.Add(remarks);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns the items of a budgetary offer as XML rows named productsBudgetary. No session value
    /// is used; the id alone selects the rows, and AddWithValue sends it as text.
    /// </summary>
    [WebMethod]
    public static string bind_enq_quot_product_detailsBudgetary_Offer(string enq_quot_id)
    {
        DataSet result = new DataSet();
        DataTable items = new DataTable();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_Budgetary_Offer_items", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.AddWithValue("@quotation_id", enq_quot_id);
            items.TableName = "productsBudgetary";
            adapter.Fill(items);
            if (items.Rows.Count > 0)
            {
                result.Tables.Add(items);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns enquiry or quotation items as XML rows named products. The multiple-items procedure
    /// is tried first. Only when it returns no rows is sp_select_single_item_details queried, using
    /// the same id as Rowid together with the session user. Both paths use the same table name, so
    /// client script reads one element name whichever source answered.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string bind_enq_quot_product_details(string enq_quot_id, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enq_quot_multiple_items", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.AddWithValue("@en_quo_id", enq_quot_id);
            DataTable items = new DataTable();
            items.TableName = "products";
            adapter.Fill(items);
            if (items.Rows.Count > 0)
            {
                result.Tables.Add(items);
            }
            else
            {
                adapter = new SqlDataAdapter("sp_select_single_item_details", dbconnect.getConnection());
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.AddWithValue("@user_id", userid);
                adapter.SelectCommand.Parameters.AddWithValue("@Rowid", enq_quot_id);
                items = new DataTable();
                items.TableName = "products";
                adapter.Fill(items);
                if (items.Rows.Count > 0)
                {
                    result.Tables.Add(items);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Follows an enquiry to the record it points at through convert_ref_id. That value is read
    /// from the session user's EnquiryMaster row, and the follow-ups stored under it, not under the
    /// enquiry itself, are returned as EnquiryFollowup rows. An empty or "0" reference produces no
    /// table. Example: Rowid 15 with convert_ref_id 42 returns the follow-ups stored under 42.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string bind_Enquiry_convert_follow_up(string enq_quot_lead, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        DataTable followups = new DataTable();
        try
        {
            DataTable enquiry = GetParameterizedData(
                "select status,convert_ref_id from EnquiryMaster where user_id=@user_id and Rowid=@Rowid",
                new SqlParameter("@user_id", userid),
                new SqlParameter("@Rowid", enq_quot_lead));
            if (enquiry.Rows.Count > 0)
            {
                string convertRefId = enquiry.Rows[0]["convert_ref_id"].ToString();
                if (convertRefId != "" && convertRefId != "0")
                {
                    SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    // The string is converted to BigInt when the command runs, so a non-numeric
                    // reference throws at Fill and is logged.
                    adapter.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = convertRefId;
                    followups.TableName = "EnquiryFollowup";
                    adapter.Fill(followups);
                    if (followups.Rows.Count > 0)
                    {
                        result.Tables.Add(followups);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns the follow-ups of the given id as QuotationFollowup rows, with no session filter and
    /// no convert_ref_id step.
    /// </summary>
    [WebMethod]
    public static string bind_Quotation_follow_up(string enq_quot_lead)
    {
        DataSet result = new DataSet();
        DataTable followups = new DataTable();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_lead;
            followups.TableName = "QuotationFollowup";
            adapter.Fill(followups);
            if (followups.Rows.Count > 0)
            {
                result.Tables.Add(followups);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Records one follow-up and, when a next date is given, also writes a tour-plan entry for it.
    /// The follow-up insert stamps the server's current date as text in dd-MMM-yyyy form. The
    /// tour-plan part has its own try, so a failure there is logged while the follow-up already
    /// written remains. result is never reassigned, so every path returns "0".
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string Add_Follow_up_updates(string Disccusspoints, string Person_name, string enq_quot_id, string EID, string FollowupDate, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        string result = "0";
        try
        {
            SqlConnection connection = new SqlConnection();
            connection.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            SqlCommand command = new SqlCommand("sp_insert_enquiry_quotation_lead_follwup", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@disccuss_points", Disccusspoints);
            command.Parameters.AddWithValue("@Cust_person_name", Person_name);
            command.Parameters.AddWithValue("@date", DateTime.Now.ToString("dd-MMM-yyyy"));
            command.Parameters.AddWithValue("@Enq_quo_lead_id", enq_quot_id);
            command.Parameters.AddWithValue("@EID", EID);
            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();

            // An empty or "0" FollowupDate means there is no next date, and only the follow-up row
            // is stored.
            if (FollowupDate != "" && FollowupDate != "0")
            {
                try
                {
                    connection.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                    string customerId = "0";
                    string companyName = "";
                    string district = "";
                    string personName = "";
                    string place = "";
                    string status = "";
                    string personId = "0";

                    // Company, contact and district start out empty and the customer id starts as
                    // "0". A missing enquiry row therefore leads into the district branch with an
                    // empty place.
                    DataTable enquiry = GetParameterizedData(
                        "select CID,CName,PName,district,status  from EnquiryMaster where user_id=@user_id and Rowid=@Rowid",
                        new SqlParameter("@user_id", userid),
                        new SqlParameter("@Rowid", enq_quot_id));
                    if (enquiry.Rows.Count > 0)
                    {
                        customerId = enquiry.Rows[0]["CID"].ToString();
                        companyName = enquiry.Rows[0]["CName"].ToString();
                        district = enquiry.Rows[0]["district"].ToString();
                        personName = enquiry.Rows[0]["PName"].ToString();
                        status = enquiry.Rows[0]["status"].ToString();
                    }

                    // A customer id of "0" is treated as no linked customer, and the place falls
                    // back to the enquiry's district. Otherwise the customer record supplies the
                    // city and company name, replacing the enquiry's copies. The contact person is
                    // then matched by exact name to get a person id, which stays "0" when nothing
                    // matches.
                    if (customerId == "0")
                    {
                        place = district;
                    }
                    else
                    {
                        DataTable customer = GetParameterizedData(
                            "select CrCity, CID,CrName from CustomerMaster where user_id=@user_id and CID=@CID",
                            new SqlParameter("@user_id", userid),
                            new SqlParameter("@CID", customerId));
                        if (customer.Rows.Count > 0)
                        {
                            customerId = customer.Rows[0]["CID"].ToString();
                            place = customer.Rows[0]["CrCity"].ToString();
                            companyName = customer.Rows[0]["CrName"].ToString();
                        }

                        DataTable person = GetParameterizedData(
                            " select Rowid,CrPName from PersonMaster where user_id=@user_id and CID=@CID and CrPName=@CrPName",
                            new SqlParameter("@user_id", userid),
                            new SqlParameter("@CID", customerId),
                            new SqlParameter("@CrPName", personName));
                        if (person.Rows.Count > 0)
                        {
                            personId = person.Rows[0]["Rowid"].ToString();
                            personName = person.Rows[0]["CrPName"].ToString();
                        }
                        else
                        {
                            personId = "0";
                        }
                    }

                    string objective = "Enquiry / Quotation";
                    // editDate is the same date reformatted as MM/dd/yyyy, while FollowupDate
                    // itself goes raw into @TP_Date. Convert.ToDateTime parses using the server's
                    // current culture. Text that culture rejects throws here and is caught by the
                    // inner catch before the tour plan is touched.
                    string editDate = Convert.ToDateTime(FollowupDate).ToString("MM/dd/yyyy");
                    int flag = 2;

                    SqlCommand tourCommand = new SqlCommand("SpTourPlanMaster", connection);
                    tourCommand.CommandType = CommandType.StoredProcedure;
                    tourCommand.Parameters.Add("@TP_Date", SqlDbType.VarChar).Value = FollowupDate;
                    tourCommand.Parameters.Add("@TP_Place", SqlDbType.VarChar).Value = place;
                    tourCommand.Parameters.Add("@TP_CName", SqlDbType.VarChar).Value = companyName;
                    tourCommand.Parameters.Add("@TP_CPname", SqlDbType.VarChar).Value = personName;
                    tourCommand.Parameters.Add("@TP_CPDesig", SqlDbType.VarChar).Value = "";
                    tourCommand.Parameters.Add("@TP_Purpose", SqlDbType.VarChar).Value = "";
                    tourCommand.Parameters.Add("@objective", SqlDbType.VarChar).Value = objective;
                    tourCommand.Parameters.Add("@flag", SqlDbType.Int).Value = flag;
                    tourCommand.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
                    tourCommand.Parameters.Add("@CID", SqlDbType.Int).Value = customerId;
                    tourCommand.Parameters.Add("@editdate", SqlDbType.VarChar).Value = editDate;
                    tourCommand.Parameters.Add("@status", SqlDbType.VarChar).Value = "Working";
                    tourCommand.Parameters.Add("@reference", SqlDbType.VarChar).Value = status;
                    tourCommand.Parameters.Add("@person_id", SqlDbType.BigInt).Value = personId;
                    tourCommand.Parameters.Add("@report_id", SqlDbType.BigInt).Value = 0;
                    tourCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_id;
                    // followupcount is "2" when the enquiry status is exactly "Enquiry" and "3"
                    // for any other status, including the empty status left by a missing row. The
                    // same status is also passed as @reference.
                    tourCommand.Parameters.Add("@followupcount", SqlDbType.BigInt).Value = status == "Enquiry" ? "2" : "3";
                    tourCommand.Parameters.Add("@user_id", SqlDbType.Int).Value = userid;
                    // The connection is opened again for this second command after being closed
                    // when the follow-up insert finished. The finally block closes it if the
                    // execute throws.
                    connection.Open();
                    tourCommand.ExecuteNonQuery();
                    connection.Close();
                }
                catch (Exception ex)
                {
                    ErrorLog.write(ex);
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result;
    }

    /// <summary>
    /// Returns the follow-ups of the given id as EnquiryFollowup rows, with no session filter.
    /// bind_Enquiry_convert_follow_up uses the same table name but looks the id up through
    /// convert_ref_id first.
    /// </summary>
    [WebMethod]
    public static string bind_Enquiry_follow_up(string enq_quot_lead)
    {
        DataSet result = new DataSet();
        DataTable followups = new DataTable();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_lead;
            followups.TableName = "EnquiryFollowup";
            adapter.Fill(followups);
            if (followups.Rows.Count > 0)
            {
                result.Tables.Add(followups);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Takes the same path as bind_Enquiry_convert_follow_up: it reads the session user's enquiry
    /// row, then fetches the follow-ups of its convert_ref_id. The only difference is that the rows
    /// are named LeadFollowup.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string bind_Lead_follow_up(string enq_quot_lead, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        DataTable followups = new DataTable();
        try
        {
            DataTable enquiry = GetParameterizedData(
                "select status,convert_ref_id from EnquiryMaster where user_id=@user_id and Rowid=@Rowid",
                new SqlParameter("@user_id", userid),
                new SqlParameter("@Rowid", enq_quot_lead));
            if (enquiry.Rows.Count > 0)
            {
                string convertRefId = enquiry.Rows[0]["convert_ref_id"].ToString();
                if (convertRefId != "" && convertRefId != "0")
                {
                    SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    adapter.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = convertRefId;
                    followups.TableName = "LeadFollowup";
                    adapter.Fill(followups);
                    if (followups.Rows.Count > 0)
                    {
                        result.Tables.Add(followups);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns the follow-ups of the id as given, naming the rows LeadFollowup like
    /// bind_Lead_follow_up. Client script can parse both with one element name, but this method
    /// skips the session filter and the convert_ref_id lookup.
    /// </summary>
    [WebMethod]
    public static string bind_Lead_follow_up_list_val(string enq_quot_lead)
    {
        DataSet result = new DataSet();
        DataTable followups = new DataTable();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_enquiry_quotation_followup_updates", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.Add("@enq_quot_id", SqlDbType.BigInt).Value = enq_quot_lead;
            followups.TableName = "LeadFollowup";
            adapter.Fill(followups);
            if (followups.Rows.Count > 0)
            {
                result.Tables.Add(followups);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns a customer's contact persons to client script as PersonDetails objects, each mapping
    /// Rowid, CrPName and the city, state and area columns. A NULL Rowid becomes "" through
    /// ToString and is then set to "0", so such rows appear with id 0 instead of failing the
    /// conversion. Any other non-numeric or out-of-range Rowid throws in Convert.ToInt32. The catch
    /// logs it and the persons built so far are returned.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static Admin_EnquiryMaster.PersonDetails[] bind_customer_person_list(string _CID_val, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        List<Admin_EnquiryMaster.PersonDetails> persons = new List<Admin_EnquiryMaster.PersonDetails>();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("select_person_Enquiry_quotation", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.Add("@CID", SqlDbType.BigInt).Value = _CID_val;
            adapter.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = userid;
            DataTable table = new DataTable();
            adapter.Fill(table);
            foreach (DataRow row in table.Rows)
            {
                Admin_EnquiryMaster.PersonDetails person = new Admin_EnquiryMaster.PersonDetails();
                string rowId = row["Rowid"].ToString();
                if (rowId == "")
                {
                    rowId = "0";
                }
                person.Person_id = Convert.ToInt32(rowId);
                person.Person_Name = row["CrPName"].ToString();
                person._CrCity = row["CrCity"].ToString();
                person._CrState = row["CrState"].ToString();
                person._CrArea = row["CrArea"].ToString();
                persons.Add(person);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return persons.ToArray();
    }

    /// <summary>
    /// Makes the employee codes assigned to one row match the comma-separated _EmpCode list. Codes
    /// not yet stored are inserted through Sp_Add_Multiple_Ecode with their EID looked up in
    /// employeemaster. Every stored code for that Rowid that is missing from the list is then
    /// deleted. Example: with E1 and E2 stored, input "E1,E3" inserts E3 and deletes E2, leaving E1
    /// and E3. result is never reassigned, so the reply is always "0".
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string update_quotation_assign_employee_list(string enq_quot_id, string _EmpCode, string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        string result = "0";
        try
        {
            SqlConnection connection = new SqlConnection();
            connection.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;

            string assignedCodes = "";
            DataTable assigned = GetParameterizedData(
                "select Eid,ecode from Add_Multiple_ECode where Rowid=@Rowid and USER_ID=@user_id",
                new SqlParameter("@Rowid", enq_quot_id),
                new SqlParameter("@user_id", userid));
            foreach (DataRow row in assigned.Rows)
            {
                // Each stored code is trimmed of trailing commas and wrapped in commas, so a test
                // on ",code," matches whole codes only. Stored "E1," and "E12" give ",E1,,E12,",
                // where ",E1," matches but ",E2," does not.
                assignedCodes += "," + row["ecode"].ToString().TrimEnd(',') + ",";
            }

            List<string> codes = new List<string>();
            foreach (string code in _EmpCode.Split(','))
            {
                codes.Add(code);
                if (!assignedCodes.Contains("," + code + ","))
                {
                    // An unknown code makes GetParameterizedScalar return "0", so EID 0 is passed
                    // to the procedure for it.
                    string employeeId = GetParameterizedScalar(
                        "select EID from employeemaster where ECode=@ECode and user_id=@user_id",
                        new SqlParameter("@ECode", code),
                        new SqlParameter("@user_id", userid));
                    // A new command is built for each new code. All of them share one connection,
                    // which is opened and closed around each execute.
                    SqlCommand command = new SqlCommand("Sp_Add_Multiple_Ecode", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@Rowid", SqlDbType.Int).Value = enq_quot_id;
                    command.Parameters.Add("@Status", SqlDbType.VarChar).Value = "";
                    command.Parameters.Add("@EID", SqlDbType.Int).Value = employeeId;
                    command.Parameters.Add("@ECode", SqlDbType.VarChar).Value = code;
                    command.Parameters.Add("@User_id", SqlDbType.Int).Value = userid;
                    command.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                    connection.Open();
                    command.ExecuteNonQuery();
                    connection.Close();
                }
            }

            // Split returns at least one element, so this block runs whenever the split succeeds.
            // An empty _EmpCode gives one empty code, and the delete then keeps only rows whose
            // ECode is empty. Rows with a NULL ECode are never deleted, because NOT IN against
            // NULL does not evaluate to true.
            if (codes.Count > 0)
            {
                SqlCommand deleteCommand = new SqlCommand();
                deleteCommand.Connection = connection;
                deleteCommand.Parameters.AddWithValue("@Rowid", enq_quot_id);
                List<string> parameterNames = new List<string>();
                // One named parameter per code (@code0, @code1, ...) builds the NOT IN list, so
                // codes never appear in the SQL text itself. Input "E1,E3" produces "not in
                // (@code0,@code1)".
                for (int index = 0; index < codes.Count; index++)
                {
                    string parameterName = "@code" + index;
                    parameterNames.Add(parameterName);
                    deleteCommand.Parameters.AddWithValue(parameterName, codes[index]);
                }
                deleteCommand.CommandText = "delete from Add_Multiple_ECode where Rowid=@Rowid and ECode not in (" + string.Join(",", parameterNames) + ")";
                connection.Open();
                deleteCommand.ExecuteNonQuery();
                connection.Close();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result;
    }

    /// <summary>
    /// Returns the session user's employee names as XML rows named employeeList. The userid
    /// argument is overwritten, so what the client passes has no effect.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string Getmployeelist(string userid)
    {
        userid = Convert.ToString(HttpContext.Current.Session["User_id"]);
        DataSet result = new DataSet();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter("sp_select_emplyee_name_list", dbconnect.getConnection());
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = userid;
            DataTable employees = new DataTable();
            employees.TableName = "employeeList";
            adapter.Fill(employees);
            if (employees.Rows.Count > 0)
            {
                result.Tables.Add(employees);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
        return result.GetXml();
    }

    /// <summary>
    /// Returns the models of one product as Product_model objects holding PID and model name, for
    /// the session user. The session value goes straight into the parameter. This method has no
    /// try/catch, so a database error or a non-numeric PID column reaches the client as a failed
    /// call rather than an empty array.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static Admin_EnquiryMaster.Product_model[] bind_Product_model_name_list(string PID)
    {
        List<Admin_EnquiryMaster.Product_model> models = new List<Admin_EnquiryMaster.Product_model>();
        SqlDataAdapter adapter = new SqlDataAdapter("sp_select_product_model_name_list", dbconnect.getConnection());
        adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
        adapter.SelectCommand.Parameters.Add("@user_id", SqlDbType.BigInt).Value = HttpContext.Current.Session["User_id"];
        adapter.SelectCommand.Parameters.Add("@pid", SqlDbType.BigInt).Value = PID;
        DataTable table = new DataTable();
        adapter.Fill(table);
        foreach (DataRow row in table.Rows)
        {
            Admin_EnquiryMaster.Product_model model = new Admin_EnquiryMaster.Product_model();
            model.PID = Convert.ToInt32(row["PID"].ToString());
            model.ModelName = row["model_name"].ToString();
            models.Add(model);
        }
        return models.ToArray();
    }

    /// <summary>
    /// Prepares the close-enquiry popup for a lead. It clears the delete message, sets the type
    /// marker to "Leads" and rebinds the end statuses. It then keeps the clicked link's
    /// CommandArgument in HiddenField_close and empties HiddenField_enq_id before showing the
    /// popup. The sender must be a LinkButton; any other sender fails the cast, which is logged,
    /// and the popup is not shown.
    /// </summary>
    protected void lnkleadclose1_Click1(object sender, EventArgs e)
    {
        lbl_delete_up_enq_mag.Text = "";
        try
        {
            hf_lead_quo_enq_type.Value = "Leads";
            bind_enquiry_end_status();
            LinkButton button = (LinkButton)sender;
            HiddenField_close.Value = button.CommandArgument.ToString();
            HiddenField_enq_id.Value = "";
            ModalPopupExtender_delete_close.Show();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
}
