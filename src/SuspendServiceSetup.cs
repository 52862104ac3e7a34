using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

using Welririx.Core;
using Welririx.Core.Storage.Remoting;

namespace Welririx.Billing
{
	/// <summary>
	/// The adjustment types used when a service is suspended
	/// </summary>
	public interface ISuspendServiceSetup
	{
		/// <summary>
		/// The credit adjustment type
		/// </summary>
		LineItemSetup CreditAdjustmentTypeSetup { get; }

		/// <summary>
		/// The debit adjustment type
		/// </summary>
		LineItemSetup DebitAdjustmentTypeSetup { get; }

		/// <summary>
		/// The stored key; 1 or below while the setup is not stored
		/// </summary>
		int SuspendServiceSetupKey { get; }

		/// <summary>
		/// Stores the setup as a new one and sets its key
		/// </summary>
		Result Add();

		/// <summary>
		/// Stores the setup over the stored one with its key
		/// </summary>
		Result Update();

		/// <summary>
		/// Copies the key and the adjustment types of p_other
		/// </summary>
		Result CopyFrom(ISuspendServiceSetup p_other);
	}

	/// <summary>
	/// The adjustment types used when a service is suspended
	/// </summary>
	public class SuspendServiceSetup : ISuspendServiceSetup
	{
		#region Properties

		/// <inheritdoc/>
		public LineItemSetup CreditAdjustmentTypeSetup { get; } = new LineItemSetup();

		/// <inheritdoc/>
		public LineItemSetup DebitAdjustmentTypeSetup { get; } = new LineItemSetup();

		/// <inheritdoc/>
		public int SuspendServiceSetupKey { get; set; }

		#endregion

		#region Public Methods

		/// <inheritdoc/>
		public Result Add()
		{
			Result res = Result.Success;

			SuspendServiceSetupKey = Convert.ToInt32(Execute("INSERT INTO SuspendServiceSetup"
				+ " (CreditLineItemSetupKey, DebitLineItemSetupKey) VALUES (@credit, @debit);"
				+ " SELECT last_insert_rowid()"));

			return res;
		}

		/// <inheritdoc/>
		public Result Update()
		{
			Result res = Result.Success;

			Execute("UPDATE SuspendServiceSetup SET CreditLineItemSetupKey = @credit,"
				+ " DebitLineItemSetupKey = @debit WHERE SuspendServiceSetupKey = @key");

			return res;
		}

		/// <inheritdoc/>
		public Result CopyFrom(ISuspendServiceSetup p_other)
		{
			Result res = Result.Success;

			SuspendServiceSetupKey = p_other.SuspendServiceSetupKey;
			CreditAdjustmentTypeSetup.Code = p_other.CreditAdjustmentTypeSetup.Code;
			CreditAdjustmentTypeSetup.LineItemSetupKey = p_other.CreditAdjustmentTypeSetup.LineItemSetupKey;
			DebitAdjustmentTypeSetup.Code = p_other.DebitAdjustmentTypeSetup.Code;
			DebitAdjustmentTypeSetup.LineItemSetupKey = p_other.DebitAdjustmentTypeSetup.LineItemSetupKey;

			return res;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Runs p_sql with this setup's keys as @key, @credit and @debit
		/// </summary>
		private object Execute(string p_sql)
		{
			using (SqliteConnection connection = RemoteStorage.Open())
			using (SqliteCommand command = new SqliteCommand(p_sql, connection))
			{
				command.Parameters.AddWithValue("@key", SuspendServiceSetupKey);
				command.Parameters.AddWithValue("@credit", CreditAdjustmentTypeSetup.LineItemSetupKey);
				command.Parameters.AddWithValue("@debit", DebitAdjustmentTypeSetup.LineItemSetupKey);
				return command.ExecuteScalar();
			}
		}

		#endregion
	}

	/// <summary>
	/// The stored suspend service setups
	/// </summary>
	public interface ISuspendServiceSetupCollection : IEnumerable
	{
		/// <summary>
		/// Loads the stored setups
		/// </summary>
		Result Load();
	}

	/// <summary>
	/// The stored suspend service setups, with the codes of their adjustment types
	/// </summary>
	public class SuspendServiceSetupCollection : List<SuspendServiceSetup>, ISuspendServiceSetupCollection
	{
		/// <inheritdoc/>
		public Result Load()
		{
			Result res = Result.Success;

			Clear();
			using (SqliteConnection connection = RemoteStorage.Open())
			using (SqliteCommand command = new SqliteCommand("SELECT s.SuspendServiceSetupKey,"
				+ " s.CreditLineItemSetupKey, IFNULL(c.Code, ''), s.DebitLineItemSetupKey, IFNULL(d.Code, '')"
				+ " FROM SuspendServiceSetup s"
				+ " LEFT JOIN LineItemSetup c ON c.LineItemSetupKey = s.CreditLineItemSetupKey"
				+ " LEFT JOIN LineItemSetup d ON d.LineItemSetupKey = s.DebitLineItemSetupKey"
				+ " ORDER BY s.SuspendServiceSetupKey", connection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					SuspendServiceSetup setup = new SuspendServiceSetup { SuspendServiceSetupKey = reader.GetInt32(0) };
					setup.CreditAdjustmentTypeSetup.LineItemSetupKey = reader.GetInt32(1);
					setup.CreditAdjustmentTypeSetup.Code = reader.GetString(2);
					setup.DebitAdjustmentTypeSetup.LineItemSetupKey = reader.GetInt32(3);
					setup.DebitAdjustmentTypeSetup.Code = reader.GetString(4);
					Add(setup);
				}
			}

			return res;
		}
	}
}
