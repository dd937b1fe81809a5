/*
 * An ASP.NET page that chooses which product levels (shops) are linked to one delivery area, named
 * by the "id" query value. On the first load it reads the HeadOrBranch flag from the property
 * table and fills the checkbox list from productlevel, using that flag as a filter. It then ticks
 * the entries already linked to this area. Saving deletes every link row for the area, inserts one
 * row per ticked entry, and reports the result through a startup-script alert. All queries share
 * the connection that Page_Load opens through connectionDB, and Page_Unload closes it.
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
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;


public class Preferences_addDeliveryAddressShopLink : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lbBackMainPage;
    protected Label Label1;
    protected LinkButton linkSelectAll;
    protected LinkButton linkClearAll;
    protected CheckBoxList chkListShopLink;
    protected Button btnAddData;
    protected Button btnCancel;
    protected Label lbError;
    protected HtmlForm form1;

    /// <summary>
    /// Starts unopened; connectionDB replaces it, and Page_Unload closes whichever connection is
    /// held at the end of the request.
    /// </summary>
    MySqlConnection conn = new MySqlConnection();
    CDBUtil db = new CDBUtil();
    public string columnHeaderColor = "#507093";
    public string summaryColor = "#EBEBEB";
    /// <summary>
    /// Page_Load sets this from the first property row before createChkListShopLink runs, which
    /// filters on "0" or "1"; any other value adds no filter.
    /// </summary>
    public string headOrBranch = "";

    /// <summary>
    /// The DBName and DBServer appSettings keys are required; a missing key makes ToString throw,
    /// and Page_Load's catch shows the error in lbError.
    /// </summary>
    protected void connectionDB()
    {
        string dbconf = "";
        string servconf = "";
        dbconf = System.Configuration.ConfigurationManager.AppSettings["DBName"].ToString();
        servconf = System.Configuration.ConfigurationManager.AppSettings["DBServer"].ToString();
        conn = db.EstablishConnection(servconf,  dbconf);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string lv1ID = "-1";
            // Both session values are set on every request, so the LangID check below always
            // passes.
            Session["LangID"] = 2;
            Session["StaffID"] = 1;

            if (Request.QueryString.Get("lv1ID") != null)
            {
                lv1ID = Request.QueryString.Get("lv1ID");
            }

            // lv1ID defaults to "-1" and is used only to build this back link.
            lbBackMainPage.Text = "<a href='settingDeliveryAddress.aspx?module=lv2&lv1ID=" + HttpUtility.UrlEncode(lv1ID) + "'>Delivery Address LV2</a>";
            if (Session["LangID"] != null)
            {
                string id = "0";
                string strQry = "";
                DataTable dt = new DataTable();
                connectionDB();

                strQry = " SELECT * FROM property";
                dt = db.List(strQry, conn);
                if (dt.Rows.Count > 0)
                {
                    headOrBranch = dt.Rows[0]["HeadOrBranch"].ToString();
                }

                if (Request.QueryString.Get("id") != null)
                {
                    id = Request.QueryString.Get("id");
                }
                int idNumber;
                // The string is only validated, not replaced by the parsed number: "12" stays
                // "12", while "abc" becomes "0".
                if (!int.TryParse(id, out idNumber))
                {
                    id = "0";
                }
                // The list is filled only on the first request, so ticks made by the user survive
                // postbacks and items are not inserted a second time.
                if (!Page.IsPostBack)
                {
                    
                    createChkListShopLink(id);

                    dt = getDeliveryAddressShopLinkByID(id);
                    // Ticks each item whose value equals a linked ProductLevelID. For example,
                    // items 3, 5 and 7 with link rows 5 and 7 leave 5 and 7 ticked.
                    for (int i = 0; i < chkListShopLink.Items.Count; i++)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            if (chkListShopLink.Items[i].Value == dt.Rows[j]["ProductLevelID"].ToString())
                            {
                                chkListShopLink.Items[i].Selected = true;
                            }
                        }
                    }
                }
            }
        }//End Try
        catch (Exception ex)
        {
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }//End Catch
    }//End Page_Load

    protected void Page_Unload(object sender, EventArgs e)
    {
        conn.Close();
    }

    #region "METHOD"
    /// <summary>
    /// When headOrBranch is "0", only levels with mastershop&gt;0 are kept; when it is "1", only
    /// isshop=1 with mastershop=0. The final condition keeps levels with no link at all or linked
    /// to this area, so a shop linked to another area is not offered.
    /// </summary>
    protected void createChkListShopLink(string id)
    {
        try
        {
            string strQry = "SELECT * ";
            strQry += "\r\n FROM productlevel";
            strQry += "\r\n WHERE deleted=0";
            if (headOrBranch == "0") {

                strQry += "\r\n AND mastershop>0";
            } else if (headOrBranch == "1") {
                strQry += "\r\n AND isshop=1"; 
                strQry += "\r\n AND mastershop=0";
            }
            strQry += "\r\n AND (ProductLevelID NOT IN(SELECT ProductLevelID FROM delivery_addressarealvshoplink) OR ProductLevelID IN(SELECT ProductLevelID FROM delivery_addressarealvshoplink WHERE AreaLV1ID = "+id+"))";
            DataTable dt = db.List(strQry, conn);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each item is inserted, then given the ID as its Value and "Code:Name" as its
                // Text, e.g. code S01 and name Main give "S01:Main".
                chkListShopLink.Items.Insert(i, dt.Rows[i]["ProductLevelName"].ToString());
                chkListShopLink.Items[i].Value = dt.Rows[i]["ProductLevelID"].ToString();
                chkListShopLink.Items[i].Text = dt.Rows[i]["ProductLevelCode"].ToString() + ":" + dt.Rows[i]["ProductLevelName"].ToString();
            }
        }//End Try
        catch (Exception ex)
        {
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }//End Catch
    }//End createChkListShopLink

    /// <summary>
    /// On failure the empty table is returned, so the caller's tick loop marks nothing.
    /// </summary>
    protected DataTable getDeliveryAddressShopLinkByID(string id)
    {
        DataTable dt = new DataTable();
        try
        {
            string strQry = "SELECT * FROM delivery_addressarealvshoplink WHERE AreaLV1ID = " + id;
            dt = db.List(strQry, conn);
        }//End Try
        catch (Exception ex)
        {
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }//End Catch
        return dt;
    }//End getDeliveryAddressShopLinkByID

    #endregion "METHOD"

    #region "EVENT"

    /// <summary>
    /// A non-numeric id becomes "", which makes deleteOldShop skip the delete and return false, so
    /// nothing is inserted. A missing id stays "0".
    /// </summary>
    protected void btnAddData_Click(object sender, EventArgs e)
    {
        string id = "0";
        string strQry = "";
        string message = "";
        bool delFlag = false;
        try
        {
            if (Request.QueryString.Get("id") != null)
            {
                id = Request.QueryString.Get("id");
            }
            int idNumber;
            if (!int.TryParse(id, out idNumber))
            {
                id = "";
            }

            for (int i = 0; i < chkListShopLink.Items.Count; i++)
            {
                if (chkListShopLink.Items[i].Selected == true)
                {
                    // All INSERT statements are joined with semicolons and later sent in a single
                    // sqlExecute call.
                    strQry += "INSERT INTO delivery_addressarealvshoplink(AreaLV1ID,ProductLevelID) VALUES(" + id + "," + chkListShopLink.Items[i].Value + ");";
                }
            }



            // Old links are removed before the new ones are inserted, so the saved set replaces
            // the previous one. If the delete fails, no insert runs and the message stays empty.
            delFlag = deleteOldShop(id);
            if (strQry != "")
            {
                if (delFlag == true)
                {
                    db.sqlExecute(strQry, conn);
                    message = "alert('Success.');location.replace('settingDeliveryAddress.aspx?module=lv2');";
                }
            }
            if (strQry == "")
            {
                if (delFlag == true)
                {
                    message = "alert('Delete Shop Success.');";
                }
            }
        }//End Try
        catch (Exception ex)
        {
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }//End Catch
        // Runs even when message is empty, in which case the script shows no alert.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "reference_script", message, true);
    }//End btnAddData_Click

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Redirect("settingDeliveryAddress.aspx?module=lv2");
    }//End btnCancel_Click

    /// <summary>
    /// Returns true only when id is non-empty and the DELETE ran without an exception.
    /// </summary>
    protected bool deleteOldShop(string id)
    {
        bool flag = false;
        try
        {
            string strQry = "";
            if (id != "")
            {
                strQry = "DELETE FROM delivery_addressarealvshoplink WHERE AreaLV1ID=" + id + ";";
                db.sqlExecute(strQry, conn);
                flag = true;
            }
        }//End Try
        catch (Exception ex)
        {
            lbError.Text = ex.Message + " : " + ex.StackTrace;
        }//End Catch
        return flag;
    }//End deleteOldShop

    /// <summary>
    /// This changes only the server-side Selected state shown on the next render; nothing is stored
    /// until btnAddData is clicked.
    /// </summary>
    protected void linkSelectAll_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < chkListShopLink.Items.Count; i++)
        {
            chkListShopLink.Items[i].Selected = true;
        }
    }//End linkSelectAll_Click

    protected void linkClearAll_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < chkListShopLink.Items.Count; i++)
        {
            chkListShopLink.Items[i].Selected = false;
        }
    }//End linkClearAll_Click

    #endregion "EVENT"
}//End Class
