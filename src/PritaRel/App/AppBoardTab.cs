/*
 * Builds the board readout options panel: three check boxes are packed into a caller-supplied box
 * and preset from a CheckDaq value. Write-only setters let other code tick the boxes later.
 * SetDaqOptions reads the boxes at start time and, if any is ticked, makes one call on the given
 * board link.
 */
using PritaRel.GuiTools; using PritaRel.Graphics; using PritaRel.Tools; using PritaRel.Board; 
using Gtk; 


namespace PritaRel.App
{
    public class AppBoardTab
    {
        //**** Options
        public struct CheckDaq
        {
            /// <summary>
            /// Initial states for the three check boxes, read only once by the constructor, so
            /// changing a CheckDaq afterwards does not change the panel.
            /// </summary>
            public bool m_resetFifo;
            public bool m_resetCounters;
            public bool m_resetSigStartReadout;
        }

        //****************************************** Board readout tab **************************************//
        CheckButton chkResetFifo;
        CheckButton chkResetCounters;
        CheckButton chkResetSigStartReadout;

        public bool EnableResetFifos { set { chkResetFifo.Active = value; } }
        public bool EnableResetCounters { set { chkResetCounters.Active = value; } }
        public bool EnableResetSigStartReadout { set { chkResetSigStartReadout.Active = value; } }

        //**************************************************************************//
        public AppBoardTab(VBox x_box, CheckDaq x_checkDaq)
        {
            chkResetFifo = new CheckButton("Reset Fifos before Start");
            x_box.PackStart(chkResetFifo, false, false, 0);
            chkResetFifo.Active = x_checkDaq.m_resetFifo;

            chkResetCounters = new CheckButton("Reset Counters before Start");
            x_box.PackStart(chkResetCounters, false, false, 0);
            chkResetCounters.Active = x_checkDaq.m_resetCounters;

            chkResetSigStartReadout = new CheckButton("Reset 'Readout Signal Start' before Start");
            x_box.PackStart(chkResetSigStartReadout, false, false, 0);
            chkResetSigStartReadout.Active = x_checkDaq.m_resetSigStartReadout;
        }

        public void SetDaqOptions(BoardLink x_link)
        {
            // With no box ticked nothing is sent; otherwise the same SetDirectParameters call is
            // made whichever boxes are ticked, then the calling thread waits 20 ms.
            if (!chkResetFifo.Active && !chkResetCounters.Active && !chkResetSigStartReadout.Active) return;
            x_link.SetDirectParameters();
            System.Threading.Thread.Sleep(20);
        }

    }
}
