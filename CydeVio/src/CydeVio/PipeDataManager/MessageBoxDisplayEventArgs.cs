/*
 * Event data for a message request: error code, text arguments and a Cancel flag.
 */
using System;

namespace CydeVio.PipeDataManager
{
    public class MessageBoxDisplayEventArgs : EventArgs
    {
        public Error Error { get; set; }

        public string[] Parameters { get; set; }

        public bool Cancel { get; set; }
    }
}
