/*
 * Saves a configuration through the library menu as JSON and as XML, reopens it, and checks the
 * restored value, its spin button, the "Config File" label's modified marker and the remembered
 * file name. Files that do not fit are expected to be refused with a message, leaving values and
 * file name as they were at start.
 */
using System.IO;
using System.Linq;
using Gtk;
using PritaRel.GuiTools;
using Xunit;

namespace PritaRel.Tests
{
	public class ConfigFileTests
	{
		private static string ConfigLabel(MainWindow x_window)
		{
			return Gui.All(x_window).OfType<Label>().Single(x_label => x_label.Text.StartsWith("Config File")).Text;
		}

		[Theory]
		[InlineData("json")]
		[InlineData("xml")]
		public void SavedConfigOpensBack(string x_extension)
		{
			var l_window = Gui.Start();
			var l_menu = Gui.Field<LibMenu>(l_window, "m_libMenu");
			var l_gain = l_window.Link.DataTree.GuiRoots[1].Vars[5];
			l_gain.Value = 33;
			Assert.Equal("Config File (modified) : ", ConfigLabel(l_window));
			var l_file = Path.GetFullPath("c." + x_extension);
			l_menu.SaveConfig(l_file);
			Assert.Equal("Config File :", ConfigLabel(l_window));

			// Setting 1 before opening proves that the 33 read back comes from the file.
			l_gain.Value = 1;
			l_menu.OpenConfig(l_file);
			Assert.Equal(33, l_gain.Value);
			// Exactly one spin button showing 33 means the widget was refreshed from the loaded
			// value.
			Assert.Single(Gui.All(l_window).OfType<SpinButton>(), x_spin => x_spin.ValueAsInt == 33);
			Assert.Equal("Config File :", ConfigLabel(l_window));
			Assert.Equal(l_file, l_window.ConfigFilename);
			l_window.Destroy();
		}

		[Theory]
		[InlineData("c.json", "{'ASIC 9': {}}", "Unknown array")]
		[InlineData("c.json", "{'ASIC 0': {'Gain': [1, 2]}}", "does not fit")]
		[InlineData("c.xml", "<Config><Readout><Trigger_x0020_Delay>256</Trigger_x0020_Delay></Readout></Config>", "out of range")]
		[InlineData("c.json", "not a config", "")]
		public void ConfigThatDoesNotFitIsRefused(string x_file, string x_content, string x_message)
		{
			var l_window = Gui.Start();
			File.WriteAllText(x_file, x_content);
			var l_shown = Gui.Answer(ResponseType.Ok);
			Gui.Field<LibMenu>(l_window, "m_libMenu").OpenConfig(x_file);
			Assert.Contains(x_message, l_shown());
			// A refused file must leave this variable at the value it had after start and keep no
			// file name.
			Assert.Equal(16, l_window.Link.DataTree.GuiRoots[2].Vars[0].Value);
			Assert.Equal("", l_window.ConfigFilename);
			l_window.Destroy();
		}
	}
}
