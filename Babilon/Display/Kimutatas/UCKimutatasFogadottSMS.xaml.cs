/*
 * Lists the SMS messages received by one device in a period. The base report runs
 * EszkozKimutatasFogadottSMS by device id on a pool thread and shows the DBFogadottSMS rows,
 * offering the base list of own devices.
 */
using System.Collections;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Fogadott SMS: the rows of EszkozKimutatasRepository.EszkozKimutatasFogadottSMS for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasFogadottSMS : UCKimutatasEszkozLekerdezes
    {
        public UCKimutatasFogadottSMS()
        {
            InitializeComponent();
            _init("Fogadott SMS", dts, mddcbEszkoz, dataGrid);
        }

        /// <summary>
        /// The chained default constructor runs _init first; only then can SelectEszkoz find the
        /// given device in the list.
        /// </summary>
        public UCKimutatasFogadottSMS(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        protected override IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            return new ObservableCollection<DBFogadottSMS>(r.EszkozKimutatasFogadottSMS(device.Id, filter));
        }

        protected override IList _ures()
        {
            return new ObservableCollection<DBFogadottSMS>();
        }
    }
}
