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
		private readonly Button m_start = new Button("Start DAQ") { Sensitive = false };
		private readonly Button m_stop = new Button("Stop DAQ") { Sensitive = false };
		private bool m_blinkOn;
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
			m_connect.Clicked += (x_sender, x_args) => Connect();
			PackStart(l_board, false, false, 0);

			var l_daq = new HBox(false, 6);
			l_daq.PackStart(new Label("DAQ file"), false, false, 0);
			l_daq.PackStart(m_daqFilename, false, false, 0);
			var l_pick = new Button("...");
			l_pick.Clicked += (x_sender, x_args) =>
			{
				var l_filename = GuiHelpers.PickFileInLastDirectory(m_settings, DirectoryCategory.DaqWriteFile, "DAQ File", new[] { "DAQ file", "*.daq" }, "daq");
				if (l_filename != null) DaqFilename = l_filename;
			};
			m_start.Clicked += (x_sender, x_args) =>
			{
				if (DaqFilename == "") m_link.UserInput.Show("Choose a DAQ file first.", "Start DAQ");
				else m_link.StartDaq(DaqFilename);
			};
			m_stop.Clicked += (x_sender, x_args) => m_link.StopDaq();
			foreach (var i_button in new[] { l_pick, m_start, m_stop }) l_daq.PackStart(i_button, false, false, 0);
			PackStart(l_daq, false, false, 0);
			PackStart(VboxApplication, false, false, 0);
		}

		public void Initialize(BoardLink x_link, ILibSettings x_settings, string x_daqFilename)
		{
			m_link = x_link;
			m_settings = x_settings;
			DaqFilename = x_daqFilename;
			Connect();
		}

		/// <summary>Shows the board's id and firmware, or why it could not connect.</summary>
		private void Connect()
		{
			try
			{
				var l_firmware = m_link.Connect();
				var l_expected = m_link.DataTree.Desc.FirmwareVersion;
				m_status.Text = $"Board {m_link.Protocol.Board} connected, firmware {l_firmware}";
				OnMismatchFwVersionDetected?.Invoke(l_firmware == l_expected ? "" : $"Board firmware {l_firmware} differs from {l_expected}");
			}
			catch (Exception x_e)
			{
				m_status.Text = "Not connected: " + x_e.Message;
			}
		}

		public void SetGuiEnable(GuiEnable x_en)
		{
			m_connect.Sensitive = x_en == GuiEnable.NotConnected || x_en == GuiEnable.Ready;
			m_start.Sensitive = x_en == GuiEnable.Ready;
			m_stop.Sensitive = x_en == GuiEnable.Measuring;
			if (x_en == GuiEnable.Measuring) GLib.Timeout.Add(500, Blink);
		}

		/// <summary>Toggles while measuring, then ends off.</summary>
		private bool Blink()
		{
			m_blinkOn = m_stop.Sensitive && !m_blinkOn;
			OnDaqBlink?.Invoke(m_blinkOn);
			return m_stop.Sensitive;
		}
	}

	public class DebugTab : VBox
	{
		private BoardLink m_link;
		private readonly SpinButton m_address = new SpinButton(0, ushort.MaxValue, 1);
		private readonly SpinButton m_value = new SpinButton(0, uint.MaxValue, 1);
		private readonly Label m_result = new Label();

		public DebugTab() : base(false, 6)
		{
			BorderWidth = 6;
			var l_read = new Button("Read");
			l_read.Clicked += (x_sender, x_args) => Access(false);
			var l_write = new Button("Write");
			l_write.Clicked += (x_sender, x_args) => Access(true);
			var l_row = new HBox(false, 6);
			foreach (var i_widget in new Widget[] { new Label("Register address"), m_address, new Label("Value"), m_value, l_read, l_write, m_result })
				l_row.PackStart(i_widget, false, false, 0);
			PackStart(l_row, false, false, 0);
		}

		private void Access(bool x_write)
		{
			var l_address = (ushort)m_address.ValueAsInt;
			try
			{
				if (x_write) m_link.Protocol.WriteRegister(l_address, (uint)m_value.Value);
				else m_value.Value = m_link.Protocol.ReadRegister(l_address);
				m_result.Text = $"{(x_write ? "Wrote" : "Read")} {(uint)m_value.Value} at {l_address}";
			}
			catch (Exception x_e)
			{
				m_result.Text = x_e.Message;
			}
		}

		public void Initialize(BoardLink x_link)
		{
			m_link = x_link;
		}
	}
}
