using TalsaTix.Devices.TalsaTixWeatherStationBazis;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using System;
using TalsaTix;
using TalsaTix.Devices;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Egy Node-hoz tartozó származtatott adatok előállításához szükséges adatok és állapotok.
    /// </summary>
    public class NodeSzarmaztatottAdatHelper
    {
        /// <summary>
        /// aktuális eszköz az adatbázisból
        /// </summary>
        public DBDevice DBDevice;
        /// <summary>
        /// Utólsó napló file nyitási ideje
        /// </summary>
        public DateTime DTUtolsoNaploFile;
        /// <summary>
        /// A file sorszáma
        /// </summary>
        public UInt32 UtolsoFileSorszam;

        /// <summary>
        /// A származtatott adatok generálásának logikai ideje
        /// </summary>
        public DateTime DTSzarmaztatottAdatGeneralasLogic;

        /// <summary>
        /// A következő 10PercAdat generálási ideje
        /// </summary>
        public DateTime DTSzarmaztatottAdatKeszites10PercLogic;

        /// <summary>
        /// A következő napi generálási ideje
        /// </summary>
        public DateTime DTSzarmaztatottAdatKeszitesNapiLogic;

        /// <summary>
        /// A következő órás generálási ideje
        /// </summary>
        public DateTime DTSzarmaztatottAdatKeszitesOraiLogic;

        /// <summary>
        /// A következő havi generálási ideje
        /// </summary>
        public DateTime DTSzarmaztatottAdatKeszitesHaviLogic;


        /// <summary>
        /// A mérés adatok egy DeviceInformation-ben tárolva
        /// </summary>
        public DeviceInformation DeviceInformation;
        /// <summary>
        /// a mérés adatok egy DisplayBasePacketWithData-ban tárolva
        /// </summary>
        public DisplayBasePacketWithData DBPWD;
        /// <summary>
        /// DeviceInformation megváltozott
        /// </summary>
        public bool IsDeviceInformationChanged;
        /// <summary>
        /// PC oldali paraméterek
        /// </summary>
        public ParametersPC ParametersPC;

        /// <summary>
        /// az eszköz paraméterei
        /// </summary>
        public AParameters Parameters;

        /// <summary>
        /// PC által számolt eszköz hibák
        /// </summary>
        public long EszkozHibaPC;

        /// <summary>
        /// PC által számolt eszköz szenzor hibák
        /// </summary>
        public long EszkozSzenzorHibaPC;

        /// <summary>
        /// eszköz hibák
        /// </summary>
        public HibaItemList HibaItemList;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public NodeSzarmaztatottAdatHelper(UInt32 bazisId, DBDevice device, DBCsatlakozas csatlakozas, AParameters p, ParametersPC ppc, UInt32 utolsoFileSorszam = 0, long eszkozHibaPC = 0, long eszkozSzenzorHibaPC = 0)
        {
            // With a null device, only DBDevice is set and every other field keeps its default
            // (null or zero), so callers must check before use.
            this.DBDevice = device;
            if (this.DBDevice != null)
            {
                this.DeviceInformation = new DeviceInformation(this.DBDevice);
                
                // Set to version 2 here, whatever the stored device holds.
                this.DeviceInformation.Verzio = 2;
                //A bázis azonosítója, amelyen keresztül az eszköz bejelentkezett
                (this.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId = bazisId;

                // A copy is kept, so later changes to the caller's connection object do not reach
                // this node.
                this.DeviceInformation.DBCsatlakozas = (DBCsatlakozas)csatlakozas.Copy();

                this.DBPWD = new DisplayBasePacketWithData((byte)2, this.DBDevice.Id, this.DeviceInformation);

                // Parameters are kept by reference, not copied, so they are shared with the
                // caller.
                this.Parameters = p;
                
                this.ParametersPC = ppc;
                //HibaItemList inicializálása
                this.HibaItemList = new HibaItemList();
                // Only once the list has been filled can error types be looked up by code.
                InitHibaItemList(this.HibaItemList);

                //PC számolt hiba aktuális értékek
                this.EszkozHibaPC = eszkozHibaPC;
                this.EszkozSzenzorHibaPC = eszkozSzenzorHibaPC;
            }
        }

        /// <summary>
        /// Statikus eljárás a HibaItemList feltöltésére
        /// </summary>
        public static void InitHibaItemList(HibaItemList hibaItemList)
        {
            HibaItem hibaItem = new HibaItem(258);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(259);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(508);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(526);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(512);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(504);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(516);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(520);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
            
            hibaItem = new HibaItem(765);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(743);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(745);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(747);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(749);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(761);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(751);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(753);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(755);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(757);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(759);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(763);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(778);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);

            hibaItem = new HibaItem(783);
            hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);


        }
    }
}
