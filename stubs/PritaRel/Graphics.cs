// Stand-in for the maker's board library (graphics): the channel selection dialog.
using System.Linq;
using Gtk;
using PritaRel.Tools;

namespace PritaRel.Graphics
{
	public class ChannelSelectDialog : Dialog
	{
		private readonly CheckButton[] m_channels;

		/// <summary>A check box a channel, ticked when x_preset holds it.</summary>
		public ChannelSelectDialog(uint x_channels, AmplHistoPlot.ChannelsSelection x_preset)
		{
			Title = "Select Channels";
			var l_table = new Table(1, 8, true);
			m_channels = new CheckButton[x_channels];
			for (uint i = 0; i < x_channels; i++)
			{
				m_channels[i] = new CheckButton(i.ToString()) { Active = x_preset?.Channels.Contains(i) == true };
				l_table.Attach(m_channels[i], i % 8, i % 8 + 1, i / 8, i / 8 + 1);
			}
			VBox.PackStart(l_table, false, false, 6);
			AddButton(Stock.Cancel, ResponseType.Cancel);
			AddButton(Stock.Ok, ResponseType.Ok);
			ShowAll();
		}

		public AmplHistoPlot.ChannelsSelection SelectedChannels => new AmplHistoPlot.ChannelsSelection
		{
			Channels = Enumerable.Range(0, m_channels.Length).Where(i => m_channels[i].Active).Select(i => (uint)i).ToArray(),
		};
	}
}
