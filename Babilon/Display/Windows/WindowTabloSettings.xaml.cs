/*
 * Edits a SettingsWindowTablo object in a dialog. On Loaded, SettingsLoad copies the settings'
 * enum values into combo box indices and the property copies into a list. Saving writes both back
 * and closes with DialogResult true. Cancel closes with false and writes nothing. The enums are
 * cast to and from SelectedIndex, so each combo box's item order must match the numeric values of
 * its enum.
 */
using TalsaTix.DatabaseManager;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowTabloSettings.xaml
    /// </summary>
    public partial class WindowTabloSettings : MyWindow
    {
        /// <summary>
        /// This is the caller's object, not a copy. SettingsSave changes it in place, so the caller
        /// sees the edits after a save.
        /// </summary>
        private SettingsWindowTablo _settings;
        public WindowTabloSettings(SettingsWindowTablo settings)
        {
            InitializeComponent();
            _settings = settings;
            Loaded += WindowTabloSettings_Loaded;
        }

        private void WindowTabloSettings_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsLoad();
        }

        public void SettingsLoad()
        {
            cbTabloMeret.SelectedIndex = (int)_settings.TabloMeret;
            cbTabloNezet.SelectedIndex = (int)_settings.TabloNezet;
            cbTabloMegjelenites.SelectedIndex = (int)_settings.TabloMegjelenites;
            cbAutomataScroll.IsChecked = _settings.IsAutomataScroll;
            cbAutomataScrollSebesseg.SelectedIndex = (int)_settings.AutomataScrollSebesseg;
            // Only properties the provider still knows by Id are listed. For example, an entry
            // with Id 5 that the provider no longer has is not shown, and it stays in the settings
            // unchanged.
            var osszes_tulajdonsag = DBTulajdonsagProvider.Instance.GetOsszesTulajdonsag();
            foreach (DBTulajdonsag dbt in _settings.DictTulajdonsag.Values)
            {
                if (osszes_tulajdonsag.ContainsKey(dbt.Id))
                    icTulajdonsagok.Items.Add(dbt.Copy());
            }
        }

        private void SettingsSave()
        {
            _settings.TabloMeret = (TabloMeret)cbTabloMeret.SelectedIndex;
            _settings.TabloNezet = (TabloNezet)cbTabloNezet.SelectedIndex;
            _settings.TabloMegjelenites = (TabloMegjelenites)cbTabloMegjelenites.SelectedIndex;
            // IsChecked is a nullable bool, and .Value requires it to hold true or false.
            _settings.IsAutomataScroll = cbAutomataScroll.IsChecked.Value;
            _settings.AutomataScrollSebesseg = (AutomataScrollSebesseg)cbAutomataScrollSebesseg.SelectedIndex;
            // Each edited copy replaces the original with the same Id. The ContainsKey check means
            // no new keys are ever added.
            foreach(DBTulajdonsag dbt in icTulajdonsagok.Items)
            {
                if(_settings.DictTulajdonsag.ContainsKey(dbt.Id))
                    _settings.DictTulajdonsag[dbt.Id] = dbt;
            }
        }

        private void mentes_OnClick(object sender, RoutedEventArgs e)
        {
            SettingsSave();
            // The settings are written before DialogResult closes the dialog.
            DialogResult = true;
        }

        private void megse_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
