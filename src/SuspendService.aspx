<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.SuspendService" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" %>
<html>
<body>
	<form runat="server">
		<wx:GroupArea id="gaSuspendServiceSetup" runat="server">
			<wx:EditBox id="ebLogType" runat="server" />
			<wx:EditBox id="ebCreditLineItemAdjstType" runat="server" DataField="SuspendServiceSetup.CreditAdjustmentTypeSetup.Code" OnPopup="OnClickCreditAdjustmentTypePopup" />
			<wx:EditBox id="ebDebitLineItenAdjstType" runat="server" DataField="SuspendServiceSetup.DebitAdjustmentTypeSetup.Code" OnPopup="OnClickDebitAdjustmentTypePopup" />
		</wx:GroupArea>
		<wx:NavigationBar id="nvSuspend" runat="server" OnSave="OnSaveSuspendServiceSetup" />
	</form>
</body>
</html>
