using System.Configuration;
using System.Drawing;

namespace Garretor.Dispenser
{
    public sealed class GlobalAssets
    {
        public static GlobalAssets Instance { get; } = new GlobalAssets();

        private GlobalAssets()
        {
        }

        /// <summary>
        /// The colour named by App.config's "EQPStatusColor.{status}" setting, or Transparent
        /// when that status has none.
        /// </summary>
        public Color GetEQPStatusColor(string status)
        {
            string name = ConfigurationManager.AppSettings["EQPStatusColor." + status];
            return name == null ? Color.Transparent : Color.FromName(name);
        }
    }
}
