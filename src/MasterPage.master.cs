/*
 * Exposes the not-approved sub-stage label as an int; the prefixed "0" makes an empty label read
 * as 0.
 */
using System;

public partial class html_MasterPage : System.Web.UI.MasterPage
{
    public int PropertyMaster_sub_stage_notapprvedcount
    {
        get { return int.Parse("0" + lbl_sub_stage_notapprvedcount.Text); }
        set { lbl_sub_stage_notapprvedcount.Text = value.ToString(); }
    }
}
