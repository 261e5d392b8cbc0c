using System;
using System.Linq;
using System.Threading;
using Gtk;
using PritaRel.App;
using PritaRel.GuiTools;
using Xunit;

namespace PritaRel.Tests
{
	public class BoardLinkTests
	{
		private static MainWindow StartBoard(string x_firmware = null, string x_mezzanine = null, string x_id = null, string x_settings = "{}")
		{
			SetBoard(x_firmware, x_mezzanine, x_id);
			try { return Gui.Start(x_settings); }
			finally { SetBoard(null, null, null); }
		}

		private static void SetBoard(string x_firmware, string x_mezzanine, string x_id)
		{
			Environment.SetEnvironmentVariable("UFE_BOARD_FIRMWARE", x_firmware);
			Environment.SetEnvironmentVariable("UFE_BOARD_MEZZANINE", x_mezzanine);
			Environment.SetEnvironmentVariable("UFE_BOARD_ID", x_id);
		}

		/// <summary>
		/// Matching "onnected" picks up both "Board 0 connected..." and "Not connected..."; Single
		/// throws if no label, or more than one, matches.
		/// </summary>
		private static string Status(MainWindow x_window)
		{
			return Gui.All(x_window).OfType<Label>().Single(x_label => x_label.Text.Contains("onnected")).Text;
		}

		[Fact]
		public void SendOneArrayReachesTheBoard()
		{
			var l_window = StartBoard();
			var l_tab = Gui.All(l_window).OfType<Notebook>().Single().Children[2];
			// 63 sets all six low bits; the check below expects 0xFC, which is 63 shifted left by
			// two, as the first byte sent.
			l_window.Link.DataTree.GuiRoots[1].Vars[0].Value = 63;
			var l_done = new ManualResetEventSlim();
			// The handler is attached before the click so the Ready state that ends the send
			// cannot be missed; after five seconds Wait gives up and the assert fails.
			l_window.Link.OnGuiEnabled += x_en => { if (x_en == GuiEnable.Ready) l_done.Set(); };
			Gui.All(l_tab).OfType<Button>().Single(x_button => x_button.Label == "Send").Click();
			Assert.True(l_done.Wait(5000));
			var l_data = l_window.Link.Protocol.ReadArray(1);
			Assert.Equal(64, l_data.Length);
			Assert.Equal(0xFC, l_data[0]);
			Assert.Equal(0xA0, l_data[1] & 0xF0);
			l_window.Destroy();
		}

		[Theory]
		[InlineData("1.0", "", "Firmware 1.0", false)]
		[InlineData("2.0", "M2", "Firmware 2.0, mezzanine M2", true)]
		public void VersionAndMismatchWarning(string x_firmware, string x_mezzanine, string x_shown, bool x_warning)
		{
			var l_window = StartBoard(x_firmware, x_mezzanine);
			Assert.Equal(x_warning, Gui.All(l_window).OfType<Label>().Single(x_label => x_label.Text.StartsWith("Warning")).Visible);
			// Gui.Answer is armed before the menu item fires, so the message dialog that item
			// opens is answered OK and its text captured.
			var l_shown = Gui.Answer(ResponseType.Ok);
			((MenuItem)Gui.Field<Menu>(Gui.Field<AppMenu>(l_window, "m_appMenu"), "m_appMenu").Children[0]).Activate();
			Assert.Equal(x_shown, l_shown());
			l_window.Destroy();
		}

		[Theory]
		[InlineData(true, "Board 0 connected, firmware 1.0")]
		[InlineData(false, "Not connected: Board 0 did not answer GetVersion")]
		public void BoardWithOtherIdAnswersOnlyAfterAutoBoardId(bool x_auto, string x_status)
		{
			var l_window = StartBoard(x_id: "3", x_settings: $"{{'BoardLibSettings': {{'BoardId': {{'AutoBoardId': {x_auto.ToString().ToLower()}}}}}}}");
			Assert.Equal(x_status, Status(l_window));
			l_window.Destroy();
		}
	}
}
