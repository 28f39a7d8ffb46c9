/*
 * Event data for a message-box request, carrying an Error, its parameters, and a Cancel flag.
 */
using System;
using Newtonsoft.Json;

namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// Custom MessageBox event arguments
    /// </summary>
    public class MessageBoxDisplayEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Error to be handled by the MessageBox
        /// </summary>
        public Error Error { get; set; }

        /// <summary>
        /// Parameters associated with the error
        /// </summary>
        public string[] Parameters { get; set; }

        /// <summary>
        /// Any handler receiving these arguments can set this; the class only stores it.
        /// </summary>
        public bool Cancel { get; set; }

        #endregion
    }
}
