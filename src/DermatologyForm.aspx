<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DermatologyForm.aspx.cs" Inherits="FormPlugin_Dermatology.DermatologyForm" %>
<%@ Register Src="~/ViewDocumentHeader.ascx" TagPrefix="uc" TagName="ViewDocumentHeader" %>
<%@ Register Assembly="FormInput" Namespace="MediaFuture.Web.FormInput" TagPrefix="fi" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dermatology Form</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
        <div class="buttons">
            <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
            <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
            <asp:Button ID="btnNavigate" runat="server" Text="Navigate" />
            <asp:Button ID="btnOpen" runat="server" Text="Open" />
        </div>
        <uc:ViewDocumentHeader ID="ViewDocumentHeader" runat="server" />
        <h2>Dermatology Form</h2>
        <asp:Panel ID="pnlRead" runat="server">
            <dl>
                <dt>Form type</dt><dd><asp:Label ID="lblFormType" runat="server" /></dd>
                <dt>Pregnant</dt><dd><asp:Label ID="lblPregStatus" runat="server" /></dd>
                <dt>HIV status</dt><dd><asp:Label ID="lblHIVStatus" runat="server" /></dd>
                <dt>On HAART</dt><dd><asp:Label ID="lblOnHAART" runat="server" /></dd>
                <dt>History of TB</dt><dd><asp:Label ID="lblHistOfTB" runat="server" /></dd>
                <dt>Skin condition present</dt><dd><asp:Label ID="lblSkinCondPresent" runat="server" /></dd>
                <dt>Family members with the same condition</dt><dd><asp:Label ID="lblFamSameCondition" runat="server" /></dd>
                <dt>Where it first appeared</dt><dd><asp:Label ID="lblLocOfFirst" runat="server" /></dd>
                <dt>Areas involved now</dt><dd><asp:Label ID="lblLocInvolved" runat="server" /></dd>
                <dt>Symptoms</dt><dd><asp:Label ID="lblSymptoms" runat="server" /></dd>
                <dt>What makes it worse</dt><dd><asp:Label ID="lblConditionWorse" runat="server" /></dd>
                <dt>What makes it better</dt><dd><asp:Label ID="lblConditionBetter" runat="server" /></dd>
                <dt>Past treatments</dt><dd><asp:Label ID="lblPastTreatments" runat="server" /></dd>
                <dt>Relevant medical and family history</dt><dd><asp:Label ID="lblRelevantHist" runat="server" /></dd>
                <dt>Current medicines</dt><dd><asp:Label ID="lblListOfMeds" runat="server" /></dd>
                <dt>Allergies</dt><dd><asp:Label ID="lblAllergies" runat="server" /></dd>
                <dt>Physical examination findings</dt><dd><asp:Label ID="lblPhysExamFindings" runat="server" /></dd>
                <dt>Additional information</dt><dd><asp:Label ID="lblAdditionalInfo" runat="server" /></dd>
                <dt>Follow-up</dt><dd><asp:Label ID="lblFollowup" runat="server" /></dd>
                <dt>In the absence of this service</dt><dd><asp:Label ID="lblInAbsOfTeleService" runat="server" /></dd>
                <dt>Study consent</dt><dd><asp:Label ID="lblConsentedForStudy" runat="server" /></dd>
            </dl>
        </asp:Panel>
        <asp:Panel ID="pnlEdit" runat="server">
            <fi:FormInputField ID="fiFormType" runat="server" Label="Form type">
                <asp:RadioButton ID="rbFormTypeNew" runat="server" GroupName="FormType" Text="New" />
                <asp:RadioButton ID="rbFormTypeFollowUp" runat="server" GroupName="FormType" Text="Follow-up" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiPregStatus" runat="server" Label="Pregnant">
                <asp:RadioButton ID="rbPregStatusYes" runat="server" GroupName="PregStatus" Text="Yes" />
                <asp:RadioButton ID="rbPregStatusNo" runat="server" GroupName="PregStatus" Text="No" />
                <asp:RadioButton ID="rbPregStatusNA" runat="server" GroupName="PregStatus" Text="N/A" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiHIV" runat="server" Label="HIV status">
                <asp:RadioButton ID="rbHIVPos" runat="server" GroupName="HIVStatus" Text="Positive" />
                <asp:RadioButton ID="rbHIVNeg" runat="server" GroupName="HIVStatus" Text="Negative" />
                <asp:RadioButton ID="rbHIVUnk" runat="server" GroupName="HIVStatus" Text="Unknown" />
                <asp:Label ID="lblHIV" runat="server" Text="If positive, on HAART?" />
                <asp:RadioButton ID="rbHIVHAARTYes" runat="server" GroupName="OnHAART" Text="Yes" />
                <asp:RadioButton ID="rbHIVHAARTNo" runat="server" GroupName="OnHAART" Text="No" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiHistOfTB" runat="server" Label="History of TB">
                <asp:RadioButton ID="rbHistOfTBYes" runat="server" GroupName="HistOfTB" Text="Yes" />
                <asp:RadioButton ID="rbHistOfTBNo" runat="server" GroupName="HistOfTB" Text="No" />
                <asp:Label ID="lblHistOfTBLabel" runat="server" Text="If yes, when and how was it treated?" />
                <asp:TextBox ID="txtHistOfTB" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiSkinCondition" runat="server" Label="Skin condition present">
                <asp:TextBox ID="txtSkinCondition" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiFamMemberCond" runat="server" Label="Family members with the same condition">
                <asp:TextBox ID="txtFamMemberCond" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiLocOfFirstArea" runat="server" Label="Where it first appeared">
                <asp:TextBox ID="txtLocOfFirstArea" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiLocInvolved" runat="server" Label="Areas involved now">
                <asp:TextBox ID="txtLocInvolved" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiSymptoms" runat="server" Label="Symptoms">
                <asp:TextBox ID="txtSymptoms" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiConditionWorse" runat="server" Label="What makes it worse">
                <asp:TextBox ID="txtConditionWorse" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiConditionBetter" runat="server" Label="What makes it better">
                <asp:TextBox ID="txtConditionBetter" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiPastTreatments" runat="server" Label="Past treatments">
                <asp:TextBox ID="txtPastTreatments" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiRelFamHist" runat="server" Label="Relevant medical and family history">
                <asp:TextBox ID="txtRelFamHist" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiMedList" runat="server" Label="Current medicines">
                <asp:TextBox ID="txtMedList" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiAllergies" runat="server" Label="Allergies">
                <asp:TextBox ID="txtAllergies" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiPhysExamFindings" runat="server" Label="Physical examination findings">
                <asp:TextBox ID="txtPhysExamFindings" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiAdditInfo" runat="server" Label="Additional information">
                <asp:TextBox ID="txtAdditInfo" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiFollowUp" runat="server" Label="Follow-up">
                <asp:TextBox ID="txtFollowUp" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiAbsenceOfService" runat="server" Label="In the absence of this service, what would you do?">
                <asp:RadioButton ID="rbAbsenceOfServiceMyself" runat="server" GroupName="AbsenceOfService" Text="Manage the patient myself" />
                <asp:RadioButton ID="rbAbsenceOfServiceUrgent" runat="server" GroupName="AbsenceOfService" Text="Refer urgently" />
                <asp:RadioButton ID="rbAbsenceOfServiceInPerson" runat="server" GroupName="AbsenceOfService" Text="Refer for an in-person visit" />
                <asp:RadioButton ID="rbAbsenceOfServiceNoCare" runat="server" GroupName="AbsenceOfService" Text="No further care" />
                <asp:RadioButton ID="rbAbsenceOfServiceOther" runat="server" GroupName="AbsenceOfService" Text="Other" />
                <asp:TextBox ID="txtAbsenceOfServiceOther" runat="server" />
            </fi:FormInputField>
            <fi:FormInputField ID="fiConsented" runat="server" Label="Study consent">
                <asp:RadioButton ID="rbConsentedParticipate" runat="server" GroupName="Consented" Text="Consented to participate" />
                <asp:RadioButton ID="rbConsentedRefused" runat="server" GroupName="Consented" Text="Refused to participate" />
            </fi:FormInputField>
        </asp:Panel>
    </form>
</body>
</html>
