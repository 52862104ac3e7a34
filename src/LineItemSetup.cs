using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

using Welririx.Core;
using Welririx.Core.Storage.Remoting;

namespace Welririx.Billing
{
	/// <summary>
	/// Families of billing applets
	/// </summary>
	public enum BillingFamily
	{
		/// <summary>
		/// Billing itself
		/// </summary>
		Billing
	}

	/// <summary>
	/// A line item setup, such as an adjustment type
	/// </summary>
	public class LineItemSetup
	{
		/// <summary>
		/// The code the user knows the setup by; never null.
		/// </summary>
		public string Code { get; set; } = NullDefault.StringDefault;

		/// <summary>
		/// The stored key; 1 means "not set".
		/// </summary>
		public int LineItemSetupKey { get; set; } = 1;
	}

	/// <summary>
	/// Line item setups looked up by code and account type
	/// </summary>
	public interface ILineItemSetupCollection : IEnumerable
	{
		/// <summary>
		/// The number of setups loaded
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Empties the collection, then loads the setups of that account type with that code
		/// (an empty code: all of that account type)
		/// </summary>
		Result GetLineItemSetups(string p_code, string p_accountType);
	}

	/// <summary>
	/// Line item setups looked up by code and account type
	/// </summary>
	public class LineItemSetupCollection : List<LineItemSetup>, ILineItemSetupCollection
	{
		/// <inheritdoc/>
		public Result GetLineItemSetups(string p_code, string p_accountType)
		{
			Result res = Result.Success;

			Clear();
			using (SqliteConnection connection = RemoteStorage.Open())
			using (SqliteCommand command = new SqliteCommand("SELECT LineItemSetupKey, Code FROM LineItemSetup"
				+ " WHERE AccountType = @accountType AND (@code = '' OR Code = @code) ORDER BY Code", connection))
			{
				command.Parameters.AddWithValue("@accountType", p_accountType);
				command.Parameters.AddWithValue("@code", p_code);
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						Add(new LineItemSetup { LineItemSetupKey = reader.GetInt32(0), Code = reader.GetString(1) });
					}
				}
			}

			return res;
		}
	}
}
