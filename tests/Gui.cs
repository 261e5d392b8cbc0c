using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gtk;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaRel.Tests
{
	/// <summary>GTK is initialised once; each window starts in a fresh working folder.</summary>
	static class Gui
	{
		static Gui()
		{
			Application.Init();
		}

		/// <summary>x_settings is the app-settings.json written over the shipped defaults.</summary>
		public static MainWindow Start(string x_settings = "{}")
		{
			var l_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(l_dir);
			foreach (var i_file in new[] { "config-desc.json", "app-settings-defaults.json" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, i_file), Path.Combine(l_dir, i_file));
			File.WriteAllText(Path.Combine(l_dir, "app-settings.json"), x_settings);
			Environment.CurrentDirectory = l_dir;
			return new MainWindow();
		}

		public static IEnumerable<Widget> All(Widget x_widget)
		{
			var l_children = (x_widget as Container)?.Children ?? new Widget[0];
			return new[] { x_widget }.Concat(l_children.SelectMany(All));
		}

		public static T Field<T>(object x_owner, string x_name)
		{
			return (T)x_owner.GetType().GetField(x_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(x_owner);
		}

		/// <summary>
		/// Answers the next dialog after x_fill has seen it; the returned function gives the text
		/// that a message dialog showed.
		/// </summary>
		public static Func<string> Answer(ResponseType x_response, Action<Dialog> x_fill = null)
		{
			string l_text = null;
			GLib.Timeout.Add(50, () =>
			{
				var l_dialog = Window.ListToplevels().OfType<Dialog>().FirstOrDefault(x_dialog => x_dialog.Visible);
				if (l_dialog == null) return true;
				x_fill?.Invoke(l_dialog);
				l_text = (l_dialog as MessageDialog)?.Text;
				l_dialog.Respond(x_response);
				return false;
			});
			return () => l_text;
		}

		public static void Pump()
		{
			while (Application.EventsPending()) Application.RunIteration();
		}
	}
}
