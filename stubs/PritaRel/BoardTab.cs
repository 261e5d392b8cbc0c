// Stand-in for the maker's board library (tabs): the Board tab that connects the board and runs
// the DAQ, and the Debug tab for board registers.
using System;
using Gdk;
using Gtk;
using PritaRel.Board;
using PritaRel.Tools;

namespace PritaRel.GuiTools
{
    public class BoardTab : VBox
    {
        // Blank placeholders for the maker's pictures.
        public static Pixbuf LibIcon { get; } = Blank(32, 32, 0x3060a0ff);
        public static Pixbuf LibImageUsb { get; } = Blank(80, 80, 0x30a060ff);
        public static Pixbuf LibImageDramedor { get; } = Blank(120, 60, 0x909090ff);

        public VBox VboxApplication { get; } = new VBox(false, 6);
        public event Action<string> OnMismatchFwVersionDetected;
        public event Action<bool> OnDaqBlink;

        public bool AutoBoardIdEnabled
        {
            get { return m_autoBoardId.Active; }
            set { m_autoBoardId.Active = value; }
        }

        public string DaqFilename
        {
            get { return m_daqFilename.Text; }
            set { m_daqFilename.Text = value ?? string.Empty; }
        }

        private readonly CheckButton m_autoBoardId = new CheckButton("Auto Board ID");
        private readonly Button m_connect = new Button("Connect");
        private readonly Label m_status = new Label("Not connected");
        private readonly Entry m_daqFilename = new Entry { WidthChars = 50 };
        private BoardLink m_link;
        private ILibSettings m_settings;

        private static Pixbuf Blank(int x_width, int x_height, uint x_rgba)
        {
            var l_pixbuf = new Pixbuf(Colorspace.Rgb, true, 8, x_width, x_height);
            l_pixbuf.Fill(x_rgba);
            return l_pixbuf;
        }

        public BoardTab() : base(false, 6)
        {
            BorderWidth = 6;
            var l_board = new HBox(false, 6);
            l_board.PackStart(m_autoBoardId, false, false, 0);
            l_board.PackStart(m_connect, false, false, 0);
            l_board.PackStart(m_status, false, false, 0);
            PackStart(l_board, false, false, 0);

            var l_daq = new HBox(false, 6);
            l_daq.PackStart(new Label("DAQ file"), false, false, 0);
            l_daq.PackStart(m_daqFilename, false, false, 0);
            PackStart(l_daq, false, false, 0);
            PackStart(VboxApplication, false, false, 0);
        }

        public void Initialize(BoardLink x_link, ILibSettings x_settings, string x_daqFilename)
        {
            m_link = x_link;
            m_settings = x_settings;
            DaqFilename = x_daqFilename;
        }

        public void SetGuiEnable(GuiEnable x_en)
        {
        }
    }

    public class DebugTab : VBox
    {
        private BoardLink m_link;

        public DebugTab() : base(false, 6)
        {
        }

        public void Initialize(BoardLink x_link)
        {
            m_link = x_link;
        }
    }
}
