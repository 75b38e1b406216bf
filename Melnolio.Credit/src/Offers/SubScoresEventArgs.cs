/*
 * Event data reporting success, a SubNum value limited to 0 through 65535 by its ushort type, and
 * CurrentScores.
 */
using System;

namespace Melnolio.Credit.Offers
{
    public class SubScoresEventArgs
        : EventArgs
    {
        public bool IsSuccess { get; set; }

        public ushort SubNum { get; set; }

        public int CurrentScores { get; set; }

    }
}
