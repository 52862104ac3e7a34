using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Diagnostics;
using Welririx.Messaging;
using Welririx.Messaging.Events;
using Welririx.Core.Ant;

using Welririx.Core.Client;

using Welririx.Security;

using Welririx.Ant.Security;
using Welririx.Ant.Configuration;
using Welririx.Objects;
using Welririx.Core.Storage.Remoting;

using Welririx.Threading;

using Welririx.Integration.Common;

using Welririx.Security.AdminDataAccess;
using Welririx.Security.Admin;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.Ant.Common.Specification;
using Welririx.Ant.Common.ComponentController;

namespace Welririx.Billing
{
	/// <summary>
	/// UI code for Suspend Services
	/// </summary>
	public class SuspendServiceApplet : VisualApplet
	{
		#region Constants

		/// <summary>
		/// result codes
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// System error.
			/// </summary>
			public const long       NULLComponent = 0;
			/// <summary>
			/// System error when the load fails
			/// </summary>
			public const long       FAILEDLoad = 1;
		}

		private const string         m_SUSPEND=                 "SuspendServiceSetup";
		/// <summary>
		/// This must match the ID of the credit edit box on the page, because validation messages
		/// are attached to it by its decorated name.
		/// </summary>
		private const string         m_CREDITLINEITEMEditBox=   "ebCreditLineItemAdjstType";

		/// <summary>
		/// SuspendServiceSetup Collection moniker.
		/// </summary>
		private const string         m_SUSPENDSERVICESETUPCOLLECTIONMoniker = "Welririx.Billing.SuspendServiceSetupCollection";

		/// <summary>
		/// LineItemSetup Collection moniker.
		/// </summary>
		private const string         m_LINEITEMSETUPCOLLECTIONMoniker    = "Welririx.Billing.LineItemSetupCollection";
		/// <summary>
		/// SuspendServ Setup Moniker.
		/// </summary>
		private const string         m_SUSPENDSERVICESETUPMoniker        = "Welririx.Billing.SuspendServiceSetup";
		/// <summary>
		/// AdjustmentType applet moniker.
		/// </summary>
		private const string         m_ADJUSTMENTTYPESEARCHApplet        = "Welririx.Billing.LineItemSearchApplet";
		/// <summary>
		/// Page that stores and displays the adjustment types for the credit and debit acount types
		/// </summary>
		private const string         m_SUSPENDSERVICEPage                ="SuspendService.aspx";

		#endregion

		#region Localizable Message moniker constants
		//very similar to resouse ids

		private const string        m_SUCCESSFULLYSAVEDSUSPENDSERVICESETUP =
			"SUCCESSFULLYSavedSuspendServiceSetup";
		private const string        m_INVALIDADJUSTMENTTYPECODE =
			"INVALIDAdjustmentTypeCode";
		private const string        m_TITLEOFPAGE = "TITLEOfPage";


		#endregion //Message moniker constants


		#region Properties

		/// <summary>
		/// Returns the page URL.
		/// </summary>
		protected override string PageUrl
		{
			// The view page is resolved relative to the applet's PagePath.
			get { return this.PagePath + "/" + m_SUSPENDSERVICEPage; }
		}


		#endregion //properties

		#region Protected Methods

		/// <summary>
		/// Set the default values to the server before viewing these validations
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;

			res += base.SetDefaultValues();

			if (res.IsSuccess == true)
			{
				ISuspendServiceSetup serviceSetup = this.NewComponent(m_SUSPENDSERVICESETUPMoniker, CurrentUser)
					as ISuspendServiceSetup;

				if (serviceSetup != null)
				{
					// Every handler on this applet looks up the setup by the m_SUSPEND ID. If
					// NewComponent returns null, nothing is registered, and later clicks and saves
					// report NULLComponent errors instead of throwing.
					this.CompList.Add(serviceSetup, m_SUSPEND);
				}

			}

			return res;
		}

		/// <summary>
		/// Cleans up the state settings
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			
			base.CleanUpStateSettings();
		}

		/// <summary>
		/// Sets the page of the applet's view
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			Result res = Result.Success;

			res += SetViewPage(this.PageUrl);

			return res;
		}

		/// <summary>
		/// Loads the Suspend Service Setup Page
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			res += base.InitialLoad();

			if(res.IsSuccess == true)
			{
				//Make the Applet title per local langauge - I18N support
				string title = NullDefault.StringDefault;

				res += 
					Welririx.Core.ServerApplication.Strings.LoadLocalString
					(
					ref title,
					this,
					m_TITLEOFPAGE
					);
				if(res.IsSuccess == true)
				{
					// Set the local title on the view, in other words
					// set the title of the tab
					res += SetViewTabTitle(title);
				}
			}
			if (res.IsSuccess)
			{
				// The stored setup is loaded only after the title step succeeds, so a missing
				// localized title also leaves the setup unloaded.
				res += LoadSuspendServiceSetup();
			}
			return res;
		}
		#endregion // Protected Methods

		#region Public Methods

		/// <summary>
		/// Called from Page, when the User Clicks on the ADJCredit adjust. Opens the popup
		/// filters in the popup only Adjustment Types for the credit account only 
		/// </summary>
		/// <returns></returns>
		public Result OnClickCreditAdjustmentTypePopup()
		{
			Result res = Result.Success;

			ISuspendServiceSetup serviceSetup = CompList.GetByID(m_SUSPEND) as ISuspendServiceSetup;
			if (serviceSetup != null)
			{
				// "CR" restricts the search popup to credit adjustment types. The current code is
				// passed so the popup can open from it. The credit close handler receives the
				// selection.
				res += CallChildApplet(m_ADJUSTMENTTYPESEARCHApplet,
					new EventDelegate(this.OnCloseCreditAdjustmentTypePopup),
					serviceSetup.CreditAdjustmentTypeSetup.Code, false, "CR", BillingFamily.Billing);

			}
			else
			{
				res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
					ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in OnClickCreditAdjustmentTypePopup()");
			}

			return res;

		}

		/// <summary>
		/// Called from Page, when the User Clicks on the ADJDebit adjust. Opens the popup
		/// filters in the popup only Adjustment Types for the Debit account  Only
		/// </summary>
		/// <returns></returns>
		public Result OnClickDebitAdjustmentTypePopup()
		{
			Result res = Result.Success;

			ISuspendServiceSetup serviceSetup = CompList.GetByID
				(m_SUSPEND) as ISuspendServiceSetup;
			if (serviceSetup != null)
			{
				// "DR" restricts the search popup to debit adjustment types. The debit close
				// handler receives the selection.
				res += CallChildApplet(m_ADJUSTMENTTYPESEARCHApplet,
					new EventDelegate(this.OnCloseDebitAdjustmentTypePopup),
					serviceSetup.DebitAdjustmentTypeSetup.Code, false, "DR", BillingFamily.Billing);

			}
			else
			{
				res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
					ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in OnClickDebitAdjustmentTypePopup().");
			}

			return res;
		}

		/// <summary>
		/// Closes the Popup that called to get Adjustment for Credit
		/// </summary>
		/// <param name="p_objAdjustmentType"></param>
		/// <returns></returns>
		public Result OnCloseCreditAdjustmentTypePopup(params object[] p_objAdjustmentType)
		{
			Result res = Result.Success;

			if (p_objAdjustmentType != null
				&& p_objAdjustmentType.Length > 0
				&& p_objAdjustmentType[0] is GridState)
			{
				GridState gridState = p_objAdjustmentType[0] as GridState;
				// If the popup closes with no row selected, or does not return a GridState, the
				// stored code and key are left unchanged and success is returned.
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{

					ISuspendServiceSetup serviceSetup = CompList.GetByID
						(m_SUSPEND) as ISuspendServiceSetup;
					if (serviceSetup != null)
					{
						// The column names must match the grid of the line item search applet, for
						// both the code and the key.
						serviceSetup.CreditAdjustmentTypeSetup.Code =
							Converter.CastToString(gridState.SelectedRows[0].Cells
							["LineItemSetup.Code"].Value);
						serviceSetup.CreditAdjustmentTypeSetup.LineItemSetupKey =
							Converter.CastToInt(gridState.SelectedRows[0].Cells
							["LineItemSetup.LineItemSetupKey"].Value);
						// Focus goes back to the control that opened the popup.
						res += this.Page.AddCommand(new CmdSetFocus(this.VContext.SourceID));

					}
					else
					{
						res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
							ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in OnCloseCreditAdjustmentTypePopup().");
					}
				}
			}

			return res;

		}

		/// <summary>
		/// Closes the Popup that called to get Adjustment for the Debit
		/// </summary>
		/// <param name="p_objAdjustmentType"></param>
		/// <returns></returns>
		public Result OnCloseDebitAdjustmentTypePopup(params object[] p_objAdjustmentType)
		{
			Result res = Result.Success;

			if (p_objAdjustmentType != null
				&& p_objAdjustmentType.Length > 0
				&& p_objAdjustmentType[0] is GridState)
			{
				GridState gridState = p_objAdjustmentType[0] as GridState;
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{

					ISuspendServiceSetup serviceSetup = CompList.GetByID
						(m_SUSPEND) as ISuspendServiceSetup;
					if (serviceSetup != null)
					{
						serviceSetup.DebitAdjustmentTypeSetup.Code =
							Converter.CastToString(gridState.SelectedRows[0].Cells
							["LineItemSetup.Code"].Value);
						serviceSetup.DebitAdjustmentTypeSetup.LineItemSetupKey =
							Converter.CastToInt(gridState.SelectedRows[0].Cells
							["LineItemSetup.LineItemSetupKey"].Value);
						res += this.Page.AddCommand(new CmdSetFocus(this.VContext.SourceID));

					}
					else
					{
						res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
							ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in OnCloseDebitAdjustmentTypePopup().");
					}
				}
			}

			return res;

		}

		/// <summary>
		/// Called when the user clicks on Save menu on the navigation bar
		/// </summary>
		/// <returns></returns>
		public Result OnSaveSuspendServiceSetup()
		{
			Result res = Result.Success;

			ISuspendServiceSetup serviceSetup = CompList.GetByID(m_SUSPEND) as ISuspendServiceSetup;
			if (serviceSetup != null)
			{
				bool validatePageControls;

				res += ValidateSuspendSetupPageControls(serviceSetup,
					out validatePageControls);

				if (res.IsSuccess == true)
				{
					// Validation can succeed as a Result and still leave validatePageControls
					// false, for example when a code is unknown or only one type is set. In that
					// case nothing is saved and the method returns success.
					if (validatePageControls==true)
					{

						// A setup key above 1 is treated as an existing record and updated. A key
						// of 1 or below is added as a new record.
						res += (serviceSetup.SuspendServiceSetupKey>1)? serviceSetup.Update():serviceSetup.Add();

						if  (res.IsSuccess == true)
						{
							// This repeats the check just above and is always true when reached,
							// so the message is shown only after a successful Update or Add.
							if (res.IsSuccess == true)
							{
								res += this.DisplayMessage(
									m_SUCCESSFULLYSAVEDSUSPENDSERVICESETUP,
									CmdShowMessageBox.MessageBoxType.Information, NullDefault.StringDefault);
							}

							if (res.IsSuccess == true)
							{
								// The view closes only if the save and the message both succeeded.
								// On any failure the screen stays open with the entered values.
								res += CloseView();
							}

						}

					}
				}
			}
			else
			{
				res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
					ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in OnSaveSuspendServiceSetup()");
			}

			return res;
		}
		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Displays a localized message to the User
		/// </summary>
		/// <param name="p_sMsgID"></param>
		/// <param name="p_msgType"></param>
		/// <param name="p_ControlId"></param>
		/// <returns></returns>
		private Result DisplayMessage(string p_sMsgID, CmdShowMessageBox.MessageBoxType p_msgType, string p_ControlId)
		{
			Result res = Result.Success;
			string errMesg = NullDefault.StringDefault;

			if (ServerApplication.Strings != null)
			{
				res += Welririx.Core.ServerApplication.Strings.LoadLocalString
					(ref errMesg, this, p_sMsgID);
			}
			// A localized string that is missing or empty leaves res unchanged, so the user sees
			// no message.
			if (res.IsSuccess == true && errMesg != null && errMesg.Length > 0)
			{
				// A non-empty control ID shows the text as a validation message next to that
				// control. An empty ID opens a message box. A null ID would throw at this point.
				// If no localized text is found, nothing is shown.
				if (p_ControlId.Length > 0)
				{
					res += this.Page.AddCommand
						(new CmdSetValidationMsg
						(GetDecoratedName(p_ControlId), errMesg));

				}
				else
				{
					res += this.OpenMessageBox
						(errMesg, p_msgType);
				}

			}

			return res;
		}

		/// <summary>
		/// Displays the SuspendServiceSetup
		/// </summary>
		/// <returns></returns>
		private Result LoadSuspendServiceSetup()
		{
			Result res = Result.Success;

			ISuspendServiceSetupCollection setupCol = this.NewComponent
				(m_SUSPENDSERVICESETUPCOLLECTIONMoniker, CurrentUser)
				as ISuspendServiceSetupCollection;

			if (setupCol != null)
			{
				res += setupCol.Load();

				if (res.IsSuccess == true)
				{
					// The component must already have been registered under m_SUSPEND by
					// SetDefaultValues. If it was not, the load reports a null-component error.
					ISuspendServiceSetup interimSet =
						this.CompList.GetByID(m_SUSPEND) as ISuspendServiceSetup;

					if (interimSet != null)
					{
						// Only the first stored setup is copied into the component on the page,
						// and any further rows are ignored. An empty collection copies nothing,
						// and the component keeps the defaults from NewComponent.
						foreach (ISuspendServiceSetup set in setupCol)
						{
							res += interimSet.CopyFrom(set);

							break;
						}
					}
					else
					{
						res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
							ResultSeverity.Error, "Null object SuspendServiceSetup in CompList in LoadSuspendServiceSetup()");
					}

				}
				else
				{
					res += new Result(this, (UInt32)ResultCodesApplet.FAILEDLoad,
						ResultSeverity.Error, "Unable to load SuspendServiceSetupCollection object in LoadSuspendServiceSetup()");
				}

			}
			else
			{
				res += new Result(this, (UInt32)ResultCodesApplet.NULLComponent,
					ResultSeverity.Error, "Unable to create object of SuspendServiceSetupCollection in LoadSuspendServiceSetup()");
			}



			return res;
		}
		/// <summary>
		/// Validates the controls on the Suspend Services Setup
		/// When the user types in a znumber or lin number checks if it is valid in the system
		/// </summary>
		/// <returns></returns>
		private Result ValidateSuspendSetupPageControls(ISuspendServiceSetup suspendServiceSetup, out bool hasValidSetup)
		{
			Result res = Result.Success;

			ILineItemSetupCollection setupColl = this.NewComponent<ILineItemSetupCollection>();

			//check all the controls in the page for validation errors
			hasValidSetup = ValidatePageControls();

			//CR
			//if null code assume 1 is passed
			if (suspendServiceSetup.CreditAdjustmentTypeSetup.Code.Trim().Length > 0)
			{
				// The code is looked up only among "CR" line item setups, so a code that exists
				// only as a debit type is rejected here. If the lookup itself fails, the count is
				// not checked and hasValidSetup keeps the value from ValidatePageControls.
				res += setupColl.GetLineItemSetups(suspendServiceSetup.CreditAdjustmentTypeSetup.Code, "CR");
				if (res.IsSuccess)
				{
					if (setupColl.Count < 1)
					{
						hasValidSetup = false;
						res += this.DisplayMessage(m_INVALIDADJUSTMENTTYPECODE, CmdShowMessageBox.MessageBoxType.Information, m_CREDITLINEITEMEditBox);
					}
					// A typed code takes the key of the setup it names.
					foreach (LineItemSetup found in setupColl)
					{
						suspendServiceSetup.CreditAdjustmentTypeSetup.LineItemSetupKey = found.LineItemSetupKey;
					}

				}
			}
			else
			{
				// An empty credit code stores key 1, which the both-or-neither check below reads
				// as "not set". A code that is only whitespace also counts as empty because it is
				// trimmed first.
				suspendServiceSetup.CreditAdjustmentTypeSetup.LineItemSetupKey = 1;
			}

			//DR
			//if null code assume 1 is passed
			if (suspendServiceSetup.DebitAdjustmentTypeSetup.Code.Trim().Length>0)
			{
				// The same setupColl instance used for the credit lookup is reused, so Count here
				// reflects this "DR" lookup. A failed lookup skips the count check, as for credit.
				res += setupColl.GetLineItemSetups(suspendServiceSetup.DebitAdjustmentTypeSetup.Code, "DR");
				if (res.IsSuccess == true)
				{
					if (setupColl.Count < 1)
					{
						hasValidSetup = false;
						res += this.DisplayMessage(m_INVALIDADJUSTMENTTYPECODE, CmdShowMessageBox.MessageBoxType.Information, "ebDebitLineItenAdjstType");
					}
					foreach (LineItemSetup found in setupColl)
					{
						suspendServiceSetup.DebitAdjustmentTypeSetup.LineItemSetupKey = found.LineItemSetupKey;
					}
				}
			}
			else
			{
				// An empty debit code stores key 1, which the both-or-neither check reads as "not
				// set".
				suspendServiceSetup.DebitAdjustmentTypeSetup.LineItemSetupKey = 1;
			}

			// Both or neither must be set. A key above 1 on one side while the other side is still
			// at 1 means only one adjustment type was chosen, so the save is blocked with a
			// critical message box. Keys of 0 or below satisfy neither branch of this test and do
			// not trigger the message.
			if ( (suspendServiceSetup.CreditAdjustmentTypeSetup.LineItemSetupKey > 1)
				&& (suspendServiceSetup.DebitAdjustmentTypeSetup.LineItemSetupKey==1)
				||
				(suspendServiceSetup.DebitAdjustmentTypeSetup.LineItemSetupKey>1)
				&& (suspendServiceSetup.CreditAdjustmentTypeSetup.LineItemSetupKey==1))
			{
				res += this.DisplayMessage("AdjustmentSetupInvalid",
					CmdShowMessageBox.MessageBoxType.Critical, string.Empty);
				hasValidSetup = false;
			}


			return res;
		}
		#endregion // Private Methods
	}

}
