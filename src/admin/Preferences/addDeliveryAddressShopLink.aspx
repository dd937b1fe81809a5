<%@ Page Language="C#" AutoEventWireup="true" Inherits="Preferences_addDeliveryAddressShopLink" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Delivery Address Shop Link</title>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:Label ID="lbBackMainPage" runat="server" />
    <table>
        <tr style="background-color:<%= columnHeaderColor %>;color:white">
            <td><asp:Label ID="Label1" runat="server" Text="Shop Link" /></td>
        </tr>
        <tr style="background-color:<%= summaryColor %>">
            <td>
                <asp:LinkButton ID="linkSelectAll" runat="server" Text="Select All" OnClick="linkSelectAll_Click" />
                <asp:LinkButton ID="linkClearAll" runat="server" Text="Clear All" OnClick="linkClearAll_Click" />
            </td>
        </tr>
        <tr><td><asp:CheckBoxList ID="chkListShopLink" runat="server" /></td></tr>
        <tr>
            <td>
                <asp:Button ID="btnAddData" runat="server" Text="Save" OnClick="btnAddData_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
            </td>
        </tr>
    </table>
    <asp:Label ID="lbError" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
