// Stand-in for the maker's board library (protocol): frames a command for one board over the USB
// link, checks its answer and throws when it failed or is missing.
using System;
using System.Linq;
using System.Text;
using UFE_PritaRel.USB;
using Command = UFE_PritaRel.USB.UFE_USB.Command;

namespace UFE_PritaRel.Protocol
{
	public class UFE_Protocol
	{
		public byte Board { get; }
		public Action<string> ExceptionHandle { get; }

		private readonly UFE_USB m_usb;

		/// <summary>The application hands in no request or answer log.</summary>
		public UFE_Protocol(UFE_USB x_usb, byte x_board, Action<string> x_requestLog, Action<string> x_answerLog, Action<string> x_exceptionHandle)
		{
			m_usb = x_usb;
			Board = x_board;
			ExceptionHandle = x_exceptionHandle;
		}

		/// <summary>The answer's payload. The link is shared by the GUI and worker threads.</summary>
		private byte[] Send(Command x_command, params byte[] x_payload)
		{
			var l_request = new[] { Board, (byte)x_command }.Concat(x_payload).ToArray();
			byte[] l_answer;
			lock (m_usb) l_answer = m_usb.Transfer(l_request);
			if (l_answer == null || l_answer.Length == 0) throw new TimeoutException($"Board {Board} did not answer {x_command}");
			if (l_answer[0] != 0) throw new InvalidOperationException($"Board {Board} refused {x_command} (status {l_answer[0]})");
			return l_answer.Skip(1).ToArray();
		}

		public void SetBoardId(byte x_id) => Send(Command.SetBoardId, x_id);
		public void WriteArray(byte x_index, byte[] x_data) => Send(Command.WriteArray, new[] { x_index }.Concat(x_data).ToArray());
		public byte[] ReadArray(byte x_index) => Send(Command.ReadArray, x_index);
		public void WriteDirect(byte x_index, byte[] x_data) => Send(Command.WriteDirect, new[] { x_index }.Concat(x_data).ToArray());
		public void WriteUser(byte x_array, ushort x_index, ushort x_value) => Send(Command.WriteUser, x_array, 0, (byte)x_index, (byte)(x_index >> 8), (byte)x_value, (byte)(x_value >> 8));
		public uint ReadRegister(ushort x_address) => BitConverter.ToUInt32(Send(Command.ReadRegister, BitConverter.GetBytes(x_address)), 0);
		public void WriteRegister(ushort x_address, uint x_value) => Send(Command.WriteRegister, BitConverter.GetBytes(x_address).Concat(BitConverter.GetBytes(x_value)).ToArray());
		public void StartDaq() => Send(Command.StartDaq);
		public void StopDaq() => Send(Command.StopDaq);
		public byte[] ReadEvents() => Send(Command.ReadEvents);
		public void WriteEeprom(uint x_address, byte[] x_data) => Send(Command.WriteEeprom, BitConverter.GetBytes(x_address).Concat(x_data).ToArray());

		/// <summary>The firmware version; the mezzanine is empty when there is none.</summary>
		public string GetVersion(out string x_mezzanine)
		{
			var l_parts = Encoding.UTF8.GetString(Send(Command.GetVersion)).Split('\n');
			x_mezzanine = l_parts[1];
			return l_parts[0];
		}
	}
}
