/*
 * Gives developers a window for sending raw SQL to the database through one FejlesztoRepository
 * created in the constructor. Three text boxes each pair with a button and a Return-key shortcut.
 * One runs a statement and reads nothing back. One shows a single returned value in a label. One
 * runs a query whose result arrives as XML text, is loaded into a DataTable and is shown in the
 * grid. Fixed catalogue queries list tables, views and stored procedures through the same grid
 * path. The working handlers catch every exception and report it through
 * Program.LogExceptionAndMessageBox.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Data;
using System.IO;
using TalsaTix;
using TalsaTix.WPF.Windows;
using TalsaTix.WPF;
using TalsaTix.DatabaseManager;
using TalsaTix.Communications;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowFejlesztoCommand.xaml
    /// </summary>
    public partial class WindowFejlesztoCommand : MyWindow
    {
        /// <summary>
        /// Shared by all the handlers and assigned once in the constructor, so it is set before any
        /// button can be clicked.
        /// </summary>
        private TalsaTix.DatabaseManager.FejlesztoRepository _repoFejleszto;

        public WindowFejlesztoCommand()
        {
            // Must come first because tbCommand, tbSelect and the other controls stay null until
            // the XAML is loaded.
            this.InitializeComponent();

            Title = string.Format("Fejlesztői SQL utasítás");
            tbCommand.Focus();
            // Sample statements fill the three boxes; they only run when the user presses a button
            // or Return.
            tbSelect.Text = "select first 1000 t1.* from naplo_rekord_kullancs2 t1";
            tbCommandOne.Text = "select count(t1.id) from felhasznalo t1";
            tbCommand.Text = "update felhasznalo t1 set t1.sms_ertesites = 1 where t1.id = 1";

            
            _repoFejleszto = new FejlesztoRepository(Babilon.Display.DataSources.Instance.CreateRepositoryInfo());
            
        }


        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only null or empty text is rejected here; other input goes to the database and
                // any error lands in the catch.
                if (string.IsNullOrEmpty(tbCommand.Text))
                {
                    MessageBoxWindow.Show("Nem adott meg utasítást!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Nothing is read back, so success means only that the call did not throw.
                _repoFejleszto.FejlesztoCommand(tbCommand.Text);
                MessageBoxWindow.Show("Parancs sikeresen végrehajtva!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // ex.ToString() puts the full exception, including its stack trace, into the shown
                // message.
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", string.Format("Hiba a fejlesztői parancs kiadásakor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void tbCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the command instead of reaching the text box. Passing null for both
            // arguments works because bOK_Click uses neither, and Handled stops further processing
            // of the key.
            if (e.Key == Key.Return)
            {
                bOK_Click(null, null);
                e.Handled = true;
            }
        }

        private void bOKOne_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(tbCommandOne.Text))
                {
                    MessageBoxWindow.Show("Nem adott meg utasítást!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The returned value goes straight into the label's Content. With the default
                // count query, for example, the label shows the number of rows in felhasznalo.
                lResult.Content = _repoFejleszto.FejlesztoCommandOne(tbCommandOne.Text);
                MessageBoxWindow.Show("Parancs sikeresen végrehajtva!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKOne_Click", string.Format("Hiba a fejlesztői parancs kiadásakor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void tbCommandOne_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bOKOne_Click(null, null);
                e.Handled = true;
            }
        }

        private void bOKSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(tbSelect.Text))
                {
                    MessageBoxWindow.Show("Nem adott meg lekérdezést!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The repository returns the result set as XML text, which is turned back into a
                // table before display.
                string s = _repoFejleszto.FejlesztoLekerdezes(tbSelect.Text);
                DataTable dt = _createDataTableFromString(s);

                _refreshDataGrid(dt);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKSelect_Click", string.Format("Hiba a fejlesztői lekérdezéskor! HIBA: {0}", ex.ToString()), null);
            }
        }


        private void _refreshDataGrid(DataTable dt)
        {
            // Clearing first stops the previous query's columns from staying next to the new ones.
            dg.Columns.Clear();
            foreach (DataColumn col in dt.Columns)
            {
                // Each column binds by its column name, which the DataRowView rows produced by the
                // DataView resolve to that field's value.
                DataGridTextColumn c = new DataGridTextColumn()
                {
                    Header = col.ColumnName,
                    Binding = new Binding(col.ColumnName)
                };

                dg.Columns.Add(c);
            }

            // The DataView gives the grid one row view per table row for the bindings above.
            dg.ItemsSource = dt.AsDataView();
        }

        private void tbSelect_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return runs the query in the same way as the other boxes; the handler ignores
                // the null arguments.
                bOKSelect_Click(null, null);
                e.Handled = true;
            }
        }

        private void bInit_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bInit_Click", string.Format("Hiba az adatbázis inicializálásakor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void bTableNames_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Relations without view BLR are base tables, and the system-flag test leaves out
                // the database's own catalogue relations.
                string sqlCommandText = @"select rdb$relation_name from rdb$relations where rdb$view_blr is null and (rdb$system_flag is null or rdb$system_flag = 0);";

                string s = _repoFejleszto.FejlesztoLekerdezes(sqlCommandText);
                DataTable dt = _createDataTableFromString(s);

                _refreshDataGrid(dt);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bTableNames_Click", string.Format("Hiba a tábla nevek lekérdezéskor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void bViewNames_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the opposite test to the table query: relations that have view BLR are
                // views.
                string sqlCommandText = @"select rdb$relation_name from rdb$relations where rdb$view_blr is not null and (rdb$system_flag is null or rdb$system_flag = 0);";

                string s = _repoFejleszto.FejlesztoLekerdezes(sqlCommandText);
                DataTable dt = _createDataTableFromString(s);

                _refreshDataGrid(dt);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bViewNames_Click", string.Format("Hiba a nézettábla nevek lekérdezéskor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void bStoredProcedures_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same system-flag filter keeps only user-defined procedures.
                string sqlCommandText = @"SELECT rdb$Procedure_name FROM rdb$procedures WHERE rdb$system_flag IS NULL OR rdb$system_flag = 0;";

                string s = _repoFejleszto.FejlesztoLekerdezes(sqlCommandText);
                DataTable dt = _createDataTableFromString(s);

                _refreshDataGrid(dt);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bStoredProcedures_Click", string.Format("Hiba a tárolt eljárás nevek lekérdezéskor! HIBA: {0}", ex.ToString()), null);
            }
        }

        /// <summary>
        /// Shared by the query button and the three catalogue buttons to rebuild the repository's
        /// XML text as a DataTable.
        /// </summary>
        private DataTable _createDataTableFromString(string s)
        {
            DataTable dt = new DataTable();

            using (StringReader reader = new StringReader(s))
            {
                // DataTable.ReadXml needs the XML to carry its own schema; if it doesn't, the call
                // throws and the calling handler's catch reports it.
                dt.ReadXml(reader);
            }

            return dt;
        }

        private void bOKBLOB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string command = tbCommandBLOB.Text;
                if (string.IsNullOrEmpty(command))
                {
                    MessageBoxWindow.Show("Nem adott meg utasítást!", Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string data = tbBLOB.Text;
                // Spaces are removed anywhere in the text, but Trim only removes line breaks at
                // the ends. For example, "0A 1B FF" becomes "0A1BFF" before it is converted to
                // three bytes.
                data = data.Trim();
                data = data.Replace(" ", "");
                byte[] dataBinary = Packets.GetByteArrayFromHexText(data);

                // The command text and the converted bytes are passed on together.
                _repoFejleszto.FejlesztoCommandBlob(command, dataBinary);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKBLOB_Click", string.Format("Hiba a blob mező frissítésekor! HIBA: {0}", ex.ToString()), null);
            }
        }

        private void bMemoryComboBoxLoad_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bMemoryComboBox_Click(object sender, RoutedEventArgs e)
        {

        }

    }
}
