using System;
using System.Windows.Forms;

namespace Garretor.Windows
{
    /// <summary>
    /// A form that takes the colours of Theme.CurrentTheme when it loads.
    /// </summary>
    public class ThemeForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            this.BackColor = Theme.CurrentTheme.FormBackColor;
            this.ForeColor = Theme.CurrentTheme.FormForeColor;
            base.OnLoad(e);
        }
    }
}
