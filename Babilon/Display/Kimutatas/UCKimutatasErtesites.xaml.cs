/*
 * Lists the notifications (DBErtesites) of one device for a period. The base report runs
 * EszkozKimutatasErtesites by device id on a pool thread, and the device list is the base one of
 * the own devices.
 */
using System.Collections;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Eszköz értesítés: the rows of EszkozKimutatasRepository.EszkozKimutatasErtesites for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasErtesites : UCKimutatasEszkozLekerdezes
    {
        public UCKimutatasErtesites()
        {
            InitializeComponent();
            _init("Eszköz értesítés", dts, mddcbEszkoz, dataGrid);
        }

        /// <summary>
        /// Runs the default constructor first, so the elements are handed over before the device is
        /// stored and selected in the list.
        /// </summary>
        public UCKimutatasErtesites(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        protected override IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            return new ObservableCollection<DBErtesites>(r.EszkozKimutatasErtesites(device.Id, filter));
        }

        protected override IList _ures()
        {
            return new ObservableCollection<DBErtesites>();
        }
    }
}
