// Stand-in for the maker's board library (protocol): frames a command for one board over the USB
// link and checks its answer.
using System;
using UFE_PritaRel.USB;

namespace UFE_PritaRel.Protocol
{
    public class UFE_Protocol
    {
        public byte Board { get; }
        public Action<string> ExceptionHandle { get; }

        private readonly UFE_USB m_usb;

        public UFE_Protocol(UFE_USB x_usb, byte x_board, Action<string> x_requestLog, Action<string> x_answerLog, Action<string> x_exceptionHandle)
        {
            m_usb = x_usb;
            Board = x_board;
            ExceptionHandle = x_exceptionHandle;
        }
    }
}
