/*
 * Shows where one device went in a period, as DBKimutatasUtvonal rows from EszkozKimutatasUtvonal,
 * and offers only the devices of GetIMozgasSajatEszkozok. Besides the base refresh button, four
 * shortcut methods set the period on the date selector and then run the same path as a refresh
 * click. Each shortcut therefore still needs a device chosen in the list and warns otherwise.
 */
using System.Collections;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Merre járt?: the rows of EszkozKimutatasRepository.EszkozKimutatasUtvonal for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasMerreJart : UCKimutatasEszkozLekerdezes
    {
        public UCKimutatasMerreJart()
        {
            InitializeComponent();
            _init("Merre járt?", dts, mddcbEszkoz, dataGrid);
        }

        /// <summary>
        /// Chains to the default constructor so that _init runs before the device is selected.
        /// </summary>
        public UCKimutatasMerreJart(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        /// <summary>
        /// Today's route. The period is set before the refresh, which reads it through
        /// RefreshDateTimeFilter and FDT.
        /// </summary>
        public void MerreJartMa()
        {
            dts.SelectToday();
            refresh_OnClick(null, null);
        }

        public void MerreJartTegnap()
        {
            dts.SelectYesterday();
            refresh_OnClick(null, null);
        }

        public void MerreJartAHeten()
        {
            dts.SelectThisWeek();
            refresh_OnClick(null, null);
        }

        public void MerreJartMultHeten()
        {
            dts.SelectLastWeek();
            refresh_OnClick(null, null);
        }

        protected override IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            return new ObservableCollection<DBKimutatasUtvonal>(r.EszkozKimutatasUtvonal(device.Id, device.EszkozTipus.Id, filter));
        }

        protected override IList _ures()
        {
            return new ObservableCollection<DBKimutatasUtvonal>();
        }

        protected override IEnumerable _eszkozok()
        {
            return DataSources.Instance.GetIMozgasSajatEszkozok();
        }
    }
}
