namespace TalsaTix.DatabaseManager.Entities
{
    // Az ESZKOZ_NAPLO táblában az adat mező tipusát határozza meg
    public enum EszkozNaploAdat
    {
        /// <summary>
        /// The value tells how the ESZKOZ_NAPLO data field is read, so stored rows depend on these
        /// numbers never changing.
        /// </summary>
        ADAT_HEX_STRING_250 = 1,
        MOZGAS_RIASZTAS = 2,
        TAPFESZULTSEG_MEGVALTOZOTT_RIASZTAS = 3,
        HIVAS_RIASZTAS = 4,
        PANIK_RIASZTAS = 5,
        HIBA_BYTE = 7,
        GSZENZOR_HIBA = 8,
        RTC_HIBA = 9,
        SD_KARTYA_HIBA = 10,
        W1_HOMERO_HIBA = 11,
        GPS_HIBA = 12,
        GSM_HIBA = 13,
        FLASH_HIBA = 14,
        TAP = 15,
        GSM_BEKAPCSOLVA = 16,
        GSM_KAPCSOLAT_AKTIV = 17,
        GPRS_KAPCSOLAT_AKTIV = 18,
        GPS_VALOS = 19,
        RFID_BEKAPCSOLVA = 20,
        MOZGAS = 21,
        WATCHDOG_JELZES = 22,
        GSM_TERERO = 23,
        AKKU_SZINT_SZAZALEK = 24,
        TAPFESZULTSEG = 25,
        GPS_SEBESSEG = 26,
        GPS_MUHOLDAK_SZAMA = 27,
        GPS_SZELESSEG = 28,
        GPS_HOSSZUSAG = 29,
        KARTYA_SZAM = 30,
        KARTYA_SZABVANY = 31,
        IN11 = 32,
        IN10 = 33,
        IN02 = 34,
        KILOMETERORA = 35,
        RIASZTAS_BITEK = 36,
        STATUSZ_BITEK = 37,
        GSM_STATUSZ = 38,
        M_MOZGAS_INTENZITAS = 39,
        M_W1_HOMERSEKLET = 40,
        M_AT30_HOMERSEKLET = 41,
        M_SZINTJEL1 = 42,
        M_ANALOG_MULTI_IN0 = 43,
        M_ANALOG_MULTI_IN1 = 44,
        M_ANALOG_FENY = 45,
        M_FREKVENCIA_MULTI_IN0 = 46,
        M_FREKVENCIA_MULTI_IN1 = 47,
        M_MULTI_IN = 48,
        M_ANALOG_1_KONVERTALT = 49,
        M_ANALOG_2_KONVERTALT = 50,
        MOZGAS_JOGCIM = 51,
        M_ANALOG_MULTI_IN2 = 52,
        M_ANALOG_3_KONVERTALT = 53,
        M_FORDULATSZAM_1_ANALOG = 54,
        M_FORDULATSZAM_1_KONVERTALT = 55,
        BEMENETEK = 56,
        KIMENETEK = 57,
        HOMERSEKLET = 58,
        PAPIR_MERET = 59,
        CSO_ERME_1 = 60,
        CSO_ERME_2 = 61,
        CSO_ERME_3 = 62,
        CSO_ERME_4 = 63,
        CSO_ERME_5 = 64,
        CSO_ERME_6 = 65,
        CSO_PAPIR_1 = 66,
        CSO_PAPIR_2 = 67,
        CSO_PAPIR_3 = 68,
        CSO_PAPIR_4 = 69,
        CSO_PAPIR_5 = 70,
        CSO_PAPIR_6 = 71,
        ERME_GYUJTO = 72,
        PAPIR_GYUJTO = 73,
        EGYENLEG = 74,
        FIZETENDO_PARKOLASI_DIJ = 75,
        RENDSZAM = 76,
        BELEPESI_AZONOSITO = 77,
        JARMU_ID = 78,
        FIZETETT_OSSZEG = 79,
        POTDIJ_KISZABOTT = 80,
        POTDIJ_BEFIZETETT = 81,
        CEG_ID = 82,
        HOSSZ = 83,
        DIJ_KATEGORIA_ID = 84,
        JOGCIM_ID = 85,
        ELLENORIZENDO = 86,
        RENDSZAM_DATUM_IDO = 87,
        KARTYA_ID = 88,
        VONALKOD = 89,
        NYITVA = 90,
        NYOMTATO_STATUSZ = 91,
        FIZETENDO_POTDIJ = 92,
        PAPIR_GYUJTO_DARAB = 93,
        ERMEKEZELO_STATUSZ = 94,
        CCTALK_STATUSZ = 95,
        BENTTARTOZKODASI_IDO = 96,
        FELHASZNALO_ID = 97,
        SICK_STATUSZ = 98,
        TRIGGER_AKTIV = 99,
        TRIGGER_TICK = 100,
        TRIGGER_HOSSZ = 101,
        AUTO = 102,
        LOGIKAI_LEPES = 103,
        STATUSZ_BITEK_2 = 104,
        /// <summary>
        /// M_CR1000_ values hold weather station channels; most of them also appear in
        /// IMeteorologiaMeres.
        /// </summary>
        M_CR1000_DATA_1 = 105,
        M_CR1000_DATA_2 = 106,
        M_CR1000_DATA_3 = 107,
        M_CR1000_DATA_4 = 108,
        M_CR1000_BATTV = 109,
        M_CR1000_PTEMP_C = 110,
        M_CR1000_AIRTC = 111,
        M_CR1000_RH = 112,
        M_CR1000_SLRW = 113,
        M_CR1000_SLRKJ = 114,
        M_CR1000_T107_C = 115,
        M_CR1000_LWMW = 116,
        M_CR1000_LWMDRY = 117,
        M_CR1000_LWMCON = 118,
        M_CR1000_LWMWET = 119,
        M_CR1000_VW_1 = 120,
        M_CR1000_PA_US_1 = 121,
        M_CR1000_VW_2 = 122,
        M_CR1000_PA_US_2 = 123,
        M_CR1000_VW_3 = 124,
        M_CR1000_PA_US_3 = 125,
        M_CR1000_WS_MS = 126,
        M_CR1000_WINDDIR = 127,
        M_CR1000_RAIN_MM = 128,
        M_CR1000_RTIME_1 = 129,
        M_CR1000_RTIME_2 = 130,
        M_CR1000_RTIME_3 = 131,
        M_CR1000_RTIME_4 = 132,
        M_CR1000_RTIME_5 = 133,
        M_CR1000_RTIME_6 = 134,
        M_CR1000_RTIME_7 = 135,
        M_CR1000_RTIME_8 = 136,
        M_CR1000_RTIME_9 = 137,
        M_CR1000_DATA_5 = 138,
        M_CR1000_DATA_35 = 139,
        /// <summary>
        /// The _INT variants carry the same bit groups as RIASZTAS_BITEK and related fields in a
        /// wider integer.
        /// </summary>
        RIASZTAS_BITEK_INT = 140,
        HIBA_BITEK_INT = 141,
        M_SZENZOR_ALLAPOT = 142,
        M_SZENZOR_HIBA = 143,
        LORA_PKTRSSI = 144,
        LORA_CURRENTRSSI = 145,
        LORA_SNR = 146,
        BEACONLOST = 147,
        TAPFESZULTSEG_2 = 148,
        RADIO_ON_TIME = 149,
        FIFO_CNT = 150,
        MSG = 151,
        GSM_SOCKET_READY = 152,
        M_CR1000_AIRTC2 = 153,
        M_CR1000_RH2 = 154,
        M_CR1000_FROST = 155,
        M_SZENZOR_ALLAPOT_2 = 156,
        M_SZENZOR_HIBA_2 = 157,
        M_CR1000_T107_C_2 = 158,
        M_CR1000_T107_C_3 = 159,
        M_CR1000_WEC_1 = 160,
        M_CR1000_WEC_2 = 161,
        M_CR1000_WP_1 = 162,
        M_CR1000_WP_2 = 163,
        INPUT_RIASZRAS = 164,
        DS_HOMERSEKLET_RIASZTAS = 165,
        SHT_PARATARTALOM_RIASZTAS = 166,
        SHT_HOMERSEKLET_RIASZTAS = 167,
        DOOR_RASZTAS = 168,
        PING_RIASZTAS = 169,
        CHARGE_ERROR_RIASZTAS = 170,
        POWER_ERROR_RIASZTAS = 171,
        DS_HOMERSEKLET_HIBA = 172,
        ORNO_HIBA = 173,
        EEPROM_HIBA = 714,
        STS_HIBA = 175,
        SHT_HIBA = 176,
        TAVOLSAGMERO_HIBA = 177,
        INPUT_ALLAPOT_BITEK = 178,
        OUTPUT_ALLAPOT_BITEK = 179,
        SHT_ENABLED = 180,
        DS_ENABLED = 181,
        ORNO_MODULOK_MEGLETE = 182,
        /// <summary>
        /// UNACKNOWLEDGED_ entries pair with the alarm entries 164-171 in the same order.
        /// </summary>
        UNACKNOWLEDGED_INPUT_RIASZTAS = 183,
        UNACKNOWLEDGED_DS_HOMERSEKLET_RIASZTAS = 184,
        UNACKNOWLEDGED_SHT_PARATARTALOM_RIASZTAS = 185,
        UNACKNOWLEDGED_SHT_HOMERSEKLET_RIASZTAS = 186,
        UNACKNOWLEDGED_DOOR_RIASZTAS = 187,
        UNACKNOWLEDGED_PING_RIASZTAS = 188,
        UNACKNOWLEDGED_CHARGE_RIASZTAS = 189,
        UNACKNOWLEDGED_POWER_RIASZTAS = 190,
        LAN_TCP_ALLAPOT_BITEK = 191,
        LAN_UDP_ALLAPOT_BITEK = 192,
        LAN_UHTTPD_ALLAPOT_BITEK = 193,
        AJTO_TAVOLSAG = 194,

        /// <summary>
        /// Numbering continues after 194 here; new values must not reuse an existing number.
        /// </summary>
        MCU_HOMERSEKLET = 195,
        STS_SZENZOR_HOMERSEKLET = 196,
        SHT_HOMERSEKLET = 197,
        SHT_PARATARTALOM = 198,
        DS_HOMERSEKLET_1 = 199,
        DS_HOMERSEKLET_2 = 200,
        DS_HOMERSEKLET_3 = 201,
        DS_HOMERSEKLET_4 = 202,
        DS_HOMERSEKLET_5 = 203,
        DS_HOMERSEKLET_6 = 204,
        DS_HOMERSEKLET_7 = 205,
        DS_HOMERSEKLET_8 = 206,
        ORNO_ARAMEROSSEG_1 = 207,
        ORNO_ARAMEROSSEG_2 = 208,
        ORNO_ARAMEROSSEG_3 = 209,
        ORNO_ARAMEROSSEG_4 = 210,
        ORNO_ARAMEROSSEG_5 = 211,
        ORNO_ARAMEROSSEG_6 = 212,
        ORNO_ARAMEROSSEG_7 = 213,
        ORNO_ARAMEROSSEG_8 = 214,
    };

    // Az ESZKOZ_TIPUS táblában az eszköz tipusa mezť a következť enumok felelnek meg különböző adatokkal. 
    public enum EszkozTipus
    {
        Rendszer = 0,
        RFIDReader = 1,
        Kullancs = 2,
        ALLEDEXUvegvizsgalo = 3,
        Kullancs2 = 4,
        ProcesszFigyelo = 5,
        ZonaVezerlo = 6,
        ParkolohelyFigyelo = 7,
        TotemOszlop = 8,
        MultiRFIDReader = 9,
        AtfolyasMero = 11,
        GsmAtjelzo = 12,
        Patrol = 13,
        SMSKuldoOld = 14,
        SMSKuldo = 22,
        Kullancs3NS = 17,
        Infopult = 24,
        Kullancs3 = 25,
        RTKSentinelRemoteCan = 26,
        RFIDBillentyuzet = 27,
        RFIDTerminal = 30,
        /// <summary>
        /// The RFIDReader4 family encodes the supported card standards in the name; the Pin
        /// variants add PIN input on separate codes.
        /// </summary>
        RFIDReader4 = 34,
        RFIDReader4Mifare = 35,
        RFIDReader4125KhzMifare = 36,
        RFIDReader4Tiris = 37,
        RFIDReader4125KhzTiris = 38,
        RFIDReader4125KhzMifareTiris = 39,
        HNPPR = 41,
        HNPPR_HOSSZ_MERO = 42,
        GLCD = 43,
        Billentyuzet = 44,
        LedMatrix = 45,
        WEATHER_STATION = 46,
        TalsaTixWeatherStation = 54,
        MunkaidoTerminal = 63,
        TalsaTixWeatherStationRTKBazis = 70,
        TalsaTixWeatherStationKisNode = 71,
        TalsaTixWeatherStationNagyNode = 72,
        TalsaTixWeatherStationBazis = 73,
        Adagolo = 77,
        RFIDReader4Pin125Khz = 88,
        RFIDReader4PinMifare = 89,
        RFIDReader4Pin125KhzMifare = 90,
        RFIDReader4PinTiris = 91,
        RFIDReader4Pin125KhzTiris = 92,
        RFIDReader4Pin125KhzMifareTiris = 93,
        CALNETIAMeteorologia = 96,
        EKullancs = 145,
        TalsaTixBSSD = 150,
        // database manager: the names EszkozRepository and the device windows use for the codes above
        RFID_READER = 1,
        EQBALL_KULLANCS_20 = 2,
        EQBALL_KULLANCS20_RS_UTAN = 4,
        MULTI_RFID_READER = 9,
        GSM_ATJELZO = 12,
        KULLANC_PATROL = 13,
        KULLANCS3NS = 17,
        INFOPULT = 24,
        RTK_SENTINTEL_REMOTE_CAN = 26,
        RFID_TERMINAL_4125 = 30,
        RFID_READER4 = 34,
        RFID_READER4125KHZ = 34,
        RFID_READER4MIFARE = 35,
        RFID_READER4125KHZ_MIFARE = 36,
        RFID_READER4TIRIS = 37,
        RFID_READER4125KHZTIRIS = 38,
        RFID_READER4125KHZ_MIFARE_TIRIS = 39,
        WEATHERSTATION = 46,
        TALSATIX_WEATHER_STATION = 54,
        RFID_TERMINAL_MUNKAIDO = 63,
        TALSATIX_WEATHER_STATION_RTK_BAZIS = 70,
        TALSATIX_WEATHER_STATION_KIS_NODE = 71,
        TALSATIX_WEATHER_STATION_NAGY_NODE = 72,
        TALSATIX_WEATHER_STATION_BAZIS = 73,
        ADAGOLO = 77,
        // the six PIN reader names over the six RFIDReader4Pin codes; EszkozRepository handles them alike
        RFID_READER4PIN_125KHZ = 88,
        RFID_READER4PIN_13MHZ_8PIN = 89,
        RFID_READER4PIN_125KHZMIFARE_8PIN = 90,
        RFID_READER4PIN_125KHZ_8PIN = 91,
        RFID_READER4PIN_125KHZ_16PIN = 92,
        RFID_READER4PIN_125KHZMIFARE_16PIN = 93,
        CALNETIA_METEOROLOGIA = 96,
        KULLANC_ECHO = 145,
        BSSD_CHS = 150,
    }

    // A KARTYA_SZABVANY tábla ezen enum értékeket tárolja
    public enum KartyaSzabvany
    {
        Khz125 = 1,
        Mifare = 2,
        Tiris = 3,
        PIN = 254,
        // database manager: the standard step V164 gives the card numbers it fills into old reader log rows;
        // no reader of this code base writes it
        OldPSTA = 0,
    }

    /// <summary>
    /// A DB EsemenyTipus értékei. Vigyázni kell ezen értékek módosítása esetén!
    /// Nagyon sok helyen vannak hardcode-olva ezek az értékek.
    /// </summary>
    public enum EsemenyTipus
    {
        /// <summary>
        /// Numbering uses blocks of ten per entity, with Felvetel, Frissites and Torles at offsets
        /// 0, 1 and 2 of the block.
        /// </summary>
        FelhasznaloFelvetel = 1,
        FelhasznaloFrissites = 2,
        FelhasznaloTorles = 3,

        FelhasznaloCsoportFelvetel = 10,
        FelhasznaloCsoportFrissites = 11,
        FelhasznaloCsoportTorles = 12,
        FelhasznaloCsoportJogFrissites = 13,

        ZonaFelvetel = 20,
        ZonaFrissites = 21,
        ZonaTorles = 22,

        EszkozFelvetel = 30,
        EszkozFrissites = 31,
        EszkozTorles = 32,

        VendegFelvetel = 40,
        VendegFrissites = 41,
        VendegTorles = 42,

        VendegCsoportFelvetel = 50,
        VendegCsoportFrissites = 51,
        VendegCsoportTorles = 52,

        KartyaCsoportFelvetel = 60,
        KartyaCsoportFrissites = 61,
        KartyaCsoportTorles = 62,

        KartyaFelvetel = 70,
        KartyaFrissites = 71,
        KartyaTorles = 72,

        TulajdonsagFelvetel = 80,
        TulajdonsagFrissites = 81,
        TulajdonsagTorles = 82,

        EszkozCsoportFelvetel = 90,
        EszkozCsoportFrissites = 91,
        EszkozCsoportTorles = 92,

        CsatornaFelvetel = 100,
        CsatornaFrissites = 101,
        CsatornaTorles = 102,

        StrukturaFelvetel = 110,

        MeroModulFelvetel = 120,
        MeroModulFrissites = 121,
        MeroModulTorles = 122,

        TeruletFelvetel = 130,
        TeruletFrissites = 131,
        TeruletTorles = 132,

        ParancsFelvetel = 140,
        ParancsFrissites = 141,
        ParancsTorles = 142,

        Bejelentkezes = 150,
        Kijelentkezes = 151,

        TranzakcioEsemenyFelvetel = 200,

        BentlevoKapacitasFrissites = 210,

        EszkozUtvonalCsomopontFelvetel = 220,
        EszkozUtvonalCsomopontFrissites = 221,
        EszkozUtvonalCsomopontTorles = 222,

        EszkozUtvonalFelvetel = 230,
        EszkozUtvonalFrissites = 231,
        EszkozUtvonalTorles = 232,

        JarmuFelvetel = 240,
        JarmuFrissites = 241,
        JarmuTorles = 242,

        CsatoloFelvetel = 250,
        CsatoloFrissites = 251,
        CsatoloTorles = 252,

        CegFelvetel = 260,
        CegFrissites = 261,
        CegTorles = 262,

        BizonylatFelvetel = 270,

        MozgasJogcimFelvetel = 280,
        MozgasJogcimFrissites = 281,
        MozgasJogcimTorles = 282,

        /// <summary>
        /// MunkaidoSablon continues right after MozgasJogcim at 283 instead of opening a new block
        /// of ten.
        /// </summary>
        MunkaidoSablonFelvetel = 283,
        MunkaidoSablonFrissites = 284,
        MunkaidoSablonTorles = 285,
    }

    /// <summary>
    /// Values are implicit from 0, so inserting or reordering members changes every later number.
    /// </summary>
    public enum ProgramStatus
    {
        Login,
        Eszkozok,
        Regisztracio,
        Kimutatas,
        Ertesites,
        Uzenofal,
        Kezdo,
        Archivum,
    }

    /// <summary>
    /// DB programmegjelenites - Tabló mérete.
    /// </summary>
    public enum TabloMeret
    {
        /// <summary>
        /// Implicit values from 0 in size order; the order is kept by the program settings.
        /// </summary>
        ExtraKicsi,
        Kicsi,
        Kozepes,
        Nagy,
        ExtraNagy,
    }
    /// <summary>
    /// DB programmegjelenites - Tabló nézet. 
    /// </summary>
    public enum TabloNezet
    {
        /// <summary>
        /// Implicit values 0 and 1; reordering swaps the stored meaning.
        /// </summary>
        Egyszeru,
        Osszetett,
    }
    /// <summary>
    /// DB programmegjelenites - Tabló megjelenítés.
    /// </summary>
    public enum TabloMegjelenites
    {
        /// <summary>
        /// Implicit values 0-2; reordering changes what stored settings mean.
        /// </summary>
        Osszes,
        Bentlevo,
        Kintlevo
    }

    /// <summary>
    /// Commands are sent as one byte. A reply is usually its request plus one, e.g.
    /// NewDisplayRequest 32 and NewDisplayResponse 33.
    /// </summary>
    public enum DisplayCommand : byte
    {
        DeviceInformation = 2,                  // Display -> PC: Device leírása(Parameter, Conditio)
        ListDeviceId = 18,                       // Display -> PC: Deviceok Id-ja
        OraPontositas = 20,                      // Display -> PC: Display óra pontosítása a szerver által megadott idő alapján.
        ListFirmwareVersion = 22,                // Display -> PC: Firmware versions of devices
        DisplayVersion = 24,                     // Display -> PC: Firmware version of display
        DisplayVersionResponse = 25,             // PC -> Display: Nyugtázás 
        NewDisplayRequest = 32,                  // Display -> PC: Új felhasználó létrehozásához szükséges adatok feltöltése server-re
        NewDisplayResponse = 33,                 // PC -> Display: Új felhasználó létrehozásához válasz
        NewDisplayResponseAck = 34,              // Display -> PC: Új felhasználó létrehozásához válasz weboldal irányából érkező válasz
        DatabaseInfoRequest = 36,                // Display -> PC: Tetszőleges SELECT SQL lekérdezés létrehozásához szükséges adatok feltöltése server-re
        DatabaseInfoResponse = 37,               // PC -> Display: Tetszőleges SELECT SQL lekérdezés létrehozásához válasz
        SerialPortNames = 48,                    // Display -> PC: Serial port names
        TablaVerzio = 50,                        // Display -> PC: Tábla verziók. Ez határozza meg az eszközön található konfigurációs táblák mikor frissülnek.
        VirtualDeviceInformation = 52,           // Display -> PC: Virtual device paraméterek és condíciók refresh-elése
        ListEszkozTipusSzoftverVerzio = 54,       // Display -> PC: ListEszkozTipusSZoftverVerzio parancs.
        ServerRequest = 56,                     // Display -> PC: Szerver programmal kommunikáció.
        ServerResponse = 57,                    // PC -> Display: Szerver vátsza a ServerRequest parancsra.
        ServerSendDataRequest = 64,             // Display -> PC: Adatok küldése a szerver programnak.
        ServerSendDataResponse = 65,            // PC -> Display: Válasz a ServerSendDataRequest parancsra.
        EszkozTelepitesStartRequest = 66,       // Display -> PC: Eszköz telepítés indítása.
        EszkozTelepitesStartResponse = 67,      // PC -> Display: Válasz eszköz telepítés indításának kérésére.
        EszkozTelepitesStopRequest = 68,        // Display -> PC: Eszköz telepítés leállítása.
        EszkozTelepitesStopResponse = 69,       // PC -> Display: Válasz eszköz telepítés leállítására.
        /// <summary>
        /// Asynchronous messages have no matching request; the server sends them on its own while
        /// installation runs.
        /// </summary>
        EszkozTelepitesAszinkronAdat = 70,      // PC -> Display: Eszköz telepítése során telepítési állapot változásánák jelzése.
        CsatornaTelepitesAszinkronAdat = 71,    // PC -> Display: Eszköz alcsatornájának telepítése során telepítési állapot változásánák jelzése. 
    }
}
