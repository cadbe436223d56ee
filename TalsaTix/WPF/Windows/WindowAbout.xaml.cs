/*
 * Shows an about box owned by the given parent window. One constructor fills the product name and
 * version from the executing assembly's name, and the other takes every label text and value from
 * the caller. Clicks on the web and email values hand fixed links to the shell. Both the OK button
 * and Dispose simply close the window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace TalsaTix.WPF.Windows
{
    /// <summary>
    /// Interaction logic for AboutStyledWindow.xaml
    /// </summary>
    public partial class WindowAbout : Window, IDisposable
    {
        /// <summary>
        /// Only the name and version are set here; the other labels keep their XAML content.
        /// Version.ToString gives all four parts, for example 1.0.0.0.
        /// </summary>
        public WindowAbout(Window _Parent)
        {
            InitializeComponent();
            this.Owner = _Parent;

            this.lProductName.Content = Assembly.GetExecutingAssembly().GetName().Name;
            this.lProgramVersionValue.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public WindowAbout(Window _Parent
            ,string productName
            , string versionText
            , string versionValue
            , string authorText
            , string authorValue
            , string contactsText
            , string emailText
            , string emailValue
            , string phoneText
            , string phoneValue)
        {
            InitializeComponent();
            this.Owner = _Parent;

            this.lProductName.Content = productName;
            this.lProgramVersionText.Content = versionText;
            this.lProgramVersionValue.Content = versionValue;
            this.lAuthorText.Content = authorText;
            this.lAuthorValue.Content = authorValue;
            this.lContactText.Content = contactsText;
            this.lEmailText.Content = emailText;
            // The email value is assigned to Text rather than Content, unlike the other labels, so
            // lEmailValue is a text-style control.
            this.lEmailValue.Text = emailValue;
            this.lPhoneText.Content = phoneText;
            this.lPhoneValue.Content = phoneValue;
        }

        private void _BOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Process.Start passes the link to the shell, which opens it with the system's default
        /// handler.
        /// </summary>
        private void lWebValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        private void lEmailValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:info@vendor.example");
        }


        public void Dispose()
        {
            this.Close();
        }
    }
}
