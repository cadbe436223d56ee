/*
 * Shows the simplified route of one device. The base report runs
 * EszkozKimutatasEgyszerusitettUtvonal on a pool thread for the chosen device and period and puts
 * the DBKimutatasTapGPS rows in the grid. The device list offers only the devices from
 * GetIMozgasSajatEszkozok.
 */
using System.Collections;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Eszköz egyszerűsített útvonal: the rows of EszkozKimutatasRepository.EszkozKimutatasEgyszerusitettUtvonal for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasEgyszerusitettUtvonal : UCKimutatasEszkozLekerdezes
    {
        public UCKimutatasEgyszerusitettUtvonal()
        {
            InitializeComponent();
            _init("Eszköz egyszerűsített útvonal", dts, mddcbEszkoz, dataGrid);
        }

        /// <summary>
        /// Chains to the default constructor first, so _init has handed over the elements before
        /// the given device is stored and selected in the list.
        /// </summary>
        public UCKimutatasEgyszerusitettUtvonal(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        protected override IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            return new ObservableCollection<DBKimutatasTapGPS>(r.EszkozKimutatasEgyszerusitettUtvonal(device.Id, device.EszkozTipus.Id, filter));
        }

        protected override IList _ures()
        {
            return new ObservableCollection<DBKimutatasTapGPS>();
        }

        protected override IEnumerable _eszkozok()
        {
            return DataSources.Instance.GetIMozgasSajatEszkozok();
        }
    }
}
