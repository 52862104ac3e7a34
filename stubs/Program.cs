// STAND-IN for the applet host's start: it opens one applet, prints what the user would see and
// plays the user's actions, one a line, from standard input. See README.md for the actions.
using System;
using System.Linq;
using System.Reflection;
using Welririx.Core;

namespace Welririx.UI.Web
{
	/// <summary>The host example.</summary>
	public static class Program
	{
		/// <summary>Starts the applet p_args[0] (default the Suspend Service Setup) and runs until input ends or its view closes.</summary>
		public static void Main(string[] p_args)
		{
			VisualApplet root;
			VisualApplet top = null;
			Result res = VisualApplet.Start(p_args.Length > 0 ? p_args[0] : "Welririx.Billing.SuspendServiceApplet", out root);
			string line = NullDefault.StringDefault;
			while (line != null)
			{
				if (!res.IsSuccess)
				{
					Console.WriteLine("Failed: " + res);
				}
				for (VisualApplet applet = root; applet != null; applet = applet.Child)
				{
					foreach (Command command in applet.Page.Commands)
					{
						Console.WriteLine(command.GetType().Name + " " + string.Join(", ",
							command.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(command))));
					}
					applet.Page.Commands.Clear();
				}
				if (top != null && top.IsClosed)
				{
					Console.WriteLine("View closed: " + top.GetType().Name);
				}
				if (root == null || root.IsClosed)
				{
					return;
				}
				if (top != root.Top)
				{
					top = root.Top;
					Console.WriteLine("View: " + top.GetType().Name + (top.TabTitle == null ? "" : ", tab " + top.TabTitle));
					for (int row = 0; top.Grid != null && row < top.Grid.Rows.Count; row++)
					{
						Console.WriteLine("  row " + row + ": " + string.Join(", ",
							top.Grid.Rows[row].Cells.Select(c => c.Key + "=" + c.Value.Value)));
					}
				}
				line = Console.ReadLine();
				try
				{
					res = line == null || line.Trim().Length == 0 ? Result.Success : Act(top, line.Trim());
				}
				catch (Exception e)
				{
					res = new Result(null, 0, ResultSeverity.Error, (e.InnerException ?? e).Message);
				}
			}
		}

		/// <summary>
		/// "type ID Path Value" and "read ID Path" reach a registered component's property;
		/// "Control Handler [arguments]" calls a public handler of the applet as an event of that control.
		/// </summary>
		private static Result Act(VisualApplet p_top, string p_line)
		{
			string[] words = p_line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (words[0] == "type" || words[0] == "read")
			{
				object target = p_top.CompList.GetByID(words[1]);
				string[] path = words[2].Split('.');
				for (int i = 0; i < path.Length - 1; i++)
				{
					target = target.GetType().GetProperty(path[i]).GetValue(target, null);
				}
				PropertyInfo property = target.GetType().GetProperty(path[path.Length - 1]);
				if (words[0] == "read")
				{
					Console.WriteLine(words[2] + " = " + property.GetValue(target, null));
				}
				else
				{
					property.SetValue(target, Convert.ChangeType(words.Length > 3 ? words[3] : "", property.PropertyType), null);
				}
				return Result.Success;
			}
			words = p_line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			MethodInfo handler = p_top.GetType().GetMethod(words[1]);
			if (handler == null)
			{
				return new Result(null, 0, ResultSeverity.Error, p_top.GetType().Name + " has no handler " + words[1]);
			}
			object[] args = handler.GetParameters()
				.Select((p, i) => Convert.ChangeType(words[i + 2], p.ParameterType)).ToArray();
			p_top.VContext.SourceID = words[0];
			Result res = (Result)handler.Invoke(p_top, args);
			Console.WriteLine(words[1] + ": " + (res.IsSuccess ? "done" : "failed"));
			return res;
		}
	}
}
