/*
 * Exercises script commands, socket commands and the FX3 firmware upgrade through the main window.
 * A script is expected to stop at its first bad line and report that line's number. The socket is
 * expected to answer every line with OK or with ERROR and the message, and the upgrade to report
 * percentages before a final message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Gtk;
using PritaRel.GuiTools;
using Xunit;

namespace PritaRel.Tests
{
	public class ScriptTests
	{
		/// <summary>
		/// The active state of each check button labelled Reset..., in widget order; the tests
		/// expect three of them.
		/// </summary>
		private static bool[] ResetBoxes(MainWindow x_window)
		{
			return Gui.All(x_window).OfType<CheckButton>().Where(x_box => x_box.Label.StartsWith("Reset")).Select(x_box => x_box.Active).ToArray();
		}

		[Fact]
		public void ScriptStopsAtItsFirstBadLine()
		{
			var l_window = Gui.Start();
			File.WriteAllText("s.txt", "# resets\n\nResetFifosBeforeStart false\nResetCountersBeforeStart False\nNoSuchCommand 1\nResetFifosBeforeStart true\n");
			var l_shown = Gui.Answer(ResponseType.Ok);
			Gui.Field<LibMenu>(l_window, "m_libMenu").RunScript("s.txt");
			Assert.Equal("Line 5: Unknown command NoSuchCommand", l_shown());
			Assert.Equal(new[] { false, false, true }, ResetBoxes(l_window));
			l_window.Destroy();
		}

		[Fact]
		public void SocketAnswersEachLine()
		{
			var l_window = Gui.Start();
			var l_util = (Menu)Gui.All(l_window).OfType<MenuItem>().Single(x_item => ((Label)x_item.Child).Text == "Util").Submenu;
			var l_socket = l_util.Children.OfType<CheckMenuItem>().Single();
			l_socket.Active = true;
			// The client runs on its own task because each answer is computed through
			// RunOnMainThread, which waits for the GTK loop. The loop below pumps it, and without
			// that pumping the test would hang.
			var l_answers = Task.Run(() =>
			{
				using (var l_client = new TcpClient("127.0.0.1", 5025))
				{
					var l_writer = new StreamWriter(l_client.GetStream()) { AutoFlush = true };
					var l_reader = new StreamReader(l_client.GetStream());
					l_writer.Write("ResetReadoutSignalStartBeforeStart false\nResetFifosBeforeStart\nFoo\n");
					return new[] { l_reader.ReadLine(), l_reader.ReadLine(), l_reader.ReadLine() };
				}
			});
			while (!l_answers.Wait(10)) Gui.Pump();
			l_socket.Active = false;
			// The second line lacks its argument, so the argument-count check fails; Foo matches
			// no method. An error does not close the connection, so the third line is still
			// answered.
			Assert.Equal(new[] { "OK", "ERROR ResetFifosBeforeStart takes 1 arguments", "ERROR Unknown command Foo" }, l_answers.Result);
			// Only the first line changed anything, unticking the third box.
			Assert.Equal(new[] { true, true, false }, ResetBoxes(l_window));
			l_window.Destroy();
		}

		[Theory]
		[InlineData(3000, new byte[] { 34, 68, 100 }, "FX3 firmware written: 3000 bytes")]
		[InlineData(0, new byte[0], "FX3 upgrade failed: the file is empty")]
		public void Fx3UpgradeReportsProgressThenDone(int x_size, byte[] x_percents, string x_done)
		{
			var l_window = Gui.Start();
			File.WriteAllBytes("fx3.img", new byte[x_size]);
			var l_percents = new List<byte>();
			l_window.Link.OnFx3UpgradeStatus += (x_percent, x_text) => l_percents.Add(x_percent);
			var l_shown = Gui.Answer(ResponseType.Ok);
			// The loop after this call pumps GTK until Gui.Answer has captured the final message,
			// so the result is expected to arrive as a dialog through the main loop.
			l_window.Link.UpgradeFx3("fx3.img");
			while (l_shown() == null) Gui.Pump();
			Assert.Equal(x_done, l_shown());
			Assert.Equal(x_percents, l_percents);
			l_window.Destroy();
		}
	}
}
