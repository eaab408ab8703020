/*
 * A mutable value type that groups a phase's description, duration, count limit, phase and cycle
 * numbers, channel, condition code and limit value with its start time and current count. Because
 * it is a struct, each assignment copies all fields.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using Obbera.Base;
using Obbera.Instrument;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.DB;
using Modul = Obbera.Modul;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Phase of the online logger
    /// </summary>

    struct OnlineLoggerPhase
    {
        public string Description;
        public int Duration;
        public int MaxCount;
        public int Phase;
        public int Cycle;
        public string Channel;
        public int Condition;
        public float Limit;
        public DateTime PhaseStarted;
        public int ActualCount;
    }
}
