// Stand-in for the maker's board library (menus): the File, Util and Help menus of the main window.
using System;
using Gtk;
using System.IO;
using PritaRel.Config;
using PritaRel.Scripting;
using UFE_PritaRel.Scripting;
using PritaRel.Tools;
using Action = System.Action;

namespace PritaRel.GuiTools
{
	public class LibMenu
	{
		public event Action<string, DataTreeRoot> ConfigLoaded;
		public event Action<string> ConfigSaved;
		public bool FileChanged { get; set; }

		private static readonly string[] m_configFilter = { "Config file", "*.json", "*.xml" };
		private readonly IGuiApplication m_guiApp;
		private readonly AccelGroup m_accelGroup;
		private readonly ConfigFileExtension m_extension;
		private MenuItem m_open;
		private MenuItem m_fx3;
		private SocketInterface m_socket;

		public LibMenu(IGuiApplication x_guiApp, AccelGroup x_accelGroup, ConfigFileExtension x_extension)
		{
			m_guiApp = x_guiApp;
			m_accelGroup = x_accelGroup;
			m_extension = x_extension;
		}

		public MenuItem CreateFileMenu()
		{
			var l_menu = GuiMenu.AddSubMenu("File", out var l_item);
			m_open = AddItem(l_menu, "Open Config", Gdk.Key.o, () =>
			{
				var l_filename = GuiHelpers.PickFileInLastDirectory(m_guiApp.LibSettings, DirectoryCategory.Config, "Open Config", m_configFilter);
				if (l_filename != null) OpenConfig(l_filename);
			});
			AddItem(l_menu, "Save Config", Gdk.Key.s, () =>
			{
				if (string.IsNullOrEmpty(m_guiApp.ConfigFilename)) SaveConfigAs();
				else SaveConfig(m_guiApp.ConfigFilename);
			});
			AddItem(l_menu, "Save Config As", 0, SaveConfigAs);
			AddItem(l_menu, "Quit", Gdk.Key.q, () =>
			{
				if (!CheckQuit()) return;
				m_guiApp.Link?.Dispose();
				Application.Quit();
			});
			return l_item;
		}

		/// <summary>A Ctrl accelerator unless x_key is 0.</summary>
		private MenuItem AddItem(Menu x_menu, string x_name, Gdk.Key x_key, Action x_action)
		{
			var l_item = GuiMenu.AddMenuItem(x_menu, x_name, x_action);
			if (x_key != 0) l_item.AddAccelerator("activate", m_accelGroup, (uint)x_key, Gdk.ModifierType.ControlMask, AccelFlags.Visible);
			return l_item;
		}

		private void SaveConfigAs()
		{
			var l_extension = m_extension == ConfigFileExtension.XML ? "xml" : "json";
			var l_filename = GuiHelpers.PickFileInLastDirectory(m_guiApp.LibSettings, DirectoryCategory.Config, "Save Config As", m_configFilter, l_extension);
			if (l_filename != null) SaveConfig(l_filename);
		}

		/// <summary>Loads into a new tree, so the current one stays as it was when the file does not fit.</summary>
		public void OpenConfig(string x_filename)
		{
			var l_tree = new DataTreeRoot(m_guiApp.Link.DataTree.Desc);
			try
			{
				l_tree.Load(x_filename);
			}
			catch (Exception x_e)
			{
				m_guiApp.Link.UserInput.ShowAlways(x_e, "Cannot open " + x_filename);
				return;
			}
			FileChanged = false;
			ConfigLoaded?.Invoke(x_filename, l_tree);
		}

		public void SaveConfig(string x_filename)
		{
			try
			{
				m_guiApp.Link.DataTree.Save(x_filename);
			}
			catch (Exception x_e)
			{
				m_guiApp.Link.UserInput.ShowAlways(x_e, "Cannot save " + x_filename);
				return;
			}
			FileChanged = false;
			ConfigSaved?.Invoke(x_filename);
		}

		public MenuItem CreateUtilMenu()
		{
			var l_menu = GuiMenu.AddSubMenu("Util", out var l_item);
			GuiMenu.AddMenuItem(l_menu, "Run Script...", () =>
			{
				var l_filename = GuiHelpers.PickFileInLastDirectory(m_guiApp.LibSettings, DirectoryCategory.Script, "Run Script", new[] { "Script", "*" });
				if (l_filename != null) RunScript(l_filename);
			});
			var l_socket = new CheckMenuItem("Socket Interface");
			l_socket.Toggled += (x_sender, x_args) =>
			{
				if (l_socket.Active) m_socket = new SocketInterface(m_guiApp.AppScriptingObject, m_guiApp.LibSettings.BoardLibSettings.Socket.Port, m_guiApp.Link.MainThread);
				else m_socket.Stop();
			};
			l_menu.Append(l_socket);
			m_fx3 = GuiMenu.AddMenuItem(l_menu, "Upgrade FX3 Firmware...", () =>
			{
				var l_filename = GuiHelpers.PickFileInLastDirectory(m_guiApp.LibSettings, DirectoryCategory.Firmware, "FX3 Firmware", new[] { "Firmware", "*.img" });
				if (l_filename != null) m_guiApp.Link.UpgradeFx3(l_filename);
			});
			return l_item;
		}

		/// <summary>One command a line; blank and # lines are skipped. Stops at the first error and shows it.</summary>
		public void RunScript(string x_filename)
		{
			var l_lines = File.ReadAllLines(x_filename);
			for (var i = 0; i < l_lines.Length; i++)
			{
				var l_line = l_lines[i].Trim();
				if (l_line == "" || l_line.StartsWith("#")) continue;
				try
				{
					m_guiApp.AppScriptingObject.Run(l_line, typeof(VisibleFromScriptAttribute));
				}
				catch (Exception x_e)
				{
					m_guiApp.Link.UserInput.Show($"Line {i + 1}: {x_e.Message}", "Script " + x_filename, MessageSeverity.Error);
					return;
				}
			}
		}

		public MenuItem CreateHelpMenu()
		{
			var l_menu = GuiMenu.AddSubMenu("Help", out var l_item);
			GuiMenu.AddMenuItem(l_menu, "About", () =>
			{
				var l_about = new AboutDialog
				{
					ProgramName = m_guiApp.Link?.DataTree.Desc.ApplicationTitle,
					Version = $"{m_guiApp.AppAssemblyInfo.Version} (library {m_guiApp.LibAssemblyVersion(out _)})",
					Logo = m_guiApp.DramedorLogo,
				};
				l_about.Run();
				l_about.Destroy();
			});
			return l_item;
		}

		public void SetGuiEnable(GuiEnable x_en)
		{
			m_open.Sensitive = x_en == GuiEnable.NotConnected || x_en == GuiEnable.Ready;
			m_fx3.Sensitive = x_en == GuiEnable.Ready;
		}

		public bool CheckQuit()
		{
			return !FileChanged || m_guiApp.Link.UserInput.AskYesNo("The configuration is modified and not saved. Quit anyway?", "Quit");
		}
	}
}
