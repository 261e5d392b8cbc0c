// Stand-in for the maker's board library (board link): drives the board through UFE_Protocol and
// raises the events that the application follows.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using PritaRel.Config;
using PritaRel.GuiTools;
using PritaRel.Tools;
using UFE_PritaRel.Protocol;
using UFE_PritaRel.USB;

namespace PritaRel.Board
{
	public enum ConfigureMode { AsyncAll }

	public class BoardLink : IDisposable
	{
		public DataTreeRoot DataTree { get; }
		public MainThread MainThread { get; }
		public UserInput UserInput { get; }
		public UFE_Protocol Protocol { get; }

		public event Action OnDaqBeforeStart;
		public event Action OnDaqEnded;
		public event Action<GuiEnable> OnGuiEnabled;
		public event Action<string> OnFx3UpgradeDone;
		public event Action<byte, string> OnFx3UpgradeStatus;

		private readonly Func<bool> m_autoBoardId;
		private GuiEnable m_state = GuiEnable.NotConnected;
		private volatile bool m_stopDaq;

		public BoardLink(DataTreeRoot x_dataTree, BoardLibSettings x_settings, Func<UFE_USB, UFE_Protocol> x_protocol,
			MainThread x_mainThread, UserInput x_userInput, Func<bool> x_autoBoardId)
		{
			DataTree = x_dataTree;
			MainThread = x_mainThread;
			UserInput = x_userInput;
			m_autoBoardId = x_autoBoardId;
			Protocol = x_protocol(new UFE_USB());
		}

		private void SetState(GuiEnable x_state)
		{
			m_state = x_state;
			OnGuiEnabled?.Invoke(x_state);
		}

		/// <summary>Errors go to the protocol's exception handle.</summary>
		private void Guard(Action x_work)
		{
			try
			{
				x_work();
			}
			catch (Exception x_e)
			{
				Protocol.ExceptionHandle?.Invoke(x_e.Message);
			}
		}

		/// <summary>Runs on a worker thread, in the given state, then back to the state before.</summary>
		private void RunAsync(Action x_work, GuiEnable x_state = GuiEnable.Doing)
		{
			var l_before = m_state;
			SetState(x_state);
			new Thread(() =>
			{
				Guard(x_work);
				SetState(l_before);
			}) { IsBackground = true }.Start();
		}

		/// <summary>Each value MSB first in its Bits, one after the other.</summary>
		private static byte[] Pack(DataTreeArray x_array)
		{
			var l_bits = x_array.Vars.SelectMany(x_var => Enumerable.Range(1, x_var.Desc.Bits).Select(i => (x_var.Value >> (x_var.Desc.Bits - i) & 1) == 1)).ToList();
			var l_bytes = new byte[(l_bits.Count + 7) / 8];
			for (var i = 0; i < l_bits.Count; i++)
			{
				if (l_bits[i]) l_bytes[i / 8] |= (byte)(0x80 >> i % 8);
			}
			return l_bytes;
		}

		private byte IndexOf(DataTreeArray x_array) => (byte)DataTree.GuiRoots.IndexOf(x_array);

		/// <summary>The board's firmware version; sets the board's id first when the auto-board-id function says so.</summary>
		public string Connect()
		{
			try
			{
				if (m_autoBoardId()) Protocol.SetBoardId(Protocol.Board);
				var l_firmware = Protocol.GetVersion(out _);
				SetState(GuiEnable.Ready);
				return l_firmware;
			}
			catch
			{
				SetState(GuiEnable.NotConnected);
				throw;
			}
		}

		/// <summary>
		/// Sends the given arrays, else every one but the Direct ones; x_readBack compares what the
		/// board holds afterwards, and the direct parameters follow unless x_arraysOnly.
		/// </summary>
		public void BoardConfigure(ConfigureMode x_mode, DataTreeArray[] x_arrays = null, bool x_readBack = false, bool x_arraysOnly = false)
		{
			var l_arrays = x_arrays ?? DataTree.GuiRoots.Where(x_array => !x_array.Desc.Direct).ToArray();
			RunAsync(() =>
			{
				foreach (var i_array in l_arrays)
				{
					var l_data = Pack(i_array);
					Protocol.WriteArray(IndexOf(i_array), l_data);
					if (x_readBack && !Protocol.ReadArray(IndexOf(i_array)).SequenceEqual(l_data))
						throw new InvalidOperationException($"{i_array.Name}: the board holds other values than were sent");
				}
				if (!x_arraysOnly) SetDirectParameters();
			});
		}

		public void UpdateUserParameters(DataTreeVar x_var)
		{
			Guard(() => Protocol.WriteUser(IndexOf(x_var.Array), (ushort)x_var.Array.Vars.IndexOf(x_var), (ushort)x_var.Value));
		}

		/// <summary>Null when the board can't be read.</summary>
		public string GetFirmwareVersion(out string x_mezzanine)
		{
			string l_firmware = null, l_mezzanine = null;
			Guard(() => l_firmware = "Firmware " + Protocol.GetVersion(out l_mezzanine));
			x_mezzanine = string.IsNullOrEmpty(l_mezzanine) ? l_mezzanine : ", mezzanine " + l_mezzanine;
			return l_firmware;
		}

		public void SetDirectParameters()
		{
			foreach (var i_array in DataTree.GuiRoots.Where(x_array => x_array.Desc.Direct)) Protocol.WriteDirect(IndexOf(i_array), Pack(i_array));
		}

		/// <summary>The board's events are appended to the file on a worker thread until StopDaq.</summary>
		public void StartDaq(string x_filename)
		{
			OnDaqBeforeStart?.Invoke();
			Protocol.StartDaq();
			m_stopDaq = false;
			RunAsync(() =>
			{
				Guard(() =>
				{
					using (var l_file = File.Open(x_filename, FileMode.Append))
					{
						for (var l_last = false; !l_last; Thread.Sleep(50))
						{
							l_last = m_stopDaq;
							if (l_last) Protocol.StopDaq();
							var l_events = Protocol.ReadEvents();
							l_file.Write(l_events, 0, l_events.Length);
						}
					}
				});
				OnDaqEnded?.Invoke();
			}, GuiEnable.Measuring);
		}

		public void StopDaq()
		{
			m_stopDaq = true;
		}

		/// <summary>Writes the file to the board's EEPROM in chunks on a worker thread.</summary>
		public void UpgradeFx3(string x_filename)
		{
			RunAsync(() =>
			{
				string l_message;
				try
				{
					var l_data = File.ReadAllBytes(x_filename);
					if (l_data.Length == 0) throw new InvalidDataException("the file is empty");
					for (var l_done = 0; l_done < l_data.Length;)
					{
						var l_chunk = l_data.Skip(l_done).Take(1024).ToArray();
						Protocol.WriteEeprom((uint)l_done, l_chunk);
						l_done += l_chunk.Length;
						OnFx3UpgradeStatus?.Invoke((byte)(l_done * 100L / l_data.Length), $"{l_done} of {l_data.Length} bytes");
					}
					l_message = $"FX3 firmware written: {l_data.Length} bytes";
				}
				catch (Exception x_e)
				{
					l_message = "FX3 upgrade failed: " + x_e.Message;
				}
				OnFx3UpgradeDone?.Invoke(l_message);
			});
		}

		public void Dispose()
		{
			StopDaq();
		}
	}
}
