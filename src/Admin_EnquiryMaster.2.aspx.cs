/*
 * Imports leads, enquiries and quotations from an uploaded Excel sheet, and handles the admin
 * enquiry page's buttons for showing quotations, opening the enquiry and quotation entry forms and
 * choosing the customer region. btnUpload_excel_Click checks the chosen type and the file
 * extension, saves the file under the configured folder, and passes its path to
 * Import_To_Grid_leads or Import_To_Grid. Those read the workbook over OLE DB and bulk-copy it
 * into a temp table. They then delete rows that lack compulsory values and call an insert method
 * that checks each remaining row and writes it through stored procedures. The insert methods raise
 * the page-level counters duplicat_count, enquiry_insert_count, cust_delete_count, product_delete
 * and count_date_null_formatcheck, which the import methods read afterwards to fill the result
 * labels. The temp tables are truncated after each import.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Data.OleDb;

public partial class Admin_EnquiryMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Switches the page to the quotation list. It clears the search boxes and messages, sets the
    /// hidden mode fields to the quotation values, binds customers and then the employee grid with
    /// empty filters, and hides the customer search panel when the grid left "No records found." in
    /// lblInsert0.
    /// </summary>
    protected void btnShowqut_Click(object sender, EventArgs e)
    {
        lbl_quot.Text = "";
        // Hidden fields keep these mode values across postbacks, where view state on ordinary
        // variables would not.
        hf_load_postback_eq_quot_check.Value = "Load";
        hf_show_en_quo.Value = "1";       
        clear_search_control();
        txt_enq_quot_from_date_search.Text = "";
        txt_enq_quot_to_date_search.Text = "";
        txt_search.Text = "";
        lbl_quotation_up_dele_msg.Text = "";
        lbl_delete_up_enq_mag.Text = "";
        try
        {
            hf_Enq_quo_Type.Value = "Quot";
            hf_ennq_quot_check.Value = "qt";
            pnl_search_cust.Visible = true;
            lblInsert0.Text = "";
           
            bindcust();
         

            // Both branches pass EID and four empty filters.
            if (Type == "E" || Type == "VA")
            {
                bind_emp_grid(EID, "", "", "", "");
            }
            else
            {
                bind_emp_grid(EID, "", "", "", "");
            }

            // The visibility test depends on this exact message text coming from the grid binding.
            if (lblInsert0.Text == "No records found.")
            {
                pnl_search_cust.Visible = false;
                
            }
            else
            {
                pnl_search_cust.Visible = true;
            }

          

        }

        catch (Exception ex)
        {
            // A failure in binding is only logged; the controls keep whatever was set before the
            // exception.
            ErrorLog.write(ex);
       
        }

    }

    protected void ddlmainregion_SelectedIndexChanged(object sender, EventArgs e)
    {
     
    }

    /// <summary>
    /// Changing the sub-area empties the person list and clears both the customer and the person
    /// selection, so no choice from the previous area stays selected.
    /// </summary>
    protected void ddlsubarea_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            ddlPersonName.Items.Clear();
            ddlCrName.ClearSelection();
            ddlPersonName.ClearSelection();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Closing the new-customer popup resets flagCust and empties the external-add marker.
    /// </summary>
    protected void lnkNewCustClose_Click(object sender, EventArgs e)
    {
        flagCust = 0;
        hf_customer_add_extrnal.Value = "";
    }

    /// <summary>
    /// Opens the empty enquiry entry form. It shows the enquiry heading, hides the lead, model,
    /// employee and import panels, resets the entry grid through SetInitialRow, and sets the hidden
    /// flags to enquiry "1" and quotation "0". The reference selector stays hidden.
    /// </summary>
    protected void btnImport_Click(object sender, EventArgs e)
    {
        lblInsert1.Text = "";
        lbl_enquiry_heading.Visible = true;
        lbl_quotation_heading.Visible = false;
        pnlLeads.Visible = false;
        pnl_show_leads_grid.Visible = false;
        this.SetInitialRow();
        lblInsert0.Text = "";
        clear_labes();
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        pnlImport.Visible = false;
        hf_flag_enquiry.Value = "1";
        hf_flag_quotation.Value = "0";
        enqref.Visible = false;
    }

    /// <summary>
    /// Mirrors btnImport_Click for a quotation: the flags become enquiry "0" and quotation "1", and
    /// the reference selector is shown and filled by bindref.
    /// </summary>
    protected void btnImport0_Click(object sender, EventArgs e)
    {
        lblInsert1.Text = "";
        lbl_enquiry_heading.Visible = false;
        lbl_quotation_heading.Visible = true;
        pnlLeads.Visible = false;
        pnl_show_leads_grid.Visible = false;
        this.SetInitialRow();
        lblInsert0.Text = "";
        clear_labes();
        pnlshowmodel.Visible = false;
        pnlgvemp.Visible = false;
        hf_flag_enquiry.Value = "0";
        hf_flag_quotation.Value = "1";
        pnlImport.Visible = false;
        enqref.Visible = true;
        bindref();
    }

    /// <summary>
    /// Fills ddlref with the distinct references of this user's EnquiryMaster rows whose status is
    /// still 'Enquiry'.
    /// </summary>
    protected void bindref()
    {
        try
        {
            DataTable ddl_ref_data = dbconnect.getData("select distinct reference from EnquiryMaster where user_id = '" + user_id + "' and status = 'Enquiry'");
            ddlref.Items.Clear();
            // The "-Select-" item is inserted before the data is bound, at index 0.
            ddlref.Items.Insert(0, "-Select-");
            if (ddl_ref_data.Rows.Count > 0)
            {
                // When references exist, the dropdown replaces the free-text reference box.
                ddlref.Visible = true;
                txtotherref.Visible = false;
                ddlref.DataSource = ddl_ref_data;														
                ddlref.DataTextField = "reference";
                ddlref.DataBind();
            }
            else
            {
                // With no references, only the dropdown is hidden; txtotherref keeps its current
                // visibility.
                ddlref.Visible = false;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Domestic choice: stores region 0 in the session, then rebinds the customer dropdown.
    /// </summary>
    protected void rdbdoestic_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            Session["RegionStatus"] = 0;
            bind_customer_dropdown();
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// International choice: stores region 1 in the session and fills ddlCrName from ecl for this
    /// user_id.
    /// </summary>
    protected void rdbinternatinal_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            Session["RegionStatus"] = 1;
            ecl.bind_international_customer_list(ddlCrName, user_id);

        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Entry point of the Excel import. Leads go to Import_To_Grid_leads, and every other case goes
    /// to Import_To_Grid. Both paths first require a file with an .xls or .xlsx extension.
    /// </summary>
    protected void btnUpload_excel_Click(object sender, EventArgs e)
    {
        lbl_delete_up_lead_msg.Text = "";

        clear_labes();

        try
        {
            // Only a message is set here; the method does not return, so control still reaches the
            // else branch below.
            if (rb_enquiry.Checked == false && rb_leads.Checked == false && rb_Quotation.Checked == false && rb_EnquiryQuotation.Checked == false)
            {
                lbl_product_delete.Text = "Please select Leads or Enquiry/Quotation Type";
            }
            if (rb_leads.Checked == true)
            {
                if (FileUpload1.HasFile == true)
                {
                    try
                    {
                        FileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
                        Extension = Path.GetExtension(FileUpload1.PostedFile.FileName);
                        FolderPath = ConfigurationManager.AppSettings["FolderPath"];
                        // HDR is always "Yes", so the first sheet row is read as column names. The
                        // value fills placeholder {1} of the Excel connection string.
                        var isHDR = true;
                        HDR = isHDR ? "Yes" : "No";
                        // The comparison is case-sensitive, so a file ending in ".XLSX" is
                        // rejected with this message.
                        if (!IsExcelExtension(Extension))
                        {
                            lbl_product_delete.Text = "Please select an Excel file (.xls or .xlsx)";
                            return;
                        }
                        // The client's file name is appended to the FolderPath setting and mapped
                        // to a server path before the file is saved.
                        FilePath = Server.MapPath(FolderPath + FileName);
                        FileUpload1.SaveAs(FilePath);

                        Import_To_Grid_leads(FilePath, Extension, HDR);


                    }
                    catch (Exception ex)
                    {
                        // Import errors are only logged; no message reaches the user from this
                        // catch.
                        ErrorLog.write(ex);
                    }
                }
                else
                {
                    lbl_product_delete.Text = "Please select a file";
                }
            }
            else
            {
                if (FileUpload1.HasFile == true)
                {
                    try
                    {
                        FileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
                        Extension = Path.GetExtension(FileUpload1.PostedFile.FileName);
                        FolderPath = ConfigurationManager.AppSettings["FolderPath"];
                        var isHDR = true;
                        HDR = isHDR ? "Yes" : "No";
                        if (!IsExcelExtension(Extension))
                        {
                            lbl_product_delete.Text = "Please select an Excel file (.xls or .xlsx)";
                            return;
                        }
                        FilePath = Server.MapPath(FolderPath + FileName);
                        FileUpload1.SaveAs(FilePath);

                        // Import_To_Grid handles the enquiry, quotation and combined types,
                        // choosing among them by which radio button is checked.
                        Import_To_Grid(FilePath, Extension, HDR);


                    }
                    catch (Exception ex)
                    {
                        ErrorLog.write(ex);
                    }

                    // duplicat_count is filled by insert_data_aspertype during Import_To_Grid. For
                    // leads, Import_To_Grid_leads writes the same message itself.
                    if (duplicat_count > 0)
                    {
                        lbl_duplicate_msg.Text = "- " + duplicat_count + " Duplicate records deleted.";
                    }
                }
                else
                {
                    lbl_product_delete.Text = "Please select a file";
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }


    /// <summary>
    /// Clears the import messages and turns off view state for FileUpload1.
    /// </summary>
    protected void btn_cancel_Click(object sender, System.EventArgs e)
    {
        lbl_product_delete.Text = "";
        lblExcelError.Text = "";
        lblDeletedCompulasory.Text = "";
        lblCustDeleted.Text = "";
        FileUpload1.EnableViewState = false;
    }

    /// <summary>
    /// Accepts exactly ".xls" or ".xlsx"; any other case, an empty string or null gives false.
    /// </summary>
    private static bool IsExcelExtension(string extension)
    {
        return extension == ".xls" || extension == ".xlsx";
    }

    /// <summary>
    /// Reads the saved workbook's first sheet and bulk-copies all its rows into temp_leads. It then
    /// deletes rows missing compulsory lead fields, inserts the rest through
    /// insert_data_aspertype_leads, and reports the counts.
    /// </summary>
    public void Import_To_Grid_leads(string FilePath, string Extension, string isHDR)
    {
        try
        {

            // The connection string is set before Open; SqlBulkCopy below writes through this open
            // connection.
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            cn.Open();
            string conStr = "";
            // Only the two Excel extensions are handled. Any other extension would leave conStr
            // empty, but IsExcelExtension keeps such files from reaching this call.
            switch (Extension)
            {
                case ".xls": //Excel 97-03
                    conStr = ConfigurationManager.ConnectionStrings["Excel03ConString"].ConnectionString;
                    break;
                case ".xlsx": //Excel 07
                    conStr = ConfigurationManager.ConnectionStrings["Excel07ConString"].ConnectionString;
                    break;
            }

            // Placeholder {0} receives the saved file path and {1} the header flag.
            conStr = String.Format(conStr, FilePath, isHDR);

            OleDbConnection connExcel = new OleDbConnection(conStr);
            OleDbCommand cmdExcel = new OleDbCommand();
            OleDbDataAdapter oda = new OleDbDataAdapter();
            DataTable dt = new DataTable();
            cmdExcel.Connection = connExcel;


            //Get the name of First Sheet
            connExcel.Open();
            DataTable dtExcelSchema;
            dtExcelSchema = connExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // A workbook whose schema returns no table rows throws here, and the outer catch logs
            // it.
            string SheetName = dtExcelSchema.Rows[0]["TABLE_NAME"].ToString();
            connExcel.Close();

            //Read Data from First Sheet
            connExcel.Open();
            cmdExcel.CommandText = "SELECT * From [" + SheetName + "]";
            OleDbDataReader dr = cmdExcel.ExecuteReader();
            try
            {
                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(cn))
                {
                    // btnUpload_excel_Click only calls this method when rb_leads is checked, so
                    // the block always runs on that path.
                    if (rb_leads.Checked == true)
                    {
                        bulkInsert.ColumnMappings.Clear();
                        bulkInsert.DestinationTableName = "temp_leads";
                        // With no column mappings, SqlBulkCopy maps the sheet columns to
                        // temp_leads by ordinal position, so the sheet's column order must match
                        // the table's.
                        bulkInsert.WriteToServer(dr);
                        connExcel.Close();



                        oda.SelectCommand = cmdExcel;
                        // Fill opens the closed Excel connection itself and loads the sheet again
                        // into dt.
                        oda.Fill(dt);

                        connExcel.Close();
                        cn.Close();

                        string table_nm = "temp_leads";
                        delete_blank_row_leads(table_nm);
                        // District and State are trimmed in SQL, and the [Mobile_ No] column is
                        // renamed to PMobile_No. insert_data_aspertype_leads reads these exact
                        // aliases.
                        string temp_tables_qry = "select Cust_name,Person_Name,RTRIM(LTRIM(District)) as District,RTRIM(LTRIM(State)) as State,Subject,Email_Id,[Mobile_ No] as PMobile_No,lead_id,EMP_code,Remarks,enq_grade from temp_leads";
                        insert_data_aspertype_leads(temp_tables_qry);

                        if (enquiry_insert_count != 0)
                        {
                            // The success message is set only when at least one lead was inserted.
                            lbl_insert_count.Text = "-" + System.Convert.ToString(enquiry_insert_count) + " Records inserted successfully.";
                        }
                        if (duplicat_count > 0)
                        {
                            lbl_duplicate_msg.Text = "- " + duplicat_count + " Duplicate records deleted.";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.write(ex);
            }
            finally
            {
                // The reader and both connections are closed whether or not the copy and insert
                // succeeded.
                dr.Close();
                connExcel.Close();
                cn.Close();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

    }

    /// <summary>
    /// Inserts each temp_leads row that is not already a lead. For every row it loads the user's
    /// existing leads, finds the names of the listed employees, and compares six trimmed fields. A
    /// match counts as a duplicate. Otherwise the row is inserted through SpEnquiryMaster_leads and
    /// linked to each listed employee through Sp_Add_Multiple_Ecode.
    /// </summary>
    public void insert_data_aspertype_leads(string temp_tables_qry)
    {
        try
        {
            DataTable dtstring = dbconnect.getData(temp_tables_qry);

            string Cust_name_lead = "", District = "", State = "", Subject = "", Email_Id = "", Mobile_No = "";
            string emp_det = "";
            string EName2 = "", Person_name_lead = "";
            string emp_name3 = "";

            foreach (DataRow dr in dtstring.Rows)
            {

                // Reset for every sheet row, so only matches for the current row decide whether it
                // is a duplicate.
                int row_count = 0;
                Cust_name_lead = dr["Cust_name"].ToString().TrimEnd().TrimStart();
                Person_name_lead = dr["Person_Name"].ToString().TrimEnd().TrimStart();
                District = dr["District"].ToString().TrimEnd().TrimStart();
                State = dr["State"].ToString().TrimEnd().TrimStart();
                Subject = dr["Subject"].ToString().TrimEnd().TrimStart();
                Email_Id = dr["Email_Id"].ToString().TrimEnd().TrimStart();
                Mobile_No = dr["PMobile_No"].ToString().TrimEnd().TrimStart();
                // EMP_code and grade_enq_quo are page fields and are overwritten with each row's
                // values.
                EMP_code = dr["EMP_code"].ToString().TrimEnd().TrimStart();
                grade_enq_quo = dr["enq_grade"].ToString().TrimEnd().TrimStart();

                string enquiry_remarks = dr["Remarks"].ToString().TrimEnd().TrimStart();

                // The existing-lead list is fetched again for every sheet row, after any insert
                // made for the row before.
                adt = new SqlDataAdapter("sp_check_Leads_exist", cn);
                adt.SelectCommand.CommandType = CommandType.StoredProcedure;
                adt.SelectCommand.Parameters.Add("@user_id", SqlDbType.Int).Value = user_id;


                string[] EMP_code_split_ecode = EMP_code.Split(',');

                // Single quotes are doubled, and each comma becomes ',' so that "E1,E2" produces
                // the IN list ('E1','E2') in the query below.
                string EMP_code_replace = EMP_code.Replace("'", "''").Replace(",", "','");

                dt = new DataTable();

                adt.Fill(dt);
                string emp = "";



                DataTable EMPNAME = dbconnect.getData("select EName from employeemaster where ECode in('" + EMP_code_replace + "')and user_id=" + user_id + "");

                foreach (DataRow DR in EMPNAME.Rows)
                {
                    EName2 = DR["EName"].ToString().TrimEnd().TrimStart();
                    emp = emp + EName2 + ", ";

                }

                // Example: "A, B, " becomes "A, B," after trimming spaces, and then "A, B" on the
                // next line.
                emp_det = emp.TrimEnd(' ');
                emp_name3 = emp_det.TrimEnd(',');

                if (dt.Rows.Count > 0)
                {
                    // Exact string comparison. A database null in any of these columns comes back
                    // as null and never equals a sheet value, which is at least an empty string.
                    var list_cust = from r in dt.AsEnumerable()
                                    where (r.Field<string>("CName") == Cust_name_lead && r.Field<string>("district") == District && r.Field<string>("CrState") == State && r.Field<string>("email") == Email_Id && r.Field<string>("mobile") == Mobile_No && r.Field<string>("sub") == Subject)
                                    select new { Rowid = r["Rowid"] };



                    foreach (var r in list_cust)
                    {
                        row_count = row_count + 1;
                    }
                }


                if (row_count > 0)
                {
                    // A duplicate is only counted; nothing is written for that row.
                    duplicat_count += 1;
                }
                else
                {

                    // The connection string can only be assigned while the connection is closed,
                    // so every Open on this connection is paired with a Close.
                    cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                    SqlCommand cmd1 = new SqlCommand("SpEnquiryMaster_leads", cn);
                    cmd1.CommandType = CommandType.StoredProcedure;
                    cmd1.Parameters.Add("@CID", SqlDbType.Int).Value = 0;
                    cmd1.Parameters.Add("@CName", SqlDbType.VarChar).Value = Cust_name_lead;
                    cmd1.Parameters.Add("@PName", SqlDbType.VarChar).Value = Person_name_lead;
                    cmd1.Parameters.Add("@CContact", SqlDbType.VarChar).Value = "";
                    cmd1.Parameters.Add("@CrState", SqlDbType.VarChar).Value = State;
                    cmd1.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
                    cmd1.Parameters.Add("@district", SqlDbType.VarChar).Value = District;
                    cmd1.Parameters.Add("@mobile", SqlDbType.VarChar).Value = Mobile_No;
                    cmd1.Parameters.Add("@email", SqlDbType.VarChar).Value = Email_Id;
                    cmd1.Parameters.Add("@sub", SqlDbType.VarChar).Value = Subject;

                    cmd1.Parameters.Add("@PGName", SqlDbType.VarChar).Value = "";
                    cmd1.Parameters.Add("@PrName", SqlDbType.VarChar).Value = "";
                    cmd1.Parameters.Add("@ModelName", SqlDbType.VarChar).Value = "";
                    cmd1.Parameters.Add("@quantity", SqlDbType.BigInt).Value = 0;
                    // The enquiry date is sent as text of the server's current time, with day,
                    // abbreviated month name and four-digit year.
                    cmd1.Parameters.Add("@EnquiredDate", SqlDbType.VarChar).Value = DateTime.Now.ToString("dd-MMM-yyyy");
                    cmd1.Parameters.Add("@reference", SqlDbType.VarChar).Value = "";
                    cmd1.Parameters.Add("@status", SqlDbType.VarChar).Value = "Lead";
                    cmd1.Parameters.Add("@value", SqlDbType.Decimal).Value = 0;
                    cmd1.Parameters.Add("@PID", SqlDbType.Int).Value = 0;
                    cmd1.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
                    cmd1.Parameters.Add("@enq_quo_no", SqlDbType.VarChar).Value = "";

                    cmd1.Parameters.Add("@EMP_code", SqlDbType.VarChar).Value = EMP_code;
                    cmd1.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = grade_enq_quo;
                    cmd1.Parameters.Add("@EmpName", SqlDbType.VarChar).Value = emp_name3;
                    cmd1.Parameters.Add("@Remarks", SqlDbType.VarChar).Value = enquiry_remarks;



                    // The output @result carries the new row's id, which is passed as @Rowid when
                    // each employee is linked below.
                    cmd1.Parameters.Add("@result", SqlDbType.BigInt);
                    cmd1.Parameters["@result"].Direction = ParameterDirection.Output;

                    cn.Open();
                    cmd1.ExecuteNonQuery();
                    cn.Close();

                    int result = int.Parse(cmd1.Parameters["@result"].Value.ToString());




                    foreach (string emp_val in EMP_code_split_ecode)
                    {
                        string ecode_val = "";
                        string eid = "";
                        ecode_val = emp_val.TrimStart().TrimEnd();

                        // Codes not found for this user are skipped, so a lead can end up with
                        // fewer employee links than listed codes.
                        DataTable EMP_id = dbconnect.getData("select EID from employeemaster where ECode='" + ecode_val.Replace("'", "''") + "' and user_id=" + user_id + "");
                        if (EMP_id.Rows.Count > 0)
                        {
                            foreach (DataRow EMP_DR in EMP_id.Rows)
                            {
                                eid = EMP_DR["EID"].ToString();
                                int EMP1_Id = Convert.ToInt32(eid);

                                cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                                SqlCommand cmdmul = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                                cmdmul.CommandType = CommandType.StoredProcedure;

                                cmdmul.Parameters.Add("@Rowid", SqlDbType.Int).Value = result;
                                cmdmul.Parameters.Add("@Status", SqlDbType.VarChar).Value = "Lead";
                                cmdmul.Parameters.Add("@EID", SqlDbType.Int).Value = EMP1_Id;
                                cmdmul.Parameters.Add("@ECode", SqlDbType.VarChar).Value = ecode_val;
                                cmdmul.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;



                                // EID is compared as text with the looked-up id. The logged-in
                                // employee gets sendflag 0, and every other employee gets 1.
                                if (EID == eid)
                                {
                                    cmdmul.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else
                                {

                                    cmdmul.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                                }


                                cn.Open();
                                cmdmul.ExecuteNonQuery();
                                cn.Close();




                            }
                        }


                    }
                    // Counts one lead per inserted sheet row.
                    enquiry_insert_count++;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the loop. Leads inserted before it stay in the database.
            ErrorLog.write(ex);
        }
        finally
        {
            cn.Close();
        }
        // Runs after the try block whether or not a row failed, so the next import starts with an
        // empty temp_leads.
        string qry = "truncate table temp_leads";
        dbconnect.ExecuteNonQuery(qry);


    }

    /// <summary>
    /// Deletes temp_leads rows that have a null Cust_name, District, State or Subject, and reports
    /// how many were removed.
    /// </summary>
    public void delete_blank_row_leads(string table_name)
    {
        try
        {
            string temp = "";
            string queryDel = "delete from temp_leads where Cust_name is null or District is null or State is null or Subject is null";
            cn.Open();
            SqlCommand cmdDltRows = new SqlCommand(queryDel, cn);
            SqlDataAdapter adpter = new SqlDataAdapter(cmdDltRows);
            // ExecuteNonQuery returns the number of deleted rows.
            object resultDltRows = cmdDltRows.ExecuteNonQuery();
            cn.Close();

            if (resultDltRows != null)
            {
                // Example: 3 deleted rows give "- <b>3</b> Number(s) of rows deleted…". A count of
                // 0 leaves temp empty, so the label is cleared.
                if (resultDltRows.ToString() != "0" && resultDltRows.ToString() != null)
                {
                    temp = "- <b>" + resultDltRows.ToString() + "</b> Number(s) of rows deleted as they do not have values in compulsory fields which are given above";
                }
            }

            lblDeletedCompulasory.Text = temp;
            lblDeletedCompulasory.Visible = true;
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>Clears the Excel import's result messages.</summary>
    public void clear_labes()
    {
        lbl_count_date_format_wrong.Text = "";
        lblDeletedCompulasory.Text = "";
        lblExcelError.Text = "";
        lbl_product_delete.Text = "";
        lbl_duplicate_msg.Text = "";
        lbl_insert_count.Text = "";
        lblCustDeleted.Text = "";
    }

    /// <summary>
    /// Deletes the rows of an enquiry/quotation temp table that lack a compulsory value of lbl_compulsory_enq_quo
    /// (customer, state, person, model, quantity, amount, employee code; dates are checked on insert),
    /// as delete_blank_row_leads does for temp_leads.
    /// </summary>
    public void delete_blank_row(string table_name)
    {
        try
        {
            // The table name is joined into the SQL text. Temp_enquiry_quotation leaves out the
            // EMP_code condition; the other two tables also require an employee code.
            int deleted = dbconnect.ExecuteNonQuery("delete from " + table_name + " where Cust_name is null or state is null or Person_name is null or model_name is null or qty is null or value is null"
                + (table_name == "Temp_enquiry_quotation" ? "" : " or EMP_code is null"));
            // An empty text is shown when no row was deleted.
            lblDeletedCompulasory.Text = deleted > 0 ? "- <b>" + deleted + "</b> Number(s) of rows deleted as they do not have values in compulsory fields which are given above" : "";
            lblDeletedCompulasory.Visible = true;
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Inserts the rows of an enquiry (type 1), quotation (2) or enquiry+quotation (3) sheet, as
    /// insert_data_aspertype_leads does for leads. A row whose customer is not in CustomerMaster,
    /// whose product and model are not in ProductMaster or whose date cannot be read is counted and
    /// left out; one entered already counts as a duplicate. Every other row becomes an enquiry
    /// and/or a quotation (SpEnquiryMaster_premium) with its product line and its employees.
    /// </summary>
    public void insert_data_aspertype(string temp_tables_qry, int type)
    {
        try
        {
            // Types 2 and 3 both check for duplicates against existing quotations; only type 1
            // checks enquiries.
            string row_status = type == 1 ? "Enquiry" : "Quotation";
            foreach (DataRow dr in dbconnect.getData(temp_tables_qry).Rows)
            {
                // excel_text returns "" for columns that the caller's select did not include. The
                // combined type's query has no EMP_code, Remarks, contact, grade or Enquiry_no
                // columns, so those values arrive empty.
                string cust = excel_text(dr, "Cust_name"), product = excel_text(dr, "Product_name"), model = excel_text(dr, "model_name");
                // The row's own number comes from enq_no for enquiries and from quota_no
                // otherwise.
                string number = excel_text(dr, type == 1 ? "enq_no" : "quota_no");
                // The customer must match CrName exactly for this user; the first matching CID is
                // used.
                DataTable customer = dbconnect.getData("select CID from CustomerMaster where user_id=@user_id and CrName=@CrName", new SqlParameter("@user_id", user_id), new SqlParameter("@CrName", cust));
                // The product must match on both product name and model name for this user.
                DataTable products = dbconnect.getData("select PID, [Product Group Name] as pg from ProductMaster where user_id=@user_id and Product_Name=@Product_Name and [Model Name]=@Model_Name",
                    new SqlParameter("@user_id", user_id), new SqlParameter("@Product_Name", product), new SqlParameter("@Model_Name", model));
                DateTime enq_date = DateTime.MinValue, quota_date = DateTime.MinValue;
                // The checks run in order: customer, product, date, duplicate. A row is counted
                // only under the first one it fails.
                if (customer.Rows.Count == 0)
                {
                    cust_delete_count++;
                    cust_deleteed_list += "<br/>- " + cust;
                }
                else if (products.Rows.Count == 0)
                {
                    product_delete++;
                    product_delete_list += (product_delete_list == "" ? "" : "<br/>&nbsp;&nbsp;&nbsp;-&nbsp;") + product + " (" + model + ")";
                }
                else if ((type != 2 && !excel_date(dr["enq_date"], out enq_date)) || (type != 1 && !excel_date(dr["quota_date"], out quota_date)))
                {
                    count_date_null_formatcheck++;
                }
                else if (dbconnect.getData("select Rowid from EnquiryMaster where user_id=@user_id and status=@status and CName=@CName and PrName=@PrName and ModelName=@ModelName and enq_quo_no=@enq_quo_no and e_q_delete=0",
                    new SqlParameter("@user_id", user_id), new SqlParameter("@status", row_status), new SqlParameter("@CName", cust), new SqlParameter("@PrName", product),
                    new SqlParameter("@ModelName", model), new SqlParameter("@enq_quo_no", number)).Rows.Count > 0)
                {
                    duplicat_count++;
                }
                else
                {
                    string CID = customer.Rows[0]["CID"].ToString();
                    if (type == 1)
                    {
                        // An enquiry has no parent row, so convert_ref_id is "0". The reference
                        // comes from enq_ref.
                        excel_insert_row(dr, "Enquiry", CID, products.Rows[0], enq_date, "", number, excel_text(dr, "enq_ref"), "0");
                    }
                    else
                    {
                        // As a quotation entered by hand, it closes the enquiry it came from.
                        string close = "Qtn.-No.:" + number + " - " + quota_date.ToString("dd/MM/yyyy");
                        // For type 3, the enquiry is inserted first with an empty number. Its
                        // Rowid becomes the quotation's convert_ref_id, which links the pair.
                        string enq_rowid = type == 3 ? excel_insert_row(dr, "Enquiry", CID, products.Rows[0], enq_date, "", "", excel_text(dr, "enq_ref"), "0") : "0";
                        excel_insert_row(dr, "Quotation", CID, products.Rows[0], quota_date, excel_text(dr, "Enquiry_no"), number, excel_text(dr, "quota_ref"), enq_rowid);
                        // Type 3 closes the enquiry just created, found by its Rowid. Type 2
                        // passes the sheet's Enquiry_no text to check_enquiry_no_exist_or_not.
                        if (type == 3) { update_quotation_ref_to_enquiry_close(enq_rowid, close); }
                        else { check_enquiry_no_exist_or_not(excel_text(dr, "Enquiry_no"), close); }
                    }
                    // One count per sheet row, even when type 3 writes both an enquiry and a
                    // quotation.
                    enquiry_insert_count++;
                }
            }
        }
        catch (Exception ex)
        {
            // The catch is outside the loop, so the first failing row ends the import. Rows
            // written before it remain.
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Returns the trimmed cell text, an empty string for a database null, and an empty string when
    /// the column is absent from the row's table.
    /// </summary>
    static string excel_text(DataRow dr, string column)
    {
        return dr.Table.Columns.Contains(column) ? dr[column].ToString().Trim() : "";
    }

    /// <summary>
    /// A cell that is already a DateTime is used as it is. Text is tried first in the current
    /// culture's general format and then in the listed day-first patterns. A null cell becomes "",
    /// which fails both attempts, so the row is counted as having a bad date.
    /// </summary>
    static bool excel_date(object value, out DateTime date)
    {
        if (value is DateTime) { date = (DateTime)value; return true; }
        // A date cell reaches the temp table as SqlBulkCopy wrote it: the server culture's date and time ("G").
        return DateTime.TryParseExact(value.ToString().Trim(), "G", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out date)
            || DateTime.TryParseExact(value.ToString().Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy", "dd-MMM-yyyy" },
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
    }

    /// <summary>Inserts one enquiry or quotation of a sheet row with its line and employees; returns its Rowid.</summary>
    string excel_insert_row(DataRow dr, string row_status, string CID, DataRow product, DateTime date, string enquiry_no, string number, string reference, string convert_ref_id)
    {
        // The sheet's codes are passed on as written, spaces included, to @EMP_code.
        string emp_codes = excel_text(dr, "EMP_code"), emp_names = "";
        // Spaces are removed, and the list is wrapped in commas. Example: "E1, E2" becomes
        // ",E1,E2,", which matches ECode E1 through the pattern '%,E1,%'. Each matching employee
        // is returned once, even when a code is listed twice.
        DataTable emps = dbconnect.getData("select EName, EID, ECode from EmployeeMaster where user_id=@user_id and ','+@codes+',' like '%,'+ECode+',%'",
            new SqlParameter("@user_id", user_id), new SqlParameter("@codes", emp_codes.Replace(" ", "")));
        foreach (DataRow emp in emps.Rows)
        {
            emp_names += (emp_names == "" ? "" : ", ") + emp["EName"];
        }
        // The leading "0" lets an empty cell read as 0. Example: "12.5" becomes "012.5", and
        // Convert.ToInt32 rounds it to 12, the nearest even number. A text such as "-5" becomes
        // "0-5" and fails to parse.
        int qty = Convert.ToInt32(Convert.ToDecimal("0" + excel_text(dr, "qty")));
        decimal value = Convert.ToDecimal("0" + excel_text(dr, "value"));
        // One connection serves the procedure, the line item and all employee links. It is opened
        // once and disposed when the using block ends.
        using (SqlConnection connection = dbconnect.getConnection())
        {
            SqlCommand cmd = new SqlCommand("SpEnquiryMaster_premium", connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@CID", Convert.ToInt32(CID));
            cmd.Parameters.AddWithValue("@CName", excel_text(dr, "Cust_name"));
            cmd.Parameters.AddWithValue("@PName", excel_text(dr, "Person_name"));
            cmd.Parameters.AddWithValue("@PMobile_No", excel_text(dr, "PMobile_No"));
            cmd.Parameters.AddWithValue("@PEmail_id", excel_text(dr, "PEmail_id"));
            cmd.Parameters.AddWithValue("@CrState", excel_text(dr, "state"));
            cmd.Parameters.AddWithValue("@district", excel_text(dr, "district"));
            // The contact is the email and the mobile number joined by a comma, and is empty apart
            // from the comma when both cells are missing.
            cmd.Parameters.AddWithValue("@CContact", excel_text(dr, "PEmail_id") + "," + excel_text(dr, "PMobile_No"));
            cmd.Parameters.AddWithValue("@PGName", product["pg"].ToString());
            cmd.Parameters.AddWithValue("@PrName", excel_text(dr, "Product_name"));
            cmd.Parameters.AddWithValue("@ModelName", excel_text(dr, "model_name"));
            cmd.Parameters.Add("@quantity", SqlDbType.BigInt).Value = qty;
            cmd.Parameters.AddWithValue("@quotation_enquiry_no", enquiry_no);
            // The sheet's date is sent as dd/MM/yyyy text, not as a date parameter.
            cmd.Parameters.AddWithValue("@EnquiredDate", date.ToString("dd/MM/yyyy"));
            cmd.Parameters.AddWithValue("@enq_quo_no", number);
            // enquiry_date is passed as raw sheet text without parsing.
            cmd.Parameters.AddWithValue("@enquiry_quotation_date", excel_text(dr, "enquiry_date"));
            cmd.Parameters.AddWithValue("@reference", reference);
            cmd.Parameters.AddWithValue("@status", row_status);
            cmd.Parameters.Add("@value", SqlDbType.Decimal).Value = value;
            cmd.Parameters.Add("@PID", SqlDbType.Int).Value = product["PID"];
            cmd.Parameters.Add("@EID", SqlDbType.Int).Value = EID;
            cmd.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
            cmd.Parameters.AddWithValue("@enq_grade", excel_text(dr, "enq_grade"));
            cmd.Parameters.AddWithValue("@EMP_code", emp_codes);
            cmd.Parameters.AddWithValue("@Product_Desc", "");
            cmd.Parameters.AddWithValue("@followup_date", excel_text(dr, "follow_up_date"));
            cmd.Parameters.Add("@discount", SqlDbType.Decimal).Value = 0;
            // Unit price is the value divided by the quantity. Example: value 1000 and qty 4 give
            // 250. With qty 0 the whole value is used as the price.
            cmd.Parameters.Add("@price", SqlDbType.Decimal).Value = qty > 0 ? value / qty : value;
            cmd.Parameters.AddWithValue("@pdf_url", "");
            cmd.Parameters.AddWithValue("@EmpName", emp_names);
            cmd.Parameters.Add("@convert_ref_id", SqlDbType.BigInt).Value = Convert.ToInt64(convert_ref_id);
            cmd.Parameters.AddWithValue("@Remarks", excel_text(dr, "Remarks"));
            cmd.Parameters.Add("@result", SqlDbType.BigInt).Direction = ParameterDirection.Output;
            connection.Open();
            cmd.ExecuteNonQuery();
            // The returned Rowid must be numeric, because it is converted to a number for the line
            // item and the employee links.
            string rowid = cmd.Parameters["@result"].Value.ToString();
            // Each imported row gets exactly one item line, with an empty description and zero
            // discount.
            SqlCommand line = new SqlCommand("INSERT INTO Enquiry_quotation_mul_item (qty,price,total,pid,product_desc_mul,user_id,cid,en_quo_id,discount) VALUES (@qty,@price,@total,@pid,'',@user_id,@cid,@en_quo_id,0)", connection);
            line.Parameters.AddWithValue("@qty", qty);
            line.Parameters.AddWithValue("@price", qty > 0 ? value / qty : value);
            line.Parameters.AddWithValue("@total", value);
            line.Parameters.AddWithValue("@pid", product["PID"]);
            line.Parameters.AddWithValue("@user_id", user_id);
            line.Parameters.AddWithValue("@cid", Convert.ToInt32(CID));
            line.Parameters.AddWithValue("@en_quo_id", Convert.ToInt64(rowid));
            line.ExecuteNonQuery();
            foreach (DataRow emp in emps.Rows)
            {
                SqlCommand cmdmul = new SqlCommand("Sp_Add_Multiple_Ecode", connection);
                cmdmul.CommandType = CommandType.StoredProcedure;
                cmdmul.Parameters.Add("@Rowid", SqlDbType.Int).Value = Convert.ToInt32(rowid);
                cmdmul.Parameters.Add("@Status", SqlDbType.VarChar).Value = row_status;
                cmdmul.Parameters.Add("@EID", SqlDbType.Int).Value = emp["EID"];
                cmdmul.Parameters.Add("@ECode", SqlDbType.VarChar).Value = emp["ECode"];
                cmdmul.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;
                // The logged-in employee gets sendflag 0 and every other employee gets 1, compared
                // as text as in the lead import.
                cmdmul.Parameters.Add("@sendflag", SqlDbType.Int).Value = EID == emp["EID"].ToString() ? 0 : 1;
                cmdmul.ExecuteNonQuery();
            }
            return rowid;
        }
    }

    /// <summary>
    /// Reads the saved workbook's first sheet and bulk-copies it into the temp table that matches
    /// the checked radio button. It then deletes rows that lack compulsory values, inserts the rest
    /// through insert_data_aspertype with type 1, 2 or 3, empties all three temp tables, and fills
    /// the result labels from the counters.
    /// </summary>
    private void Import_To_Grid(string FilePath, string Extension, string isHDR)
    {
        try
        {
            cn.ConnectionString = ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
            cn.Open();
            string conStr = "";
            switch (Extension)
            {
                case ".xls": //Excel 97-03
                    // Only the two Excel extensions are handled. Any other extension would leave
                    // conStr empty, but IsExcelExtension keeps such files from reaching this call.
                    conStr = ConfigurationManager.ConnectionStrings["Excel03ConString"].ConnectionString;
                    break;
                case ".xlsx": //Excel 07
                    conStr = ConfigurationManager.ConnectionStrings["Excel07ConString"].ConnectionString;
                    break;
            }

            conStr = String.Format(conStr, FilePath, isHDR);

            OleDbConnection connExcel = new OleDbConnection(conStr);
            OleDbCommand cmdExcel = new OleDbCommand();
            OleDbDataAdapter oda = new OleDbDataAdapter();
            DataTable dt = new DataTable();
            cmdExcel.Connection = connExcel;


            //Get the name of First Sheet
            connExcel.Open();
            DataTable dtExcelSchema;
            dtExcelSchema = connExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // Throws when the schema returns no tables. The outer catch then logs the error and
            // shows the column message.
            string SheetName = dtExcelSchema.Rows[0]["TABLE_NAME"].ToString();
            connExcel.Close();

            //Read Data from First Sheet
            connExcel.Open();
            cmdExcel.CommandText = "SELECT * From [" + SheetName + "]";
            OleDbDataReader dr = cmdExcel.ExecuteReader();
            try
            {
                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(cn))
                {
                    // The radio buttons are tested in this order, and only the first checked one
                    // is imported. With none checked, nothing is copied, but the temp tables are
                    // still truncated.
                    if (rb_enquiry.Checked == true)
                    {
                        bulkInsert.ColumnMappings.Clear();
                        bulkInsert.DestinationTableName = "Temp_enquiry";
                        // Columns map by ordinal position, so the sheet's column order must fit
                        // Temp_enquiry.
                        bulkInsert.WriteToServer(dr);
                        connExcel.Close();



                        oda.SelectCommand = cmdExcel;
                        oda.Fill(dt);

                        connExcel.Close();
                        cn.Close();

                        string table_nm = "Temp_enquiry";
                        delete_blank_row(table_nm);
                        // Text columns are trimmed in SQL. The aliases keep the names that
                        // insert_data_aspertype reads through excel_text.
                        string temp_tables_qry = "select En_qu_id,RTRIM(LTRIM(Cust_name)) as Cust_name,RTRIM(LTRIM(Product_name)) as Product_name,PMobile_No,PEmail_id,Remarks, RTRIM(LTRIM(model_name)) as model_name,qty,enq_date,enq_ref,RTRIM(LTRIM(Person_name)) as Person_name,value,RTRIM(LTRIM(state)) as state,enq_no,RTRIM(LTRIM(district)) as district,enq_grade,EMP_code,follow_up_date from Temp_enquiry";
                        insert_data_aspertype(temp_tables_qry, 1);
                    }
                    else if (rb_Quotation.Checked == true)
                    {
                        bulkInsert.ColumnMappings.Clear();
                        bulkInsert.DestinationTableName = "Temp_quotation";
                        bulkInsert.WriteToServer(dr);
                        connExcel.Close();



                        oda.SelectCommand = cmdExcel;
                        oda.Fill(dt);

                        connExcel.Close();
                        cn.Close();

                        string table_nm = "Temp_quotation";
                        delete_blank_row(table_nm);
                        // Unlike the enquiry query, this query also selects Enquiry_no and
                        // enquiry_date, which the quotation insert and the closing of the enquiry
                        // use.
                        string temp_tables_qry = "select En_qu_id,RTRIM(LTRIM(Cust_name)) as Cust_name,RTRIM(LTRIM(Product_name)) as Product_name,PMobile_No,PEmail_id,RTRIM(LTRIM(model_name)) as model_name,qty,RTRIM(LTRIM(Person_name)) as Person_name,quota_ref,quota_date,value,RTRIM(LTRIM(state)) as state,quota_no,RTRIM(LTRIM(district)) as district,Enquiry_no,enquiry_date,enq_grade,EMP_code,follow_up_date from Temp_quotation";
                        insert_data_aspertype(temp_tables_qry, 2);

                    }
                    else if (rb_EnquiryQuotation.Checked == true)
                    {
                        bulkInsert.ColumnMappings.Clear();
                        bulkInsert.DestinationTableName = "Temp_enquiry_quotation";
                        bulkInsert.WriteToServer(dr);
                        connExcel.Close();



                        oda.SelectCommand = cmdExcel;
                        oda.Fill(dt);

                        connExcel.Close();
                        cn.Close();

                        string table_nm = "Temp_enquiry_quotation";
                        delete_blank_row(table_nm);

                        // This query trims nothing and selects fewer columns; excel_text trims
                        // each value, and the columns left out read as empty strings.
                        string temp_tables_qry = "select En_qu_id,Cust_name,Product_name,model_name,qty,enq_date,enq_ref,Person_name,quota_ref,quota_date,value,state,quota_no,district from Temp_enquiry_quotation";

                        insert_data_aspertype(temp_tables_qry, 3);


                    }

                    // All three temp tables are emptied whichever type was imported, so no rows
                    // from this sheet are left for the next import.
                    string qry = "truncate table Temp_enquiry_quotation";
                    dbconnect.ExecuteNonQuery(qry);

                    string qry_1 = "truncate table Temp_quotation";
                    dbconnect.ExecuteNonQuery(qry_1);

                    string qry_2 = "truncate table Temp_enquiry";
                    dbconnect.ExecuteNonQuery(qry_2);

                    // Message example: 2 unmatched customers give "- 2 Customers did not match…"
                    // followed by each customer name on its own line.
                    if (cust_delete_count != 0)
                    {
                        lblCustDeleted.Text = "- " + System.Convert.ToString(cust_delete_count) + " Customers did not match in customer master, so these will be deleted. <br/><b>Following is the list of deleted customers :" + cust_deleteed_list + "</b>";
                        lblCustDeleted.Visible = true;
                    }
                    if (product_delete != 0)
                    {
                        lbl_product_delete.Visible = true;
                        lbl_product_delete.Text = "- <b>" + System.Convert.ToString(product_delete) + "</b> Product(s) did not match, so these will be deleted.<br/><b>- Following is the list of deleted Products :</b><br/>&nbsp;&nbsp;&nbsp;-&nbsp;" + product_delete_list;
                    }
                    if (enquiry_insert_count != 0)
                    {
                        lbl_insert_count.Text = "-" + System.Convert.ToString(enquiry_insert_count) + " Record(s) inserted successfully.";
                    }
                    if (count_date_null_formatcheck != 0)
                    {
                        // Shows how many rows were left out because their date could not be read.
                        lbl_count_date_format_wrong.Text = "-" + count_date_null_formatcheck + "Record(s) deleted because date format did not match.";
                    }
                }
            }
            catch (Exception ex)
            {
                // The tables are emptied before the rethrow, so the outer catch handles the error.
                string qry = "truncate table Temp_enquiry_quotation";
                dbconnect.ExecuteNonQuery(qry);

                string qry_1 = "truncate table Temp_quotation";
                dbconnect.ExecuteNonQuery(qry_1);

                string qry_2 = "truncate table Temp_enquiry";
                dbconnect.ExecuteNonQuery(qry_2);

                // Rethrown to the outer catch, which logs the error and shows "Column missmatch"
                // whatever the actual cause was.
                throw;
            }
            finally
            {
                // Runs on success and on failure: it truncates again and closes the reader and
                // both connections.
                string qry = "truncate table Temp_enquiry_quotation";
                dbconnect.ExecuteNonQuery(qry);

                string qry_1 = "truncate table Temp_quotation";
                dbconnect.ExecuteNonQuery(qry_1);

                string qry_2 = "truncate table Temp_enquiry";
                dbconnect.ExecuteNonQuery(qry_2);

                dr.Close();
                connExcel.Close();
                cn.Close();
            }
        }
        catch (Exception ex)
        {
            // Row-level failures are already caught inside insert_data_aspertype, so this message
            // mostly follows failures while reading the sheet or bulk-copying it.
            ErrorLog.write(ex);
            lblExcelError.Visible = true;
            lblExcelError.Text = "Column missmatch";
        }
    }
}
