<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ViewDocumentHeader.ascx.cs" Inherits="FormPlugin_Dermatology.ViewDocumentHeader" %>
<%@ Register Src="~/ContactInfoUserControl.ascx" TagPrefix="uc" TagName="ContactInfoUserControl" %>
<div class="documentheader">
    Patient: <asp:Label ID="lblPatientName" runat="server" />
    (<asp:Label ID="lblPatientVisibleID" runat="server" />), born <asp:Label ID="lblPatientDOB" runat="server" />
    <asp:Panel ID="pnlAuthor" runat="server" Visible="false">
        Author: <uc:ContactInfoUserControl ID="ContactInfo" runat="server" />
    </asp:Panel>
</div>
