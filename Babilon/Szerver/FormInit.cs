/*
 * Builds a borderless 300×110 start form with two step rows, each a status picture beside a label,
 * and an empty version label at the bottom. The first row starts with the in-progress picture and
 * the second with the waiting one. The public fields let the caller swap the pictures and fill in
 * the version as the steps advance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Babilon.Szerver
{
    /// <summary>
    /// Indító ablak: a csatlakozás és a lekérdezés lépését mutatja, mindkettőhöz egy állapot képpel.
    /// </summary>
    public class FormInit : Form
    {
        public Label LProductVersion;
        public TableLayoutPanel TLPCsatlakozas;
        public TableLayoutPanel TLPLekerdezes;
        public PictureBox PB1;
        public PictureBox PB2;

        public FormInit()
        {
            LProductVersion = new Label() { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter };
            PB1 = new PictureBox() { Size = new Size(16, 16), Image = new Bitmap(Properties.Resources.inprogress) };
            PB2 = new PictureBox() { Size = new Size(16, 16), Image = new Bitmap(Properties.Resources.waiting) };
            TLPCsatlakozas = _createStep("Csatlakozás az adatbázishoz", PB1, TableLayoutPanelCellBorderStyle.Single);
            TLPLekerdezes = _createStep("Adatok lekérdezése", PB2, TableLayoutPanelCellBorderStyle.None);
            // _createStep places every row at Top 10; the second row moves to 40 so the two
            // 28-pixel rows do not overlap.
            TLPLekerdezes.Top = 40;

            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 110);
            Text = Program.ProgramName;
            Controls.Add(TLPCsatlakozas);
            Controls.Add(TLPLekerdezes);
            Controls.Add(LProductVersion);
        }

        /// <summary>
        /// Lays out one fixed-position row, with the picture in column 0 and an auto-sized label in
        /// column 1, using the given cell border.
        /// </summary>
        private static TableLayoutPanel _createStep(string text, PictureBox pb, TableLayoutPanelCellBorderStyle border)
        {
            TableLayoutPanel tlp = new TableLayoutPanel() { ColumnCount = 2, RowCount = 1, Left = 10, Top = 10, Width = 280, Height = 28, CellBorderStyle = border };
            tlp.Controls.Add(pb, 0, 0);
            tlp.Controls.Add(new Label() { Text = text, AutoSize = true }, 1, 0);
            return tlp;
        }
    }
}
