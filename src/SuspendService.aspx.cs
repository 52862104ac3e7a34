using System;
using Welririx.Core;
using Welririx.Objects;
using Welririx.Security;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Threading;
using Welririx.Core.Storage.Remoting;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
	/// <summary>
	/// Defines the SuspendService.aspx controls
	/// </summary>
	public class SuspendService : Page
	{
		
		/// <summary>
		/// Defines the Panel for the SuspendServiceSetup controls
		/// </summary>
		protected GroupArea gaSuspendServiceSetup;
		/// <summary>
		/// CreditLine adjustment type setup EditBox.
		/// </summary>
		protected EditBox ebLogType;
		/// <summary>
		/// Defines the SuspendService navigation bar to save the data - Save.
		/// </summary>
		protected NavigationBar nvSuspend;


		/// <summary>
		/// Handles the Page.Load event.
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event values</param>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
