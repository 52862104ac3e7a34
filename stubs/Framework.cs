// STAND-IN for the product's applet framework (the Welririx.* host), which can't be had here.
// It holds only the members that src/ calls, doing their work plainly; it is not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Welririx.UI.Web.Controls;

// Namespaces that src/ only names in its usings.
namespace Welririx.Objects { }
namespace Welririx.Security { }
namespace Welririx.Security.AdminDataAccess { }
namespace Welririx.Security.Admin { }
namespace Welririx.UI { }
namespace Welririx.UI.Web.Events { }
namespace Welririx.Threading { }
namespace Welririx.Core.Business { }
namespace Welririx.Core.Ant { }
namespace Welririx.Core.Client { }
namespace Welririx.Diagnostics { }
namespace Welririx.Messaging { }
namespace Welririx.Messaging.Events { }
namespace Welririx.Ant.Security { }
namespace Welririx.Ant.Configuration { }
namespace Welririx.Ant.Common.Specification { }
namespace Welririx.Ant.Common.ComponentController { }
namespace Welririx.Integration.Common { }

namespace Welririx.Core
{
	/// <summary>How bad a Result is; only Error makes it fail.</summary>
	public enum ResultSeverity { Warning, Error }

	/// <summary>The outcome of a call; results add up, and the sum fails when any part failed.</summary>
	public class Result
	{
		private readonly List<string> m_entries = new List<string>();

		private Result() { IsSuccess = true; }

		/// <summary>A result with one entry from p_source.</summary>
		public Result(object p_source, UInt32 p_code, ResultSeverity p_severity, string p_message)
		{
			IsSuccess = p_severity != ResultSeverity.Error;
			m_entries.Add(p_severity + " " + p_code + " from " + (p_source == null ? "host" : p_source.GetType().Name) + ": " + p_message);
		}

		/// <summary>A new result with no entries.</summary>
		public static Result Success { get { return new Result(); } }

		/// <summary>False when any entry is an error.</summary>
		public bool IsSuccess { get; private set; }

		/// <summary>Both results' entries.</summary>
		public static Result operator +(Result p_first, Result p_second)
		{
			Result res = new Result();
			res.m_entries.AddRange(p_first.m_entries);
			res.m_entries.AddRange(p_second.m_entries);
			res.IsSuccess = p_first.IsSuccess && p_second.IsSuccess;
			return res;
		}

		/// <summary>The entries, one a line.</summary>
		public override string ToString()
		{
			return string.Join(Environment.NewLine, m_entries);
		}
	}

	/// <summary>Defaults used in place of null.</summary>
	public static class NullDefault
	{
		/// <summary>The empty string.</summary>
		public const string StringDefault = "";
	}

	/// <summary>Casts of grid and form values.</summary>
	public static class Converter
	{
		/// <summary>The value as text; null gives the empty string.</summary>
		public static string CastToString(object p_value)
		{
			return Convert.ToString(p_value);
		}

		/// <summary>The value as a whole number.</summary>
		public static int CastToInt(object p_value)
		{
			return Convert.ToInt32(p_value);
		}
	}

	/// <summary>The server's shared services.</summary>
	public static class ServerApplication
	{
		/// <summary>The localized strings.</summary>
		public static readonly LocalStrings Strings = new LocalStrings();
	}

	/// <summary>Reads localized strings from the resources of the class that owns them.</summary>
	public class LocalStrings
	{
		/// <summary>Sets p_text to the string p_id of p_owner's resources; an id they lack gives an error.</summary>
		public Result LoadLocalString(ref string p_text, object p_owner, string p_id)
		{
			string text = new ResourceManager(p_owner.GetType()).GetString(p_id);
			if (text == null)
			{
				return new Result(p_owner, 0, ResultSeverity.Error, "No localized string " + p_id);
			}
			p_text = text;
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Storage.Remoting
{
	/// <summary>The storage that components reach: a SQLite database file.</summary>
	public static class RemoteStorage
	{
		/// <summary>The database file: the setting BILLING_DB, else Billing.db in the working folder.</summary>
		public static string DatabasePath = Environment.GetEnvironmentVariable("BILLING_DB") ?? "Billing.db";

		/// <summary>An open connection to the database.</summary>
		public static SqliteConnection Open()
		{
			SqliteConnection connection = new SqliteConnection("Data Source=" + DatabasePath);
			connection.Open();
			return connection;
		}
	}
}

namespace Welririx.UI.Web
{
	using Welririx.Core;

	/// <summary>A handler of user events and of a closing child applet.</summary>
	public delegate Result EventDelegate(params object[] p_args);

	/// <summary>The context of the event being handled.</summary>
	public class ViewContext
	{
		/// <summary>The control that raised the event.</summary>
		public string SourceID;
	}

	/// <summary>The components of an applet, by ID.</summary>
	public class ComponentList : Dictionary<string, object>
	{
		/// <summary>Registers p_component under p_id.</summary>
		public void Add(object p_component, string p_id) { this[p_id] = p_component; }

		/// <summary>The component registered under p_id, or null.</summary>
		public object GetByID(string p_id) { return ContainsKey(p_id) ? this[p_id] : null; }
	}

	/// <summary>What a page sends to the user's screen.</summary>
	public abstract class Command { }

	/// <summary>Puts the focus on a control.</summary>
	public class CmdSetFocus : Command
	{
		/// <summary>The control.</summary>
		public readonly string ControlID;

		public CmdSetFocus(string p_controlId) { ControlID = p_controlId; }
	}

	/// <summary>Shows a validation message by a control.</summary>
	public class CmdSetValidationMsg : Command
	{
		/// <summary>The decorated name of the control, and the message.</summary>
		public readonly string Name, Text;

		public CmdSetValidationMsg(string p_name, string p_text) { Name = p_name; Text = p_text; }
	}

	/// <summary>Shows a message box.</summary>
	public class CmdShowMessageBox : Command
	{
		/// <summary>Kinds of message box.</summary>
		public enum MessageBoxType { Information, Critical }

		/// <summary>The message.</summary>
		public readonly string Text;
		/// <summary>The kind of box.</summary>
		public readonly MessageBoxType Type;

		public CmdShowMessageBox(string p_text, MessageBoxType p_type) { Text = p_text; Type = p_type; }
	}

	/// <summary>The view of an applet; it keeps the commands it receives.</summary>
	public class Page
	{
		/// <summary>The commands received and not yet sent to the screen.</summary>
		public readonly List<Command> Commands = new List<Command>();

		/// <summary>Queues p_command for the screen.</summary>
		public Result AddCommand(Command p_command)
		{
			Commands.Add(p_command);
			return Result.Success;
		}
	}

	/// <summary>An applet with a view, as the host starts, runs and closes it.</summary>
	public abstract class VisualApplet
	{
		private VisualApplet m_parent;
		private EventDelegate m_onClose;

		#region Properties

		/// <summary>The view page; an applet without one has a blank page.</summary>
		public Page Page { get; private set; } = new Page();

		/// <summary>The context of the current event.</summary>
		public ViewContext VContext { get; } = new ViewContext();

		/// <summary>The registered components.</summary>
		public ComponentList CompList { get; } = new ComponentList();

		/// <summary>The title of the view's tab.</summary>
		public string TabTitle { get; private set; }

		/// <summary>The grid the view lists, if any.</summary>
		public GridState Grid { get; protected set; }

		/// <summary>True once the view has closed.</summary>
		public bool IsClosed { get; private set; }

		/// <summary>The open child applet, or null.</summary>
		public VisualApplet Child { get; private set; }

		/// <summary>The applet that gets the user's events: the innermost open child.</summary>
		public VisualApplet Top { get { return Child == null ? this : Child.Top; } }

		/// <summary>The arguments the applet was started with.</summary>
		protected object[] Arguments { get; private set; }

		/// <summary>The URL of the view page.</summary>
		protected virtual string PageUrl { get { return null; } }

		/// <summary>The folder of the applet's pages.</summary>
		protected string PagePath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>The signed-in user.</summary>
		protected string CurrentUser { get { return Environment.UserName; } }

		#endregion

		#region Host

		/// <summary>Creates the applet named by p_moniker and runs SetDefaultValues, InitView and InitialLoad.</summary>
		public static Result Start(string p_moniker, out VisualApplet p_applet, params object[] p_args)
		{
			Result res = Result.Success;
			p_applet = Create(p_moniker) as VisualApplet;
			if (p_applet == null)
			{
				return new Result(null, 0, ResultSeverity.Error, "No applet " + p_moniker);
			}
			p_applet.Arguments = p_args;
			res += p_applet.SetDefaultValues();
			if (res.IsSuccess)
			{
				res += p_applet.InitView();
			}
			if (res.IsSuccess)
			{
				res += p_applet.InitialLoad();
			}
			return res;
		}

		private static object Create(string p_moniker)
		{
			Type type = Type.GetType(p_moniker);
			return type == null ? null : Activator.CreateInstance(type);
		}

		#endregion

		#region Protected Methods

		/// <summary>Sets the applet's defaults.</summary>
		protected virtual Result SetDefaultValues() { return Result.Success; }

		/// <summary>Sets the view.</summary>
		public virtual Result InitView() { return Result.Success; }

		/// <summary>Loads the view's data.</summary>
		protected virtual Result InitialLoad() { return Result.Success; }

		/// <summary>Runs as the view closes.</summary>
		protected virtual void CleanUpStateSettings() { }

		/// <summary>Creates the page class that the .aspx at p_url names in its Inherits, and runs its Page_Load.</summary>
		protected Result SetViewPage(string p_url)
		{
			string inherits = Regex.Match(File.ReadAllText(p_url), "Inherits=\"([^\"]+)\"").Groups[1].Value;
			Page = (Page)Activator.CreateInstance(GetType().Assembly.GetType(inherits, true));
			Page.GetType().GetMethod("Page_Load", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Page, new object[] { Page, EventArgs.Empty });
			return Result.Success;
		}

		/// <summary>Sets the title of the view's tab.</summary>
		protected Result SetViewTabTitle(string p_title)
		{
			TabTitle = p_title;
			return Result.Success;
		}

		/// <summary>Creates the component named by p_moniker, or null where there is none.</summary>
		protected object NewComponent(string p_moniker, object p_user)
		{
			return Create(p_moniker);
		}

		/// <summary>Creates the class X beside the interface IX, or null where there is none.</summary>
		protected T NewComponent<T>() where T : class
		{
			return Create(typeof(T).Namespace + "." + typeof(T).Name.Substring(1)) as T;
		}

		/// <summary>Starts the child applet p_moniker with p_args; its values go to p_onClose as it closes.</summary>
		protected Result CallChildApplet(string p_moniker, EventDelegate p_onClose, params object[] p_args)
		{
			VisualApplet child;
			Result res = Start(p_moniker, out child, p_args);
			if (res.IsSuccess)
			{
				child.m_parent = this;
				child.m_onClose = p_onClose;
				Child = child;
			}
			return res;
		}

		/// <summary>Shows a message box.</summary>
		protected Result OpenMessageBox(string p_text, CmdShowMessageBox.MessageBoxType p_type)
		{
			return Page.AddCommand(new CmdShowMessageBox(p_text, p_type));
		}

		/// <summary>Closes the view; a child hands p_values to its parent's delegate.</summary>
		protected Result CloseView(params object[] p_values)
		{
			Result res = Result.Success;
			IsClosed = true;
			CleanUpStateSettings();
			if (m_parent != null)
			{
				m_parent.Child = null;
				res += m_onClose(p_values);
			}
			return res;
		}

		/// <summary>The name of a control as the screen knows it.</summary>
		protected string GetDecoratedName(string p_controlId)
		{
			return p_controlId;
		}

		/// <summary>Checks the page's own control rules; the stand-in's pages have none.</summary>
		protected bool ValidatePageControls()
		{
			return true;
		}

		#endregion
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>A panel of controls.</summary>
	public class GroupArea { }

	/// <summary>A text box.</summary>
	public class EditBox { }

	/// <summary>A bar of commands.</summary>
	public class NavigationBar { }

	/// <summary>A cell of a grid.</summary>
	public class GridCell
	{
		/// <summary>The cell's value.</summary>
		public object Value;
	}

	/// <summary>A row of a grid: its cells by column name.</summary>
	public class GridRow
	{
		/// <summary>The cells.</summary>
		public readonly Dictionary<string, GridCell> Cells = new Dictionary<string, GridCell>();
	}

	/// <summary>The rows of a grid and those the user selected.</summary>
	public class GridState
	{
		/// <summary>All rows.</summary>
		public readonly List<GridRow> Rows = new List<GridRow>();
		/// <summary>The selected rows.</summary>
		public readonly List<GridRow> SelectedRows = new List<GridRow>();

		/// <summary>A grid of p_items, a row each; its columns are named Class.Property.</summary>
		public GridState(IEnumerable p_items)
		{
			foreach (object item in p_items)
			{
				GridRow row = new GridRow();
				foreach (PropertyInfo property in item.GetType().GetProperties())
				{
					row.Cells[item.GetType().Name + "." + property.Name] = new GridCell { Value = property.GetValue(item, null) };
				}
				Rows.Add(row);
			}
		}
	}
}
