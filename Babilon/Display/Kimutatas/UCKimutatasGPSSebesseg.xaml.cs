/*
 * Shows the GPS speed rows (DBKimutatasUtvonal) of one device for a period. The base report runs
 * EszkozKimutatasGPSSebesseg with the device id and type id on a pool thread, and it offers only
 * the devices of GetIMozgasSajatEszkozok.
 */
using System.Collections;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Eszköz GPS sebesség: the rows of EszkozKimutatasRepository.EszkozKimutatasGPSSebesseg for the chosen device and period.
    /// </summary>
    public partial class UCKimutatasGPSSebesseg : UCKimutatasEszkozLekerdezes
    {
        public UCKimutatasGPSSebesseg()
        {
            InitializeComponent();
            _init("Eszköz GPS sebesség", dts, mddcbEszkoz, dataGrid);
        }

        /// <summary>
        /// Chains to the default constructor so that _init has run before the device is stored;
        /// SelectEszkoz then picks the device if the list holds it.
        /// </summary>
        public UCKimutatasGPSSebesseg(DeviceInformation di) : this()
        {
            _device = di.DBDevice;
            SelectEszkoz();
        }

        protected override IList _lekerdezes(DBDevice device, FilterDateTime filter)
        {
            EszkozKimutatasRepository r = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            return new ObservableCollection<DBKimutatasUtvonal>(r.EszkozKimutatasGPSSebesseg(device.Id, device.EszkozTipus.Id, filter));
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
