// Stand-in for the maker's board library (graphics): the channel selection dialog.
using System;
using Gtk;
using PritaRel.Tools;

namespace PritaRel.Graphics
{
    public class ChannelSelectDialog : Dialog
    {
        public ChannelSelectDialog(uint x_channels, AmplHistoPlot.ChannelsSelection x_preset)
        {
        }

        // Not implemented until the "DAQ" issue.
        public AmplHistoPlot.ChannelsSelection SelectedChannels => throw new NotImplementedException();
    }
}
