using System;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// Popup that lists the line item setups of one account type and hands the picked one back
	/// </summary>
	public class LineItemSearchApplet : VisualApplet
	{
		#region Constants

		/// <summary>
		/// Position of the account type in the arguments: code, flag, account type, family.
		/// </summary>
		private const int m_ACCOUNTTYPEArgument = 2;

		#endregion

		#region Protected Methods

		/// <summary>
		/// Lists every line item setup of the account type the applet is given
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			res += base.InitialLoad();

			if (res.IsSuccess == true)
			{
				ILineItemSetupCollection setupColl = this.NewComponent<ILineItemSetupCollection>();

				res += setupColl.GetLineItemSetups(NullDefault.StringDefault,
					Converter.CastToString(this.Arguments[m_ACCOUNTTYPEArgument]));
				this.Grid = new GridState(setupColl);
			}

			return res;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Picks the row p_row and closes with the grid
		/// </summary>
		/// <returns></returns>
		public Result OnSelectRow(int p_row)
		{
			Result res = Result.Success;

			this.Grid.SelectedRows.Add(this.Grid.Rows[p_row]);
			res += CloseView(this.Grid);

			return res;
		}

		/// <summary>
		/// Closes with no row picked
		/// </summary>
		/// <returns></returns>
		public Result OnCancel()
		{
			Result res = Result.Success;

			res += CloseView(this.Grid);

			return res;
		}

		#endregion
	}
}
