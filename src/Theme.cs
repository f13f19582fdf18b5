/*
 * Form colours, black on white by default, with one settable static theme that forms read.
 */
using System.Drawing;

namespace Garretor.Windows
{
    public class Theme
    {
        public static Theme CurrentTheme { get; set; } = new Theme();

        public Color FormForeColor { get; set; } = Color.Black;

        public Color FormBackColor { get; set; } = Color.White;
    }
}
