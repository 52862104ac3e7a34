/*
 * Drives the Suspend Service Setup applet the way the host starts it, with each test instance
 * pointing RemoteStorage at a new temporary database built from Billing.sql plus four line item
 * setups. Helpers run raw SQL, read back the stored setups, open the applet, fetch its registered
 * setup component and pick the single queued command of a type. Each test types codes or calls
 * handlers, then checks the queued commands, whether the view closed and which rows were stored.
 * Popup tests open the search child through the parent's click handler and reach it through Top.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Welririx.Billing;
using Welririx.Core.Storage.Remoting;
using Welririx.UI.Web;
using Xunit;

/// <summary>
/// The jobs of the Suspend Service Setup screen, through the applet as the host starts it, on a
/// database of its own with the line item setups CR1 (key 2), CR2 (3), DR1 (4) and DR2 (5).
/// </summary>
public class SuspendServiceTests : IDisposable
{
	/// <summary>
	/// A GUID name gives each test instance its own file, so no test sees another's rows.
	/// </summary>
	private readonly string m_database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

	public SuspendServiceTests()
	{
		// This must be set before the first Open, because the static path is read on every Open.
		RemoteStorage.DatabasePath = m_database;
		// The schema script and the inserts go to the database as one command text.
		Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Billing.sql"))
			+ "INSERT INTO LineItemSetup (Code, AccountType) VALUES ('CR1', 'CR'), ('CR2', 'CR'), ('DR1', 'DR'), ('DR2', 'DR');");
	}

	public void Dispose()
	{
		File.Delete(m_database);
	}

	/// <summary>
	/// Returns the first column of the first row as text, so a NULL result comes back as the empty
	/// string.
	/// </summary>
	private static string Sql(string p_sql)
	{
		using (SqliteConnection connection = RemoteStorage.Open())
		using (SqliteCommand command = new SqliteCommand(p_sql, connection))
		{
			return Convert.ToString(command.ExecuteScalar());
		}
	}

	/// <summary>
	/// Gives each stored row as key:credit:debit, separated by spaces. For example, 2:2:4 is setup
	/// key 2 with credit CR1 and debit DR1. With no rows, group_concat gives NULL, which reads as
	/// "".
	/// </summary>
	private static string StoredSetups()
	{
		return Sql("SELECT group_concat(SuspendServiceSetupKey || ':' || CreditLineItemSetupKey || ':' || DebitLineItemSetupKey, ' ') FROM SuspendServiceSetup");
	}

	private static SuspendServiceApplet Open()
	{
		VisualApplet applet;
		// Start runs SetDefaultValues, InitView and InitialLoad in turn, so this fails if any step
		// fails.
		Assert.True(VisualApplet.Start("Welririx.Billing.SuspendServiceApplet", out applet).IsSuccess);
		return (SuspendServiceApplet)applet;
	}

	private static ISuspendServiceSetup Setup(VisualApplet p_applet)
	{
		return (ISuspendServiceSetup)p_applet.CompList.GetByID("SuspendServiceSetup");
	}

	private static T Only<T>(VisualApplet p_applet)
	{
		// Single throws on zero or several commands of type T, so this also checks the count.
		return p_applet.Page.Commands.OfType<T>().Single();
	}

	[Fact]
	public void OpeningShowsTheTitleAndLoadsTheFirstStoredSetup()
	{
		// The asserts expect key 2 with CR2 and DR2, the codes of keys 3 and 5 in the first
		// inserted row.
		Sql("INSERT INTO SuspendServiceSetup (CreditLineItemSetupKey, DebitLineItemSetupKey) VALUES (3, 5), (2, 4)");

		SuspendServiceApplet applet = Open();

		Assert.IsType<SuspendService>(applet.Page);
		Assert.Equal("Suspend Service Setup", applet.TabTitle);
		Assert.Equal(2, Setup(applet).SuspendServiceSetupKey);
		Assert.Equal("CR2", Setup(applet).CreditAdjustmentTypeSetup.Code);
		Assert.Equal("DR2", Setup(applet).DebitAdjustmentTypeSetup.Code);
	}

	[Fact]
	public void SaveAddsTheTypedSetupThenUpdatesItAndCloses()
	{
		SuspendServiceApplet applet = Open();
		Setup(applet).CreditAdjustmentTypeSetup.Code = "CR1";
		Setup(applet).DebitAdjustmentTypeSetup.Code = "DR1";

		Assert.True(applet.OnSaveSuspendServiceSetup().IsSuccess);
		Assert.Equal("The suspend service setup was saved.", Only<CmdShowMessageBox>(applet).Text);
		Assert.True(applet.IsClosed);
		Assert.Equal("2:2:4", StoredSetups());

		applet = Open();
		Setup(applet).DebitAdjustmentTypeSetup.Code = "DR2";
		Assert.True(applet.OnSaveSuspendServiceSetup().IsSuccess);
		Assert.True(applet.IsClosed);
		// The key stays 2 and the debit moves to 5 (DR2), so the second save updated the row
		// instead of adding one.
		Assert.Equal("2:2:5", StoredSetups());
	}

	[Fact]
	public void CodesUnknownForTheirAccountTypeShowTheInvalidCodeMessageByTheirBoxes()
	{
		SuspendServiceApplet applet = Open();
		Setup(applet).CreditAdjustmentTypeSetup.Code = "NOPE";
		// CR1 exists, but its account type is CR, so as a debit code it counts as unknown.
		Setup(applet).DebitAdjustmentTypeSetup.Code = "CR1";

		Assert.True(applet.OnSaveSuspendServiceSetup().IsSuccess);

		Assert.Equal(new[] { "ebCreditLineItemAdjstType", "ebDebitLineItenAdjstType" },
			applet.Page.Commands.OfType<CmdSetValidationMsg>().Select(c => c.Name));
		Assert.False(applet.IsClosed);
		Assert.Equal("", StoredSetups());
	}

	[Fact]
	public void OneTypeWithoutTheOtherShowsTheCriticalMessage()
	{
		SuspendServiceApplet applet = Open();
		Setup(applet).CreditAdjustmentTypeSetup.Code = "CR1";

		Assert.True(applet.OnSaveSuspendServiceSetup().IsSuccess);

		Assert.Equal(CmdShowMessageBox.MessageBoxType.Critical, Only<CmdShowMessageBox>(applet).Type);
		Assert.False(applet.IsClosed);
		Assert.Equal("", StoredSetups());
	}

	private static LineItemSearchApplet Popup(SuspendServiceApplet p_applet, string p_control, string p_handler)
	{
		// Sets the source control as the host does before it calls a handler.
		p_applet.VContext.SourceID = p_control;
		Assert.True(((Welririx.Core.Result)p_applet.GetType().GetMethod(p_handler).Invoke(p_applet, null)).IsSuccess);
		// The child just opened is the innermost applet, so Top returns it.
		return (LineItemSearchApplet)p_applet.Top;
	}

	[Theory]
	[InlineData("OnClickCreditAdjustmentTypePopup", "ebCreditLineItemAdjstType", "CR", 3)]
	[InlineData("OnClickDebitAdjustmentTypePopup", "ebDebitLineItenAdjstType", "DR", 5)]
	public void ThePopupListsItsAccountTypeAndStoresThePickedOne(string p_handler, string p_control, string p_accountType, int p_key)
	{
		SuspendServiceApplet applet = Open();
		LineItemSearchApplet popup = Popup(applet, p_control, p_handler);

		Assert.Equal(new object[] { p_accountType + "1", p_accountType + "2" }, popup.Grid.Rows.Select(r => r.Cells["LineItemSetup.Code"].Value));
		// Rows are ordered by code, so row 1 is the second code, for example CR2 with key 3.
		Assert.True(popup.OnSelectRow(1).IsSuccess);

		LineItemSetup picked = p_accountType == "CR" ? Setup(applet).CreditAdjustmentTypeSetup : Setup(applet).DebitAdjustmentTypeSetup;
		// Closing the child clears the parent's Child, so Top is the parent again.
		Assert.Same(applet, applet.Top);
		Assert.Equal(p_accountType + "2", picked.Code);
		Assert.Equal(p_key, picked.LineItemSetupKey);
		Assert.Equal(p_control, Only<CmdSetFocus>(applet).ControlID);
	}

	[Fact]
	public void ClosingThePopupWithNoRowLeavesTheSetupAsItWas()
	{
		SuspendServiceApplet applet = Open();
		Setup(applet).CreditAdjustmentTypeSetup.Code = "CR1";

		Assert.True(Popup(applet, "ebCreditLineItemAdjstType", "OnClickCreditAdjustmentTypePopup").OnCancel().IsSuccess);

		Assert.Same(applet, applet.Top);
		Assert.Equal("CR1", Setup(applet).CreditAdjustmentTypeSetup.Code);
		// Typing a code does not touch the key, which keeps its default of 1.
		Assert.Equal(1, Setup(applet).CreditAdjustmentTypeSetup.LineItemSetupKey);
		// A picked row queues a focus command on the parent, while cancelling queues nothing.
		Assert.Empty(applet.Page.Commands);
	}
}
