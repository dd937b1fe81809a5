/*
 * Drives the page over HTTP on a running site and checks the MySQL tables it changes through the
 * mysql command-line client. xUnit builds a new instance per test, so the constructor resets the
 * property, productlevel and link tables before each test. Post first fetches the page with the
 * same query to copy its hidden fields, then overlays the given name and value pairs. Boxes and
 * Links reduce the page and the table to plain values the asserts compare.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// The jobs of Preferences/addDeliveryAddressShopLink.aspx, through the site that the start script serves.
public class AddDeliveryAddressShopLinkTests
{
    const string Page = "http://127.0.0.1:8080/Preferences/addDeliveryAddressShopLink.aspx";
    /// <summary>
    /// Redirects are not followed, so the Cancel test can read the 302 and its Location header.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    // Head office; shops 1 and 2 are free or in area 7, 3 is deleted, 4 is in area 8, 5 is no head-office shop, 6 is a branch shop.
    public AddDeliveryAddressShopLinkTests()
    {
        // The links (7,2) and (8,4) are the baseline that Links() reports as "7 2 8 4".
        Sql("DELETE FROM property; DELETE FROM productlevel; DELETE FROM delivery_addressarealvshoplink;"
            + "INSERT INTO property VALUES(0);"
            + "INSERT INTO productlevel VALUES(1,'S1','Shop One',0,1,1),(2,'S2','Shop Two',0,1,1),(3,'S3','Gone',1,1,1),"
            + "(4,'S4','Elsewhere',0,1,1),(5,'HQ','Head',0,0,0),(6,'B6','Branch',0,1,0);"
            + "INSERT INTO delivery_addressarealvshoplink VALUES(7,2),(8,4);");
    }

    static string Sql(string query)
    {
        // -N leaves out the column header, so only data rows come back; -e runs the query and
        // exits.
        ProcessStartInfo start = new ProcessStartInfo("mysql", new[] { "-u", "pos", "-ppos", "pos", "-N", "-e", query });
        start.RedirectStandardOutput = true;
        using Process mysql = Process.Start(start)!;
        string rows = mysql.StandardOutput.ReadToEnd();
        mysql.WaitForExit();
        // A failing statement fails whichever test or setup ran it.
        Assert.Equal(0, mysql.ExitCode);
        // Tabs and newlines become single spaces, so rows 7/1 and 8/4 read "7 1 8 4".
        return Regex.Replace(rows.Trim(), "\\s+", " ");
    }

    // Every area's links, as "area shop area shop ...".
    static string Links() => Sql("SELECT AreaLV1ID, ProductLevelID FROM delivery_addressarealvshoplink ORDER BY AreaLV1ID, ProductLevelID");

    string Get(string query) => http.GetStringAsync(Page + query).Result;

    // Opens the page and posts it back as a browser does: its hidden fields, then the given ones (ticked boxes, the control that posts).
    HttpResponseMessage Post(string query, params string[] fields)
    {
        // Picks up the hidden fields whose names start with "__", decoding the HTML escapes in
        // their values.
        Dictionary<string, string> form = Regex.Matches(Get(query), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // fields holds name and value pairs; a given name replaces a copied hidden field of the
        // same name.
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return http.PostAsync(Page + query, new FormUrlEncodedContent(form)).Result;
    }

    string PostText(string query, params string[] fields) => Post(query, fields).Content.ReadAsStringAsync().Result;

    // Each listed shop's id, and whether it is ticked.
    static Dictionary<string, bool> Boxes(string html) =>
        Regex.Matches(html, "name=\"chkListShopLink\\$\\d+\"( checked=\"checked\")? value=\"(\\d+)\"")
            .ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Success);

    [Fact]
    public void OpenListsTheOfficesFreeShopsAndTicksTheAreas()
    {
        // Area 7 is linked to shop 2, so only box 2 is ticked; shops 3 to 6 are not listed.
        string html = Get("?lv1ID=3&id=7");
        Assert.Contains("<a href='settingDeliveryAddress.aspx?module=lv2&lv1ID=3'>", html);
        // An apostrophe in lv1ID comes back as %27 in the back link.
        Assert.Contains("<a href='settingDeliveryAddress.aspx?module=lv2&lv1ID=3%27s'>", Get("?lv1ID=3's&id=7"));
        Assert.Contains(">S1:Shop One</label>", html);
        Assert.Equal(new Dictionary<string, bool> { ["1"] = false, ["2"] = true }, Boxes(html));

        Sql("UPDATE property SET HeadOrBranch=1");
        // As a branch, the page lists only shop 6.
        Assert.Equal(new Dictionary<string, bool> { ["6"] = false }, Boxes(Get("?lv1ID=3&id=7")));
        Sql("INSERT INTO delivery_addressarealvshoplink VALUES(0,6)");
        // A non-numeric id shows the links stored under area 0.
        Assert.Equal(new Dictionary<string, bool> { ["6"] = true }, Boxes(Get("?lv1ID=3&id=x")));
    }

    [Fact]
    public void SelectAllTicksEveryShop()
    {
        string html = PostText("?id=7", "__EVENTTARGET", "linkSelectAll");
        Assert.Equal(new[] { true, true }, Boxes(html).Values);
    }

    [Fact]
    public void ClearAllUnticksEveryShop()
    {
        // Both boxes are posted ticked, so the result shows that Clear All unticked them.
        string html = PostText("?id=7", "chkListShopLink$0", "1", "chkListShopLink$1", "2", "__EVENTTARGET", "linkClearAll");
        Assert.Equal(new[] { false, false }, Boxes(html).Values);
    }

    [Fact]
    public void SaveReplacesTheAreasLinksWithTheTickedShops()
    {
        string html = PostText("?id=7", "chkListShopLink$0", "1", "btnAddData", "Save");
        // Area 7's link to shop 2 is replaced by shop 1, and area 8 is left alone.
        Assert.Equal("7 1 8 4", Links());
        Assert.Contains("alert('Success.');location.replace('settingDeliveryAddress.aspx?module=lv2');", html);
    }

    [Fact]
    public void SaveWithNothingTickedDeletesTheAreasLinks()
    {
        string html = PostText("?id=7", "btnAddData", "Save");
        Assert.Equal("8 4", Links());
        Assert.Contains("alert('Delete Shop Success.');", html);
    }

    [Fact]
    public void SaveWithANonNumericIdChangesNothing()
    {
        // With id "x" the table keeps its baseline rows and no alert is written.
        string html = PostText("?id=x", "chkListShopLink$0", "1", "btnAddData", "Save");
        Assert.Equal("7 2 8 4", Links());
        Assert.DoesNotContain("alert(", html);
    }

    [Fact]
    public void CancelGoesBackToTheSettings()
    {
        HttpResponseMessage response = Post("?id=7", "btnCancel", "Cancel");
        // Found is status 302.
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/Preferences/settingDeliveryAddress.aspx?module=lv2", response.Headers.Location!.ToString());
    }

    [Fact]
    public void ADatabaseErrorShowsInLbError()
    {
        // With the table renamed, the page's query fails; the finally block restores it for later
        // tests.
        Sql("RENAME TABLE productlevel TO productlevel_away");
        try
        {
            Assert.Contains("<span id=\"lbError\" style=\"color:Red;\">Table 'pos.productlevel' doesn't exist", Get("?id=7"));
        }
        finally
        {
            Sql("RENAME TABLE productlevel_away TO productlevel");
        }
    }
}
