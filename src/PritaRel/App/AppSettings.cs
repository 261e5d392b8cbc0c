/*
 * Holds application settings as plain objects with field defaults; an Application instance creates
 * its own Board, Readout and Debug groups, so none of them starts null.
 */
namespace PritaRel.App
{
    internal static class AppSettings
    {
        public class Application
        {
            public Board Board = new Board();
            public Readout Readout = new Readout();
            public Debug Debug = new Debug();
        }

        public class Board
        {
            public bool AbsoluteChannelIndex = true;
        }

        public class Readout
        {
            public bool ResetFifo = true;
            public bool ResetCounters = true;
            public bool ResetSigStartReadout = true;
        }

        public class Debug
        {
            public bool TabVisible = true;
            public bool SerialPortTest = false;
        }

    }
}
