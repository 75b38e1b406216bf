/*
 * Event data for RedirectHandler.Completed: a success flag and a payload, which on failure is the
 * exception.
 */
using System;
using System.Windows;

namespace Melnolio.Credit.Common
{
    public class RedirectCompletedEventArgs : EventArgs
    {
        public bool IsDone { get; set; }

        public object Data { get; set; }
    }
}
