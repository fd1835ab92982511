/*
 * Saves one enquiry or quotation record, entered directly or converted from a lead, then resets
 * and refreshes the page. submitquotation_enquiry takes item strings of comma-separated fields and
 * uses the first complete item for the header record. It sends the header and mode-dependent
 * fields to a stored procedure, then uses the returned row id to link assigned employees,
 * follow-ups and the item lines. The hidden field hf_lead_convert_enq_quot picks lead controls or
 * direct-entry controls as the value source, and hf_convert_to_quotation changes the employee code
 * and notification flag until it is cleared after a save. The lead item grid keeps its rows in
 * ViewState["CurrentTable"], which SetInitialRowlead resets to one blank row and
 * SetPreviousDatalead reads back into the grid; most failures are written to ErrorLog rather than
 * shown.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections.Specialized;
using System.Text;

public partial class Admin_EnquiryMaster : System.Web.UI.Page
{
    /// <summary>
    /// Each string in sc holds one item as comma-separated fields: quantity, unit price, line
    /// total, discount, product id and description, in that order. So "2,500,1000,50,17,Seal" is 2
    /// units at 500 totalling 1000, with discount 50, for product 17. It reads page fields such as
    /// status, CID, CrName, PName, EID, user_id and Type as already set, and it writes quantity,
    /// PGName, PrName, ModelName, PID, CrState and Crdistrict.
    /// </summary>
    public void submitquotation_enquiry(StringCollection sc)
    {
        // These defaults are what the stored procedure receives when no item string passes the
        // check in the loop below.
        decimal value = 0;
        decimal discount = 0;
        decimal price = 0;
        string[] strnumbers = null;
        string product_id = "";
        string pro_desc = "";
        string emp_code="";
        // During conversion to a quotation, the employee code comes from the hidden field filled
        // at conversion time instead of the employee list's selection.
        if (hf_convert_to_quotation.Value == "Yes")
        {
            emp_code = hf_connvert_EMP_code.Value;
        }
        else
        {
            emp_code = ddl_emplyee_list.SelectedValue;
        }

        // The loop stops at the first entry whose quantity, price and total are all non-empty, so
        // the header values come from that one item. If no entry qualifies, quantity keeps its
        // earlier value and product_id stays empty.
        foreach (string s in sc)
        {
            // A description containing a comma is cut at that comma, because only field 5 is read.
            // An entry with fewer than six fields throws when a missing index is reached, and this
            // loop is not inside a try.
            strnumbers = s.Split(",".ToCharArray());
            if (strnumbers[0] != "" && strnumbers[1] != "" && strnumbers[2] != "")
            {
                quantity = Convert.ToInt32(strnumbers[0]);
                price = Convert.ToDecimal(strnumbers[1]);
                value = Convert.ToDecimal(strnumbers[2]);
                product_id = strnumbers[4];
                pro_desc = strnumbers[5];

                // An empty discount field counts as zero discount.
                if (strnumbers[3] == "")
                {
                    discount = 0;
                    break;
                }
                else
                {
                    discount = Convert.ToDecimal(strnumbers[3]);
                    break;
                }
            }
        }

        try
        {
            // Looks up the product's group, name and model for the header parameters. An empty
            // product_id makes Convert.ToInt64 throw; that is logged, and the four fields keep
            // whatever values they held before.
            DataTable dt = dbconnect.getData("select PID ,Product_Name,[Product Group Name] as pg,[Model Name] as mn from ProductMaster where user_id=" + user_id + " and pid=" + Convert.ToInt64(product_id) + "");

            if (dt.Rows.Count > 0)
            {
                PGName = dt.Rows[0]["pg"].ToString();
                PrName = dt.Rows[0]["Product_Name"].ToString();
                ModelName = dt.Rows[0]["mn"].ToString();
                PID = dt.Rows[0]["PID"].ToString();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }

        string email_body_1 = "", email_body = "";
        // Builds a display list of the selected employees' names from the list that matches the
        // mode, each name followed by ", ".
        if (hf_lead_convert_enq_quot.Value == "Lead")
        {
            // employee name is multiple employee name separted by ',' comma
            foreach (ListItem item in ddl_employee_lead.Items)
            {
                if (item.Selected)
                {
                    email_body_1 = item.Text;
                    email_body = email_body + email_body_1 + ',' + ' ';
                }
            }
        }
        else
        {
            // employee name is multiple employee name separted by ',' comma
            foreach (ListItem item in ddl_emplyee_list.Items)
            {
                if (item.Selected)
                {
                    email_body_1 = item.Text;
                    email_body = email_body + email_body_1 + ',' + ' ';
                }
            }
        }

        // Removes the trailing separator: "A, B, " becomes "A, B," and then "A, B", which is sent
        // as @EmpName.
        String tt = email_body.TrimEnd(' ');
        String CrPName = tt.TrimEnd(',');
        // Reads the posted state and city straight from the form by UniqueID. A missing form key
        // makes ToString throw here, before any database work and outside any try.
        CrState = Request.Form[txt_state_customer.UniqueID].ToString();
        Crdistrict = Request.Form[txt_customer_city.UniqueID].ToString();

        // The connection string is assigned again before each stored procedure call in this
        // method.
        cn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
        SqlCommand cmd = new SqlCommand("SpEnquiryMaster_premium", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@CID", SqlDbType.Int).Value = CID;

        // In lead mode, state and city come from hidden fields filled from the lead; otherwise
        // they are the posted values read above.
        if (hf_lead_convert_enq_quot.Value == "Lead")
        {
            cmd.Parameters.Add("@CName", SqlDbType.VarChar).Value = CrName;
            cmd.Parameters.Add("@PName", SqlDbType.VarChar).Value = PName;
            cmd.Parameters.Add("@PMobile_No", SqlDbType.VarChar).Value = txtMob.Text;
            cmd.Parameters.Add("@PEmail_id", SqlDbType.VarChar).Value = (object)txtemailidp.Text;
            cmd.Parameters.Add("@CrState", SqlDbType.VarChar).Value = (object)hf_lead_to_enq_quot_state.Value;
            cmd.Parameters.Add("@district", SqlDbType.VarChar).Value = (object)hf_lead_to_enq_quot_city.Value;
        }
        else
        {
            cmd.Parameters.Add("@CName", SqlDbType.VarChar).Value = CrName;
            cmd.Parameters.Add("@PName", SqlDbType.VarChar).Value = PName;
            cmd.Parameters.Add("@CrState", SqlDbType.VarChar).Value = CrState;
            cmd.Parameters.Add("@district", SqlDbType.VarChar).Value = Crdistrict;
            cmd.Parameters.Add("@PMobile_No", SqlDbType.VarChar).Value = txtMob.Text;
            cmd.Parameters.Add("@PEmail_id", SqlDbType.VarChar).Value = (object)txtemailidp.Text;
        }
        cmd.Parameters.Add("@CContact", SqlDbType.VarChar).Value = contact;
        cmd.Parameters.Add("@PGName", SqlDbType.VarChar).Value = PGName;
        cmd.Parameters.Add("@PrName", SqlDbType.VarChar).Value = PrName;
        cmd.Parameters.Add("@ModelName", SqlDbType.VarChar).Value = ModelName;
        cmd.Parameters.Add("@quantity", SqlDbType.BigInt).Value = quantity;

        // Number and date parameters depend on mode. From a lead, @enq_quo_no and @EnquiredDate
        // take the lead's enquiry number and date, and @quotation_enquiry_no is empty;
        // @enquiry_quotation_date gets the lead date only for a quotation. In direct mode, both
        // number parameters take the typed number and @EnquiredDate takes txtDate.
        if (hf_lead_convert_enq_quot.Value == "Lead")
        {
            if (status == "Enquiry")
            {
                cmd.Parameters.Add("@quotation_enquiry_no", SqlDbType.VarChar).Value = "";
                cmd.Parameters.Add("@EnquiredDate", SqlDbType.VarChar).Value = txt_lead_enquirydate.Text;
                cmd.Parameters.Add("@enq_quo_no", SqlDbType.VarChar).Value = txt_lead_enquiry_no.Text;
                cmd.Parameters.Add("@enquiry_quotation_date", SqlDbType.VarChar).Value = "";



            }
            else
            {
                cmd.Parameters.Add("@enq_quo_no", SqlDbType.VarChar).Value = txt_lead_enquiry_no.Text;
                cmd.Parameters.Add("@enquiry_quotation_date", SqlDbType.VarChar).Value = txt_lead_enquirydate.Text;
                cmd.Parameters.Add("@EnquiredDate", SqlDbType.VarChar).Value = txt_lead_enquirydate.Text;
                cmd.Parameters.Add("@quotation_enquiry_no", SqlDbType.VarChar).Value = "";
            }




        }
        else
        {
            cmd.Parameters.Add("@enquiry_quotation_date", SqlDbType.VarChar).Value = txt_lead_enquirydate.Text;
            cmd.Parameters.Add("@quotation_enquiry_no", SqlDbType.VarChar).Value = txt_enq_quot_no.Text;
            cmd.Parameters.Add("@EnquiredDate", SqlDbType.VarChar).Value = txtDate.Text;
            cmd.Parameters.Add("@enq_quo_no", SqlDbType.VarChar).Value = txt_enq_quot_no.Text;
        }
        // refernce is used whenever it is not null. Only a null falls back to the typed reference
        // text, so an empty string in refernce is still sent.
        cmd.Parameters.Add("@reference", SqlDbType.VarChar).Value = refernce ?? txtref.Text;
        cmd.Parameters.Add("@status", SqlDbType.VarChar).Value = status;
        // Value, price and discount describe the first qualifying item only, not a sum over all
        // items.
        cmd.Parameters.Add("@value", SqlDbType.Decimal).Value = value;
        cmd.Parameters.Add("@PID", SqlDbType.Int).Value = PID;
        cmd.Parameters.Add("@EID", SqlDbType.Int).Value = EID;

        cmd.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
        if (hf_lead_convert_enq_quot.Value == "Lead")
        {
            // The placeholder "-Select Grade-" is sent as an empty grade.
            if (ddl_lead_grade.SelectedItem.Text == "-Select Grade-")
            {
                cmd.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = "";
            }
            else
            {
                cmd.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = ddl_lead_grade.SelectedItem.Text;
            }
        }
        else
        {
            if (ddl_enq_quot_grade.SelectedItem.Text == "-Select Grade-")
            {
                cmd.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = "";
            }
            else
            {
                cmd.Parameters.Add("@enq_grade", SqlDbType.VarChar).Value = ddl_enq_quot_grade.SelectedItem.Text;
            }
        }
        cmd.Parameters.Add("@EMP_code", SqlDbType.VarChar).Value = emp_code;
        cmd.Parameters.Add("@Product_Desc", SqlDbType.VarChar).Value = pro_desc;
        cmd.Parameters.Add("@followup_date", SqlDbType.VarChar).Value = txt_followup_date.Text;
        cmd.Parameters.Add("@discount", SqlDbType.Decimal).Value = discount;
        cmd.Parameters.Add("@price", SqlDbType.Decimal).Value = price;
        cmd.Parameters.Add("@pdf_url", SqlDbType.VarChar).Value = "";
        cmd.Parameters.Add("@EmpName", SqlDbType.VarChar).Value = CrPName;

        // Lead conversions point @convert_ref_id at the lead row; otherwise it is the enquiry row
        // being closed, or 0 when that hidden field is empty. The string values are converted to
        // BigInt when the command runs, so a non-numeric value fails at ExecuteNonQuery and is
        // logged.
        if (hf_lead_convert_enq_quot.Value == "Lead")
        {
            cmd.Parameters.Add("@convert_ref_id", SqlDbType.BigInt).Value = hf_lead_update_rowid.Value;
        }
        else if (hf_enquiry_rowid_close.Value == "")
        {
            cmd.Parameters.Add("@convert_ref_id", SqlDbType.BigInt).Value = 0;
        }
        else
        {
            cmd.Parameters.Add("@convert_ref_id", SqlDbType.BigInt).Value = hf_enquiry_rowid_close.Value;
        }
        // The remarks box is chosen by status: the enquiry remarks box for "Enquiry", the general
        // one otherwise.
        if (status == "Enquiry")
        {
            cmd.Parameters.Add("@Remarks", SqlDbType.VarChar).Value = txt_remark_enq.Text;
        }
        else
        {
            cmd.Parameters.Add("@Remarks", SqlDbType.VarChar).Value = txt_remarks.Text;
        }
        // The stored procedure returns the new record's id through @result. It becomes the Rowid
        // for employee links, the id passed to follow-ups and the en_quo_id of each item row.
        cmd.Parameters.Add("@result", SqlDbType.BigInt);
        cmd.Parameters["@result"].Direction = ParameterDirection.Output;

        try
        {
            // The connection is closed after each execution because it is opened again for each
            // employee link and for the item batch, and opening an already open connection throws.
            cn.Open();
            cmd.ExecuteNonQuery();
            cn.Close();
            // A DBNull output becomes an empty string, so int.Parse throws and none of the later
            // steps run; the exception is logged below.
            int result = int.Parse(cmd.Parameters["@result"].Value.ToString());
            string returnvalue = cmd.Parameters["@result"].Value.ToString();

            if (hf_lead_convert_enq_quot.Value == "Lead")
            {
                // For each selected employee, looks up the EID by code for this user and links it
                // to the new record through Sp_Add_Multiple_Ecode.
                foreach (ListItem list in ddl_employee_lead.Items)
                {
                    string ECode1 = "";
                    if (list.Selected)
                    {
                        string ECode = list.Value;
                        ECode1 = ECode;
                        string eid = dbconnect.ExecScal("select EID from employeemaster where ECode='" + ECode.Replace("'", "''") + "' and user_id=" + user_id + "");

                        // An employee code with no match gives an empty string and skips the link.
                        // A follow-up is still added below when a follow-up date was entered.
                        if (eid != "")
                        {
                            cn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                            SqlCommand cmdde = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                            cmdde.CommandType = CommandType.StoredProcedure;
                            cmdde.Parameters.Add("@Rowid", SqlDbType.Int).Value = result;
                            cmdde.Parameters.Add("@Status", SqlDbType.VarChar).Value = status;
                            cmdde.Parameters.Add("@EID", SqlDbType.Int).Value = eid;
                            cmdde.Parameters.Add("@ECode", SqlDbType.VarChar).Value = ECode;
                            cmdde.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;

                            // @sendflag is 1 only for an employee other than the current EID. For
                            // Type "A" it also requires a new save that is not a conversion:
                            // button text other than "Update" and another employee gives 1, while
                            // the same case during a conversion gives 0.
                            if (Type == "A")
                            {
                                if (btnSubmit1.Text == "Update" || hf_convert_to_quotation.Value == "Yes")
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else if (EID == eid)
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                                }
                            }
                            else
                            {
                                if (EID == eid)
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                                }
                            }

                            cn.Open();
                            cmdde.ExecuteNonQuery();
                            cn.Close();

                        }
                        // A follow-up entry is added for each selected employee, passing the
                        // returned id as a string.
                        if (txt_followup_date.Text != "")
                        {
                            ecl.add_followup_tourplan(txt_followup_date.Text, CrName, CID, PName, "", "", returnvalue, status, ECode1, person_id, Crdistrict, user_id);
                        }
                    }
                }
                // When a quotation cites an enquiry number, the text "Qtn.-No.:<number> - <date>"
                // is attached to that enquiry. The enquiry is found by the hidden row id when one
                // is set, otherwise by its number.
                if (status == "Quotation")
                {
                    if (txt_quotation_Enquiry_no.Text != "")
                    {
                        String email_body_3 = "Qtn.-No.:" + txt_enq_quot_no.Text + " - " + txtDate.Text;
                        if (hf_enquiry_rowid_close.Value != "")
                        {
                            update_quotation_ref_to_enquiry_close(hf_enquiry_rowid_close.Value, email_body_3);
                        }
                        else
                        {
                            if (txt_quotation_Enquiry_no.Text != "")
                            {
                                check_enquiry_no_exist_or_not(txt_quotation_Enquiry_no.Text, email_body_3);
                            }
                        }
                    }
                }




                // Builds one batch of INSERT statements, one per item string containing a comma,
                // all linked to the returned id. Single quotes in each field are doubled, and the
                // discount is moved last to match the column list. For example,
                // "2,500,1000,50,17,Seal" gives VALUES('2','500','1000','17','Seal', user_id, CID,
                // id, '50').
                StringBuilder strQuery = new StringBuilder(string.Empty);
                string[] strnumbers11 = null;
                foreach (string s1 in sc)
                {
                    if (s1.Contains(","))
                    {
                        strnumbers11 = s1.Split(",".ToCharArray());
                        strQuery.AppendFormat("{0}('{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}'); ", "INSERT INTO Enquiry_quotation_mul_item (qty,price,total,pid,product_desc_mul,user_id,cid,en_quo_id,discount) VALUES", strnumbers11[0].Replace("'", "''"), strnumbers11[1].Replace("'", "''"), strnumbers11[2].Replace("'", "''"), strnumbers11[4].Replace("'", "''"), strnumbers11[5].Replace("'", "''"), user_id, CID, returnvalue, strnumbers11[3].Replace("'", "''"));
                    }
                }
                // All item rows go to the database in a single command.
                SqlCommand sqladd = new SqlCommand(strQuery.ToString(), cn);
                sqladd.CommandType = CommandType.Text;
                cn.Open();
                sqladd.ExecuteNonQuery();
                cn.Close();
                lblInsert0.Visible = true;

                // Resets the lead item grid to one blank row after the save.
                SetInitialRowlead();
            }
            else
            {
                // The direct-entry path does the same employee links, follow-ups, quotation
                // reference and item inserts as the lead path, but takes employees from
                // ddl_emplyee_list.
                foreach (ListItem list in ddl_emplyee_list.Items)
                {
                    string ECode1 = "";
                    if (list.Selected)
                    {
                        string ECode = list.Value;
                        ECode1 = ECode;
                        string eid = dbconnect.ExecScal("select EID from employeemaster where ECode='" + ECode.Replace("'", "''") + "' and user_id=" + user_id + "");

                        if (eid != "")
                        {
                            cn.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString;
                            SqlCommand cmdde = new SqlCommand("Sp_Add_Multiple_Ecode", cn);
                            cmdde.CommandType = CommandType.StoredProcedure;
                            cmdde.Parameters.Add("@Rowid", SqlDbType.Int).Value = result;
                            cmdde.Parameters.Add("@Status", SqlDbType.VarChar).Value = status;
                            cmdde.Parameters.Add("@EID", SqlDbType.Int).Value = eid;
                            cmdde.Parameters.Add("@ECode", SqlDbType.VarChar).Value = ECode;
                            cmdde.Parameters.Add("@User_id", SqlDbType.Int).Value = user_id;

                            if (Type == "A")
                            {
                                if (btnSubmit1.Text == "Update" || hf_convert_to_quotation.Value=="Yes")
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else if (EID == eid)
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                                }
                            }
                            else
                            {
                                if (EID == eid)
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 0;
                                }
                                else
                                {
                                    cmdde.Parameters.Add("@sendflag", SqlDbType.Int).Value = 1;
                                }
                            }

                            cn.Open();
                            cmdde.ExecuteNonQuery();
                            cn.Close();

                        }
                        if (txt_followup_date.Text != "")
                        {
                            ecl.add_followup_tourplan(txt_followup_date.Text, CrName, CID, PName, "", "", returnvalue, status, ECode1, person_id, Crdistrict, user_id);
                        }
                    }
                }
                if (status == "Quotation")
                {
                    if (txt_quotation_Enquiry_no.Text != "")
                    {
                        String email_body_3 = "Qtn.-No.:" + txt_enq_quot_no.Text + " - " + txtDate.Text;
                        if (hf_enquiry_rowid_close.Value != "")
                        {
                            update_quotation_ref_to_enquiry_close(hf_enquiry_rowid_close.Value, email_body_3);
                        }
                        else
                        {
                            if (txt_quotation_Enquiry_no.Text != "")
                            {
                                check_enquiry_no_exist_or_not(txt_quotation_Enquiry_no.Text, email_body_3);
                            }
                        }
                    }
                }

                StringBuilder strQuery = new StringBuilder(string.Empty);
                string[] strnumbers11 = null;
                foreach (string s1 in sc)
                {
                    if (s1.Contains(","))
                    {
                        strnumbers11 = s1.Split(",".ToCharArray());
                        strQuery.AppendFormat("{0}('{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}'); ", "INSERT INTO Enquiry_quotation_mul_item (qty,price,total,pid,product_desc_mul,user_id,cid,en_quo_id,discount) VALUES", strnumbers11[0].Replace("'", "''"), strnumbers11[1].Replace("'", "''"), strnumbers11[2].Replace("'", "''"), strnumbers11[4].Replace("'", "''"), strnumbers11[5].Replace("'", "''"), user_id, CID, returnvalue, strnumbers11[3].Replace("'", "''"));
                    }
                }
                SqlCommand sqladd = new SqlCommand(strQuery.ToString(), cn);
                sqladd.CommandType = CommandType.Text;
                cn.Open();
                sqladd.ExecuteNonQuery();
                cn.Close();
                lblInsert0.Visible = true;
                SetInitialRow();
                lblInsert0.Visible = true;
                lblInsert0.Text = "Record inserted successfully";
            }


            // The conversion flag is cleared after each successful save. The next submit then
            // takes the employee code from ddl_emplyee_list and uses the normal @sendflag rules.
            if (hf_convert_to_quotation.Value == "Yes")
            {
                bind_customer_dropdown();
            }
            hf_convert_to_quotation.Value = "";
            // A typed contact person name adds a PersonMaster row for the customer. This reads
            // txtperNm, txtMob and txtemailidp, so it has to run before Clear empties them.
            if (txtperNm.Text != "")
            {
                String per_det = "insert into PersonMaster(CID,CrPName,CrPMob,CrPEmail,user_id) values('" + CID + "','" + txtperNm.Text.Replace("'", "''") + "','" + txtMob.Text.Replace("'", "''") + "','" + txtemailidp.Text.Replace("'", "''") + "','" + user_id + "')";
                dbconnect.ExecuteNonQuery(per_det);

            }
            Clear();
            txt_enq_quot_no.Text = "";

            // A request without a "type" query string value throws here after everything is
            // already saved; the exception is logged.
            string type = Request.QueryString["type"].ToString();

            // Only the Report view refreshes. It does so only when a pending enquiry was being
            // converted: the flag is cleared and the enquiry report panel is shown in place of the
            // manual panel.
            if (type == "Excel")
            {
            }
            else if (type == "Report")
            {
                if (hf_show_pending_convert_enq_to_quot.Value != "")
                {
                    hf_show_pending_convert_enq_to_quot.Value = "";
                    show_pending_report();
                    bind_enq_list_pending_reoprt();
                    pnlManual.Visible = false;
                    rb_Enquiry_reoprt.Checked = true;
                    pln_show_Enq_Quo_reoprt.Visible = true;
                }
            }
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

    /// <summary>
    /// Copies the rows stored in ViewState["CurrentTable"] back into the lead grid's controls and
    /// writes their summed totals to the footer. Table row i fills grid row i - 1, so with three
    /// table rows, grid rows 0 and 1 get table rows 1 and 2, and table row 0 is not copied. The
    /// grid needs at least that many rows, or the index throws and is logged.
    /// </summary>
    private void SetPreviousDatalead()
    {
        try
        {
            int rowIndex = 0;
            if (ViewState["CurrentTable"] != null)
            {
                decimal all_total_price = 0;
                DataTable dt = (DataTable)ViewState["CurrentTable"];
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    DropDownList ddl_product_model_name = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("ddl_product_model_namelead");
                    DropDownList ddl_product_name_gv_mul = (DropDownList)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("ddl_product_name_gv_mullead");
                    Label lbl_pid_gv = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[0].FindControl("lbl_pid_gv11");
                    TextBox txt_quantity_gv = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[2].FindControl("txt_quantity_gvlead");
                    TextBox txt_Price_gv = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[3].FindControl("txt_Price_gvlead1");
                    Label txt_total_gv = (Label)grid_conver_enq_qu.Rows[rowIndex].Cells[4].FindControl("txt_total_gvlead");
                    TextBox txt_product_desc = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("txt_product_desc_gridviewlead");
                    TextBox txt_mul_pro_discount = (TextBox)grid_conver_enq_qu.Rows[rowIndex].Cells[1].FindControl("txt_mul_pro_discountlead");
                    // Inserting the saved text at index 0 makes it the first item, which is what
                    // the list shows when nothing else is selected.
                    ddl_product_model_name.Items.Insert(0, dt.Rows[i]["Column4"].ToString());
                    ddl_product_name_gv_mul.Items.Insert(0, dt.Rows[i]["Column5"].ToString());
                    txt_quantity_gv.Text = dt.Rows[i]["Column1"].ToString();
                    txt_Price_gv.Text = dt.Rows[i]["Column2"].ToString();
                    txt_total_gv.Text = dt.Rows[i]["Column3"].ToString();
                    lbl_pid_gv.Text = dt.Rows[i]["pid"].ToString();
                    txt_product_desc.Text = dt.Rows[i]["Column6"].ToString();
                    txt_mul_pro_discount.Text = dt.Rows[i]["Column7"].ToString();
                    // Column3 holds the line total. An empty one makes Convert.ToDecimal throw;
                    // that is logged and the footer total is left unchanged.
                    all_total_price = all_total_price + Convert.ToDecimal(txt_total_gv.Text);
                    rowIndex++;
                }
                Label lbl_all_quo_total = (Label)grid_conver_enq_qu.FooterRow.FindControl("lbl_all_quo_totallead");
                lbl_all_quo_total.Text = all_total_price.ToString();

            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }

    /// <summary>
    /// Starts the lead item grid with one blank row whose columns match what SetPreviousDatalead
    /// reads: Column1 quantity, Column2 price, Column3 total, Column4 model, Column5 product,
    /// Column6 description, Column7 discount, plus pid. The table is stored under the same
    /// ViewState key.
    /// </summary>
    private void SetInitialRowlead()
    {
        try
        {
            DataTable dt = new DataTable();
            DataRow dr = null;
            dt.Columns.Add(new DataColumn("pid", typeof(string)));
            dt.Columns.Add(new DataColumn("Column1", typeof(string)));
            dt.Columns.Add(new DataColumn("Column2", typeof(string)));
            dt.Columns.Add(new DataColumn("Column3", typeof(string)));
            dt.Columns.Add(new DataColumn("Column4", typeof(string)));
            dt.Columns.Add(new DataColumn("Column5", typeof(string)));
            dt.Columns.Add(new DataColumn("Column6", typeof(string)));
            dt.Columns.Add(new DataColumn("Column7", typeof(string)));
            dr = dt.NewRow();
            dr["Column1"] = string.Empty;
            dr["Column2"] = string.Empty;
            dr["Column3"] = string.Empty;
            dr["Column4"] = string.Empty;
            dr["Column5"] = string.Empty;
            dr["Column6"] = string.Empty;
            dr["Column7"] = string.Empty;
            dr["pid"]= string.Empty;
            dt.Rows.Add(dr);
            //Store the DataTable in ViewState for future reference
            ViewState["CurrentTable"] = dt;
            //Bind the Gridview
            grid_conver_enq_qu.DataSource = dt;
            grid_conver_enq_qu.DataBind();

            // Only the first row's product list is filled. Type "A" gets the full product list;
            // other types get the products assigned to the current EID, with "-Select-" put first.
            GridViewRow gvr = grid_conver_enq_qu.Rows[0];
            DropDownList dropdown1 = (DropDownList)gvr.FindControl("ddl_product_name_gv_mullead");
            if (Type == "A")
            {
                bind_product_name_dropdown(dropdown1);
            }
            else
            {
                ecl.bind_employee_assing_product_name_list(dropdown1, user_id.ToString(), EID);
                dropdown1.Items.Insert(0, "-Select-");
            }
        }
        catch (Exception ex)
        {
            ErrorLog.write(ex);
        }
    }
    /// <summary>
    /// Resets the entry form after a save. The person list loses its items, not only its selection.
    /// </summary>
    private void Clear()
    {
        ddlCrName.ClearSelection();
        ddlPersonName.ClearSelection();
        ddlPersonName.Items.Clear();
        ddlref.ClearSelection();
        txtref.Text = "";
        txt_state_customer.Text = "";
        txt_customer_city.Text = "";
        txt_cust_area_name.Text = "";
        txt_quotation_Enquiry_no.Text = "";
        txt_quotation_enquiry_date.Text = "";
        ddl_enq_quot_grade.ClearSelection();
        ddl_emplyee_list.ClearSelection();
        txt_enq_quot_no.Text = "";
        txtDate.Text = "";
        txtperNm.Text = "";
        txtMob.Text = "";
        txtemailidp.Text = "";
        rdbinternatinal.Checked = false;
        txt_followup_date.Text="";
    }
    /// <summary>
    /// Reloads the full enquiry list for the current EID with no filters. The date boxes and search
    /// controls are cleared, and the hidden flags are set to "Load" and "2" before binding.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        try
        {
            txt_enq_quot_from_date_search.Text = "";
            txt_enq_quot_to_date_search.Text = "";
            hf_load_postback_eq_quot_check.Value = "Load";
            hf_show_en_quo.Value = "2";
            clear_search_control();
            bind_enquiry_list(EID, "", "", "", "");
        }
        catch (Exception ex)
        { ErrorLog.write(ex); }
    }
}
