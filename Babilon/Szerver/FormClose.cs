/*
 * Builds a borderless 300×80 form with no taskbar entry, showing a fixed wait message and an empty
 * bottom label that the caller fills through LProductVersion.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Babilon.Szerver
{
    /// <summary>
    /// A leállás alatt látható ablak.
    /// </summary>
    public class FormClose : Form
    {
        public Label LProductVersion;

        public FormClose()
        {
            LProductVersion = new Label() { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter };

            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 80);
            Text = Program.ProgramName;
            Controls.Add(new Label() { Text = "A program leáll, kérem várjon...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // Added last, the bottom label is docked first, so the message fills the space above
            // it.
            Controls.Add(LProductVersion);
        }
    }
}
