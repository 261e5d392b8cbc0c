// Plain stand-in for the board and its USB link, which are a device. It answers a request
// [board, command, payload...] with [status, payload...], or not at all when the board id is not
// its own, and prints one line a command. UFE_BOARD_FIRMWARE, UFE_BOARD_MEZZANINE and UFE_BOARD_ID
// set what it reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UFE_PritaRel.USB
{
	public class UFE_USB
	{
		public enum Command : byte { SetBoardId = 1, GetVersion, WriteArray, ReadArray, WriteUser, WriteDirect, ReadRegister, WriteRegister, StartDaq, StopDaq, ReadEvents, WriteEeprom }

		private byte m_id = byte.Parse(Environment.GetEnvironmentVariable("UFE_BOARD_ID") ?? "0");
		private readonly string m_firmware = Environment.GetEnvironmentVariable("UFE_BOARD_FIRMWARE") ?? "1.0";
		private readonly string m_mezzanine = Environment.GetEnvironmentVariable("UFE_BOARD_MEZZANINE") ?? "";
		private readonly Dictionary<int, byte[]> m_arrays = new Dictionary<int, byte[]>();
		private readonly Dictionary<int, byte[]> m_userParameters = new Dictionary<int, byte[]>();
		private readonly Dictionary<ushort, uint> m_registers = new Dictionary<ushort, uint>();
		private readonly byte[] m_eeprom = new byte[1 << 20];
		private readonly Queue<byte[]> m_fifo = new Queue<byte[]>();
		private readonly Random m_random = new Random();
		private uint m_eventCounter;
		private bool m_running;
		private DateTime m_lastEvent;

		/// <summary>While running, an event (counter, then 64 amplitudes) goes into the FIFO every 10 ms.</summary>
		private void FillFifo()
		{
			for (; m_running && m_lastEvent.AddMilliseconds(10) < DateTime.Now; m_lastEvent = m_lastEvent.AddMilliseconds(10))
				m_fifo.Enqueue(BitConverter.GetBytes(m_eventCounter++).Concat(Enumerable.Range(0, 64).SelectMany(x_channel => BitConverter.GetBytes((ushort)m_random.Next(4096)))).ToArray());
		}

		public byte[] Transfer(byte[] x_request)
		{
			var l_command = (Command)x_request[1];
			var l_payload = x_request.Skip(2).ToArray();
			Console.WriteLine($"UFE_USB: board {x_request[0]} {l_command} {l_payload.Length} bytes");
			if (x_request[0] != m_id && l_command != Command.SetBoardId) return null;
			var l_answer = new List<byte> { 0 };
			switch (l_command)
			{
				case Command.SetBoardId:
					m_id = l_payload[0];
					break;
				case Command.GetVersion:
					l_answer.AddRange(Encoding.UTF8.GetBytes(m_firmware + "\n" + m_mezzanine));
					break;
				case Command.WriteDirect:
					m_fifo.Clear();
					m_eventCounter = 0;
					goto case Command.WriteArray;
				case Command.WriteArray:
					m_arrays[l_payload[0]] = l_payload.Skip(1).ToArray();
					break;
				case Command.StartDaq:
				case Command.StopDaq:
					FillFifo();
					m_running = l_command == Command.StartDaq;
					m_lastEvent = DateTime.Now;
					break;
				case Command.ReadEvents:
					FillFifo();
					while (m_fifo.Count > 0) l_answer.AddRange(m_fifo.Dequeue());
					break;
				case Command.ReadArray:
					l_answer.AddRange(m_arrays.TryGetValue(l_payload[0], out var l_array) ? l_array : new byte[0]);
					break;
				case Command.WriteUser:
					m_userParameters[BitConverter.ToInt32(l_payload, 0)] = l_payload.Skip(4).ToArray();
					break;
				case Command.ReadRegister:
					l_answer.AddRange(BitConverter.GetBytes(m_registers.TryGetValue(BitConverter.ToUInt16(l_payload, 0), out var l_value) ? l_value : 0));
					break;
				case Command.WriteRegister:
					m_registers[BitConverter.ToUInt16(l_payload, 0)] = BitConverter.ToUInt32(l_payload, 2);
					break;
				case Command.WriteEeprom:
					Array.Copy(l_payload, 4, m_eeprom, BitConverter.ToInt32(l_payload, 0), l_payload.Length - 4);
					System.Threading.Thread.Sleep(5);
					break;
				default:
					l_answer[0] = 1;
					break;
			}
			return l_answer.ToArray();
		}
	}
}
