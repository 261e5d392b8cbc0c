/*
 * Checks that the main window is built from the shipped description and settings: the title, the
 * notebook tabs (Debug appears only when its TabVisible setting is on) and the channel labels on
 * the third tab, numbered 0 to 31 or 32 to 63 depending on AbsoluteChannelIndex. Also checks that
 * the description sanity check rejects bad variable definitions with a FormatException unless it
 * is skipped.
 */
using System.IO;
using System.Linq;
using Gtk;
using PritaRel.Config;
using Xunit;

namespace PritaRel.Tests
{
	public class StartTests
	{
		[Theory]
		[InlineData(true, "32", "63", new[] { "Board", "ASIC 0", "ASIC 1", "Readout", "Debug" })]
		[InlineData(false, "0", "31", new[] { "Board", "ASIC 0", "ASIC 1", "Readout" })]
		public void MainWindowShowsDescriptionAndSettings(bool x_absolute, string x_first, string x_last, string[] x_tabs)
		{
			// The Debug tab is switched on exactly in the case that expects five tabs.
			var l_window = Gui.Start($"{{'AppSettings': {{'Board': {{'AbsoluteChannelIndex': {x_absolute.ToString().ToLower()}}}, 'Debug': {{'TabVisible': {(x_tabs.Length == 5).ToString().ToLower()}}}}}}}");
			Assert.Equal("Data Acquisition Board", l_window.Title);
			var l_notebook = Gui.All(l_window).OfType<Notebook>().Single();
			Assert.Equal(x_tabs, l_notebook.Children.Select(x_tab => ((Label)l_notebook.GetTabLabel(x_tab)).Text));
			var l_channels = Gui.All(l_notebook.Children[2]).OfType<Table>().Single().Children.OfType<Label>().Select(x_label => x_label.Text).ToList();
			Assert.Contains(x_first, l_channels);
			Assert.Contains(x_last, l_channels);
			// The missing neighbour pins down the range: absolute numbering starts at 32, so 31
			// must be absent, while relative numbering stops at 31, so 32 must be absent.
			Assert.DoesNotContain((x_absolute ? 31 : 32).ToString(), l_channels);
			l_window.Destroy();
		}

		[Theory]
		[InlineData("{'Name': 'A', 'Bits': 0, 'Default': 0}, {'Name': 'B', 'Bits': 1, 'Default': 0}", "0 bits")]
		[InlineData("{'Name': 'A', 'Bits': 17, 'Default': 0}, {'Name': 'B', 'Bits': 1, 'Default': 0}", "17 bits")]
		[InlineData("{'Name': 'A', 'Bits': 4, 'Default': 16}, {'Name': 'B', 'Bits': 1, 'Default': 0}", "default 16")]
		[InlineData("{'Name': 'A', 'Bits': 4, 'Default': 15}, {'Name': 'A', 'Bits': 1, 'Default': 0}", "used twice")]
		public void SanityCheckRefusesBadDescriptionUnlessSkipped(string x_vars, string x_message)
		{
			var l_file = Path.GetTempFileName();
			File.WriteAllText(l_file, "{'Arrays': [{'Name': 'X', 'Vars': [" + x_vars + "]}]}");
			Assert.Contains(x_message, Assert.Throws<System.FormatException>(() => JsonConverter.LoadConfigDescTree(l_file, false)).Message);
			// With the check skipped, the same description loads and keeps both variables.
			Assert.Equal(2, JsonConverter.LoadConfigDescTree(l_file, true).Arrays[0].Vars.Count);
		}
	}
}
