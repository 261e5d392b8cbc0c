// Stand-in for the maker's board library (GUI part): menus, dialogs, file pickers, the splash
// window and the widgets generated from the configuration description.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gdk;
using Action = System.Action;
using Gtk;
using PritaRel.Board;
using PritaRel.Config;
using PritaRel.Tools;
using UFE_PritaRel.Scripting;

namespace PritaRel.GuiTools
{
	public enum GuiEnable { NotConnected, Ready, Measuring, Doing }

	public enum MessageSeverity { Information, Error }

	/// <summary>What the library reads of the application's main window.</summary>
	public interface IGuiApplication
	{
		BoardLink Link { get; }
		UFE_BaseSynchronization AppScriptingObject { get; }
		ILibSettings LibSettings { get; }
		Pixbuf DramedorLogo { get; }
		Utils.AppAssemblyInfoId AppAssemblyInfo { get; }
		string LibAssemblyVersion(out int x_build);
		string ConfigFilename { get; }
	}

	public static class GuiMenu
	{
		public static Menu AddSubMenu(string x_name, out MenuItem x_menuItem)
		{
			var l_menu = new Menu();
			x_menuItem = new MenuItem(x_name) { Submenu = l_menu };
			return l_menu;
		}

		public static MenuItem AddMenuItem(Menu x_menu, string x_name, Action x_action)
		{
			var l_item = new MenuItem(x_name);
			l_item.Activated += (x_sender, x_args) => x_action();
			x_menu.Append(l_item);
			return l_item;
		}
	}

	public static class GuiHelpers
	{
		/// <summary>x_filter holds the filter's name, then its patterns. Null when cancelled.</summary>
		public static string PickFileToRead(string x_title, string[] x_filter, string x_filename, Gtk.Window x_parent, string x_lastDir)
		{
			return PickFile(FileChooserAction.Open, x_title, x_filter, x_filename, x_parent, x_lastDir);
		}

		/// <summary>The default extension is added when the chosen name has none.</summary>
		public static string PickFileToWrite(string x_title, string[] x_filter, string x_defaultExtension, string x_lastDir)
		{
			var l_filename = PickFile(FileChooserAction.Save, x_title, x_filter, null, null, x_lastDir);
			return l_filename == null || Path.HasExtension(l_filename) ? l_filename : l_filename + "." + x_defaultExtension;
		}

		/// <summary>
		/// Starts in the category's last folder and remembers the folder of the chosen file; a pick
		/// to write when x_writeExtension is given.
		/// </summary>
		public static string PickFileInLastDirectory(ILibSettings x_settings, DirectoryCategory x_category, string x_title, string[] x_filter, string x_writeExtension = null)
		{
			var l_lastDir = x_settings.GetLastDirectory(x_category);
			var l_filename = x_writeExtension == null
				? PickFileToRead(x_title, x_filter, null, null, l_lastDir)
				: PickFileToWrite(x_title, x_filter, x_writeExtension, l_lastDir);
			if (l_filename != null) x_settings.SetLastDirectory(x_category, Path.GetDirectoryName(l_filename));
			return l_filename;
		}

		private static string PickFile(FileChooserAction x_action, string x_title, string[] x_filter, string x_filename, Gtk.Window x_parent, string x_lastDir)
		{
			var l_dialog = new FileChooserDialog(x_title, x_parent, x_action, Stock.Cancel, ResponseType.Cancel,
				x_action == FileChooserAction.Open ? Stock.Open : Stock.Save, ResponseType.Accept) { DoOverwriteConfirmation = true };
			try
			{
				var l_filter = new FileFilter { Name = x_filter[0] };
				foreach (var i_pattern in x_filter.Skip(1)) l_filter.AddPattern(i_pattern);
				l_dialog.AddFilter(l_filter);
				if (x_lastDir != null) l_dialog.SetCurrentFolder(x_lastDir);
				if (x_filename != null) l_dialog.SetFilename(x_filename);
				return l_dialog.Run() == (int)ResponseType.Accept ? l_dialog.Filename : null;
			}
			finally
			{
				l_dialog.Destroy();
			}
		}

		/// <summary>The name escaped for Pango markup, in red italics when changed.</summary>
		public static string SetFileNameMarkup(string x_filename, bool x_changed)
		{
			var l_name = GLib.Markup.EscapeText(x_filename);
			return x_changed ? $"<span foreground=\"red\"><i>{l_name}</i></span>" : l_name;
		}
	}

	public class UserInput
	{
		private readonly Func<string, string, ButtonsType, ResponseType> m_show;

		public UserInput(Func<string, string, ButtonsType, ResponseType> x_show)
		{
			m_show = x_show;
		}

		public void Show(string x_text, string x_title, MessageSeverity x_severity = MessageSeverity.Information)
		{
			m_show(x_text, x_severity == MessageSeverity.Error ? "Error: " + x_title : x_title, ButtonsType.Ok);
		}

		public void ShowAlways(Exception x_exception, string x_title)
		{
			m_show(x_exception?.GetBaseException().Message, x_title, ButtonsType.Ok);
		}

		public bool AskYesNo(string x_text, string x_title)
		{
			return m_show(x_text, x_title, ButtonsType.YesNo) == ResponseType.Yes;
		}
	}

	public static class FlexibleMessageBox
	{
		public static MainThread MainThreadHandle;

		/// <summary>A modal message dialog, run on the main thread.</summary>
		public static ResponseType Show(string x_text, string x_title, ButtonsType x_buttons)
		{
			var l_response = ResponseType.None;
			MainThreadHandle.RunOnMainThread(() =>
			{
				var l_type = x_buttons == ButtonsType.YesNo ? MessageType.Question : MessageType.Info;
				var l_dialog = new MessageDialog(null, DialogFlags.Modal, l_type, x_buttons, false, "{0}", x_text) { Title = x_title };
				l_response = (ResponseType)l_dialog.Run();
				l_dialog.Destroy();
			});
			return l_response;
		}
	}

	/// <summary>Splash window shown while the main window is built.</summary>
	public class StartWindow : Gtk.Window
	{
		public StartWindow() : base(Gtk.WindowType.Toplevel)
		{
			Decorated = false;
			WindowPosition = WindowPosition.Center;
			var l_box = new VBox(false, 6) { BorderWidth = 12 };
			l_box.PackStart(new Gtk.Image(BoardTab.LibImageDramedor), false, false, 0);
			l_box.PackStart(new Label("Starting..."), false, false, 0);
			Add(l_box);
			l_box.ShowAll();
		}
	}

	public static class GuiGenerator
	{
		[Flags]
		public enum GenerationOptions { NoTitle = 1, AbsoluteChannel = 2 }

		/// <summary>
		/// A column of spin buttons per variable, a row per channel. x_send gets the array for Send
		/// and null for Send All. Null for a Direct array, which gets no widgets.
		/// </summary>
		public static Widget GenerateForConfig(DataTreeArray x_array, Action<DataTreeArray> x_send, Action<DataTreeVar> x_userParameter, GenerationOptions x_options)
		{
			if (x_array.Desc.Direct) return null;
			var l_box = new VBox(false, 6) { BorderWidth = 6 };
			var l_table = new Table(1, 1, false) { ColumnSpacing = 6 };
			var l_spins = new Dictionary<DataTreeVar, SpinButton>();
			uint l_column = 0, l_rowsLabelled = 0;
			foreach (var i_group in x_array.Vars.GroupBy(x_var => x_var.Desc))
			{
				l_column++;
				l_table.Attach(new Label(i_group.Key.Name), l_column, l_column + 1, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
				foreach (var i_var in i_group)
				{
					var l_row = (uint)i_var.Channel + 1;
					if (i_group.Key.Channels > 1 && l_row > l_rowsLabelled)
					{
						var l_channel = x_options.HasFlag(GenerationOptions.AbsoluteChannel) ? x_array.Desc.FirstChannel + i_var.Channel : i_var.Channel;
						l_table.Attach(new Label(l_channel.ToString()), 0, 1, l_row, l_row + 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
						l_rowsLabelled = l_row;
					}
					var l_spin = new SpinButton(0, i_var.Desc.Max, 1) { Value = i_var.Value };
					l_spin.ValueChanged += (x_sender, x_args) =>
					{
						i_var.Value = l_spin.ValueAsInt;
						if (i_var.Desc.User) x_userParameter(i_var);
					};
					l_spins[i_var] = l_spin;
					l_table.Attach(l_spin, l_column, l_column + 1, l_row, l_row + 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
				}
			}
			x_array.Root.ValueChanged += (x_var, x_previous) =>
			{
				if (l_spins.TryGetValue(x_var, out var l_spin)) l_spin.Value = x_var.Value;
			};
			l_box.PackStart(l_table, false, false, 0);

			var l_buttons = new HBox(false, 6);
			var l_send = new Button("Send");
			l_send.Clicked += (x_sender, x_args) => x_send(x_array);
			var l_sendAll = new Button("Send All");
			l_sendAll.Clicked += (x_sender, x_args) => x_send(null);
			l_buttons.PackStart(l_send, false, false, 0);
			l_buttons.PackStart(l_sendAll, false, false, 0);
			l_box.PackStart(l_buttons, false, false, 0);
			return l_box;
		}
	}
}
