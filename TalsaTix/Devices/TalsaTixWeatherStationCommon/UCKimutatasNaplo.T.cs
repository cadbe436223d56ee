using System.Collections.Generic;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// The weather-station log report for one record type T: the query reads the device's log
    /// rows as T through TalsaTixWeatherStationCommonNaploRepository.
    /// </summary>
    public class UCKimutatasNaplo<T> : UCKimutatasNaplo where T : DBNaploRekord
    {
        public UCKimutatasNaplo(DeviceInformation di) : base(di)
        {
        }

        protected override void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            TalsaTixWeatherStationCommonNaploRepository r = new TalsaTixWeatherStationCommonNaploRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate del = r.EszkozKimutatasTalsaTixWeatherStationCommonFejlesztoiNaplo<T>;
            del.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }
    }
}
