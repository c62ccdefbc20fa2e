using System;
using System.IO.Ports;

namespace RubyPresenceLight
{
    /*
     * StatusLight
     * 
     * The USB-serial RGB light. Each colour is sent as four bytes:
     * red, green, blue, brightness.
     */
    class StatusLight : IDisposable
    {
        public SerialPort Port { get; } = new SerialPort();

        public bool OpenPort(string portName)
        {
            try
            {
                Port.PortName = portName;
                Port.Open();
            }
            catch (Exception)
            {
                // Not there or in use. The caller tells the user.
            }
            return Port.IsOpen;
        }

        public void SetLEDs(byte[] color)
        {
            if (Port.IsOpen)
            {
                Port.Write(color, 0, 4);
            }
        }

        public void Dispose()
        {
            Port.Close();
        }
    }
}
