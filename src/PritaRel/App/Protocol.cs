/*
 * Binds the base protocol to a USB link with board index 0 and an optional exception handler.
 */
using System;

using PritaRel.Graphics;

namespace PritaRel.App
{
    public class Protocol : UFE_PritaRel.Protocol.UFE_Protocol
    {
        private const byte m_defaultBoard = 0;

        public Protocol(UFE_PritaRel.USB.UFE_USB x_usb, Action<string> x_exceptionHandle = null) :
            base(x_usb, m_defaultBoard, null, null, x_exceptionHandle)
        {
        }
    }


}
