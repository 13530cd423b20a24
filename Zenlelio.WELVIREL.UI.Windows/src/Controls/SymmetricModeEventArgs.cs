/*
 * Event arguments carrying one settable double, SymmetricValue, to handlers.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class SymmetricModeEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// SymmetricValue stays 0 until set after construction.
        /// </summary>
        public SymmetricModeEventArgs()
        {
        }

        #endregion


        #region Properties

        public double SymmetricValue { get; set; }

        #endregion
    }
}
