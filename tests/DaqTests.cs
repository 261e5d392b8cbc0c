/*
 * Runs acquisition through the Start and Stop DAQ buttons against the simulated board, then reads
 * the written file back as fixed-size events, each starting with a 32-bit counter. Checks that the
 * counter restarts at zero on the next run only when the reset-counters setting is on, and that
 * the channel-selection dialog passes the ticked channels on to the processing callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Gtk;
using PritaRel.App;
using Xunit;

namespace PritaRel.Tests
{
	public class DaqTests
	{
		private const int m_eventSize = 4 + 64 * 2;

		/// <summary>The event counters written by one Start/Stop run.</summary>
		private static uint[] RunDaq(MainWindow x_window, string x_filename)
		{
			var l_ended = false;
			x_window.Link.OnDaqEnded += () => l_ended = true;
			x_window.DaqFilename = x_filename;
			var l_buttons = Gui.All(x_window).OfType<Button>().ToList();
			l_buttons.Single(x_button => x_button.Label == "Start DAQ").Click();
			Thread.Sleep(100);
			l_buttons.Single(x_button => x_button.Label == "Stop DAQ").Click();
			for (var i = 0; i < 500 && !l_ended; i++)
			{
				Gui.Pump();
				Thread.Sleep(10);
			}
			var l_data = File.ReadAllBytes(x_filename);
			Assert.Equal(0, l_data.Length % m_eventSize);
			Assert.False(Gui.Field<Image>(x_window, "imageUSB").Visible);
			return Enumerable.Range(0, l_data.Length / m_eventSize).Select(i => BitConverter.ToUInt32(l_data, i * m_eventSize)).ToArray();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CounterRestartsOnlyWhenResetIsTicked(bool x_reset)
		{
			var l_window = Gui.Start($"{{'AppSettings': {{'Readout': {{'ResetFifo': false, 'ResetCounters': {x_reset.ToString().ToLower()}, 'ResetSigStartReadout': false}}}}}}");
			var l_first = RunDaq(l_window, Path.GetFullPath("a.daq"));
			var l_second = RunDaq(l_window, Path.GetFullPath("b.daq"));
			Assert.NotEmpty(l_first);
			// Without reset the second run carries on from the first, so a first run ending at
			// counter 9 must start the second at 10.
			Assert.Equal(x_reset ? 0 : l_first.Last() + 1, l_second[0]);
			l_window.Destroy();
		}

		[Theory]
		[InlineData("1 3 5 7")]
		[InlineData("2")]
		public void DaqFileIsProcessedWithTheChosenChannels(string x_chosen)
		{
			var l_window = Gui.Start();
			File.WriteAllText("x.daq", "");
			string l_file = null;
			uint[] l_channels = null;
			Gui.Answer(ResponseType.Ok, x_dialog =>
			{
				// Ticks each check box whose label is one of the space-separated numbers, so "1 3
				// 5 7" ticks four boxes.
				foreach (var i_box in Gui.All(x_dialog).OfType<CheckButton>().Where(x_box => x_chosen.Split().Contains(x_box.Label))) i_box.Active = true;
			});
			new AppMenu(l_window, new AppSettings.Application()).ProcessDaqFileWithChannelSelection((x_file, x_selection) =>
			{
				l_file = x_file;
				l_channels = x_selection.Channels;
			}, "x.daq", true);
			Assert.Equal("x.daq", l_file);
			// The channels are compared in the order written, so they are expected to come back in
			// ascending order.
			Assert.Equal(x_chosen.Split().Select(uint.Parse), l_channels);
			l_window.Destroy();
		}
	}
}
