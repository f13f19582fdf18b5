using System;
using System.Windows.Forms;

using Garretor.Dispenser.Entities.EQPStatuses;
using Garretor.Dispenser.UI.Forms.EQPStatuses;

namespace Garretor.Dispenser.UI
{
    internal static class Program
    {
        /// <summary>
        /// Charts the status records of the SQL text given as the first argument.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new FrmEQPStatusChart<EQPStatusType>(Tuple.Create(args.Length > 0 ? args[0] : null, DateTime.MinValue, DateTime.MaxValue)));
        }
    }
}
