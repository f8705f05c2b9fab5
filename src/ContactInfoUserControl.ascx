<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ContactInfoUserControl.ascx.cs" Inherits="FormPlugin_Dermatology.ContactInfoUserControl" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:LinkButton ID="lnkContactInfo" runat="server" Text="Contact info" />
<asp:Panel ID="pnlContactInfo" runat="server" style="display:none; position:fixed; top:20%; left:30%; padding:1em; background:#fff; border:1px solid #888">
    <asp:LinkButton ID="lnkCancel2" runat="server" Text="X" OnClientClick="this.parentNode.style.display='none'; return false;" />
    <h3><asp:Label ID="lblUserName" runat="server" /></h3>
    <asp:Label ID="lblEmail" runat="server" />
    <asp:ListView ID="lstvPhoneNumbers" runat="server">
        <LayoutTemplate><ul><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
        <ItemTemplate><li><%# Eval("Type") %>: <%# Eval("Number") %></li></ItemTemplate>
    </asp:ListView>
    <asp:ListView ID="lstvAddresses" runat="server">
        <LayoutTemplate><ul><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
        <ItemTemplate><li><%# Eval("Street") %>, <%# Eval("City") %>, <%# Eval("Country") %></li></ItemTemplate>
    </asp:ListView>
    <asp:LinkButton ID="lnkCancel" runat="server" Text="Close" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpeContactInfo" runat="server" TargetControlID="lnkContactInfo" PopupControlID="pnlContactInfo" CancelControlID="lnkCancel" />
