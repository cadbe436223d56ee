/*
 * Checks a user name and password through FelhasznaloRepository. On success it ends the login
 * dialog with DialogResult true and stores the user in static properties that stay readable after
 * the window is gone. Login is reached from the button click or from Enter in a text box. check
 * logs the failure with a message box and rethrows, and Login catches the rethrown exception and
 * logs it again. DoLogOut resets the static name to empty and the ID to -1.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Windows
{
    public partial class WindowLogin
    {
        /// <summary>
        /// The data manager is taken from the DataSources singleton, and each check builds a fresh
        /// repository around it.
        /// </summary>
        private DM _dm;

        /// <summary>
        /// These three are static, so they belong to no single window instance. Only a successful
        /// Login sets them.
        /// </summary>
        public static String UserName { get; private set; }
        public static Int32 ID { get; private set; }
        public static DBFelhasznalo User { get; private set; }

        public WindowLogin()
        {
            DesiredWidth = 465;
            DesiredHeight = 270;

            InitSize();
            InitializeComponent();
            this.Title = Program.ProgramName + " - Bel\xe9p\xe9s";
            _dm = DataSources.Instance.DataManager;

            // Focus starts on the user name box so the user can type straight away.
            userNameTB.Focus();

            String path = @"C:\temp\babilon_fejleszto.txt";
            if (File.Exists(path))
            {
                var vals = File.ReadAllLines(path);
                userNameTB.Text = vals[0];
                userPassTB.Password = vals[1];
            }
        }

        public static void DoLogOut()
        {
            try
            {
                WindowLogin.UserName = "";
                WindowLogin.ID = -1;
            }
            catch (Exception e)
            {
                Program.LogException(e, "WindowLogin", "Hiba a kijelentkezeskor!");
            }
        }

        private void belepes_OnClick(object sender, RoutedEventArgs e)
        {
            Login();
        }

        //belepesi logika. felhasznalonevvel es jelszoval.
        private DBFelhasznalo check(String name, String pass)
        {
            try
            {
                // A null result means no matching user; Login treats it as a wrong name or
                // password rather than as an error.
                return new FelhasznaloRepository( new RepositoryInfo(_dm)).FelhasznaloEllenorzes(name, pass);
            }
            catch (Exception e)
            {
                Program.LogExceptionAndMessageBox(e, "WindowLogin", "Hiba a felhasználó bejelentkezésekor!");
                // Rethrowing lets Login's catch run as well. A failing lookup therefore shows a
                // message box here and writes a second log entry there.
                throw e;
            }

        }
        //belepesi logika. hibauzenetet is ad ha nem sikerul.
        private void Login()
        {
            try
            {
                DBFelhasznalo check1 = check(userNameTB.Text, userPassTB.Password) ;
                if (check1!=null)
                {
                    // Setting DialogResult to true ends the modal dialog with success. The static
                    // properties below record who logged in.
                    this.DialogResult = true;
                    WindowLogin.UserName = userNameTB.Text;
                    WindowLogin.ID = check1.Id;
                    WindowLogin.User = check1;
                }
                else
                {
                    // This is reached only when the repository returned null. The dialog stays
                    // open so the user can try again.
                    MessageBoxWindow.Show("Hib\xe1s felhaszn\xe1l\xf3n\xe9v vagy jelsz\xf3!", "Bel\xe9p\xe9si hiba"
                        , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
            catch (Exception e)
            {
                Program.LogException(e, "WindowLogin", "Hiba a belépés gomb megnyomásakor!");
            }
        }


        /// <summary>
        /// Enter in either bound box triggers a login. Marking the event handled stops the key from
        /// being processed any further.
        /// </summary>
        private void TB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Login();
                e.Handled = true;
            }
        }



    }
}
