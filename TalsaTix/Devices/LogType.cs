/*
 * Translates the raw log codes that each device type reports into one shared numeric code space,
 * and turns shared codes into Hungarian display names and alert texts. The static constructor
 * fills two tables before any member can be used: first a name table keyed by shared code, then
 * one raw-to-shared map per device type id. GetEszkozLogTipus goes forward through a device map
 * and passes unknown raw codes through unchanged, while GetEszkozLogTipusKey goes backward. The
 * name, alert and listing methods all work on shared codes only, so a raw code must be translated
 * first. The trailing constants and nested types give other names to some of the same byte values.
 */
using System;
using System.Collections.Generic;

namespace TalsaTix.Devices
{
    /// <summary>
    /// Catalogue of log event codes. Every device type reports its own raw byte codes, and these
    /// are translated into one shared code space. Constants typed as byte are raw device codes or
    /// shared codes below 256. Constants typed as int are shared codes, and many of them sit above
    /// the byte range, so they are reached only through the per-device maps built in the static
    /// constructor. The same raw number means different things on different devices: 60, for
    /// example, is a button press on one device and a motion alarm on another. A raw code therefore
    /// has no meaning until it is paired with a device type.
    /// </summary>
    public class LogType
    {
        #region Persistent Alarm

        /// <summary>
        /// Codes 0 to 17 form the common protocol block. Nearly every device map below passes them
        /// through unchanged, so here the raw code and the shared code are the same value.
        /// </summary>
        public const byte BASE = 0;
        /// <summary>
        /// RESET to DEBUG (1 to 9), together with BASE, RTC_ERROR and NVRAM_ERROR, appear as
        /// identity entries in every device map built below. GetEszkozLogTipus therefore returns
        /// them unchanged for any known device type, and GetEszkozLogTipusKey finds them on every
        /// device. The codes above 12 in this block are listed by some maps and not by others. For
        /// the forward lookup that makes no difference, because an unlisted code passes through
        /// unchanged, but it does change the reverse lookup and the two listing methods.
        /// </summary>
        public const byte RESET = 1;
        public const byte FACTORY = 2;
        public const byte INIC = 3;
        public const byte PARAM_ERROR = 4;
        public const byte UPGRADE = 5;
        public const byte PARAMS_CHANGED = 6;
        public const byte TIME_CHANGED = 7;
        public const byte ERROR_CHANGED = 8;
        public const byte DEBUG = 9;
        /// <summary>
        /// SEC_OFFSET_EXT is listed by every device map except the one for type 150. A raw 10 from
        /// that device still comes back as 10, because GetEszkozLogTipus passes an unlisted code
        /// through. However, GetEszkozLogTipusKey(150, 10) returns -1, and
        /// GetEszkozOsszesLogTipus(150) does not include it, since both read only the entries that
        /// are actually in the map.
        /// </summary>
        public const byte SEC_OFFSET_EXT = 10;

        public const byte RTC_ERROR = 11;
        public const byte NVRAM_ERROR = 12;
        /// <summary>
        /// MMC_ERROR and FLASH_ERROR are left out of the map for device type 9, and FLASH_ERROR is
        /// also left out of the map for type 11. For the forward lookup this gives the same result
        /// as an identity entry, since both paths return the raw value. The difference shows only
        /// in GetEszkozLogTipusKey, which returns -1 for them, and in the two listing methods,
        /// which skip them.
        /// </summary>
        public const byte MMC_ERROR = 13;
        public const byte FLASH_ERROR = 14;
        /// <summary>
        /// CAN_ERROR is listed only by the map for type 26. SPI_FRAM_ERROR (16) is listed by types
        /// 41, 46, 54 and 70 to 73, and FIFO_ERROR (17) only by type 12. On type 150 the same raw
        /// 15 to 17 are translated to 788 to 790 instead. These three values are therefore the
        /// first codes in the catalogue whose meaning depends on the device type.
        /// </summary>
        public const byte CAN_ERROR = 15;
        public const byte SPI_FRAM_ERROR = 16;
        public const byte FIFO_ERROR = 17;

        /// <summary>
        /// The gaps in this block (18, 19, 24 to 29, 31, 33 to 41) have no constant. A device that
        /// sends one of those values is still handled, because GetEszkozLogTipus returns it
        /// unchanged, but it gets no name and GetErtesitesTipusNev shows only the number.
        /// </summary>
        public const byte STATUS = 20;
        /// <summary>
        /// LOGIN, ALERT_ACKNOWLEDGE and DYN_DATA_SET (21 to 23) are named in the constructor by
        /// their literal values rather than by these constants. Renumbering these three will not
        /// move those entries.
        /// </summary>
        public const byte LOGIN = 21;
        public const byte ALERT_ACKNOWLEDGE = 22;
        public const byte DYN_DATA_SET = 23;
        /// <summary>
        /// STRUCTURE_VERSION and STRUCTURE_VERSION_CHANGED (30 and 32) are listed only by the map
        /// for type 11. Neither code has a case in GetErtesitesUzenet or GetErtesitesSMSUzenet, so
        /// both alert methods return an empty string for them on every device.
        /// </summary>
        public const byte STRUCTURE_VERSION = 30;
        public const byte STRUCTURE_VERSION_CHANGED = 32;
        /// <summary>
        /// No device map lists the K2 area and motion codes 42 to 45. A raw 42 to 45 from a device
        /// whose map has no such key comes out of GetEszkozLogTipus unchanged and is then read as
        /// one of these codes. Type 41 is the exception for 42: its map turns raw 42 into 684
        /// (NYUGTA_RONTOTT), so a 42 from that device reaches the receipt code and not the area
        /// alert.
        /// </summary>
        public const byte K2_HIBA_TERULET = 42;
        public const byte K2_HIBA_TERULET_OK = 43;

        public const byte K2_HIBA_MOZGAS = 44;
        public const byte K2_HIBA_MOZGAS_OK = 45;

        /// <summary>
        /// The SMS codes 46 to 48 are shared by several device families, which is why the PATROL_,
        /// KULLANCS3NS_ and KULLANCS3_ duplicates further down carry the same values.
        /// </summary>
        public const byte SMS_KULDES_SIKERES = 46;
        public const byte SMS_KULDES_SIKERTELEN = 47;
        public const byte SMS_ERKEZETT = 48;
        public const byte K1_HIBA_TERULET = 49;

        #endregion

        #region Csihawatch

        /// <summary>
        /// These Csihawatch state codes (50 to 56) are passed through unchanged by the tracker and
        /// weather-station maps.
        /// </summary>
        public const byte ACTIVE = 50;
        /// <summary>
        /// None of the state codes 50 to 56 has a case in GetErtesitesUzenet or
        /// GetErtesitesSMSUzenet. They are logged and named, but they produce an empty alert text
        /// on every device type that reports them.
        /// </summary>
        public const byte STAND_BY = 51;
        public const byte POWER_OFF = 52;
        public const byte SLEEP = 53;
        public const byte GSM_BEKAPCSOLASA = 54;
        public const byte GSM_KIKAPCSOLASA = 55;
        public const byte EBREN_MARADAS = 56;

        /// <summary>
        /// The values 60 to 63 are reused as raw codes by many device families with unrelated
        /// meanings. As shared codes they mean only the Csihawatch events named here.
        /// </summary>
        public const byte K2_SZAKADO_SZAL_RIASZTAS = 60;
        /// <summary>
        /// Example of the clash on raw 61. Type 25 turns it into 509, type 54 also into 509, type
        /// 24 into 530, type 26 into 532, type 12 into 726, and types 13 and 70 to 73 into 505.
        /// Type 42 has no entry for it, so there it stays 61, and GetErtesitesTipusNev names it
        /// with this code's text.
        /// </summary>
        public const byte K2_SZAKADO_SZAL_MEGSZUNES = 61;
        /// <summary>
        /// The value 62 maps to itself only on types 13 and 11. Types 25, 54 and 70 to 73 turn it
        /// into 510, type 26 into 533 and type 12 into 727. As a shared code, PANIK_BE therefore
        /// comes only from those two identity entries, or from a device whose map has no entry for
        /// 62 at all.
        /// </summary>
        public const byte PANIK_BE = 62;
        public const byte PANIK_KI = 63;

        /// <summary>
        /// K1_HIBA_TERULET_OK is 65, which breaks the K1 pairing with K1_HIBA_TERULET at 49. The
        /// alert text methods list it together with the other "back in area" codes.
        /// </summary>
        public const byte K1_HIBA_TERULET_OK = 65;

        #endregion

        #region RFIDTerminal
        /// <summary>
        /// Card reader codes 100 to 125 are used both as raw codes and as shared codes by the RFID
        /// reader families, which map them onto themselves.
        /// </summary>
        public const byte KARTYA_ERVENYTELEN = 100;
        /// <summary>
        /// KARTYA_MEGSZUNT (103) is listed only by type 24. The reader maps for types 9, 30, 63 and
        /// 34 to 39 list 100 to 102, 110, 120 and 125 but not 103. The PIN reader types 88 to 93
        /// turn raw 103 into PIN_OLVASVA (786), so on those devices this number stands for a
        /// different shared code.
        /// </summary>
        public const byte KARTYA_TILTVA_JOG = 101;
        /// <summary>
        /// KARTYA_ERKEZETT is an identity entry on types 13, 17, 25 and 24 and on all reader types.
        /// Type 41 reaches the same shared 102 from raw 22. On that device raw 102 is
        /// HNPPR_BEMENET_3_BE and becomes 547, so different device types send different bytes for
        /// this one shared code.
        /// </summary>
        public const byte KARTYA_ERKEZETT = 102;
        public const byte KARTYA_MEGSZUNT = 103;
        /// <summary>
        /// On type 41, raw 110 and 120 are HNPPR_BEMENET_11_BE and HNPPR_BEMENET_1_KI, which map to
        /// 555 and 561. On that device the shared BELEPES and KILEPES come from raw 63 and 83
        /// instead. For the same reason, GetEszkozLogTipusKey(41, 110) returns 63.
        /// </summary>
        public const byte BELEPES = 110;
        public const byte KILEPES = 120;
        public const byte ATHALADAS = 125;
        /// <summary>
        /// FILEBAN_FILE and JELOLO use the top of the byte range. The weather-station, BSSD and
        /// multi-reader maps pass them through unchanged.
        /// </summary>
        public const byte FILEBAN_FILE = 250;
        /// <summary>
        /// FILEBAN_FILE is listed by types 70 to 73 and 150, and JELOLO by types 9 and 11. Neither
        /// code has an alert text. Both still lie in the byte range, so unlike the int codes that
        /// follow, they can be reached as raw keys through GetEszkozLogTipus.
        /// </summary>
        public const byte JELOLO = 255;
        /// <summary>
        /// From here on the constants are int. The shared codes no longer fit in a byte, so they
        /// can only ever be the value side of a device map, never a raw key read from a device.
        /// </summary>
        public const int HIBA_STRUKTURA = 256;
        /// <summary>
        /// Apart from the button and watchdog codes 502 to 506, nothing from 256 to 506 is the
        /// value of any device map entry. GetEszkozLogTipus can also never pass through a number
        /// above 255. These codes therefore reach the name and alert methods only when a caller
        /// already holds the shared code.
        /// </summary>
        public const int HIBA_TERULET_PC = 258;
        public const int HIBA_TERULET_PC_OK = 259;
        public const int HIBA_NEM_FUT = 342;
        public const int HIBA_NEM_FUT_OK = 343;
        public const int HIBA_CPU_HATAR = 344;
        public const int HIBA_CPU_HATAR_OK = 345;
        public const int HIBA_MEMORIA_HATAR = 346;
        public const int HIBA_MEMORIA_HATAR_OK = 347;
        /// <summary>
        /// Within 256 to 501, alert texts exist for 256, 258, 259, 500 and 501. The process codes
        /// 342 to 347 in between have names but no case in either alert method, so they produce an
        /// empty text.
        /// </summary>
        public const int HIBA_NINCS_CSATLAKOZVA = 500;
        public const int CSATLAKOZVA_VAN = 501;
        /// <summary>
        /// The watchdog codes come only from raw 64 to 66 on type 13. WATCHDOG_BE, WATCHDOG_KI and
        /// WATCHDOG_KI_HIBA each have their own e-mail text and SMS text, so a type 13 device can
        /// raise three distinct watchdog alerts.
        /// </summary>
        public const int WATCHDOG_BE = 502;
        public const int WATCHDOG_KI = 503;
        /// <summary>
        /// GOMB_BE is the target of three different raw values: 60 on type 13 and on types 70 to
        /// 73, 66 on type 25, and 80 on types 30 and 63. All of them produce the same button alert
        /// text. GOMB_KI is reached from raw 61 on types 13 and 70 to 73, and from raw 67 on type
        /// 25.
        /// </summary>
        public const int GOMB_BE = 504;
        public const int GOMB_KI = 505;
        public const int WATCHDOG_KI_HIBA = 506;
        #endregion

        #region Kullancs3
        /// <summary>
        /// Shared tracker codes. Kullancs3 devices send 60 to 77 and 128/129 raw, and the map for
        /// device type 25 translates them into this range.
        /// </summary>
        public const int KILOMETERORA_KORREKCIO = 507;
        /// <summary>
        /// KILOMETERORA_KORREKCIO is keyed to itself in the maps for types 17 and 25. Because 507
        /// does not fit the byte parameter of GetEszkozLogTipus, that entry is never used for
        /// forward translation. Its only effects are that the code appears in
        /// GetEszkozOsszesLogTipus and that GetEszkozLogTipusKey returns 507 for it.
        /// </summary>
        public const int MOZGAS_RIASZTAS_BE = 508;
        public const int MOZGAS_RIASZTAS_KI = 509;
        /// <summary>
        /// The tracker codes 508 to 513 are reached from more than one family. Type 25 maps raw 60
        /// to 65 onto 508 to 513, and type 54 does the same with its own raw 60 to 65. Types 70 to
        /// 73 map only raw 62 to 65 onto 510 to 513, because they use 60 and 61 for the button.
        /// </summary>
        public const int TAPFESZULTSEG_VALTOZAS_BE = 510;
        public const int TAPFESZULTSEG_VALTOZAS_KI = 511;
        public const int HIVAS_RIASZTAS_BE = 512;
        public const int HIVAS_RIASZTAS_KI = 513;
        /// <summary>
        /// GYUJTAS_BE and GYUJTAS_KI come only from raw 68 and 69 on type 25. The light-sensor pair
        /// 516 and 517 comes from raw 70 and 71 on type 25, but from raw 66 and 67 on types 54 and
        /// 70 to 73. The same shared pair therefore has two different raw sources depending on the
        /// device.
        /// </summary>
        public const int GYUJTAS_BE = 514;
        public const int GYUJTAS_KI = 515;
        public const int FENYERZEKELO_BE = 516;
        public const int FENYERZEKELO_KI = 517;
        /// <summary>
        /// MERES_128 is reached from raw 128 on types 25 and 26, and MERES_129 only from raw 129 on
        /// type 25. Neither has an alert text. On a device whose map has no entry for 128 or 129,
        /// the raw value passes through, and because the name table has no such key,
        /// GetErtesitesTipusNev shows "128" or "129".
        /// </summary>
        public const int MERES_128 = 518;
        public const int MERES_129 = 519;
        public const int SZABOTAZS_BE = 520;
        public const int SZABOTAZS_KI = 521;
        public const int SEBESSEG_HATAR_BE = 522;
        public const int SEBESSEG_HATAR_KI = 523;
        public const int FELBORULT_BE = 524;
        public const int FELBORULT_KI = 525;
        /// <summary>
        /// TAPFESZULTSEG_BE and TAPFESZULTSEG_KI (526, 527) have names and alert texts, but they
        /// are the value of no device map entry. This differs from the change pair 510 and 511,
        /// which types 25, 54 and 70 to 73 produce.
        /// </summary>
        public const int TAPFESZULTSEG_BE = 526;
        public const int TAPFESZULTSEG_KI = 527;
        #endregion

        #region Infopult
        /// <summary>
        /// Infopult shared codes. Its raw 60, 61 and 81 are mapped here.
        /// </summary>
        public const int MENU_SELECT = 528;
        /// <summary>
        /// None of 528 to 530 has an alert text. A brake or menu event from type 24 is therefore
        /// named in the listings but produces an empty e-mail text and an empty SMS text.
        /// </summary>
        public const int FEK_ELLENORZES_BE = 529;
        public const int FEK_ELLENORZES_KI = 530;
        #endregion

        #region RTK Sentinel Remote CAN

        /// <summary>
        /// RTK Sentinel Remote CAN raw input codes 60 to 63 map to these four shared codes.
        /// </summary>
        public const int IN0_BE = 531;
        /// <summary>
        /// 531 to 534 come only from raw 60 to 63 on type 26. In each case the shared code is the
        /// raw code + 471, for example raw 62 gives 533. None of the four has an alert text.
        /// </summary>
        public const int IN0_KI = 532;
        public const int IN1_BE = 533;
        public const int IN1_KI = 534;
        #endregion

        #region MUltiRFIDReader Config

        /// <summary>
        /// Shared codes for the card reader and parking pay station families. The HNPPR raw codes
        /// 21 to 246 land in this range through _initHNPPR.
        /// </summary>
        public const int MOZGAS_ISMERETLEN_KARTYAVAL = 535;
        /// <summary>
        /// 535 is keyed to itself in the maps for types 30, 63, 34 to 39 and 88 to 93, but not in
        /// the one for type 9. In those maps the entry's only effect is to add the code to the two
        /// listings and make it findable by the reverse lookup.
        /// </summary>
        public const int KARTYA_AZONOITAS_PC = 536;
        /// <summary>
        /// 536 to 538 are keyed to themselves only in the map for type 13. As with 535, a raw byte
        /// cannot reach them, so there they serve only the listings and GetEszkozLogTipusKey.
        /// </summary>
        public const int UTVONAL_CSOMOPONT_AZONOSITAS_PC = 537;
        public const int UTVONAL_START_PC = 538;
        /// <summary>
        /// 539 to 541 come from HNPPR raw 21, 23 and 24, while 542 to 544 are the value of no map
        /// entry. None of these six codes has an alert text.
        /// </summary>
        public const int VONALKOD_ERKEZETT = 539;
        public const int RENDSZAM_ERKEZETT = 540;
        public const int HOSSZ_ERKEZETT = 541;
        public const int VONALKOD_NYOMTATAS = 542;
        public const int TESZT_VONALKOD_NYOMTATAS = 543;
        public const int ERME_VISSZAADO_KIFOGYOTT = 544;

        /// <summary>
        /// Inputs 1 to 16 in the BE run and then 1 to 16 in the KI run, one code apart each. HNPPR
        /// raw codes cover only inputs 1 to 12, so 13 to 16 are never produced by that map.
        /// </summary>
        public const int BEMENET_1_BE = 545;
        /// <summary>
        /// Worked example: HNPPR raw 105 is HNPPR_BEMENET_6_BE, and 105 − 100 + 545 = 550, which is
        /// BEMENET_6_BE. The constructor gives that code its own text. The same arithmetic holds
        /// for every input n from 1 to 12.
        /// </summary>
        public const int BEMENET_2_BE = 546;
        public const int BEMENET_3_BE = 547;
        public const int BEMENET_4_BE = 548;
        public const int BEMENET_5_BE = 549;
        public const int BEMENET_6_BE = 550;
        public const int BEMENET_7_BE = 551;
        public const int BEMENET_8_BE = 552;
        public const int BEMENET_9_BE = 553;
        public const int BEMENET_10_BE = 554;
        public const int BEMENET_11_BE = 555;
        public const int BEMENET_12_BE = 556;
        public const int BEMENET_13_BE = 557;
        public const int BEMENET_14_BE = 558;
        public const int BEMENET_15_BE = 559;
        public const int BEMENET_16_BE = 560;
        /// <summary>
        /// The KI run starts 16 codes after the BE run, so input n off is 560 + n. HNPPR raw 120 +
        /// n − 1 lands there: for example, raw 124 is HNPPR_BEMENET_5_KI and becomes 565, which is
        /// BEMENET_5_KI.
        /// </summary>
        public const int BEMENET_1_KI = 561;
        public const int BEMENET_2_KI = 562;
        public const int BEMENET_3_KI = 563;
        public const int BEMENET_4_KI = 564;
        public const int BEMENET_5_KI = 565;
        public const int BEMENET_6_KI = 566;
        public const int BEMENET_7_KI = 567;
        public const int BEMENET_8_KI = 568;
        public const int BEMENET_9_KI = 569;
        public const int BEMENET_10_KI = 570;
        public const int BEMENET_11_KI = 571;
        public const int BEMENET_12_KI = 572;
        public const int BEMENET_13_KI = 573;
        public const int BEMENET_14_KI = 574;
        public const int BEMENET_15_KI = 575;
        public const int BEMENET_16_KI = 576;
        /// <summary>
        /// Outputs follow the same layout as the inputs. HNPPR maps only the BE side of outputs 1
        /// to 12. The KI side has names but no raw source in the maps shown.
        /// </summary>
        public const int KIMENET_1_BE = 577;
        /// <summary>
        /// Worked example: HNPPR raw 148 is HNPPR_KIMENET_9_BE, and 148 − 140 + 577 = 585, which is
        /// KIMENET_9_BE. Outputs 13 to 16 are named in the constructor but have no HNPPR raw code.
        /// </summary>
        public const int KIMENET_2_BE = 578;
        public const int KIMENET_3_BE = 579;
        public const int KIMENET_4_BE = 580;
        public const int KIMENET_5_BE = 581;
        public const int KIMENET_6_BE = 582;
        public const int KIMENET_7_BE = 583;
        public const int KIMENET_8_BE = 584;
        public const int KIMENET_9_BE = 585;
        public const int KIMENET_10_BE = 586;
        public const int KIMENET_11_BE = 587;
        public const int KIMENET_12_BE = 588;
        public const int KIMENET_13_BE = 589;
        public const int KIMENET_14_BE = 590;
        public const int KIMENET_15_BE = 591;
        public const int KIMENET_16_BE = 592;
        public const int KIMENET_1_KI = 593;
        public const int KIMENET_2_KI = 594;
        public const int KIMENET_3_KI = 595;
        public const int KIMENET_4_KI = 596;
        public const int KIMENET_5_KI = 597;
        public const int KIMENET_6_KI = 598;
        public const int KIMENET_7_KI = 599;
        public const int KIMENET_8_KI = 600;
        public const int KIMENET_9_KI = 601;
        public const int KIMENET_10_KI = 602;
        public const int KIMENET_11_KI = 603;
        public const int KIMENET_12_KI = 604;
        public const int KIMENET_13_KI = 605;
        public const int KIMENET_14_KI = 606;
        public const int KIMENET_15_KI = 607;
        public const int KIMENET_16_KI = 608;

        /// <summary>
        /// Denomination blocks of six. Coins are 5 to 200 and notes are 500 to 20000. For each of
        /// insert, service insert, payout and service payout there is a coin block and a note
        /// block, so 609 + 6 × 8 − 1 = 656 closes the eighth block.
        /// </summary>
        public const int ERME_BEDOBAS_5 = 609;
        public const int ERME_BEDOBAS_10 = 610;
        public const int ERME_BEDOBAS_20 = 611;
        public const int ERME_BEDOBAS_50 = 612;
        public const int ERME_BEDOBAS_100 = 613;
        public const int ERME_BEDOBAS_200 = 614;

        /// <summary>
        /// The shared insert blocks run in the order coin, service coin, note, service note. On
        /// type 41 the raw order is coin (160), note (166), service coin (180), service note (186).
        /// So raw 166, HNPPR_PAPIR_BEDOBAS_500, goes to 621, and raw 180,
        /// HNPPR_SZERVIZ_ERME_BEDOBAS_5, goes to 615. A single offset cannot translate the whole
        /// cash range.
        /// </summary>
        public const int SZERVIZ_ERME_BEDOBAS_5 = 615;
        public const int SZERVIZ_ERME_BEDOBAS_10 = 616;
        public const int SZERVIZ_ERME_BEDOBAS_20 = 617;
        public const int SZERVIZ_ERME_BEDOBAS_50 = 618;
        public const int SZERVIZ_ERME_BEDOBAS_100 = 619;
        public const int SZERVIZ_ERME_BEDOBAS_200 = 620;

        /// <summary>
        /// Within a note block the denominations run 500, 1000, 2000, 5000, 10000, 20000, so the
        /// i-th note insert is 621 + i. For example, 5000 is i = 3, which gives 624,
        /// PAPIR_BEDOBAS_5000.
        /// </summary>
        public const int PAPIR_BEDOBAS_500 = 621;
        public const int PAPIR_BEDOBAS_1000 = 622;
        public const int PAPIR_BEDOBAS_2000 = 623;
        public const int PAPIR_BEDOBAS_5000 = 624;
        public const int PAPIR_BEDOBAS_10000 = 625;
        public const int PAPIR_BEDOBAS_20000 = 626;

        public const int SZERVIZ_PAPIR_BEDOBAS_500 = 627;
        public const int SZERVIZ_PAPIR_BEDOBAS_1000 = 628;
        public const int SZERVIZ_PAPIR_BEDOBAS_2000 = 629;
        public const int SZERVIZ_PAPIR_BEDOBAS_5000 = 630;
        public const int SZERVIZ_PAPIR_BEDOBAS_10000 = 631;
        public const int SZERVIZ_PAPIR_BEDOBAS_20000 = 632;

        /// <summary>
        /// Each payout code is its insert counterpart + 24. For example, ERME_KIADAS_5 is 609 + 24
        /// = 633, and SZERVIZ_PAPIR_KIADAS_20000 is 632 + 24 = 656. On the raw side of type 41 a
        /// payout is insert + 40 instead, as with raw 160 and 200.
        /// </summary>
        public const int ERME_KIADAS_5 = 633;
        public const int ERME_KIADAS_10 = 634;
        public const int ERME_KIADAS_20 = 635;
        public const int ERME_KIADAS_50 = 636;
        public const int ERME_KIADAS_100 = 637;
        public const int ERME_KIADAS_200 = 638;

        public const int SZERVIZ_ERME_KIADAS_5 = 639;
        public const int SZERVIZ_ERME_KIADAS_10 = 640;
        public const int SZERVIZ_ERME_KIADAS_20 = 641;
        public const int SZERVIZ_ERME_KIADAS_50 = 642;
        public const int SZERVIZ_ERME_KIADAS_100 = 643;
        public const int SZERVIZ_ERME_KIADAS_200 = 644;

        public const int PAPIR_KIADAS_500 = 645;
        public const int PAPIR_KIADAS_1000 = 646;
        public const int PAPIR_KIADAS_2000 = 647;
        public const int PAPIR_KIADAS_5000 = 648;
        public const int PAPIR_KIADAS_10000 = 649;
        public const int PAPIR_KIADAS_20000 = 650;

        public const int SZERVIZ_PAPIR_KIADAS_500 = 651;
        public const int SZERVIZ_PAPIR_KIADAS_1000 = 652;
        public const int SZERVIZ_PAPIR_KIADAS_2000 = 653;
        public const int SZERVIZ_PAPIR_KIADAS_5000 = 654;
        public const int SZERVIZ_PAPIR_KIADAS_10000 = 655;
        public const int SZERVIZ_PAPIR_KIADAS_20000 = 656;

        /// <summary>
        /// PAPIR_VISSZAADO_KIFOGYOTT (657) has a name but, like 542 to 544, is the value of no map
        /// entry. It has no alert text either.
        /// </summary>
        public const int PAPIR_VISSZAADO_KIFOGYOTT = 657;

        /// <summary>
        /// The entry, payment and exit codes 658 to 668 do not follow the HNPPR raw order, so
        /// _initHNPPR maps each one pair by pair. For example, raw 60 (HNPPR_BELEPES_KISERLET) goes
        /// to 662, and raw 62 (HNPPR_BELEPES_TILOS) goes to 658.
        /// </summary>
        public const int BELEPES_TILOS = 658;
        public const int FIZETES = 659;
        public const int FIZETES_TILOS = 660;
        public const int KILEPES_TILOS = 661;

        public const int BELEPES_KISERLET = 662;
        public const int FIZETES_KISERLET = 663;
        public const int KILEPES_KISERLET = 664;

        /// <summary>
        /// BELEPES_MEGHIUSULT (665) is named but is the value of no map entry. Every other code
        /// from 658 to 668 has an HNPPR source.
        /// </summary>
        public const int BELEPES_MEGHIUSULT = 665;
        public const int BELEPES_ENGEDVE = 666;
        public const int BELEPES_VEGE = 667;
        public const int BELEPES_POTDIJ = 668;
        /// <summary>
        /// 669 to 672 come from HNPPR raw 25 to 28 in the same order, each raw code + 644. For
        /// example, raw 27 becomes 671, CCTALK_STATUSZ.
        /// </summary>
        public const int KARAKTER_ERKEZETT = 669;
        public const int ERMEKEZELO_STATUSZ = 670;
        public const int CCTALK_STATUSZ = 671;
        public const int CCTALK_RESET = 672;
        /// <summary>
        /// 673 to 681 come from HNPPR raw 30 to 38 as raw + 643, and 682 to 684 come from raw 40 to
        /// 42 as raw + 642. Raw 39 has no entry, so it passes through unchanged on type 41.
        /// </summary>
        public const int NYOMTATASRA_KIJELOLVE = 673;
        public const int NYOMTATAS_INDUL = 674;
        public const int NYOMTATAS_UZEMKESZ = 675;
        public const int NYOMTATAS_BIZONYLAT_PAPIRKIADOBAN = 676;
        public const int NYOMTATAS_KESZ = 677;
        public const int NYOMTATO_HIBA_KIFOGYOTT_A_PAPIR = 678;
        public const int NYOMTATO_HIBA_IDOTULLEPES = 679;
        public const int NYOMTATO_HIBA_NEM_VETTEK_EL_A_BIZONYLATOT = 680;
        public const int NYOMTATO_HIBA_MEGSZUNT = 681;
        public const int NYUGTA_INDUL = 682;
        public const int NYUGTA_KESZ = 683;
        public const int NYUGTA_RONTOTT = 684;
        /// <summary>
        /// 685 to 688 come from HNPPR raw 50 to 53 as raw + 635. Raw 54 to 56 of the same decade go
        /// elsewhere: to 706, 707 and 709.
        /// </summary>
        public const int ERME_URES = 685;
        public const int BANKJEGY_URES = 686;
        public const int ERME_NINCS_VISSZAADVA = 687;
        public const int BANKJEGY_NINCS_VISSZAADVA = 688;
        /// <summary>
        /// Raw 240 and 241 land here, at 689 and 690. Raw 242 to 245 land at 697 to 700, and raw
        /// 246 at 702. The 701 in between is BELEPES_MEGSE, which comes from raw 65.
        /// </summary>
        public const int GYUJTO_URITES = 689;
        public const int PAPIR_TEKERCS_CSERE = 690;
        /// <summary>
        /// 691 to 696 come from HNPPR raw 76, 75, 74, 84, 71 and 81 in that order, so this run
        /// mixes codes from the payment and exit decades.
        /// </summary>
        public const int FIZETES_VEGE = 691;
        public const int FIZETES_MEGSE = 692;
        public const int FIZETES_POTDIJ = 693;
        public const int KILEPES_VEGE = 694;
        public const int FIZETES_ENGEDVE = 695;
        public const int KILEPES_ENGEDVE = 696;



        public const int BANKJEGY_URITES = 697;
        public const int SZERVIZ_NYOMTATAS = 698;
        public const int SZERVIZ_KILEPES = 699;
        public const int SZERVIZ_BELEPES_OK = 700;
        public const int BELEPES_MEGSE = 701;
        public const int SZERVIZ_BELEPES_HIBA = 702;
        /// <summary>
        /// 703 and 704 come from raw 67 and 85, AUTO_IN (705) comes from raw 29, and
        /// FELDOLGOZASI_IDO (708) comes from raw 68. 706, 707 and 709 come from raw 54, 55 and 56.
        /// </summary>
        public const int BELEPES_RENDSZAM = 703;
        public const int KILEPES_RENDSZAM = 704;
        public const int AUTO_IN = 705;
        public const int SOROMPO_NYITAS = 706;
        public const int SOROMPO_NYITAS_KEZI = 707;
        public const int FELDOLGOZASI_IDO = 708;
        public const int KEVES_APRO = 709;
        #endregion

        #region Sharp Mero
        /// <summary>
        /// MERES_130 is the shared code for raw measurement 130 from both weather-station variants.
        /// </summary>
        public const int MERES_130 = 710;
        #endregion

        #region Kredit Config
        /// <summary>
        /// Credit shared codes 711 to 716 are fed by HNPPR raw codes 90 to 95.
        /// </summary>
        public const int KREDIT_EGYENLEG_KISERLET = 711;
        public const int KREDIT_FIZETES_KISERLET = 712;

        /// <summary>
        /// Raw 90 + k maps to 711 + k for k from 0 to 5, so HNPPR sends these six credit results in
        /// the same order as the shared codes. None of them has an alert text.
        /// </summary>
        public const int KREDIT_EGYENLEG_ENGEDVE = 713;
        public const int KREDIT_EGYENLEG_ELUTASITVA = 714;
        public const int KREDIT_FIZETES_ENGEDVE = 715;
        public const int KREDIT_FIZETES_ELUTASITVA = 716;
        #endregion

        #region TalsaTix e2 send config
        /// <summary>
        /// Server-side credit and entry-information results. No device map in this class produces
        /// them, so they only get names.
        /// </summary>
        public const int SZERVER_BELEPESI_INFORMACIO_KULDES_SIKERTELEN = 717;
        public const int SZERVER_BELEPESI_INFORMACIO_KULDES_SIKERES = 718;
        public const int SZERVER_AUTOMATIKUS_KREDIT_LEVONAS_SIKERTELEN = 719;
        public const int SZERVER_AUTOMATIKUS_KREDIT_LEVONAS_SIKERES = 720;
        public const int SZERVER_KREDIT_FIZETES_SIKERTELEN = 721;
        public const int SZERVER_KREDIT_FIZETES_SIKERES = 722;

        public const int SZERVER_KREDIT_FIZETES_MEGSE_SIKERTELEN = 723;
        public const int SZERVER_KREDIT_FIZETES_MEGSE_SIKERES = 724;
        #endregion

        /// <summary>
        /// Shared codes for the GSM relay (device type 12). Raw 60 to 62, 70 to 74 and 80 to 89 map
        /// into 725 to 742 in the same order.
        /// </summary>
        public const int E2_SEND_TO = 725;
        /// <summary>
        /// The offset is different for each raw group. Raw 60 to 62 add 665, raw 70 to 74 add 658,
        /// and raw 80 to 89 add 653. For example, raw 85 becomes 738, E2_CID_ERROR_MSG_HOOK_OFF.
        /// None of 725 to 742 has an alert text.
        /// </summary>
        public const int E2_SEND_OK = 726;
        public const int E2_SEND_ERR = 727;

        public const int E2_CID_HOOK_ON = 728;
        public const int E2_CID_DIAL_NUM = 729;
        public const int E2_CID_MSG_SAVE_OK = 730;
        public const int E2_CID_MSG_SAVE_ERR = 731;
        public const int E2_CID_HOOK_OFF = 732;
        public const int E2_CID_ERROR_NO_DIAL = 733;
        public const int E2_CID_ERROR_DIAL_TOO_BIG = 734;
        public const int E2_CID_ERROR_DIAL_HOOK_OFF = 735;
        public const int E2_CID_ERROR_DIAL_HSK_HOOK_OFF = 736;
        public const int E2_CID_ERROR_NO_MSG = 737;
        public const int E2_CID_ERROR_MSG_HOOK_OFF = 738;
        public const int E2_CID_ERROR_MSG_TOO_SHORT = 739;
        public const int E2_CID_ERROR_MSG_TOO_BIG = 740;
        public const int E2_CID_ERROR_MSG_CHK_ERROR = 741;
        public const int E2_CID_ERROR_ACK_HOOK_OFF = 742;

        /// <summary>
        /// Weather-station sensor fault pairs. The TalsaTix weather station sends them raw as 68 to
        /// 91 and they map to 743 to 766.
        /// </summary>
        public const int HO_PARA_BE = 743;
        /// <summary>
        /// On type 54, raw value + 673 gives the shared code for the whole run 70 to 91. For
        /// example, raw 84 becomes 757 and raw 91 becomes 764. The tilt pair 765 and 766 breaks the
        /// run: it comes from raw 68 and 69, both on type 54 and on types 70 to 73.
        /// </summary>
        public const int HO_PARA_KI = 744;
        public const int NYOMAS_BE = 745;
        public const int NYOMAS_KI = 746;
        public const int TALAJNEDVESSEG_1_BE = 747;
        public const int TALAJNEDVESSEG_1_KI = 748;
        public const int TALAJNEDVESSEG_2_BE = 749;
        public const int TALAJNEDVESSEG_2_KI = 750;
        public const int PIRANOMETER_BE = 751;
        public const int PIRANOMETER_KI = 752;
        public const int LEVEL_BE = 753;
        public const int LEVEL_KI = 754;
        /// <summary>
        /// The CSAPADEK, SZELSEBESSEG and SZELIRANY pairs (755 to 760) have no case in either alert
        /// method. Every other sensor fault pair from 743 to 766 has a case in both.
        /// </summary>
        public const int CSAPADEK_BE = 755;
        public const int CSAPADEK_KI = 756;
        public const int SZELSEBESSEG_BE = 757;
        public const int SZELSEBESSEG_KI = 758;
        public const int SZELIRANY_BE = 759;
        public const int SZELIRANY_KI = 760;
        public const int TALAJNEDVESSEG_3_BE = 761;
        public const int TALAJNEDVESSEG_3_KI = 762;
        public const int HO_BE = 763;
        public const int HO_KI = 764;
        public const int ALLOMAS_DOLES_BE = 765;
        public const int ALLOMAS_DOLES_KI = 766;

        /// <summary>
        /// Shared measurement codes keep the raw number in their name. MERES_131 is raw 131,
        /// MERES_141 is raw 141, and so on, so the name shows which raw value produced them.
        /// </summary>
        public const int MERES_131 = 767;

        /// <summary>
        /// MERES_132 and MERES_133 come only from types 70, 72 and 73. Type 71 has no entry for raw
        /// 132 or 133.
        /// </summary>
        public const int MERES_132 = 768;
        public const int MERES_133 = 769;
        /// <summary>
        /// Raw 141 maps to 770, directly after the 769 that comes from raw 133. Raw 134 to 140 have
        /// no shared code and pass through unchanged on every weather-station type.
        /// </summary>
        public const int MERES_141 = 770;
        public const int MERES_142 = 771;
        public const int MERES_143 = 772;

        /// <summary>
        /// Node codes are produced only by the TalsaTix weather-station base and node maps, from raw
        /// 100 to 104.
        /// </summary>
        public const int NODE_BEALLITASOK = 773;
        public const int NODE_INICIALIZALAS = 774;
        public const int NODE_INICIALIZALAS_SIKERES = 775;
        /// <summary>
        /// NODE_ALLAPOT (776) and NODE_FROST (782) are not adjacent, even though their raw codes
        /// 103 and 104 are. Measurement and sensor codes lie between them.
        /// </summary>
        public const int NODE_ALLAPOT = 776;

        /// <summary>
        /// The shared measurement codes are interleaved with node and sensor codes: 767 to 772,
        /// then 777, 780, 781 and 785. No single offset maps raw 130 to 147 onto them, so every
        /// weather-station map lists them one by one.
        /// </summary>
        public const int MERES_144 = 777;

        /// <summary>
        /// SZENZOR_HIBA_BE and SZENZOR_HIBA_KI come from raw 70 and 71 on types 70 to 73. On type
        /// 54 the same raw values become 743 and 744, the first of its sensor-specific pairs.
        /// </summary>
        public const int SZENZOR_HIBA_BE = 778;
        public const int SZENZOR_HIBA_KI = 779;

        public const int MERES_145 = 780;
        public const int MERES_146 = 781;

        public const int NODE_FROST = 782;

        /// <summary>
        /// FAGYAS_BE and FAGYAS_KI come from raw 72 and 73 on types 70 to 73, whereas type 54 turns
        /// raw 72 and 73 into 745 and 746. NODE_FROST (782) is a separate code, from raw 104, and
        /// has no alert text.
        /// </summary>
        public const int FAGYAS_BE = 783;
        public const int FAGYAS_KI = 784;

        /// <summary>
        /// MERES_147 (785) is the highest measurement code. Raw 147 maps to it on all four types 70
        /// to 73, including type 71.
        /// </summary>
        public const int MERES_147 = 785;

        /// <summary>
        /// PIN results come from the RFIDReader4PIN family's raw 103 and 104.
        /// </summary>
        public const int PIN_OLVASVA = 786;
        public const int PIN_NEM_MEGFELELO = 787;

        /// <summary>
        /// BSSD memory codes. Raw 15 to 17 on device type 150 map here, although 15 to 17 are CAN,
        /// SPI FRAM and FIFO errors on other devices.
        /// </summary>
        public const int EEPROM_ERROR = 788;
        public const int DYN_DATA_ERROR = 789;
        public const int DYN_DATA_CHANGED = 790;

        /// <summary>
        /// Codes 791 to 830 have alert texts in GetErtesitesUzenet but no entry in the name
        /// dictionary and no raw source in the device maps. Their names fall back to the bare
        /// number.
        /// </summary>
        public const int INPUT_1_ALERT = 791;
        /// <summary>
        /// INPUT_9 to INPUT_16 are worded in the alert texts as virtual inputs 1 to 8. INPUT_1 to
        /// INPUT_8 are the real inputs 1 to 8.
        /// </summary>
        public const int INPUT_2_ALERT = 792;
        /// <summary>
        /// Example: 793 is INPUT_3_ALERT and gets the real input 3 text. 801, eight higher, is
        /// INPUT_11_ALERT and gets the virtual input 3 text.
        /// </summary>
        public const int INPUT_3_ALERT = 793;
        public const int INPUT_4_ALERT = 794;
        public const int INPUT_5_ALERT = 795;
        public const int INPUT_6_ALERT = 796;
        public const int INPUT_7_ALERT = 797;
        public const int INPUT_8_ALERT = 798;
        public const int INPUT_9_ALERT = 799;
        public const int INPUT_10_ALERT = 800;
        public const int INPUT_11_ALERT = 801;
        public const int INPUT_12_ALERT = 802;
        public const int INPUT_13_ALERT = 803;
        public const int INPUT_14_ALERT = 804;
        public const int INPUT_15_ALERT = 805;
        public const int INPUT_16_ALERT = 806;

        /// <summary>
        /// DS_TEMP_9 to DS_TEMP_16 are likewise virtual sensors 1 to 8 in the alert texts.
        /// </summary>
        public const int DS_TEMP_1_ALERT = 807;
        /// <summary>
        /// The same rule as for the inputs applies here. For n from 1 to 8, DS_TEMP_n is real
        /// sensor n and DS_TEMP_(n+8) is virtual sensor n. For example, 818, DS_TEMP_12_ALERT, gets
        /// the virtual sensor 4 text.
        /// </summary>
        public const int DS_TEMP_2_ALERT = 808;
        public const int DS_TEMP_3_ALERT = 809;
        public const int DS_TEMP_4_ALERT = 810;
        public const int DS_TEMP_5_ALERT = 811;
        public const int DS_TEMP_6_ALERT = 812;
        public const int DS_TEMP_7_ALERT = 813;
        public const int DS_TEMP_8_ALERT = 814;
        public const int DS_TEMP_9_ALERT = 815;
        public const int DS_TEMP_10_ALERT = 816;
        public const int DS_TEMP_11_ALERT = 817;
        public const int DS_TEMP_12_ALERT = 818;
        public const int DS_TEMP_13_ALERT = 819;
        public const int DS_TEMP_14_ALERT = 820;
        public const int DS_TEMP_15_ALERT = 821;
        public const int DS_TEMP_16_ALERT = 822;

        /// <summary>
        /// For each SHT pair, the _1 constant is the real sensor 1 and the _2 constant is virtual
        /// sensor 1, according to the alert texts.
        /// </summary>
        public const int SHT_HUM_1_ALERT = 823;
        public const int SHT_HUM_2_ALERT = 824;

        public const int SHT_TEMP_1_ALERT = 825;
        public const int SHT_TEMP_2_ALERT = 826;

        /// <summary>
        /// 827 to 830 have no paired ending code. Unlike most alerts in GetErtesitesUzenet, there
        /// is therefore no text for one of these alerts going away.
        /// </summary>
        public const int DOOR_ALERT = 827;

        public const int PING_ALERT = 828;

        public const int CHARGE_ERROR_ALERT = 829;
        public const int POWER_ERROR_ALERT = 830;

        #region Patrol

        /// <summary>
        /// Patrol raw codes. These are only keys inside the map for device type 13 and never appear
        /// as shared codes. The value 65 here means watchdog off, while the shared 65 is
        /// K1_HIBA_TERULET_OK.
        /// </summary>
        public const byte PATROL_SMS_KULDES_SIKERES = 46;
        /// <summary>
        /// The map for type 13 writes the SMS entries and the card entry with the shared SMS_ and
        /// KARTYA_ERKEZETT constants. The values are equal, so the resulting keys are the same as
        /// if the PATROL_ names had been used.
        /// </summary>
        public const byte PATROL_SMS_KULDES_SIKERTELEN = 47;
        public const byte PATROL_SMS_ERKEZETT = 48;

        /// <summary>
        /// On type 13, 56, 62 and 63 pass through as identity entries. 60, 61 and 64 to 66 are
        /// translated: 60 to 504, 61 to 505, 64 to 502, 65 to 503 and 66 to 506.
        /// </summary>
        public const byte PATROL_EBREN_MARADAS = 56;
        public const byte PATROL_GOMB_BE = 60;
        public const byte PATROL_GOMB_KI = 61;
        public const byte PATROL_PANIK_BE = 62;
        public const byte PATROL_PANIK_KI = 63;
        public const byte PATROL_WATCHDOG_BE = 64;
        public const byte PATROL_WATCHDOG_KI = 65;
        public const byte PATROL_WATCHDOG_KI_HIBA = 66;

        public const byte PATROL_KARTYA_ERKEZETT = 102;
        #endregion

        #region Kullancs3NS

        /// <summary>
        /// Kullancs3NS raw codes coincide with the shared ones, so its map is an identity map for
        /// these entries.
        /// </summary>
        public const byte KULLANCS3NS_SMS_KULDES_SIKERES = 46;
        public const byte KULLANCS3NS_SMS_KULDES_SIKERTELEN = 47;
        public const byte KULLANCS3NS_SMS_ERKEZETT = 48;

        public const byte KULLANCS3NS_KARTYA_ERKEZETT = 102;

        #endregion

        #region Kullancs3

        /// <summary>
        /// Kullancs3 raw codes 60 to 77 map to shared codes 504 to 525. The mapping is spread
        /// through the shared range, so it cannot be computed as an offset and is listed pair by
        /// pair.
        /// </summary>
        public const byte KULLANCS3_SMS_KULDES_SIKERES = 46;
        public const byte KULLANCS3_SMS_KULDES_SIKERTELEN = 47;
        public const byte KULLANCS3_SMS_ERKEZETT = 48;

        /// <summary>
        /// Example: raw 66 on type 25 is KULLANCS3_GOMB_BE and becomes 504, raw 64 becomes 512, and
        /// raw 62 becomes 510. On type 13, by contrast, raw 62 stays 62.
        /// </summary>
        public const byte KULLANCS3_MOZGAS_RIASZTAS_BE = 60;
        public const byte KULLANCS3_MOZGAS_RIASZTAS_KI = 61;
        public const byte KULLANCS3_TAPFESZULTSEG_VALTOZAS_BE = 62;
        public const byte KULLANCS3_TAPFESZULTSEG_VALTOZAS_KI = 63;
        public const byte KULLANCS3_HIVAS_RIASZTAS_BE = 64;
        public const byte KULLANCS3_HIVAS_RIASZTAS_KI = 65;
        public const byte KULLANCS3_GOMB_BE = 66;
        public const byte KULLANCS3_GOMB_KI = 67;
        public const byte KULLANCS3_GYUJTAS_BE = 68;
        public const byte KULLANCS3_GYUJTAS_KI = 69;
        public const byte KULLANCS3_FENYERZEKELO_BE = 70;
        public const byte KULLANCS3_FENYERZEKELO_KI = 71;
        /// <summary>
        /// Zone in and out raw codes are mapped to the shared sabotage codes SZABOTAZS_BE and
        /// SZABOTAZS_KI.
        /// </summary>
        public const byte KULLANCS3_ZONA_BE = 72;
        public const byte KULLANCS3_ZONA_KI = 73;
        /// <summary>
        /// Raw + 448 gives the shared code for 60 to 65 and for 72 to 77; for example, 74 becomes
        /// 522. It does not hold for 66 to 71. The button pair goes to 504 and 505, and the
        /// ignition and light pairs land two below what the offset would give (68 to 514 rather
        /// than 516).
        /// </summary>
        public const byte KULLANCS3_SEBESSEG_HATAR_BE = 74;
        public const byte KULLANCS3_SEBESSEG_HATAR_KI = 75;
        public const byte KULLANCS3_FELBORULT_BE = 76;
        public const byte KULLANCS3_FELBORULT_KI = 77;

        public const byte KULLANCS3_KARTYA_ERKEZETT = 102;
        /// <summary>
        /// Raw measurement codes 128 and 129 map to MERES_128 (518) and MERES_129 (519).
        /// </summary>
        public const byte KULLANCS3_MERES_128 = 128;
        public const byte KULLANCS3_MERES_129 = 129;
        #endregion

        #region Infopult

        public const byte INFOPULT_FEK_ELLENORZES_BE = 60;
        public const byte INFOPULT_FEK_ELLENORZES_KI = 61;
        /// <summary>
        /// The raw menu selection code is 81, not the next value after the brake pair.
        /// </summary>
        public const byte INFOPULT_MENU_SELECT = 81;
        public const byte INFOPULT_KARTYA_ERKEZETT = 102;
        public const byte INFOPULT_KARTYA_MEGSZUNT = 103;
        #endregion

        #region RTKSentinelRemoteCAN

        /// <summary>
        /// On type 26, raw 60 + k maps to 531 + k for k from 0 to 3.
        /// </summary>
        public const byte RTK_SENTINEL_REMOTE_CAN_IN0_BE = 60;
        public const byte RTK_SENTINEL_REMOTE_CAN_IN0_KI = 61;
        public const byte RTK_SENTINEL_REMOTE_CAN_IN1_BE = 62;
        public const byte RTK_SENTINEL_REMOTE_CAN_IN1_KI = 63;
        #endregion

        #region RFIDTerminal

        /// <summary>
        /// RFID terminal and work time terminal both use raw 80 for a button, and both map it to
        /// GOMB_BE. There is no release code for it.
        /// </summary>
        public const byte RFID_TERMINAL_GOMB = 80;
        #endregion

        #region Munkaido Terminal

        /// <summary>
        /// This constant has the same value, 80, as RFID_TERMINAL_GOMB. The maps for types 30 and
        /// 63 each add their own entry, so both devices report raw 80 as 504.
        /// </summary>
        public const byte MUNKAIDO_TERMINAL_GOMB = 80;

        #endregion

        #region Atfolyas mero
        /// <summary>
        /// Flow meter raw codes. They are referenced only by _initAtfolyasMero, which maps them
        /// onto themselves, and they have no names in the name dictionary.
        /// </summary>
        public const byte ATFOLYAS_MERO_KIADO = 60;
        public const byte ATFOLYAS_MERO_VETELEZO = 61;
        public const byte ATFOLYAS_MERO_ESZKOZ = 62;
        public const byte ATFOLYAS_MERO_START = 63;
        public const byte ATFOLYAS_MERO_STOP = 64;
        public const byte ATFOLYAS_MERO_SZABALYTALAN = 65;
        public const byte ATFOLYAS_MERO_IMPULZUSSZAM = 66;

        #endregion

        #region HNPPR

        /// <summary>
        /// HNPPR raw layout in decades: 21 to 38 readers and printing, 40 to 42 receipt, 50 to 56
        /// cash state, 60s entry, 70s payment, 80s exit, 90s credit, 100s and 120s inputs, 140s
        /// outputs, 160 to 231 cash movements, 240s service.
        /// </summary>
        public const byte HNPPR_VONALKOD_ERKEZETT = 21;
        public const byte HNPPR_KARTYA_ERKEZETT = 22;
        public const byte HNPPR_RENDSZAM_ERKEZETT = 23;
        public const byte HNPPR_HOSSZ_ERKEZETT = 24;
        public const byte HNPPR_KARAKTER_ERKEZETT = 25;
        public const byte HNPPR_ERMEKEZELO_STATUSZ = 26;
        public const byte HNPPR_CCTALK_STATUSZ = 27;
        public const byte HNPPR_CCTALK_RESET = 28;
        /// <summary>
        /// Raw 29 sits between the reader codes and the printing run, and maps to 705. That is away
        /// from 669 to 672, which raw 25 to 28 produce.
        /// </summary>
        public const byte HNPPR_AUTO_IN = 29;
        public const byte HNPPR_NYOMTATASRA_KIJELOLVE = 30;
        public const byte HNPPR_NYOMTATAS_INDUL = 31;
        public const byte HNPPR_NYOMTATAS_UZEMKESZ = 32;
        public const byte HNPPR_NYOMTATAS_BIZONYLAT_PAPIRKIADOBAN = 33;
        public const byte HNPPR_NYOMTATAS_KESZ = 34;
        public const byte HNPPR_NYOMTATO_HIBA_KIFOGYOTT_A_PAPIR = 35;
        public const byte HNPPR_NYOMTATO_HIBA_IDOTULLEPES = 36;
        public const byte HNPPR_NYOMTATO_HIBA_NEM_VETTEK_EL_A_BIZONYLATOT = 37;
        public const byte HNPPR_NYOMTATO_HIBA_MEGSZUNT = 38;
        public const byte HNPPR_NYUGTA_INDUL = 40;
        public const byte HNPPR_NYUGTA_KESZ = 41;
        public const byte HNPPR_NYUGTA_RONTOTT = 42;
        public const byte HNPPR_ERME_URES = 50;
        public const byte HNPPR_BANKJEGY_URES = 51;
        public const byte HNPPR_ERME_NINCS_VISSZAADVA = 52;
        public const byte HNPPR_BANKJEGY_NINCS_VISSZAADVA = 53;
        public const byte HNPPR_SOROMPO_NYITAS = 54;
        public const byte HNPPR_SOROMPO_NYITAS_KEZI = 55;
        public const byte HNPPR_KEVES_APRO = 56;
        /// <summary>
        /// Raw 60 to 68 map, in raw order, to 662, 666, 658, 110, 668, 701, 667, 703 and 708. Only
        /// raw 63 lands on a shared code inside the byte range, BELEPES.
        /// </summary>
        public const byte HNPPR_BELEPES_KISERLET = 60;
        public const byte HNPPR_BELEPES_ENGEDVE = 61;
        public const byte HNPPR_BELEPES_TILOS = 62;
        public const byte HNPPR_BELEPES = 63;
        public const byte HNPPR_BELEPES_POTDIJ = 64;
        public const byte HNPPR_BELEPES_MEGSE = 65;
        public const byte HNPPR_BELEPES_VEGE = 66;
        public const byte HNPPR_BELEPES_RENDSZAM = 67;
        public const byte HNPPR_FELDOLGOZASI_IDO = 68;
        /// <summary>
        /// Raw 70 to 76 map, in raw order, to 663, 695, 660, 659, 693, 692 and 691. None of them
        /// lands on a byte-range shared code.
        /// </summary>
        public const byte HNPPR_FIZETES_KISERLET = 70;
        public const byte HNPPR_FIZETES_ENGEDVE = 71;
        public const byte HNPPR_FIZETES_TILOS = 72;
        public const byte HNPPR_FIZETES = 73;
        public const byte HNPPR_FIZETES_POTDIJ = 74;
        public const byte HNPPR_FIZETES_MEGSE = 75;
        public const byte HNPPR_FIZETES_VEGE = 76;
        /// <summary>
        /// Raw 80 to 85 map, in raw order, to 664, 696, 661, 120, 694 and 704. Raw 83 is the only
        /// one that lands on a byte-range shared code, KILEPES.
        /// </summary>
        public const byte HNPPR_KILEPES_KISERLET = 80;
        public const byte HNPPR_KILEPES_ENGEDVE = 81;
        public const byte HNPPR_KILEPES_TILOS = 82;
        public const byte HNPPR_KILEPES = 83;
        public const byte HNPPR_KILEPES_VEGE = 84;
        public const byte HNPPR_KILEPES_RENDSZAM = 85;
        public const byte HNPPR_KREDIT_EGYENLEG_KISERLET = 90;
        public const byte HNPPR_KREDIT_FIZETES_KISERLET = 91;
        public const byte HNPPR_KREDIT_EGYENLEG_ENGEDVE = 92;
        public const byte HNPPR_KREDIT_EGYENLEG_ELUTASITVA = 93;
        public const byte HNPPR_KREDIT_FIZETES_ENGEDVE = 94;
        public const byte HNPPR_KREDIT_FIZETES_ELUTASITVA = 95;
        /// <summary>
        /// HNPPR has 12 inputs. Raw 100 + n − 1 is input n on, and raw 120 + n − 1 is input n off.
        /// </summary>
        public const byte HNPPR_BEMENET_1_BE = 100;
        public const byte HNPPR_BEMENET_2_BE = 101;
        public const byte HNPPR_BEMENET_3_BE = 102;
        public const byte HNPPR_BEMENET_4_BE = 103;
        public const byte HNPPR_BEMENET_5_BE = 104;
        public const byte HNPPR_BEMENET_6_BE = 105;
        public const byte HNPPR_BEMENET_7_BE = 106;
        public const byte HNPPR_BEMENET_8_BE = 107;
        public const byte HNPPR_BEMENET_9_BE = 108;
        public const byte HNPPR_BEMENET_10_BE = 109;
        public const byte HNPPR_BEMENET_11_BE = 110;
        public const byte HNPPR_BEMENET_12_BE = 111;
        /// <summary>
        /// The KI run starts at 120, 20 above the BE run, even though only 12 inputs exist. Raw 112
        /// to 119 have no entry on type 41 and pass through unchanged.
        /// </summary>
        public const byte HNPPR_BEMENET_1_KI = 120;
        public const byte HNPPR_BEMENET_2_KI = 121;
        public const byte HNPPR_BEMENET_3_KI = 122;
        public const byte HNPPR_BEMENET_4_KI = 123;
        public const byte HNPPR_BEMENET_5_KI = 124;
        public const byte HNPPR_BEMENET_6_KI = 125;
        public const byte HNPPR_BEMENET_7_KI = 126;
        public const byte HNPPR_BEMENET_8_KI = 127;
        public const byte HNPPR_BEMENET_9_KI = 128;
        public const byte HNPPR_BEMENET_10_KI = 129;
        public const byte HNPPR_BEMENET_11_KI = 130;
        public const byte HNPPR_BEMENET_12_KI = 131;
        /// <summary>
        /// Output n on is raw 139 + n. Raw 132 to 139 have no entry on type 41.
        /// </summary>
        public const byte HNPPR_KIMENET_1_BE = 140;
        public const byte HNPPR_KIMENET_2_BE = 141;
        public const byte HNPPR_KIMENET_3_BE = 142;
        public const byte HNPPR_KIMENET_4_BE = 143;
        public const byte HNPPR_KIMENET_5_BE = 144;
        public const byte HNPPR_KIMENET_6_BE = 145;
        public const byte HNPPR_KIMENET_7_BE = 146;
        public const byte HNPPR_KIMENET_8_BE = 147;
        public const byte HNPPR_KIMENET_9_BE = 148;
        public const byte HNPPR_KIMENET_10_BE = 149;
        public const byte HNPPR_KIMENET_11_BE = 150;
        public const byte HNPPR_KIMENET_12_BE = 151;
        /// <summary>
        /// Cash raw codes run in denomination blocks. For example, 160 + i is the i-th coin of
        /// 5/10/20/50/100/200 and 166 + i is the i-th note of 500 to 20000. Service variants add 20
        /// and payouts add 40.
        /// </summary>
        public const byte HNPPR_ERME_BEDOBAS_5 = 160;
        public const byte HNPPR_ERME_BEDOBAS_10 = 161;
        public const byte HNPPR_ERME_BEDOBAS_20 = 162;
        public const byte HNPPR_ERME_BEDOBAS_50 = 163;
        public const byte HNPPR_ERME_BEDOBAS_100 = 164;
        public const byte HNPPR_ERME_BEDOBAS_200 = 165;
        public const byte HNPPR_PAPIR_BEDOBAS_500 = 166;
        public const byte HNPPR_PAPIR_BEDOBAS_1000 = 167;
        public const byte HNPPR_PAPIR_BEDOBAS_2000 = 168;
        public const byte HNPPR_PAPIR_BEDOBAS_5000 = 169;
        public const byte HNPPR_PAPIR_BEDOBAS_10000 = 170;
        public const byte HNPPR_PAPIR_BEDOBAS_20000 = 171;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_5 = 180;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_10 = 181;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_20 = 182;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_50 = 183;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_100 = 184;
        public const byte HNPPR_SZERVIZ_ERME_BEDOBAS_200 = 185;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_500 = 186;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_1000 = 187;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_2000 = 188;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_5000 = 189;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_10000 = 190;
        public const byte HNPPR_SZERVIZ_PAPIR_BEDOBAS_20000 = 191;
        /// <summary>
        /// Example: raw 209, HNPPR_PAPIR_KIADAS_5000, is 169 + 40 and maps to 648,
        /// PAPIR_KIADAS_5000, which is 624 + 24.
        /// </summary>
        public const byte HNPPR_ERME_KIADAS_5 = 200;
        public const byte HNPPR_ERME_KIADAS_10 = 201;
        public const byte HNPPR_ERME_KIADAS_20 = 202;
        public const byte HNPPR_ERME_KIADAS_50 = 203;
        public const byte HNPPR_ERME_KIADAS_100 = 204;
        public const byte HNPPR_ERME_KIADAS_200 = 205;
        public const byte HNPPR_PAPIR_KIADAS_500 = 206;
        public const byte HNPPR_PAPIR_KIADAS_1000 = 207;
        public const byte HNPPR_PAPIR_KIADAS_2000 = 208;
        public const byte HNPPR_PAPIR_KIADAS_5000 = 209;
        public const byte HNPPR_PAPIR_KIADAS_10000 = 210;
        public const byte HNPPR_PAPIR_KIADAS_20000 = 211;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_5 = 220;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_10 = 221;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_20 = 222;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_50 = 223;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_100 = 224;
        public const byte HNPPR_SZERVIZ_ERME_KIADAS_200 = 225;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_500 = 226;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_1000 = 227;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_2000 = 228;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_5000 = 229;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_10000 = 230;
        public const byte HNPPR_SZERVIZ_PAPIR_KIADAS_20000 = 231;
        public const byte HNPPR_GYUJTO_URITES = 240;
        public const byte HNPPR_PAPIR_TEKERCS_CSERE = 241;
        public const byte HNPPR_BANKJEGY_URITES = 242;
        public const byte HNPPR_SZERVIZ_NYOMTATAS = 243;
        public const byte HNPPR_SZERVIZ_KILEPES = 244;
        public const byte HNPPR_SZERVIZ_BELEPES_OK = 245;
        public const byte HNPPR_SZERVIZ_BELEPES_HIBA = 246;
        #endregion

        #region Weather station
        /// <summary>
        /// The older weather station sends only one measurement, raw 130.
        /// </summary>
        public const byte WEATHER_STATION_MERES_130 = 130;
        #endregion

        #region Talsatix Weather station

        /// <summary>
        /// TalsaTix weather-station constants. The plain ones serve device type 54. The COMMON_ ones
        /// serve the base and node types 70 to 73, whose raw 60 to 73 meanings differ from those of
        /// type 54.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_MERES_130 = 130;
        public const byte TALSATIX_WEATHER_STATION_MERES_131 = 131;

        /// <summary>
        /// On device type 54, raw 60 to 69 are motion, supply, call, light and tilt pairs.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_MOZGAS_RIASZTAS_BE = 60;
        public const byte TALSATIX_WEATHER_STATION_MOZGAS_RIASZTAS_KI = 61;
        public const byte TALSATIX_WEATHER_STATION_TAPFESZULTSEG_VALTOZAS_BE = 62;
        public const byte TALSATIX_WEATHER_STATION_TAPFESZULTSEG_VALTOZAS_KI = 63;
        public const byte TALSATIX_WEATHER_STATION_HIVAS_RIASZTAS_BE = 64;
        public const byte TALSATIX_WEATHER_STATION_HIVAS_RIASZTAS_KI = 65;
        public const byte TALSATIX_WEATHER_STATION_FENYERZEKELO_BE = 66;
        public const byte TALSATIX_WEATHER_STATION_FENYERZEKELO_KI = 67;
        public const byte TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE = 68;
        public const byte TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI = 69;

        /// <summary>
        /// Sensor fault pairs for device type 54. Raw 70 + 2k is on and 71 + 2k is off, for the
        /// sensors in the order of the shared codes 743 to 764.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_HO_PARA_BE = 70;
        public const byte TALSATIX_WEATHER_STATION_HO_PARA_KI = 71;
        public const byte TALSATIX_WEATHER_STATION_NYOMAS_BE = 72;
        public const byte TALSATIX_WEATHER_STATION_NYOMAS_KI = 73;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_1_BE = 74;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_1_KI = 75;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_2_BE = 76;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_2_KI = 77;
        public const byte TALSATIX_WEATHER_STATION_PIRANOMETER_BE = 78;
        public const byte TALSATIX_WEATHER_STATION_PIRANOMETER_KI = 79;
        public const byte TALSATIX_WEATHER_STATION_LEVEL_BE = 80;
        public const byte TALSATIX_WEATHER_STATION_LEVEL_KI = 81;
        public const byte TALSATIX_WEATHER_STATION_CSAPADEK_BE = 82;
        public const byte TALSATIX_WEATHER_STATION_CSAPADEK_KI = 83;
        public const byte TALSATIX_WEATHER_STATION_SZELSEBESSEG_BE = 84;
        public const byte TALSATIX_WEATHER_STATION_SZELSEBESSEG_KI = 85;
        public const byte TALSATIX_WEATHER_STATION_SZELIRANY_BE = 86;
        public const byte TALSATIX_WEATHER_STATION_SZELIRANY_KI = 87;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_3_BE = 88;
        public const byte TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_3_KI = 89;
        public const byte TALSATIX_WEATHER_STATION_HO_BE = 90;
        public const byte TALSATIX_WEATHER_STATION_HO_KI = 91;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_130 = 130;
        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_131 = 131;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_132 = 132;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_133 = 133;
        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_141 = 141;
        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_142 = 142;
        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_143 = 143;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_144 = 144;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_145 = 145;
        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_146 = 146;

        public const byte TALSATIX_WEATHER_STATION_COMMON_MERES_147 = 147;

        /// <summary>
        /// On the base and node types, raw 60 and 61 are a button, and 70 to 73 are sensor fault
        /// and frost pairs rather than the sensor-specific pairs used by device type 54.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_COMMON_GOMB_BE = 60;
        public const byte TALSATIX_WEATHER_STATION_COMMON_GOMB_KI = 61;
        /// <summary>
        /// From 62 to 69 the COMMON_ values equal the plain ones used by type 54 and map to the
        /// same shared codes. Only 60, 61 and 70 to 73 differ between the two layouts. There, type
        /// 54 gives 508, 509 and 743 to 746, while types 70 to 73 give 504, 505, 778, 779, 783 and
        /// 784.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE = 62;
        public const byte TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI = 63;
        public const byte TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE = 64;
        public const byte TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI = 65;
        public const byte TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_BE = 66;
        public const byte TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_KI = 67;
        public const byte TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_BE = 68;
        public const byte TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_KI = 69;
        public const byte TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE = 70;
        public const byte TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI = 71;
        public const byte TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE = 72;
        public const byte TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI = 73;
        /// <summary>
        /// Node lifecycle raw codes 100 to 104. Device types 71 and 72 map only NODE_ALLAPOT and
        /// NODE_FROST.
        /// </summary>
        public const byte TALSATIX_WEATHER_STATION_COMMON_NODE_BEALLITASOK = 100;
        public const byte TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS = 101;
        public const byte TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS_SIKERES = 102;
        public const byte TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT = 103;
        public const byte TALSATIX_WEATHER_STATION_COMMON_NODE_FROST = 104;

        #endregion

        #region GEC Atjelzo

        /// <summary>
        /// GSM relay raw codes in three groups: 60s for sending, 70s for call line steps, 80s for
        /// call errors.
        /// </summary>
        public const byte GSM_ATJELZO_E2_SEND_TO = 60;
        public const byte GSM_ATJELZO_E2_SEND_OK = 61;
        public const byte GSM_ATJELZO_E2_SEND_ERR = 62;

        public const byte GSM_ATJELZO_E2_CID_HOOK_ON = 70;
        public const byte GSM_ATJELZO_E2_CID_DIAL_NUM = 71;
        public const byte GSM_ATJELZO_E2_CID_MSG_SAVE_OK = 72;
        public const byte GSM_ATJELZO_E2_CID_MSG_SAVE_ERR = 73;
        public const byte GSM_ATJELZO_E2_CID_HOOK_OFF = 74;

        /// <summary>
        /// The error group runs raw 80 to 89 onto 733 to 742 in order, so raw 89 becomes 742, the
        /// last relay code.
        /// </summary>
        public const byte GSM_ATJELZO_E2_CID_ERROR_NO_DIAL = 80;
        public const byte GSM_ATJELZO_E2_CID_ERROR_DIAL_TOO_BIG = 81;
        public const byte GSM_ATJELZO_E2_CID_ERROR_DIAL_HOOK_OFF = 82;
        public const byte GSM_ATJELZO_E2_CID_ERROR_DIAL_HSK_HOOK_OFF = 83;
        public const byte GSM_ATJELZO_E2_CID_ERROR_NO_MSG = 84;
        public const byte GSM_ATJELZO_E2_CID_ERROR_MSG_HOOK_OFF = 85;
        public const byte GSM_ATJELZO_E2_CID_ERROR_MSG_TOO_SHORT = 86;
        public const byte GSM_ATJELZO_E2_CID_ERROR_MSG_TOO_BIG = 87;
        public const byte GSM_ATJELZO_E2_CID_ERROR_MSG_CHK_ERROR = 88;
        public const byte GSM_ATJELZO_E2_CID_ERROR_ACK_HOOK_OFF = 89;
        #endregion

        #region RFIDReader4PIN

        /// <summary>
        /// The PIN reader reuses raw 103 for PIN read, which is KARTYA_MEGSZUNT on the Infopult.
        /// </summary>
        public const byte RFID_READER4PIN_PIN_OLVASVA = 103;
        /// <summary>
        /// Raw 104 maps to 787 on types 88 to 93. On types 70 to 73 the same raw 104 is
        /// COMMON_NODE_FROST and maps to 782. On type 41 it is HNPPR_BEMENET_5_BE and maps to 549.
        /// </summary>
        public const byte RFID_READER4PIN_PIN_NEM_MEGFELELO = 104;
        #endregion

        #region TalsaTix BSSD
        /// <summary>
        /// BSSD raw codes 15 to 17 collide with the shared CAN, SPI FRAM and FIFO error codes. They
        /// are only correct when read through the map for device type 150.
        /// </summary>
        public const byte BSSD_EEPROM_ERROR = 15;
        public const byte BSSD_DYN_DATA_ERROR = 16;
        public const byte BSSD_DYN_DATA_CHANGED = 17;
        #endregion

        /// <summary>
        /// Builds both lookup tables once, the first time the class is touched. Dictionary.Add
        /// throws on a repeated key, either within one table or between two device inits. A throw
        /// here leaves every static member of LogType unusable, because further access raises
        /// TypeInitializationException. Any new code must therefore be unique in
        /// DictErtesitesTipus, and any new device type must use a key that no other init method
        /// uses.
        /// </summary>
        static LogType()
        {
            // The name table is filled before the device maps. GetEszkozOsszesLogTipus and
            // GetEszkozOsszesLogTipusEnum look up every mapped shared code in it, so a shared code
            // used in a map must also be named here, or those methods throw KeyNotFoundException.
            DictErtesitesTipus = new Dictionary<int, string>();

            #region Protocol

            // Keys come from the constants, so renumbering a constant moves its name with it. Byte
            // constants widen to int when used as keys of this Dictionary<int, string>.
            DictErtesitesTipus.Add(BASE, "Alap esemény");
            DictErtesitesTipus.Add(RESET, "Reset");
            DictErtesitesTipus.Add(FACTORY, "Gyári állapot");
            DictErtesitesTipus.Add(INIC, "Inicializálás");
            DictErtesitesTipus.Add(PARAM_ERROR, "Paraméterek megsérültek");
            DictErtesitesTipus.Add(UPGRADE, "Szoftverfrissítés");
            DictErtesitesTipus.Add(PARAMS_CHANGED, "Paraméter változás");
            DictErtesitesTipus.Add(TIME_CHANGED, "Dátum idő beállítás");
            DictErtesitesTipus.Add(ERROR_CHANGED, "Hiba állapot változott");
            DictErtesitesTipus.Add(DEBUG, "Debug");
            DictErtesitesTipus.Add(SEC_OFFSET_EXT, "Másodperc kitolás");
            DictErtesitesTipus.Add(RTC_ERROR, "RTC hiba");
            DictErtesitesTipus.Add(NVRAM_ERROR, "NVRAM hiba");
            DictErtesitesTipus.Add(MMC_ERROR, "MMC hiba");
            DictErtesitesTipus.Add(FLASH_ERROR, "Flash hiba");
            DictErtesitesTipus.Add(CAN_ERROR, "CAN hiba");
            DictErtesitesTipus.Add(SPI_FRAM_ERROR, "SPI FRAM hiba");
            DictErtesitesTipus.Add(FIFO_ERROR, "FIFO memória hiba");
            DictErtesitesTipus.Add(STATUS, "Státusz");
            DictErtesitesTipus.Add(STRUCTURE_VERSION, "Struktúra verzió");
            DictErtesitesTipus.Add(STRUCTURE_VERSION_CHANGED, "Struktúra verzió változott");
            // K2_HIBA_TERULET_OK (43) and K1_HIBA_TERULET_OK (65), added further down, also share
            // one text. The name alone therefore does not show which of the two codes a record
            // holds.
            DictErtesitesTipus.Add(K2_HIBA_TERULET, "Hiba terület");
            DictErtesitesTipus.Add(K2_HIBA_TERULET_OK, "Hiba terület OK");
            // K2_HIBA_MOZGAS and MOZGAS_RIASZTAS_BE (508) get the same text, and so do their
            // ending codes 45 and 509. The two alert methods also treat each of these pairs as one
            // alert.
            DictErtesitesTipus.Add(K2_HIBA_MOZGAS, "Mozgás riasztás");
            DictErtesitesTipus.Add(K2_HIBA_MOZGAS_OK, "Mozgás riasztás megszűnés");
            DictErtesitesTipus.Add(SMS_KULDES_SIKERES, "SMS küldés sikeres");
            DictErtesitesTipus.Add(SMS_KULDES_SIKERTELEN, "SMS küldés sikertelen");
            DictErtesitesTipus.Add(SMS_ERKEZETT, "SMS érkezett");
            // K1_HIBA_TERULET shares its text with K2_HIBA_TERULET. Duplicate texts are allowed in
            // this dictionary, but a device whose map contains both would make
            // GetEszkozOsszesLogTipus throw, because it keys by text.
            DictErtesitesTipus.Add(K1_HIBA_TERULET, "Hiba terület");

            #endregion

            #region Csihawatch

            DictErtesitesTipus.Add(ACTIVE, "Aktív állapot");
            DictErtesitesTipus.Add(STAND_BY, "Készenléti állapot");
            DictErtesitesTipus.Add(POWER_OFF, "Kikapcsolás");
            DictErtesitesTipus.Add(SLEEP, "Alvás");
            DictErtesitesTipus.Add(GSM_BEKAPCSOLASA, "GSM bekapcsolása");
            DictErtesitesTipus.Add(GSM_KIKAPCSOLASA, "GSM kikapcsolása");
            DictErtesitesTipus.Add(EBREN_MARADAS, "Ébren maradás");

            // GetErtesitesTipusNev sees only the shared value. 60 to 63 get these texts whenever
            // GetEszkozLogTipus returned them unchanged, for example raw 60 from type 42, which
            // has no entry for it.
            DictErtesitesTipus.Add(K2_SZAKADO_SZAL_RIASZTAS, "Szakadó szál riasztás");
            DictErtesitesTipus.Add(K2_SZAKADO_SZAL_MEGSZUNES, "Szakadó szál riasztás megszűnés");
            DictErtesitesTipus.Add(PANIK_BE, "Pánik riasztás");
            DictErtesitesTipus.Add(PANIK_KI, "Pánik riasztás megszűnés");
            DictErtesitesTipus.Add(K1_HIBA_TERULET_OK, "Hiba terület OK");

            #endregion

            #region RFIDTerminal

            DictErtesitesTipus.Add(KARTYA_ERVENYTELEN, "Kártya érvénytelen");
            DictErtesitesTipus.Add(KARTYA_TILTVA_JOG, "Kártya jog tiltva");
            DictErtesitesTipus.Add(KARTYA_ERKEZETT, "Kártya érkezett");
            DictErtesitesTipus.Add(KARTYA_MEGSZUNT, "Kártya megszűnt");
            DictErtesitesTipus.Add(BELEPES, "Belépés");
            DictErtesitesTipus.Add(KILEPES, "Kilépés");
            DictErtesitesTipus.Add(ATHALADAS, "Áthaladás");
            DictErtesitesTipus.Add(FILEBAN_FILE, "Fileban File");
            DictErtesitesTipus.Add(JELOLO, "Jelölő");
            // From here on the keys are int constants. A name for a code above 255 is reached only
            // through a translating map entry or through a shared code the caller already holds.
            DictErtesitesTipus.Add(HIBA_STRUKTURA, "Struktúra hiba");
            DictErtesitesTipus.Add(HIBA_TERULET_PC, "Terület elhagyás");
            DictErtesitesTipus.Add(HIBA_TERULET_PC_OK, "Területre visszatérés");
            DictErtesitesTipus.Add(HIBA_NEM_FUT, "Processz nem fut");
            DictErtesitesTipus.Add(HIBA_NEM_FUT_OK, "Processz újra fut");
            DictErtesitesTipus.Add(HIBA_CPU_HATAR, "Processz CPU használat határ felett");
            DictErtesitesTipus.Add(HIBA_CPU_HATAR_OK, "Processz CPU használat határ alatt");
            DictErtesitesTipus.Add(HIBA_MEMORIA_HATAR, "Processz memória használat határ felett");
            DictErtesitesTipus.Add(HIBA_MEMORIA_HATAR_OK, "Processz memória használat határ alatt");
            DictErtesitesTipus.Add(HIBA_NINCS_CSATLAKOZVA, "Lecsatlakozott");
            DictErtesitesTipus.Add(CSATLAKOZVA_VAN, "Becsatlakozott");
            DictErtesitesTipus.Add(WATCHDOG_BE, "Ébrenlét figyelés bekapcsolása");
            DictErtesitesTipus.Add(WATCHDOG_KI, "Ébrenlét figyelés kikapcsolása");
            // WATCHDOG_KI_HIBA (506) is named before the button pair (504, 505). The order of Add
            // calls does not affect dictionary lookups.
            DictErtesitesTipus.Add(WATCHDOG_KI_HIBA, "Ébrenlét figyelés riasztás");
            DictErtesitesTipus.Add(GOMB_BE, "Gomb lenyomás");
            DictErtesitesTipus.Add(GOMB_KI, "Gomb felengedés");
            #endregion

            #region Kullancs3

            DictErtesitesTipus.Add(KILOMETERORA_KORREKCIO, "Kilóméteróra korrekció");
            DictErtesitesTipus.Add(MOZGAS_RIASZTAS_BE, "Mozgás riasztás");
            DictErtesitesTipus.Add(MOZGAS_RIASZTAS_KI, "Mozgás riasztás megszűnés");
            DictErtesitesTipus.Add(TAPFESZULTSEG_VALTOZAS_BE, "Tápfeszültség változás");
            DictErtesitesTipus.Add(TAPFESZULTSEG_VALTOZAS_KI, "Tápfeszültség változás megszűnt");
            DictErtesitesTipus.Add(HIVAS_RIASZTAS_BE, "Hívás riasztás");
            DictErtesitesTipus.Add(HIVAS_RIASZTAS_KI, "Hívás riasztás megszűnt");
            DictErtesitesTipus.Add(GYUJTAS_BE, "Gyújtás megjött");
            DictErtesitesTipus.Add(GYUJTAS_KI, "Gyújtás megszűnés");
            DictErtesitesTipus.Add(FENYERZEKELO_BE, "Fényérzékelő riasztás");
            DictErtesitesTipus.Add(FENYERZEKELO_KI, "Fényérzékelő riasztás megszűnés");
            DictErtesitesTipus.Add(MERES_128, "Mérés (128)");
            DictErtesitesTipus.Add(MERES_129, "Mérés (129)");
            DictErtesitesTipus.Add(SZABOTAZS_BE, "Szabotázs riasztás");
            DictErtesitesTipus.Add(SZABOTAZS_KI, "Szabotázs riasztás megszűnés");
            DictErtesitesTipus.Add(SEBESSEG_HATAR_BE, "Sebesség határ riasztás");
            DictErtesitesTipus.Add(SEBESSEG_HATAR_KI, "Sebesség határ riasztás megszűnés");
            DictErtesitesTipus.Add(FELBORULT_BE, "Felborult riasztás");
            DictErtesitesTipus.Add(FELBORULT_KI, "Felborult riasztás megszűnés");
            DictErtesitesTipus.Add(TAPFESZULTSEG_BE, "Tápfeszültség megjött");
            DictErtesitesTipus.Add(TAPFESZULTSEG_KI, "Tápfeszültség elment");
            #endregion

            #region Infopult
            DictErtesitesTipus.Add(MENU_SELECT, "Menü választás");
            DictErtesitesTipus.Add(FEK_ELLENORZES_BE, "Rögzítőfék riasztás");
            DictErtesitesTipus.Add(FEK_ELLENORZES_KI, "Rögzítőfék riasztás megszűnt");
            #endregion

            #region RTK Sentinel Remote CAN
            DictErtesitesTipus.Add(IN0_BE, "IN0 be");
            DictErtesitesTipus.Add(IN0_KI, "IN0 ki");
            DictErtesitesTipus.Add(IN1_BE, "IN1 be");
            DictErtesitesTipus.Add(IN1_KI, "IN1 ki");
            #endregion

            #region MUltiRFIDReader Config

            DictErtesitesTipus.Add(MOZGAS_ISMERETLEN_KARTYAVAL, "Mozgás ismeretlen kártyával");
            DictErtesitesTipus.Add(KARTYA_AZONOITAS_PC, "Kártya azonosítva");
            DictErtesitesTipus.Add(UTVONAL_CSOMOPONT_AZONOSITAS_PC, "Útvonal ellenörzőpont azonosítva");
            DictErtesitesTipus.Add(UTVONAL_START_PC, "Útvonal kezdés");
            DictErtesitesTipus.Add(VONALKOD_ERKEZETT, "Vonalkód érkezett");
            DictErtesitesTipus.Add(RENDSZAM_ERKEZETT, "Rendszám érkezett");
            DictErtesitesTipus.Add(HOSSZ_ERKEZETT, "Hossz érkezett");
            DictErtesitesTipus.Add(VONALKOD_NYOMTATAS, "Vonalkód nyomtatás");
            DictErtesitesTipus.Add(TESZT_VONALKOD_NYOMTATAS, "Teszt vonalkód nyomtatás");
            DictErtesitesTipus.Add(ERME_VISSZAADO_KIFOGYOTT, "Érmegy visszadó kifogyott");

            // Inputs 1 to 10, and outputs 1 to 3 and 9 to 12, get descriptive texts. The remaining
            // inputs and outputs are named only by their number.
            DictErtesitesTipus.Add(BEMENET_1_BE, "In sorompó nyitva be");
            DictErtesitesTipus.Add(BEMENET_2_BE, "In sorompó zárva be");
            DictErtesitesTipus.Add(BEMENET_3_BE, "In hurok be");
            DictErtesitesTipus.Add(BEMENET_4_BE, "In infra1 be");
            DictErtesitesTipus.Add(BEMENET_5_BE, "In infra2 be");
            DictErtesitesTipus.Add(BEMENET_6_BE, "In infra3 be");
            DictErtesitesTipus.Add(BEMENET_7_BE, "In mégse gomb be");
            DictErtesitesTipus.Add(BEMENET_8_BE, "In üzemen kívül be");
            DictErtesitesTipus.Add(BEMENET_9_BE, "In nyitásérzékelő be");
            DictErtesitesTipus.Add(BEMENET_10_BE, "In lakossági gomb be");
            DictErtesitesTipus.Add(BEMENET_11_BE, "Bemenet 11 be");
            DictErtesitesTipus.Add(BEMENET_12_BE, "Bemenet 12 be");
            DictErtesitesTipus.Add(BEMENET_13_BE, "Bemenet 13 be");
            DictErtesitesTipus.Add(BEMENET_14_BE, "Bemenet 14 be");
            DictErtesitesTipus.Add(BEMENET_15_BE, "Bemenet 15 be");
            DictErtesitesTipus.Add(BEMENET_16_BE, "Bemenet 16 be");
            DictErtesitesTipus.Add(BEMENET_1_KI, "In sorompó nyitva ki");
            DictErtesitesTipus.Add(BEMENET_2_KI, "In sorompó zárva ki");
            DictErtesitesTipus.Add(BEMENET_3_KI, "In hurok ki");
            DictErtesitesTipus.Add(BEMENET_4_KI, "In infra1 ki");
            DictErtesitesTipus.Add(BEMENET_5_KI, "In infra2 ki");
            DictErtesitesTipus.Add(BEMENET_6_KI, "In infra3 ki");
            DictErtesitesTipus.Add(BEMENET_7_KI, "In mégse gomb ki");
            DictErtesitesTipus.Add(BEMENET_8_KI, "In üzemen kívül ki");
            DictErtesitesTipus.Add(BEMENET_9_KI, "In nyitásérzékelő ki");
            DictErtesitesTipus.Add(BEMENET_10_KI, "In lakossági gomb ki");
            DictErtesitesTipus.Add(BEMENET_11_KI, "Bemenet 11 ki");
            DictErtesitesTipus.Add(BEMENET_12_KI, "Bemenet 12 ki");
            DictErtesitesTipus.Add(BEMENET_13_KI, "Bemenet 13 ki");
            DictErtesitesTipus.Add(BEMENET_14_KI, "Bemenet 14 ki");
            DictErtesitesTipus.Add(BEMENET_15_KI, "Bemenet 15 ki");
            DictErtesitesTipus.Add(BEMENET_16_KI, "Bemenet 16 ki");

            DictErtesitesTipus.Add(KIMENET_1_BE, "Out rendszam trigger");
            DictErtesitesTipus.Add(KIMENET_2_BE, "Out elfogad led");
            DictErtesitesTipus.Add(KIMENET_3_BE, "Out zummer");
            DictErtesitesTipus.Add(KIMENET_4_BE, "Kimenet 4 be");
            DictErtesitesTipus.Add(KIMENET_5_BE, "Kimenet 5 be");
            DictErtesitesTipus.Add(KIMENET_6_BE, "Kimenet 6 be");
            DictErtesitesTipus.Add(KIMENET_7_BE, "Kimenet 7 be");
            DictErtesitesTipus.Add(KIMENET_8_BE, "Kimenet 8 be");
            DictErtesitesTipus.Add(KIMENET_9_BE, "Out sorompó nyitás");
            DictErtesitesTipus.Add(KIMENET_10_BE, "Out szemafor piros");
            DictErtesitesTipus.Add(KIMENET_11_BE, "Out szemafor zöld");
            DictErtesitesTipus.Add(KIMENET_12_BE, "Out ventillátor");
            DictErtesitesTipus.Add(KIMENET_13_BE, "Kimenet 13 be");
            DictErtesitesTipus.Add(KIMENET_14_BE, "Kimenet 14 be");
            DictErtesitesTipus.Add(KIMENET_15_BE, "Kimenet 15 be");
            DictErtesitesTipus.Add(KIMENET_16_BE, "Kimenet 16 be");
            DictErtesitesTipus.Add(KIMENET_1_KI, "Kimenet 1 ki");
            DictErtesitesTipus.Add(KIMENET_2_KI, "Kimenet 2 ki");
            DictErtesitesTipus.Add(KIMENET_3_KI, "Kimenet 3 ki");
            DictErtesitesTipus.Add(KIMENET_4_KI, "Kimenet 4 ki");
            DictErtesitesTipus.Add(KIMENET_5_KI, "Kimenet 5 ki");
            DictErtesitesTipus.Add(KIMENET_6_KI, "Kimenet 6 ki");
            DictErtesitesTipus.Add(KIMENET_7_KI, "Kimenet 7 ki");
            DictErtesitesTipus.Add(KIMENET_8_KI, "Kimenet 8 ki");
            DictErtesitesTipus.Add(KIMENET_9_KI, "Kimenet 9 ki");
            DictErtesitesTipus.Add(KIMENET_10_KI, "Kimenet 10 ki");
            DictErtesitesTipus.Add(KIMENET_11_KI, "Kimenet 11 ki");
            DictErtesitesTipus.Add(KIMENET_12_KI, "Kimenet 12 ki");
            DictErtesitesTipus.Add(KIMENET_13_KI, "Kimenet 13 ki");
            DictErtesitesTipus.Add(KIMENET_14_KI, "Kimenet 14 ki");
            DictErtesitesTipus.Add(KIMENET_15_KI, "Kimenet 15 ki");
            DictErtesitesTipus.Add(KIMENET_16_KI, "Kimenet 16 ki");
            // The names are added in coin, note, service coin, service note order, which differs
            // from the order of the values: note inserts start at 621 and service coin inserts at
            // 615. Keys do not depend on insertion order, so lookups are unaffected.
            DictErtesitesTipus.Add(ERME_BEDOBAS_5, "Érme bedobás 5");
            DictErtesitesTipus.Add(ERME_BEDOBAS_10, "Érme bedobás 10");
            DictErtesitesTipus.Add(ERME_BEDOBAS_20, "Érme bedobás 20");
            DictErtesitesTipus.Add(ERME_BEDOBAS_50, "Érme bedobás 50");
            DictErtesitesTipus.Add(ERME_BEDOBAS_100, "Érme bedobás 100");
            DictErtesitesTipus.Add(ERME_BEDOBAS_200, "Érme bedobás 200");

            DictErtesitesTipus.Add(PAPIR_BEDOBAS_500, "Papír bedobás 500");
            DictErtesitesTipus.Add(PAPIR_BEDOBAS_1000, "Papír bedobás 1000");
            DictErtesitesTipus.Add(PAPIR_BEDOBAS_2000, "Papír bedobás 2000");
            DictErtesitesTipus.Add(PAPIR_BEDOBAS_5000, "Papír bedobás 5000");
            DictErtesitesTipus.Add(PAPIR_BEDOBAS_10000, "Papír bedobás 10000");
            DictErtesitesTipus.Add(PAPIR_BEDOBAS_20000, "Papír bedobás 20000");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_5, "Szerviz érme bedobás 5");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_10, "Szerviz érme bedobás 10");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_20, "Szerviz érme bedobás 20");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_50, "Szerviz érme bedobás 50");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_100, "Szerviz érme bedobás 100");
            DictErtesitesTipus.Add(SZERVIZ_ERME_BEDOBAS_200, "Szerviz érme bedobás 200");

            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_500, "Szerviz papír bedobás 500");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_1000, "Szerviz papír bedobás 1000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_2000, "Szerviz papír bedobás 2000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_5000, "Szerviz papír bedobás 5000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_10000, "Szerviz papír bedobás 10000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_BEDOBAS_20000, "Szerviz papír bedobás 20000");
            DictErtesitesTipus.Add(ERME_KIADAS_5, "Érme kiadás 5");
            DictErtesitesTipus.Add(ERME_KIADAS_10, "Érme kiadás 10");
            DictErtesitesTipus.Add(ERME_KIADAS_20, "Érme kiadás 20");
            DictErtesitesTipus.Add(ERME_KIADAS_50, "Érme kiadás 50");
            DictErtesitesTipus.Add(ERME_KIADAS_100, "Érme kiadás 100");
            DictErtesitesTipus.Add(ERME_KIADAS_200, "Érme kiadás 200");

            DictErtesitesTipus.Add(PAPIR_KIADAS_500, "Papír kiadás 500");
            DictErtesitesTipus.Add(PAPIR_KIADAS_1000, "Papír kiadás 1000");
            DictErtesitesTipus.Add(PAPIR_KIADAS_2000, "Papír kiadás 2000");
            DictErtesitesTipus.Add(PAPIR_KIADAS_5000, "Papír kiadás 5000");
            DictErtesitesTipus.Add(PAPIR_KIADAS_10000, "Papír kiadás 10000");
            DictErtesitesTipus.Add(PAPIR_KIADAS_20000, "Papír kiadás 20000");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_5, "Szerviz érme kiadás 5");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_10, "Szerviz érme kiadás 10");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_20, "Szerviz érme kiadás 20");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_50, "Szerviz érme kiadás 50");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_100, "Szerviz érme kiadás 100");
            DictErtesitesTipus.Add(SZERVIZ_ERME_KIADAS_200, "Szerviz érme kiadás 200");

            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_500, "Szerviz papír kiadás 500");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_1000, "Szerviz papír kiadás 1000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_2000, "Szerviz papír kiadás 2000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_5000, "Szerviz papír kiadás 5000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_10000, "Szerviz papír kiadás 10000");
            DictErtesitesTipus.Add(SZERVIZ_PAPIR_KIADAS_20000, "Szerviz papír kiadás 20000");
            DictErtesitesTipus.Add(PAPIR_VISSZAADO_KIFOGYOTT, "Papír visszaadó kifogyott");
            DictErtesitesTipus.Add(BELEPES_TILOS, "Belépés tilos");
            DictErtesitesTipus.Add(FIZETES, "Fizetés");
            DictErtesitesTipus.Add(FIZETES_TILOS, "Fizetés tilos");
            DictErtesitesTipus.Add(KILEPES_TILOS, "Kilépés tilos");
            DictErtesitesTipus.Add(BELEPES_KISERLET, "Belépés kísérlet");
            DictErtesitesTipus.Add(FIZETES_KISERLET, "Fizetés kísérlet");
            DictErtesitesTipus.Add(KILEPES_KISERLET, "Kilépés kísérlet");
            DictErtesitesTipus.Add(BELEPES_MEGHIUSULT, "Belépés meghiúsult");
            DictErtesitesTipus.Add(BELEPES_ENGEDVE, "Belépés engedve");
            DictErtesitesTipus.Add(BELEPES_VEGE, "Belépés vége");
            DictErtesitesTipus.Add(BELEPES_POTDIJ, "Belépés pótdíj");
            DictErtesitesTipus.Add(KARAKTER_ERKEZETT, "Karakter érkezett");
            DictErtesitesTipus.Add(ERMEKEZELO_STATUSZ, "Érmekezelő státusz");
            DictErtesitesTipus.Add(CCTALK_STATUSZ, "CCTalk státusz");
            DictErtesitesTipus.Add(CCTALK_RESET, "CCTalk reset");
            DictErtesitesTipus.Add(NYOMTATASRA_KIJELOLVE, "Nyomtatásra kijelölve");
            DictErtesitesTipus.Add(NYOMTATAS_INDUL, "Nyomtatás indul");
            DictErtesitesTipus.Add(NYOMTATAS_UZEMKESZ, "Nyomtatás üzemkész");
            DictErtesitesTipus.Add(NYOMTATAS_BIZONYLAT_PAPIRKIADOBAN, "Nyomtatás bizonylat papírkiadóban");
            DictErtesitesTipus.Add(NYOMTATAS_KESZ, "Nyomtatás kész");
            DictErtesitesTipus.Add(NYOMTATO_HIBA_KIFOGYOTT_A_PAPIR, "Nyomtató hiba - kifogyott a papír");
            DictErtesitesTipus.Add(NYOMTATO_HIBA_IDOTULLEPES, "Nyomtató hiba - időtullépés");
            DictErtesitesTipus.Add(NYOMTATO_HIBA_NEM_VETTEK_EL_A_BIZONYLATOT, "Nyomtató hiba - nem vették el a bizonylatot");
            DictErtesitesTipus.Add(NYOMTATO_HIBA_MEGSZUNT, "Nyomtató hiba megszűnt");
            DictErtesitesTipus.Add(NYUGTA_INDUL, "Nyugta indul");
            DictErtesitesTipus.Add(NYUGTA_KESZ, "Nyugta kész");
            DictErtesitesTipus.Add(NYUGTA_RONTOTT, "Nyugta rontott");
            DictErtesitesTipus.Add(ERME_URES, "Érme üres");
            DictErtesitesTipus.Add(BANKJEGY_URES, "Bankjegy üres");
            DictErtesitesTipus.Add(ERME_NINCS_VISSZAADVA, "Érme nincs visszaadva ");
            DictErtesitesTipus.Add(BANKJEGY_NINCS_VISSZAADVA, "Bankjegy nincs visszaadva");
            DictErtesitesTipus.Add(GYUJTO_URITES, "Gyűjtő ürítés");
            DictErtesitesTipus.Add(PAPIR_TEKERCS_CSERE, "Papírtekercs csere");
            DictErtesitesTipus.Add(FIZETES_VEGE, "Fizetés vége");
            DictErtesitesTipus.Add(FIZETES_MEGSE, "Fizetés mégse");
            DictErtesitesTipus.Add(FIZETES_POTDIJ, "Fizetés pótdíj");
            DictErtesitesTipus.Add(KILEPES_VEGE, "Kilépés vége");
            DictErtesitesTipus.Add(FIZETES_ENGEDVE, "Fizetés engedve");
            DictErtesitesTipus.Add(KILEPES_ENGEDVE, "Kilépés engedve");
            DictErtesitesTipus.Add(BANKJEGY_URITES, "Bankjegy ürítés");
            DictErtesitesTipus.Add(SZERVIZ_NYOMTATAS, "Szerviz nyomtatás");
            DictErtesitesTipus.Add(SZERVIZ_KILEPES, "Szerviz kilépés");
            DictErtesitesTipus.Add(SZERVIZ_BELEPES_OK, "Szerviz belépés ok");
            DictErtesitesTipus.Add(BELEPES_MEGSE, "Belépés mégse");
            DictErtesitesTipus.Add(SZERVIZ_BELEPES_HIBA, "Szerviz belépés hiba");
            DictErtesitesTipus.Add(BELEPES_RENDSZAM, "Belépés rendszám");
            DictErtesitesTipus.Add(KILEPES_RENDSZAM, "Kilépés rendszám");
            DictErtesitesTipus.Add(AUTO_IN, "Autó állapot változás");
            DictErtesitesTipus.Add(SOROMPO_NYITAS, "Sorompó nyitás");
            DictErtesitesTipus.Add(SOROMPO_NYITAS_KEZI, "Sorompó nyitás kézi");
            DictErtesitesTipus.Add(FELDOLGOZASI_IDO, "Feldolgozási idő");
            DictErtesitesTipus.Add(KEVES_APRO, "Kevés apró");
            #endregion

            #region Sharp Mero
            DictErtesitesTipus.Add(MERES_130, "Mérés (130)");
            #endregion

            #region Kredit Config
            DictErtesitesTipus.Add(KREDIT_EGYENLEG_KISERLET, "Kredit egyenleg kísérlet");
            DictErtesitesTipus.Add(KREDIT_FIZETES_KISERLET, "Kredit fizetés kísérlet");

            DictErtesitesTipus.Add(KREDIT_EGYENLEG_ENGEDVE, "Kredit egyenleg engedve");
            DictErtesitesTipus.Add(KREDIT_EGYENLEG_ELUTASITVA, "Kredit egyenleg elutasítva");
            DictErtesitesTipus.Add(KREDIT_FIZETES_ENGEDVE, "Kredit fizetés engedve");
            DictErtesitesTipus.Add(KREDIT_FIZETES_ELUTASITVA, "Kredit fizetés elutasítva");

            #endregion

            #region TalsaTix server config
            DictErtesitesTipus.Add(SZERVER_BELEPESI_INFORMACIO_KULDES_SIKERTELEN, "Belépési információ küldés - sikertelen");
            DictErtesitesTipus.Add(SZERVER_BELEPESI_INFORMACIO_KULDES_SIKERES, "Belépési információ küldés - sikeres");
            DictErtesitesTipus.Add(SZERVER_AUTOMATIKUS_KREDIT_LEVONAS_SIKERTELEN, "Automatikus kredit levonás - sikertelen");
            DictErtesitesTipus.Add(SZERVER_AUTOMATIKUS_KREDIT_LEVONAS_SIKERES, "Automatikus kredit levonás - sikeres");
            DictErtesitesTipus.Add(SZERVER_KREDIT_FIZETES_SIKERTELEN, "Fizetés kredittel - sikertelen");
            DictErtesitesTipus.Add(SZERVER_KREDIT_FIZETES_SIKERES, "Fizetés kredittel - sikeres");

            DictErtesitesTipus.Add(SZERVER_KREDIT_FIZETES_MEGSE_SIKERTELEN, "Fizetés kredittel mégse - sikertelen");
            DictErtesitesTipus.Add(SZERVER_KREDIT_FIZETES_MEGSE_SIKERES, "Fizetés kredittel mégse - sikeres");
            #endregion


            // The relay names are the only texts for 725 to 742, and type 12 is the only map that
            // produces these codes, from raw 60 to 89.
            DictErtesitesTipus.Add(E2_SEND_TO, "Enigma2 Üzenet küldve");
            DictErtesitesTipus.Add(E2_SEND_OK, "Enigma2 küldés sikeres");
            DictErtesitesTipus.Add(E2_SEND_ERR, "Enigma2 küldési hiba");

            DictErtesitesTipus.Add(E2_CID_HOOK_ON, "CID vonal aktiválva");
            DictErtesitesTipus.Add(E2_CID_DIAL_NUM, "CID tárcsázott telefonszám");
            DictErtesitesTipus.Add(E2_CID_MSG_SAVE_OK, "CID üzenet mentés sikeres");
            DictErtesitesTipus.Add(E2_CID_MSG_SAVE_ERR, "CID üzenet mentés sikertelen");
            DictErtesitesTipus.Add(E2_CID_HOOK_OFF, "CID vonal lebontva");
            DictErtesitesTipus.Add(E2_CID_ERROR_NO_DIAL, "CID hiba: Nem tárcsázott");
            DictErtesitesTipus.Add(E2_CID_ERROR_DIAL_TOO_BIG, "CID hiba: Tárcsázott szám túl hosszú ");
            DictErtesitesTipus.Add(E2_CID_ERROR_DIAL_HOOK_OFF, "CID hiba: Megszakította a tárcsázás");
            DictErtesitesTipus.Add(E2_CID_ERROR_DIAL_HSK_HOOK_OFF, "CID hiba: Megszakította a kézfogást ");
            DictErtesitesTipus.Add(E2_CID_ERROR_NO_MSG, "CID hiba: Nem jött üzenet karakter");
            DictErtesitesTipus.Add(E2_CID_ERROR_MSG_HOOK_OFF, "CID hiba: Megszakította az üzenet adását");
            DictErtesitesTipus.Add(E2_CID_ERROR_MSG_TOO_SHORT, "CID hiba: Túl rövid üzenet ");
            DictErtesitesTipus.Add(E2_CID_ERROR_MSG_TOO_BIG, "CID hiba: Túl hosszú üzenet");
            DictErtesitesTipus.Add(E2_CID_ERROR_MSG_CHK_ERROR, "CID hiba: Üzenet ellenőrző összeg hiba");
            DictErtesitesTipus.Add(E2_CID_ERROR_ACK_HOOK_OFF, "CID hiba: Megszakította a nyugtázást ");

            // These names are separate strings from the alert texts in GetErtesitesUzenet and
            // GetErtesitesSMSUzenet, which word the same codes differently. Changing one does not
            // change the others.
            DictErtesitesTipus.Add(HO_PARA_BE, "Szenzor hiba: Hőmérséklet és Pára (Digitális - I2C) riasztás");
            DictErtesitesTipus.Add(HO_PARA_KI, "Szenzor hiba: Hőmérséklet és Pára (Digitális - I2C) riasztás megszűnt");
            DictErtesitesTipus.Add(NYOMAS_BE, "Szenzor hiba: Nyomás (Digitális - I2C) riasztás van");
            DictErtesitesTipus.Add(NYOMAS_KI, "Szenzor hiba: Nyomás (Digitális - I2C) riasztás megszűnt");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_1_BE, "Szenzor hiba: Talaj nedvesség 1. (Analog) riasztás");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_1_KI, "Szenzor hiba: Talaj nedvesség 1. (Analog) riasztás megszűnt");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_2_BE, "Szenzor hiba: Talaj nedvesség 2. (Analog) riasztás ");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_2_KI, "Szenzor hiba: Talaj nedvesség 2. (Analog) riasztás megszűnt ");
            DictErtesitesTipus.Add(PIRANOMETER_BE, "Szenzor hiba: Piranométer (Analog) riasztás");
            DictErtesitesTipus.Add(PIRANOMETER_KI, "Szenzor hiba: Piranométer (Analog) riasztás megszűnt");
            DictErtesitesTipus.Add(LEVEL_BE, "Szenzor hiba: Levél (Analog) riasztás");
            DictErtesitesTipus.Add(LEVEL_KI, "Szenzor hiba: Levél (Analog) riasztás megszűnt");
            DictErtesitesTipus.Add(CSAPADEK_BE, "Szenzor hiba: Csapadék (Impulzus) riasztás");
            DictErtesitesTipus.Add(CSAPADEK_KI, "Szenzor hiba: Csapadék (Impulzus) riasztás megszűnt");
            DictErtesitesTipus.Add(SZELSEBESSEG_BE, "Szenzor hiba: Szél sebesség (Impulzus) riasztás");
            DictErtesitesTipus.Add(SZELSEBESSEG_KI, "Szenzor hiba: Szél sebesség (Impulzus) riasztás megszűnt");
            DictErtesitesTipus.Add(SZELIRANY_BE, "Szenzor hiba: Szél irány (Analog) riasztás");
            DictErtesitesTipus.Add(SZELIRANY_KI, "Szenzor hiba: Szél irány (Analog) riasztás megszűnt");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_3_BE, "Szenzor hiba: Talaj nedvesség 3. (Digitális - SDI12) riasztás");
            DictErtesitesTipus.Add(TALAJNEDVESSEG_3_KI, "Szenzor hiba: Talaj nedvesség 3. (Digitális - SDI12) riasztás megszűnt");
            DictErtesitesTipus.Add(HO_BE, "Szenzor hiba: Hőmérséklet (Digitális - W1) riasztás");
            DictErtesitesTipus.Add(HO_KI, "Szenzor hiba: Hőmérséklet (Digitális - W1) riasztás megszűnt");
            DictErtesitesTipus.Add(ALLOMAS_DOLES_BE, "Állomás dőlés riasztás");
            DictErtesitesTipus.Add(ALLOMAS_DOLES_KI, "Állomás dőlés riasztás megszűnt");

            DictErtesitesTipus.Add(MERES_131, "Mérés (131)");

            DictErtesitesTipus.Add(MERES_132, "Mérés (132)");
            DictErtesitesTipus.Add(MERES_133, "Mérés (133)");
            DictErtesitesTipus.Add(MERES_141, "Mérés (141)");
            DictErtesitesTipus.Add(MERES_142, "Mérés (142)");
            DictErtesitesTipus.Add(MERES_143, "Mérés (143)");
            DictErtesitesTipus.Add(MERES_144, "Mérés (144)");
            DictErtesitesTipus.Add(MERES_145, "Mérés (145)");
            DictErtesitesTipus.Add(MERES_146, "Mérés (146)");
            DictErtesitesTipus.Add(MERES_147, "Mérés (147)");

            // The three node setup codes 773 to 775 are named here even though only types 70 and
            // 73 produce them.
            DictErtesitesTipus.Add(NODE_BEALLITASOK, "Node beállítások");
            DictErtesitesTipus.Add(NODE_INICIALIZALAS, "Node inicializálás");
            DictErtesitesTipus.Add(NODE_INICIALIZALAS_SIKERES, "Node inicializálás sikeres");
            DictErtesitesTipus.Add(NODE_ALLAPOT, "Node állapot");

            DictErtesitesTipus.Add(SZENZOR_HIBA_BE, "Szenzor hiba riasztás");
            DictErtesitesTipus.Add(SZENZOR_HIBA_KI, "Szenzor hiba megszűnés");
            DictErtesitesTipus.Add(NODE_FROST, "Node fagyás");

            DictErtesitesTipus.Add(FAGYAS_BE, "Fagyás riasztás");
            DictErtesitesTipus.Add(FAGYAS_KI, "Fagyás riasztás megszűnt");

            DictErtesitesTipus.Add(PIN_OLVASVA, "PIN olvasva");
            DictErtesitesTipus.Add(PIN_NEM_MEGFELELO, "PIN nem megfelelő");

            // The three EEPROM names belong to codes that only type 150 produces, from raw 15 to
            // 17.
            DictErtesitesTipus.Add(EEPROM_ERROR, "EEPROM hiba bekapcsolás után");
            DictErtesitesTipus.Add(DYN_DATA_ERROR, "EEPROM adat memória sérült");
            DictErtesitesTipus.Add(DYN_DATA_CHANGED, "EEPROM adat memória változás");

            // These are LOGIN, ALERT_ACKNOWLEDGE and DYN_DATA_SET (21, 22, 23) written as
            // literals. They are the shared codes that the BSSD map passes through.
            DictErtesitesTipus.Add(21, "Bejelentkezés");
            DictErtesitesTipus.Add(22, "Láttamozás");
            DictErtesitesTipus.Add(23, "Dinamikus adatok változása");

            // Outer key: device type id. Inner map: raw code sent by that device to shared code.
            // The inner maps are built by the init methods below. Their order does not matter as
            // long as no two of them use the same device type id.
            DictEszkozTipusLog = new Dictionary<int, Dictionary<int, int>>();

            // The calls are independent of each other. Each one adds exactly one device type id,
            // except _initRFIDReader4PIN, which adds six.
            _initPATROL();
            _initKULLANCS3NS();
            _initKULLANCS3();
            _initInfopult();
            _initRTKSentinelRemoteCan();
            _initRFIDTerminal();
            _initMultiRFIDReader();
            _initAtfolyasMero();
            // Types 34 to 39 are added by six separate methods, called in the order 34, 36, 35,
            // 37, 38, 39. Each adds its own key, so the call order has no effect on the result.
            _initRFIDReader4();
            _initRFIDReader4125KhzMifare();
            _initRFIDReader4Mifare();
            _initRFIDReader4Tiris();
            _initRFIDReader4125KhzTiris();
            _initRFIDReader4125KhzMifareTiris();
            _initHNPPR();
            _initHNPPRHosszMero();
            _initWeatherStation();
            _initTalsaTixWeatherStation();
            _initMunkaidoTerminal();
            _initTalsaTixWeatherStationRTKBazis();
            _initTalsaTixWeatherStationBazis();
            _initTalsaTixWeatherStationKisNode();
            _initTalsaTixWeatherStationNagyNode();
            _initGsmAtjelzo();
            // After this call the table holds one map per device type id: 13, 17, 25, 24, 26, 30,
            // 9, 11, 34 to 39, 41, 42, 46, 54, 63, 70, 73, 71, 72, 12, 88 to 93 and 150. For any
            // id not in that list, the lookup and listing methods throw KeyNotFoundException.
            _initRFIDReader4PIN();
            _initTalsaTixBSSD();
        }

        /// <summary>
        /// Map for device type 13 (Patrol). Most entries are identity. Raw 60 and 61 become the
        /// shared button codes, and raw 64 to 66 become the shared watchdog codes 502, 503 and 506.
        /// </summary>
        static private void _initPATROL()
        {
            // The device type id is the outer key. Callers pass the same number as eszkozTipus to
            // the lookup methods.
            int key = 13; //Patrol

            // The outer key is added first and then indexed for each entry. A second init that
            // used 13 would therefore throw ArgumentException on this Add, before any of its own
            // entries were written.
            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            // Entries 0 to 14 and 20 map to themselves. CAN, SPI FRAM and FIFO errors (15 to 17)
            // have no entry on this device, so GetEszkozLogTipus returns them unchanged, but
            // GetEszkozOsszesLogTipus(13) does not list them.
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);

            // These three keys are shared codes above 255. GetEszkozLogTipus takes a byte, so it
            // can never look them up. They only serve the reverse lookup and the code listings.
            DictEszkozTipusLog[key].Add(KARTYA_AZONOITAS_PC, KARTYA_AZONOITAS_PC);
            DictEszkozTipusLog[key].Add(UTVONAL_CSOMOPONT_AZONOSITAS_PC, UTVONAL_CSOMOPONT_AZONOSITAS_PC);
            DictEszkozTipusLog[key].Add(UTVONAL_START_PC, UTVONAL_START_PC);
            // Raw 64 to 66 become watchdog on, watchdog off and watchdog alarm (502, 503, 506).
            DictEszkozTipusLog[key].Add(PATROL_WATCHDOG_BE, WATCHDOG_BE);
            DictEszkozTipusLog[key].Add(PATROL_WATCHDOG_KI, WATCHDOG_KI);
            DictEszkozTipusLog[key].Add(PATROL_WATCHDOG_KI_HIBA, WATCHDOG_KI_HIBA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            // Raw 60 and 61 become 504 and 505 here. On this device they therefore do not take the
            // texts that the shared codes 60 and 61 carry.
            DictEszkozTipusLog[key].Add(PATROL_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(PATROL_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(PANIK_BE, PANIK_BE);
            DictEszkozTipusLog[key].Add(PANIK_KI, PANIK_KI);
            // Raw 102 and the SMS codes 46 to 48 are identity entries. For example,
            // GetEszkozLogTipus(13, 47) returns 47, and GetErtesitesTipusNev(47) then gives the
            // SMS failure text.
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
        }

        /// <summary>
        /// Map for device type 17. All entries are identity except KILOMETERORA_KORREKCIO, which is
        /// a shared int code listed under its own value.
        /// </summary>
        static private void _initKULLANCS3NS()
        {
            int key = 17; //Kullancs3

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            // The common block is the same as on type 13: 0 to 14, 20, and the states 50 to 56
            // listed below.
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);

            // Every entry of this map also appears in the map for type 25, which adds the
            // translated tracker codes. Every entry here is an identity pair, so for type 17
            // GetEszkozLogTipus returns its input unchanged in all cases.
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(KILOMETERORA_KORREKCIO, KILOMETERORA_KORREKCIO);
        }

        /// <summary>
        /// Map for device type 25. It has the common identity block, then raw 60 to 77 translated
        /// to the shared tracker codes, and raw 128/129 translated to the measurement codes.
        /// </summary>
        static private void _initKULLANCS3()
        {
            int key = 25; //Kullancs3

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);

            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(KILOMETERORA_KORREKCIO, KILOMETERORA_KORREKCIO);

            // From here on the keys are raw tracker codes whose values overlap the raw codes of
            // other families. This map translates them, so raw 62 becomes 510 here instead of
            // staying PANIK_BE as on type 13.
            DictEszkozTipusLog[key].Add(KULLANCS3_MOZGAS_RIASZTAS_BE, MOZGAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_MOZGAS_RIASZTAS_KI, MOZGAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            // The button pair is raw 66 and 67 on this device, not 60 and 61 as on types 13 and 70
            // to 73. Both routes end at 504 and 505.
            DictEszkozTipusLog[key].Add(KULLANCS3_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_GYUJTAS_BE, GYUJTAS_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_GYUJTAS_KI, GYUJTAS_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_FENYERZEKELO_KI, FENYERZEKELO_KI);
            // The zone raw pair is reported as the shared sabotage pair, so alerts read as
            // sabotage.
            DictEszkozTipusLog[key].Add(KULLANCS3_ZONA_BE, SZABOTAZS_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_ZONA_KI, SZABOTAZS_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_SEBESSEG_HATAR_BE, SEBESSEG_HATAR_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_SEBESSEG_HATAR_KI, SEBESSEG_HATAR_KI);
            DictEszkozTipusLog[key].Add(KULLANCS3_FELBORULT_BE, FELBORULT_BE);
            DictEszkozTipusLog[key].Add(KULLANCS3_FELBORULT_KI, FELBORULT_KI);

            // Raw 128 and 129 still fit the byte parameter of GetEszkozLogTipus, so these entries
            // are reachable. For example, GetEszkozLogTipus(25, 129) returns 519.
            DictEszkozTipusLog[key].Add(KULLANCS3_MERES_128, MERES_128);
            DictEszkozTipusLog[key].Add(KULLANCS3_MERES_129, MERES_129);
        }

        /// <summary>
        /// Map for device type 24. The brake pair, the menu selection (raw 81) and the card codes
        /// are translated, and the rest is identity.
        /// </summary>
        static private void _initInfopult()
        {
            int key = 24; //Infopult

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            // This common block has no CAN, SPI FRAM or FIFO entries and no SMS codes. SMS events
            // from type 24 therefore pass through without being listed.
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(INFOPULT_FEK_ELLENORZES_BE, FEK_ELLENORZES_BE);
            DictEszkozTipusLog[key].Add(INFOPULT_FEK_ELLENORZES_KI, FEK_ELLENORZES_KI);
            // Raw 81 becomes 528. Raw 62 to 80 have no entry on this device and come back
            // unchanged.
            DictEszkozTipusLog[key].Add(INFOPULT_MENU_SELECT, MENU_SELECT);
            DictEszkozTipusLog[key].Add(INFOPULT_KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(INFOPULT_KARTYA_MEGSZUNT, KARTYA_MEGSZUNT);
        }

        /// <summary>
        /// Map for device type 26. Besides the common block and CAN_ERROR, its raw 60 to 63 become
        /// the IN0 and IN1 codes 531 to 534.
        /// </summary>
        static private void _initRTKSentinelRemoteCan()
        {
            int key = 26; //RTK Sentinel Remote CAN

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            // This is the only map with CAN_ERROR. On type 150 the same raw 15 becomes 788
            // instead.
            DictEszkozTipusLog[key].Add(CAN_ERROR, CAN_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);

            DictEszkozTipusLog[key].Add(RTK_SENTINEL_REMOTE_CAN_IN0_BE, IN0_BE);
            DictEszkozTipusLog[key].Add(RTK_SENTINEL_REMOTE_CAN_IN0_KI, IN0_KI);
            DictEszkozTipusLog[key].Add(RTK_SENTINEL_REMOTE_CAN_IN1_BE, IN1_BE);
            DictEszkozTipusLog[key].Add(RTK_SENTINEL_REMOTE_CAN_IN1_KI, IN1_KI);

            // Raw 128 is written as a literal and maps to MERES_128 (518).
            DictEszkozTipusLog[key].Add(128, MERES_128);
        }

        /// <summary>
        /// Map for device type 30. Card codes are identity. Raw 80 is the button and becomes
        /// GOMB_BE (504).
        /// </summary>
        static private void _initRFIDTerminal()
        {
            int key = 30; //RFIDTerminal

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            // Raw 80 becomes 504, so GetErtesitesUzenet and GetErtesitesSMSUzenet produce the
            // button alert text for a press on this terminal.
            DictEszkozTipusLog[key].Add(RFID_TERMINAL_GOMB, GOMB_BE);
            // The key is the shared int code 535, so it is never reached from a raw byte. The same
            // holds in every reader map below.
            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 63. It is the same as the RFID terminal map, including raw 80 as the
        /// button.
        /// </summary>
        static private void _initMunkaidoTerminal()
        {
            int key = 63; //Munkaido Terminal

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MUNKAIDO_TERMINAL_GOMB, GOMB_BE);
            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }
        
        /// <summary>
        /// Map for device type 34. This and the next four maps (types 35 to 39) are the same set of
        /// codes, each under its own device type id.
        /// </summary>
        static private void _initRFIDReader4()
        {
            int key = 34; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            // Every entry in this map is an identity pair, so GetEszkozLogTipus returns any raw
            // code from type 34 unchanged, whether or not the code is listed. The entries matter
            // only for GetEszkozLogTipusKey and the two listing methods.
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 36, with the same identity entries as type 34.
        /// </summary>
        static private void _initRFIDReader4125KhzMifare()
        {
            int key = 36; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 35, with the same entries as type 34. It is built after the map for
        /// type 36, which has no effect because each id is a separate key.
        /// </summary>
        static private void _initRFIDReader4Mifare()
        {
            int key = 35; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 37, with the same entries as type 34.
        /// </summary>
        static private void _initRFIDReader4Tiris()
        {
            int key = 37; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 38, with the same entries as type 34.
        /// </summary>
        static private void _initRFIDReader4125KhzTiris()
        {
            int key = 38; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 39, with the same entries as type 34.
        /// </summary>
        static private void _initRFIDReader4125KhzMifareTiris()
        {
            int key = 39; //RFID Reader4

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);

            DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
        }

        /// <summary>
        /// Map for device type 9. It has no MMC or flash error codes, and it adds JELOLO (255).
        /// </summary>
        static private void _initMultiRFIDReader()
        {
            int key = 9; //MultiRFIDReader

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);

            DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
            DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
            DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);
            // JELOLO (255) is the highest value the byte parameter of GetEszkozLogTipus can carry.
            // Unlike the other reader maps, this one has no entry for 535.
            DictEszkozTipusLog[key].Add(JELOLO, JELOLO);
        }

        /// <summary>
        /// Map for device type 11. The flow meter raw codes 60 to 66 are keyed to themselves, and
        /// the structure version codes are included.
        /// </summary>
        static private void _initAtfolyasMero()
        {
            int key = 11; //AtfolyasMero

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            // This is the only map without STATUS (20). A raw 20 from type 11 still comes back as
            // 20, but it is neither listed nor found by the reverse lookup.
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(STRUCTURE_VERSION, STRUCTURE_VERSION);
            DictEszkozTipusLog[key].Add(STRUCTURE_VERSION_CHANGED, STRUCTURE_VERSION_CHANGED);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_KIADO, ATFOLYAS_MERO_KIADO);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_VETELEZO, ATFOLYAS_MERO_VETELEZO);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_ESZKOZ, ATFOLYAS_MERO_ESZKOZ);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_START, ATFOLYAS_MERO_START);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_STOP, ATFOLYAS_MERO_STOP);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_SZABALYTALAN, ATFOLYAS_MERO_SZABALYTALAN);
            DictEszkozTipusLog[key].Add(ATFOLYAS_MERO_IMPULZUSSZAM, ATFOLYAS_MERO_IMPULZUSSZAM);
            DictEszkozTipusLog[key].Add(JELOLO, JELOLO);
        }

        /// <summary>
        /// Map for device type 41. Almost every raw code is translated. Raw 21 here is a barcode
        /// (539), whereas shared 21 is LOGIN.
        /// </summary>
        static private void _initHNPPR()
        {
            int key = 41; //HNPPR

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            // Type 41 lists SPI_FRAM_ERROR (16) but neither CAN_ERROR nor FIFO_ERROR.
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            // From raw 21 on, the keys are HNPPR_ constants. Raw 22 and 23 are translated too: 22
            // becomes 102 and 23 becomes 540, not the shared 22 and 23 that type 150 keeps.
            DictEszkozTipusLog[key].Add(HNPPR_VONALKOD_ERKEZETT, VONALKOD_ERKEZETT);
            DictEszkozTipusLog[key].Add(HNPPR_KARTYA_ERKEZETT, KARTYA_ERKEZETT);
            DictEszkozTipusLog[key].Add(HNPPR_RENDSZAM_ERKEZETT, RENDSZAM_ERKEZETT);
            DictEszkozTipusLog[key].Add(HNPPR_HOSSZ_ERKEZETT, HOSSZ_ERKEZETT);
            DictEszkozTipusLog[key].Add(HNPPR_KARAKTER_ERKEZETT, KARAKTER_ERKEZETT);
            DictEszkozTipusLog[key].Add(HNPPR_ERMEKEZELO_STATUSZ, ERMEKEZELO_STATUSZ);
            DictEszkozTipusLog[key].Add(HNPPR_CCTALK_STATUSZ, CCTALK_STATUSZ);
            DictEszkozTipusLog[key].Add(HNPPR_CCTALK_RESET, CCTALK_RESET);
            DictEszkozTipusLog[key].Add(HNPPR_AUTO_IN, AUTO_IN);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATASRA_KIJELOLVE, NYOMTATASRA_KIJELOLVE);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATAS_INDUL, NYOMTATAS_INDUL);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATAS_UZEMKESZ, NYOMTATAS_UZEMKESZ);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATAS_BIZONYLAT_PAPIRKIADOBAN, NYOMTATAS_BIZONYLAT_PAPIRKIADOBAN);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATAS_KESZ, NYOMTATAS_KESZ);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATO_HIBA_KIFOGYOTT_A_PAPIR, NYOMTATO_HIBA_KIFOGYOTT_A_PAPIR);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATO_HIBA_IDOTULLEPES, NYOMTATO_HIBA_IDOTULLEPES);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATO_HIBA_NEM_VETTEK_EL_A_BIZONYLATOT, NYOMTATO_HIBA_NEM_VETTEK_EL_A_BIZONYLATOT);
            DictEszkozTipusLog[key].Add(HNPPR_NYOMTATO_HIBA_MEGSZUNT, NYOMTATO_HIBA_MEGSZUNT);
            DictEszkozTipusLog[key].Add(HNPPR_NYUGTA_INDUL, NYUGTA_INDUL);
            DictEszkozTipusLog[key].Add(HNPPR_NYUGTA_KESZ, NYUGTA_KESZ);
            DictEszkozTipusLog[key].Add(HNPPR_NYUGTA_RONTOTT, NYUGTA_RONTOTT);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_URES, ERME_URES);
            DictEszkozTipusLog[key].Add(HNPPR_BANKJEGY_URES, BANKJEGY_URES);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_NINCS_VISSZAADVA, ERME_NINCS_VISSZAADVA);
            DictEszkozTipusLog[key].Add(HNPPR_BANKJEGY_NINCS_VISSZAADVA, BANKJEGY_NINCS_VISSZAADVA);
            // These cash-state and barrier entries are not in raw order: 240, 241 and 56 come
            // before 54 and 55. The order of Add calls does not affect lookups.
            DictEszkozTipusLog[key].Add(HNPPR_GYUJTO_URITES, GYUJTO_URITES);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_TEKERCS_CSERE, PAPIR_TEKERCS_CSERE);
            DictEszkozTipusLog[key].Add(HNPPR_KEVES_APRO, KEVES_APRO);
            DictEszkozTipusLog[key].Add(HNPPR_SOROMPO_NYITAS, SOROMPO_NYITAS);
            DictEszkozTipusLog[key].Add(HNPPR_SOROMPO_NYITAS_KEZI, SOROMPO_NYITAS_KEZI);
            DictEszkozTipusLog[key].Add(HNPPR_FELDOLGOZASI_IDO, FELDOLGOZASI_IDO);

            // Entry, payment and exit raw codes from the 60s, 70s and 80s decades map to the
            // shared parking codes.
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES, BELEPES);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_TILOS, BELEPES_TILOS);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_KISERLET, BELEPES_KISERLET);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES, FIZETES);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_KISERLET, FIZETES_KISERLET);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_ENGEDVE, FIZETES_ENGEDVE);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_TILOS, FIZETES_TILOS);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_VEGE, FIZETES_VEGE);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_MEGSE, FIZETES_MEGSE);
            DictEszkozTipusLog[key].Add(HNPPR_FIZETES_POTDIJ, FIZETES_POTDIJ);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES, KILEPES);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES_KISERLET, KILEPES_KISERLET);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES_ENGEDVE, KILEPES_ENGEDVE);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES_TILOS, KILEPES_TILOS);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES_VEGE, KILEPES_VEGE);

            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_EGYENLEG_KISERLET, KREDIT_EGYENLEG_KISERLET);
            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_FIZETES_KISERLET, KREDIT_FIZETES_KISERLET);
            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_EGYENLEG_ENGEDVE, KREDIT_EGYENLEG_ENGEDVE);
            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_EGYENLEG_ELUTASITVA, KREDIT_EGYENLEG_ELUTASITVA);
            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_FIZETES_ENGEDVE, KREDIT_FIZETES_ENGEDVE);
            DictEszkozTipusLog[key].Add(HNPPR_KREDIT_FIZETES_ELUTASITVA, KREDIT_FIZETES_ELUTASITVA);
            
            // Only inputs and outputs 1 to 12 are mapped. For outputs, only the BE side is mapped.
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_1_BE, BEMENET_1_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_2_BE, BEMENET_2_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_3_BE, BEMENET_3_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_4_BE, BEMENET_4_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_5_BE, BEMENET_5_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_6_BE, BEMENET_6_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_7_BE, BEMENET_7_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_8_BE, BEMENET_8_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_9_BE, BEMENET_9_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_10_BE, BEMENET_10_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_11_BE, BEMENET_11_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_12_BE, BEMENET_12_BE);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_1_KI, BEMENET_1_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_2_KI, BEMENET_2_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_3_KI, BEMENET_3_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_4_KI, BEMENET_4_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_5_KI, BEMENET_5_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_6_KI, BEMENET_6_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_7_KI, BEMENET_7_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_8_KI, BEMENET_8_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_9_KI, BEMENET_9_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_10_KI, BEMENET_10_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_11_KI, BEMENET_11_KI);
            DictEszkozTipusLog[key].Add(HNPPR_BEMENET_12_KI, BEMENET_12_KI);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_1_BE, KIMENET_1_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_2_BE, KIMENET_2_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_3_BE, KIMENET_3_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_4_BE, KIMENET_4_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_5_BE, KIMENET_5_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_6_BE, KIMENET_6_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_7_BE, KIMENET_7_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_8_BE, KIMENET_8_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_9_BE, KIMENET_9_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_10_BE, KIMENET_10_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_11_BE, KIMENET_11_BE);
            DictEszkozTipusLog[key].Add(HNPPR_KIMENET_12_BE, KIMENET_12_BE);

            // The denomination blocks keep the same order on both sides, so the i-th raw code of a
            // block maps to the i-th shared code of the matching block.
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_5, ERME_BEDOBAS_5);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_10, ERME_BEDOBAS_10);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_20, ERME_BEDOBAS_20);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_50, ERME_BEDOBAS_50);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_100, ERME_BEDOBAS_100);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_BEDOBAS_200, ERME_BEDOBAS_200);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_500, PAPIR_BEDOBAS_500);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_1000, PAPIR_BEDOBAS_1000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_2000, PAPIR_BEDOBAS_2000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_5000, PAPIR_BEDOBAS_5000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_10000, PAPIR_BEDOBAS_10000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_BEDOBAS_20000, PAPIR_BEDOBAS_20000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_5, SZERVIZ_ERME_BEDOBAS_5);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_10, SZERVIZ_ERME_BEDOBAS_10);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_20, SZERVIZ_ERME_BEDOBAS_20);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_50, SZERVIZ_ERME_BEDOBAS_50);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_100, SZERVIZ_ERME_BEDOBAS_100);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_BEDOBAS_200, SZERVIZ_ERME_BEDOBAS_200);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_500, SZERVIZ_PAPIR_BEDOBAS_500);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_1000, SZERVIZ_PAPIR_BEDOBAS_1000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_2000, SZERVIZ_PAPIR_BEDOBAS_2000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_5000, SZERVIZ_PAPIR_BEDOBAS_5000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_10000, SZERVIZ_PAPIR_BEDOBAS_10000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_BEDOBAS_20000, SZERVIZ_PAPIR_BEDOBAS_20000);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_5, ERME_KIADAS_5);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_10, ERME_KIADAS_10);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_20, ERME_KIADAS_20);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_50, ERME_KIADAS_50);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_100, ERME_KIADAS_100);
            DictEszkozTipusLog[key].Add(HNPPR_ERME_KIADAS_200, ERME_KIADAS_200);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_500, PAPIR_KIADAS_500);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_1000, PAPIR_KIADAS_1000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_2000, PAPIR_KIADAS_2000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_5000, PAPIR_KIADAS_5000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_10000, PAPIR_KIADAS_10000);
            DictEszkozTipusLog[key].Add(HNPPR_PAPIR_KIADAS_20000, PAPIR_KIADAS_20000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_5, SZERVIZ_ERME_KIADAS_5);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_10, SZERVIZ_ERME_KIADAS_10);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_20, SZERVIZ_ERME_KIADAS_20);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_50, SZERVIZ_ERME_KIADAS_50);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_100, SZERVIZ_ERME_KIADAS_100);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_ERME_KIADAS_200, SZERVIZ_ERME_KIADAS_200);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_500, SZERVIZ_PAPIR_KIADAS_500);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_1000, SZERVIZ_PAPIR_KIADAS_1000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_2000, SZERVIZ_PAPIR_KIADAS_2000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_5000, SZERVIZ_PAPIR_KIADAS_5000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_10000, SZERVIZ_PAPIR_KIADAS_10000);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_PAPIR_KIADAS_20000, SZERVIZ_PAPIR_KIADAS_20000);

            // These entries fill in the codes that the earlier groups skipped: raw 61, 64, 65, 66,
            // 67, 85 and 242 to 246.
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_ENGEDVE, BELEPES_ENGEDVE);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_VEGE, BELEPES_VEGE);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_POTDIJ, BELEPES_POTDIJ);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_MEGSE, BELEPES_MEGSE);
            DictEszkozTipusLog[key].Add(HNPPR_BANKJEGY_URITES, BANKJEGY_URITES);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_NYOMTATAS, SZERVIZ_NYOMTATAS);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_KILEPES, SZERVIZ_KILEPES);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_BELEPES_OK, SZERVIZ_BELEPES_OK);
            DictEszkozTipusLog[key].Add(HNPPR_SZERVIZ_BELEPES_HIBA, SZERVIZ_BELEPES_HIBA);
            DictEszkozTipusLog[key].Add(HNPPR_BELEPES_RENDSZAM, BELEPES_RENDSZAM);
            DictEszkozTipusLog[key].Add(HNPPR_KILEPES_RENDSZAM, KILEPES_RENDSZAM);
        }

        /// <summary>
        /// Map for device type 42. It contains only the common protocol block, so every other raw
        /// code passes through GetEszkozLogTipus unchanged.
        /// </summary>
        static private void _initHNPPRHosszMero()
        {
            int key = 42; //HNPPR Hosszmero

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
        }

        /// <summary>
        /// Map for device type 46. It has the common block, SMS, the Csihawatch states and one
        /// measurement: raw 130 becomes 710.
        /// </summary>
        static private void _initWeatherStation()
        {
            int key = 46; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            // Raw 130 becomes 710. Raw 131 and above have no entry here and pass through
            // unchanged, unlike on types 54 and 70 to 73.
            DictEszkozTipusLog[key].Add(WEATHER_STATION_MERES_130, MERES_130);
        }

        /// <summary>
        /// Map for device type 54. Raw 60 to 69 are motion, supply, call, light and tilt pairs, and
        /// raw 70 to 91 are sensor fault pairs mapped to 743 to 764.
        /// </summary>
        static private void _initTalsaTixWeatherStation()
        {
            int key = 54; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            // Raw 130 and 131 map to 710 and 767.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_130, MERES_130);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_131, MERES_131);

            // On this device raw 60 and 61 are the motion pair (508, 509), whereas types 70 to 73
            // map the same raw values to the button pair.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MOZGAS_RIASZTAS_BE, MOZGAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MOZGAS_RIASZTAS_KI, MOZGAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_KI, FENYERZEKELO_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE, ALLOMAS_DOLES_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI, ALLOMAS_DOLES_KI);
            // Raw 92 to 129, and 132 upwards, have no entry on type 54 and come back from
            // GetEszkozLogTipus unchanged.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HO_PARA_BE, HO_PARA_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HO_PARA_KI, HO_PARA_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_NYOMAS_BE, NYOMAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_NYOMAS_KI, NYOMAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_1_BE, TALAJNEDVESSEG_1_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_1_KI, TALAJNEDVESSEG_1_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_2_BE, TALAJNEDVESSEG_2_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_2_KI, TALAJNEDVESSEG_2_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_PIRANOMETER_BE, PIRANOMETER_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_PIRANOMETER_KI, PIRANOMETER_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_LEVEL_BE, LEVEL_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_LEVEL_KI, LEVEL_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_CSAPADEK_BE, CSAPADEK_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_CSAPADEK_KI, CSAPADEK_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_SZELSEBESSEG_BE, SZELSEBESSEG_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_SZELSEBESSEG_KI, SZELSEBESSEG_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_SZELIRANY_BE, SZELIRANY_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_SZELIRANY_KI, SZELIRANY_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_3_BE, TALAJNEDVESSEG_3_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_TALAJNEDVESSEG_3_KI, TALAJNEDVESSEG_3_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HO_BE, HO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_HO_KI, HO_KI);

        }

        /// <summary>
        /// Map for device type 70. It has the common block, FILEBAN_FILE, raw measurements 130 to
        /// 147, and the COMMON_ event layout for raw 60 to 73 and 100 to 104.
        /// </summary>
        static private void _initTalsaTixWeatherStationRTKBazis()
        {
            int key = 70; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            DictEszkozTipusLog[key].Add(FILEBAN_FILE, FILEBAN_FILE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_130, MERES_130);
            // The TALSATIX_WEATHER_STATION_ constant has the same value (131) as its COMMON_
            // counterpart, so the map is the same either way.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_131, MERES_131);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_132, MERES_132);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_133, MERES_133);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_141, MERES_141);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_142, MERES_142);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_143, MERES_143);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_144, MERES_144);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_145, MERES_145);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_146, MERES_146);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_147, MERES_147);

            // The button pair 60, 61 gives 504, 505, so a button on this device raises the same
            // alert text as one on types 13, 25, 30 and 63.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            // These two pairs use the plain TALSATIX_WEATHER_STATION_ constants, whose values equal
            // the COMMON_ ones (66 to 69).
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_KI, FENYERZEKELO_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE, ALLOMAS_DOLES_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI, ALLOMAS_DOLES_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE, SZENZOR_HIBA_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI, SZENZOR_HIBA_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE, FAGYAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI, FAGYAS_KI);
            // Raw 100 to 102 are node codes on this device. On the reader types the same values
            // are card codes, and on type 41 they are inputs 1 to 3 on (545 to 547).
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_BEALLITASOK, NODE_BEALLITASOK);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS, NODE_INICIALIZALAS);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS_SIKERES, NODE_INICIALIZALAS_SIKERES);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT, NODE_ALLAPOT);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_FROST, NODE_FROST);

        }

        /// <summary>
        /// Map for device type 73. Its contents are identical to those of type 70.
        /// </summary>
        static private void _initTalsaTixWeatherStationBazis()
        {
            int key = 73; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            DictEszkozTipusLog[key].Add(FILEBAN_FILE, FILEBAN_FILE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_130, MERES_130);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_131, MERES_131);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_132, MERES_132);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_133, MERES_133);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_141, MERES_141);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_142, MERES_142);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_143, MERES_143);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_144, MERES_144);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_145, MERES_145);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_146, MERES_146);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_147, MERES_147);

            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_KI, FENYERZEKELO_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE, ALLOMAS_DOLES_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI, ALLOMAS_DOLES_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE, SZENZOR_HIBA_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI, SZENZOR_HIBA_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE, FAGYAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI, FAGYAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_BEALLITASOK, NODE_BEALLITASOK);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS, NODE_INICIALIZALAS);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_INICIALIZALAS_SIKERES, NODE_INICIALIZALAS_SIKERES);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT, NODE_ALLAPOT);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_FROST, NODE_FROST);


        }

        /// <summary>
        /// Map for device type 71. It lacks raw 132 and 133, and among the node codes it keeps only
        /// status and frost.
        /// </summary>
        static private void _initTalsaTixWeatherStationKisNode()
        {
            int key = 71; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            DictEszkozTipusLog[key].Add(FILEBAN_FILE, FILEBAN_FILE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_130, MERES_130);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_131, MERES_131);
            // Raw 132 and 133 have no entry on this device, so they come back as 132 and 133.
            // Because the name table has neither key, GetErtesitesTipusNev shows them as bare
            // numbers.
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_141, MERES_141);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_142, MERES_142);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_143, MERES_143);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_144, MERES_144);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_145, MERES_145);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_146, MERES_146);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_147, MERES_147);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_KI, FENYERZEKELO_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE, ALLOMAS_DOLES_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI, ALLOMAS_DOLES_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE, SZENZOR_HIBA_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI, SZENZOR_HIBA_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE, FAGYAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI, FAGYAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT, NODE_ALLAPOT);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_FROST, NODE_FROST);
        }

        /// <summary>
        /// Map for device type 72. It is like type 71 but also maps raw 132 and 133.
        /// </summary>
        static private void _initTalsaTixWeatherStationNagyNode()
        {
            int key = 72; //Weather station

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(SPI_FRAM_ERROR, SPI_FRAM_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(ACTIVE, ACTIVE);
            DictEszkozTipusLog[key].Add(STAND_BY, STAND_BY);
            DictEszkozTipusLog[key].Add(POWER_OFF, POWER_OFF);
            DictEszkozTipusLog[key].Add(SLEEP, SLEEP);
            DictEszkozTipusLog[key].Add(GSM_BEKAPCSOLASA, GSM_BEKAPCSOLASA);
            DictEszkozTipusLog[key].Add(GSM_KIKAPCSOLASA, GSM_KIKAPCSOLASA);
            DictEszkozTipusLog[key].Add(EBREN_MARADAS, EBREN_MARADAS);
            DictEszkozTipusLog[key].Add(FILEBAN_FILE, FILEBAN_FILE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_130, MERES_130);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_MERES_131, MERES_131);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_132, MERES_132);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_133, MERES_133);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_141, MERES_141);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_142, MERES_142);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_143, MERES_143);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_144, MERES_144);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_145, MERES_145);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_146, MERES_146);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_MERES_147, MERES_147);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_BE, GOMB_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_GOMB_KI, GOMB_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE, TAPFESZULTSEG_VALTOZAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI, TAPFESZULTSEG_VALTOZAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE, HIVAS_RIASZTAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI, HIVAS_RIASZTAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_BE, FENYERZEKELO_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_FENYERZEKELO_KI, FENYERZEKELO_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_BE, ALLOMAS_DOLES_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_ALLOMAS_DOLES_KI, ALLOMAS_DOLES_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE, SZENZOR_HIBA_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI, SZENZOR_HIBA_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE, FAGYAS_BE);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI, FAGYAS_KI);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT, NODE_ALLAPOT);
            DictEszkozTipusLog[key].Add(TALSATIX_WEATHER_STATION_COMMON_NODE_FROST, NODE_FROST);
        }

        /// <summary>
        /// Map for device type 12. It has the common block with FIFO_ERROR and SMS, then the three
        /// raw groups translated to 725 to 742 in order.
        /// </summary>
        static private void _initGsmAtjelzo()
        {
            int key = 12; //Gsm atjelzo

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
            DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
            DictEszkozTipusLog[key].Add(FIFO_ERROR, FIFO_ERROR);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            // The relay's raw 60 to 62 translate to 725 to 727. They do not take the state,
            // tracker or button meanings that those values carry on other devices.
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_SEND_TO, E2_SEND_TO);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_SEND_OK, E2_SEND_OK);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_SEND_ERR, E2_SEND_ERR);

            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_HOOK_ON, E2_CID_HOOK_ON);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_DIAL_NUM, E2_CID_DIAL_NUM);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_MSG_SAVE_OK, E2_CID_MSG_SAVE_OK);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_MSG_SAVE_ERR, E2_CID_MSG_SAVE_ERR);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_HOOK_OFF, E2_CID_HOOK_OFF);

            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_NO_DIAL, E2_CID_ERROR_NO_DIAL);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_DIAL_TOO_BIG, E2_CID_ERROR_DIAL_TOO_BIG);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_DIAL_HOOK_OFF, E2_CID_ERROR_DIAL_HOOK_OFF);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_DIAL_HSK_HOOK_OFF, E2_CID_ERROR_DIAL_HSK_HOOK_OFF);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_NO_MSG, E2_CID_ERROR_NO_MSG);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_MSG_HOOK_OFF, E2_CID_ERROR_MSG_HOOK_OFF);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_MSG_TOO_SHORT, E2_CID_ERROR_MSG_TOO_SHORT);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_MSG_TOO_BIG, E2_CID_ERROR_MSG_TOO_BIG);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_MSG_CHK_ERROR, E2_CID_ERROR_MSG_CHK_ERROR);
            DictEszkozTipusLog[key].Add(GSM_ATJELZO_E2_CID_ERROR_ACK_HOOK_OFF, E2_CID_ERROR_ACK_HOOK_OFF);
        }

        /// <summary>
        /// One identical map for each of the six PIN reader device types. Every key gets its own
        /// new inner dictionary, so changing one of them later does not affect the others.
        /// </summary>
        static private void _initRFIDReader4PIN()
        {
            // The six ids are collected first, so that one loop body builds all six maps with the
            // same entries.
            List<int> keys = new List<int>();
            
            keys.Add(88); //RFID_READER4_PIN
            keys.Add(89); //RFID_READER4_PIN_MIFARE
            keys.Add(90); //RFID_READER4_PIN_TIRIS
            keys.Add(91); //RFID_READER4_PIN_125KHZ
            keys.Add(92); //RFID_READER4_PIN_125KHZ_MIFARE
            keys.Add(93); //RFID_READER4_PIN_125KHZ_TIRIS

            // Each pass adds one outer key. If an id were already present, the first Add of that
            // pass would throw, the remaining ids would not be added, and the static constructor
            // would fail as a whole.
            foreach (int key in keys)
            {
                DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
                DictEszkozTipusLog[key].Add(BASE, BASE);
                DictEszkozTipusLog[key].Add(RESET, RESET);
                DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
                DictEszkozTipusLog[key].Add(INIC, INIC);
                DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
                DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
                DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
                DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
                DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
                DictEszkozTipusLog[key].Add(DEBUG, DEBUG);
                DictEszkozTipusLog[key].Add(SEC_OFFSET_EXT, SEC_OFFSET_EXT);
                DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
                DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
                DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
                DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);
                DictEszkozTipusLog[key].Add(STATUS, STATUS);

                DictEszkozTipusLog[key].Add(KARTYA_ERVENYTELEN, KARTYA_ERVENYTELEN);
                DictEszkozTipusLog[key].Add(KARTYA_TILTVA_JOG, KARTYA_TILTVA_JOG);
                DictEszkozTipusLog[key].Add(KARTYA_ERKEZETT, KARTYA_ERKEZETT);
                DictEszkozTipusLog[key].Add(BELEPES, BELEPES);
                DictEszkozTipusLog[key].Add(KILEPES, KILEPES);
                DictEszkozTipusLog[key].Add(ATHALADAS, ATHALADAS);
                // Raw 103 and 104 become PIN read (786) and PIN mismatch (787).
                DictEszkozTipusLog[key].Add(RFID_READER4PIN_PIN_OLVASVA, PIN_OLVASVA);
                DictEszkozTipusLog[key].Add(RFID_READER4PIN_PIN_NEM_MEGFELELO, PIN_NEM_MEGFELELO);
                DictEszkozTipusLog[key].Add(MOZGAS_ISMERETLEN_KARTYAVAL, MOZGAS_ISMERETLEN_KARTYAVAL);
            }
        }

        /// <summary>
        /// Map for device type 150. It has no SEC_OFFSET_EXT, raw 15 to 17 are translated to the
        /// EEPROM codes, and raw 21 to 23 are identity.
        /// </summary>
        static private void _initTalsaTixBSSD()
        {
            int key = 150; //TalsaTix BSSD

            DictEszkozTipusLog.Add(key, new Dictionary<int, int>());
            DictEszkozTipusLog[key].Add(BASE, BASE);
            DictEszkozTipusLog[key].Add(RESET, RESET);
            DictEszkozTipusLog[key].Add(FACTORY, FACTORY);
            DictEszkozTipusLog[key].Add(INIC, INIC);
            DictEszkozTipusLog[key].Add(PARAM_ERROR, PARAM_ERROR);
            DictEszkozTipusLog[key].Add(UPGRADE, UPGRADE);
            DictEszkozTipusLog[key].Add(PARAMS_CHANGED, PARAMS_CHANGED);
            DictEszkozTipusLog[key].Add(TIME_CHANGED, TIME_CHANGED);
            DictEszkozTipusLog[key].Add(ERROR_CHANGED, ERROR_CHANGED);
            DictEszkozTipusLog[key].Add(DEBUG, DEBUG);

            DictEszkozTipusLog[key].Add(RTC_ERROR, RTC_ERROR);
            DictEszkozTipusLog[key].Add(NVRAM_ERROR, NVRAM_ERROR);
            DictEszkozTipusLog[key].Add(MMC_ERROR, MMC_ERROR);
            DictEszkozTipusLog[key].Add(FLASH_ERROR, FLASH_ERROR);

            // Example: raw 16 on this device gives 789, while on types 41, 46, 54 and 70 to 73 it
            // stays 16, the SPI FRAM error.
            DictEszkozTipusLog[key].Add(BSSD_EEPROM_ERROR, EEPROM_ERROR);
            DictEszkozTipusLog[key].Add(BSSD_DYN_DATA_ERROR, DYN_DATA_ERROR);
            DictEszkozTipusLog[key].Add(BSSD_DYN_DATA_CHANGED, DYN_DATA_CHANGED);
            DictEszkozTipusLog[key].Add(STATUS, STATUS);

            // Raw 21 to 23 are written as literals. They match the literal names added in the
            // constructor.
            DictEszkozTipusLog[key].Add(21, 21);
            DictEszkozTipusLog[key].Add(22, 22);
            DictEszkozTipusLog[key].Add(23, 23);

            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERES, SMS_KULDES_SIKERES);
            DictEszkozTipusLog[key].Add(SMS_KULDES_SIKERTELEN, SMS_KULDES_SIKERTELEN);
            DictEszkozTipusLog[key].Add(SMS_ERKEZETT, SMS_ERKEZETT);
            DictEszkozTipusLog[key].Add(FILEBAN_FILE, FILEBAN_FILE);
        }

        /// <summary>
        /// Device type id to the raw-to-shared code map. It is filled only by the static
        /// constructor.
        /// </summary>
        protected static Dictionary<int, Dictionary<int, int>> DictEszkozTipusLog
        {
            // Both accessors are protected, so code outside this class and its subclasses reaches
            // the tables only through the public static methods below.
            get;
            set;
        }

        /// <summary>
        /// Shared code to Hungarian display name.
        /// </summary>
        protected static Dictionary<int, string> DictErtesitesTipus
        {
            // GetErtesitesTipusNev guards its lookup with ContainsKey, while
            // GetEszkozOsszesLogTipus and GetEszkozOsszesLogTipusEnum index this property
            // directly.
            get;
            set;
        }

        /// <summary>
        /// Translates a raw device code to a shared code. A raw code with no entry is returned
        /// unchanged: on device type 25, raw 60 gives 508, while raw 200 gives 200. An unknown
        /// eszkozTipus throws KeyNotFoundException.
        /// </summary>
        public static int GetEszkozLogTipus(int eszkozTipus, byte tipus)
        {
            // The outer indexer throws for an unknown device type before ContainsKey runs. The
            // byte tipus widens to int for the key, so only 0 to 255 can be looked up, and the int
            // keys above 255 in some maps are out of reach. On a miss the raw byte itself is
            // returned. For example, raw 62 from type 42 comes back as 62, and the name and alert
            // methods then read it as PANIK_BE.
            if (DictEszkozTipusLog[eszkozTipus].ContainsKey(tipus))
                return DictEszkozTipusLog[eszkozTipus][tipus];
            else
                return tipus;
        }

        /// <summary>
        /// Reverse lookup from a shared code to the raw code. It scans the map linearly and returns
        /// the first key whose value matches, or -1 if none does. On device type 25, 508 gives 60.
        /// Unlike the forward lookup, a shared code with no entry is not passed through. An unknown
        /// eszkozTipus throws KeyNotFoundException.
        /// </summary>
        public static int GetEszkozLogTipusKey(int eszkozTipus, int tipus)
        {
            // When several raw codes map to one shared code, the dictionary's enumeration order
            // decides which key is returned. Worked example: on type 41, 110 returns 63
            // (HNPPR_BELEPES), not 110. On type 42 it returns -1, although GetEszkozLogTipus(42,
            // 110) returns 110.
            foreach (KeyValuePair<int, int> kvp in DictEszkozTipusLog[eszkozTipus])
            {
                if (kvp.Value == tipus)
                    return kvp.Key;
            }
            // -1 cannot collide with a real raw code, because every key in the maps is zero or
            // positive. If -1 is passed on to GetErtesitesTipusNev, the result is the text "-1".
            return -1;
        }

        /// <summary>
        /// Returns the display name of a shared code. A code without a name falls back to its
        /// number as text, so 999 gives "999". The method never returns null.
        /// </summary>
        public static string GetErtesitesTipusNev(int tipus)
        {
            // ContainsKey followed by the indexer looks the key up twice. Because of the check, a
            // code with no name, negative or not, never throws here.
            if (DictErtesitesTipus.ContainsKey(tipus))
            {
                return DictErtesitesTipus[tipus];
            }
            else
            {
                return tipus.ToString();
            }
        }

        /// <summary>
        /// Builds the e-mail alert text from a shared code, so the caller must translate a raw code
        /// with GetEszkozLogTipus first. An empty string means the code triggers no alert. The name
        /// and time are inserted as given, and a null value formats as empty.
        /// </summary>
        public static string GetErtesitesUzenet(int tipus, string eszkozNev, string datumIdo)
        {
            // The switch matches on the shared int code. Byte constants in case labels widen to
            // int, and C# rejects two case labels with the same value at compile time. Each code
            // can therefore appear in only one case and has exactly one text.
            switch (tipus)
            {
                // Several shared codes raise the same alert. Here the K2 motion code and the
                // tracker motion code produce one text.
                case K2_HIBA_MOZGAS:
                case MOZGAS_RIASZTAS_BE:
                    {
                        // String.Format puts eszkozNev at {0} and datumIdo at {1}. Only the format
                        // string is parsed, so braces inside the device name or the time are
                        // copied as they are.
                        return String.Format("A(z) '{0}' eszköz mozgás riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_HIBA_MOZGAS_OK:
                case MOZGAS_RIASZTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz mozgás riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // TAPFESZULTSEG_VALTOZAS_BE is reached from raw 62 on types 25, 54 and 70 to 73.
                case TAPFESZULTSEG_VALTOZAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz tápfeszültség változást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_VALTOZAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz tápfeszültség változás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FENYERZEKELO_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz fényérzékelő riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FENYERZEKELO_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz fényérzékelő riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // Example: raw 80 from type 30 becomes 504 through GetEszkozLogTipus and takes
                // this case, giving the button text with the device name at {0}.
                case GOMB_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz gombnyomás riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GOMB_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz gombnyomás riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GYUJTAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz gyújtás riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GYUJTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz gyújtás riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIVAS_RIASZTAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz hívás riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIVAS_RIASZTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz hívás riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // 62 and 63 reach these cases from types 13 and 11, whose maps keep them
                // unchanged, or from a device with no entry for them. On types 25, 26, 54, 70 to
                // 73 and 12 those raw values are translated first, and land on other cases or on
                // the default.
                case PANIK_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz pánik riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PANIK_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz pánik riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // Through GetEszkozLogTipus, only raw 64 on type 13 leads here. 502 is above the
                // byte range, and that is the only map entry with this value.
                case WATCHDOG_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz ébrenlét figyelés bekapcsolva '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case WATCHDOG_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz ébrenlét figyelés kikapcsolva '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // All three area-leaving codes, from K1, K2 and the PC check, share one text. The
                // return codes below are grouped the same way.
                case K2_HIBA_TERULET:
                case K1_HIBA_TERULET:
                case HIBA_TERULET_PC:
                    {
                        return String.Format("A(z) '{0}' eszköz terület elhagyást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_HIBA_TERULET_OK:
                case K1_HIBA_TERULET_OK:
                case HIBA_TERULET_PC_OK:
                    {
                        return String.Format("A(z) '{0}' eszköz visszatért a területre '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // With a translating map in between, raw 60 from type 25 does not reach this case.
                // It arrives as 508 and takes the motion case at the top instead.
                case K2_SZAKADO_SZAL_RIASZTAS:
                    {
                        return String.Format("A(z) '{0}' eszköz szakadó szál riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_SZAKADO_SZAL_MEGSZUNES:
                    {
                        return String.Format("A(z) '{0}' eszköz szakadó szál riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIBA_STRUKTURA:
                    {
                        return String.Format("A(z) '{0}' eszköz struktúra hibát jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIBA_NINCS_CSATLAKOZVA:
                    {
                        return String.Format("A(z) '{0}' eszköz lecsatlakozott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case CSATLAKOZVA_VAN:
                    {
                        return String.Format("A(z) '{0}' eszköz becsatlakozott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case WATCHDOG_KI_HIBA:
                    {
                        return String.Format("A(z) '{0}' eszköz ébrenlét figyelés riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZABOTAZS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz szabotázs riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZABOTAZS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz szabotázs megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SEBESSEG_HATAR_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz sebesség határ túllépést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SEBESSEG_HATAR_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz sebesség határ túllépés megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FELBORULT_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz felborulást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FELBORULT_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz felborulás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz tápfeszültséget kapott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_KI:
                    {
                        return String.Format("A(z) '{0}' eszköznek elment a tápfeszültsége '{1}'-kor!", eszkozNev, datumIdo);
                    }

                // ALLOMAS_DOLES_BE is reached from raw 68 on type 54 and on types 70 to 73 alike.
                case ALLOMAS_DOLES_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz állomás dőlés riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case ALLOMAS_DOLES_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz állomás dőlés riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // Each sensor fault case below is reached from a single raw code on type 54, for
                // example raw 70 for HO_PARA_BE and raw 90 for HO_BE.
                case HO_PARA_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz levegő hő és pára szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_PARA_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz levegő hő és pára szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case NYOMAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz nyomás szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case NYOMAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz nyomás szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_1_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 1 szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_1_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 1 szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_2_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 2 szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_2_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 2 szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_3_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 3 szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_3_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz talajnedvesség 3 szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PIRANOMETER_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz piranometer szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PIRANOMETER_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz piranometer szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case LEVEL_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz levél szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case LEVEL_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz levél szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz talajhőmérséklet szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz talajhőmérséklet szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // This case is reached from raw 70 on types 70 to 73. A raw 70 from type 54 takes
                // the HO_PARA_BE case instead.
                case SZENZOR_HIBA_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz szenzor hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZENZOR_HIBA_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz szenzor hiba riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // Raw 72 and 73 from types 70 to 73 come here. NODE_FROST (782), from raw 104, has
                // no case and gives an empty text.
                case FAGYAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszköz fagyás riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FAGYAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszköz fagyás riasztás megszűnést jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                // INPUT_1 to INPUT_8 are worded as real inputs and INPUT_9 to INPUT_16 as virtual
                // inputs 1 to 8. The DS and SHT groups below follow the same split.
                case INPUT_1_ALERT:
                    {
                        // None of 791 to 830 is the value of a map entry, so these cases serve
                        // callers that already hold these shared codes.
                        return String.Format("A(z) '{0}' eszköz bemenet 1 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_2_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 2 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_3_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 3 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_4_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 4 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_5_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 5 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_6_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 6 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_7_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 7 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_8_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 8 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_9_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 1 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_10_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 2 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_11_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 3 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_12_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 4 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_13_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 5 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_14_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 6 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_15_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 7 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case INPUT_16_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz bemenet 8 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case DS_TEMP_1_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 1 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_2_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 2 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_3_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 3 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_4_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 4 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_5_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 5 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_6_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 6 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_7_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 7 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_8_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 8 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_9_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 1 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_10_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 2 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_11_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 3 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_12_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 4 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_13_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 5 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_14_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 6 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_15_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 7 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case DS_TEMP_16_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz DS hőmérséklet 8 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case SHT_HUM_1_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz SHT páratartalom 1 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SHT_HUM_2_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz SHT páratartalom 1 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case SHT_TEMP_1_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz SHT hőmérséklet 1 valós riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case SHT_TEMP_2_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz SHT hőmérséklet 1 virtuális riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // 827 to 830 have no paired ending code. Unlike most alerts above, there is no
                // text for one of these alerts going away.
                case DOOR_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz ajtó riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case PING_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz ping riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                case CHARGE_ERROR_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz töltés hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case POWER_ERROR_ALERT:
                    {
                        return String.Format("A(z) '{0}' eszköz külső táp hiba riasztást jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }

                // Every other code, including all parking and card events, gives the empty string,
                // which means no alert.
                default:
                    {
                        // The empty string is returned, not null. Every code without a case ends
                        // here, for example 99 or any parking code.
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// SMS version of GetErtesitesUzenet. The texts contain the same words written without
        /// accented letters. It covers fewer codes: the INPUT, DS, SHT, door, ping, charge and
        /// power alerts fall to the default and give an empty string, so those alerts are not sent
        /// by SMS.
        /// </summary>
        public static string GetErtesitesSMSUzenet(int tipus, string eszkozNev, string datumIdo)
        {
            // Each case duplicates one in GetErtesitesUzenet. An alert code that should also go
            // out by SMS must be added to both switches, and changing a text in one does not
            // change the other.
            switch (tipus)
            {
                case K2_HIBA_MOZGAS:
                case MOZGAS_RIASZTAS_BE:
                    {
                        // Only the fixed wording is unaccented. eszkozNev and datumIdo are
                        // inserted unchanged, so an accented device name still reaches the SMS
                        // text.
                        return String.Format("A(z) '{0}' eszkoz mozgas riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_HIBA_MOZGAS_OK:
                case MOZGAS_RIASZTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz mozgas riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_VALTOZAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz tapfeszultseg valtozast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_VALTOZAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz tapfeszultseg valtozas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FENYERZEKELO_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz fenyerzekelo riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FENYERZEKELO_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz fenyerzekelo riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GOMB_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz gombnyomas riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GOMB_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz gombnyomas riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GYUJTAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz gyujtas riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case GYUJTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz gyujtas riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIVAS_RIASZTAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz hivas riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIVAS_RIASZTAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz hivas riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PANIK_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz panik riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PANIK_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz panik riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case WATCHDOG_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz ebrenlet figyeles bekapcsolva '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case WATCHDOG_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz ebrenlet figyeles kikapcsolva '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_HIBA_TERULET:
                case K1_HIBA_TERULET:
                case HIBA_TERULET_PC:
                    {
                        return String.Format("A(z) '{0}' eszkoz terulet elhagyast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_HIBA_TERULET_OK:
                case K1_HIBA_TERULET_OK:
                case HIBA_TERULET_PC_OK:
                    {
                        return String.Format("A(z) '{0}' eszkoz visszatert a teruletre '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_SZAKADO_SZAL_RIASZTAS:
                    {
                        return String.Format("A(z) '{0}' eszkoz szakado szal riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case K2_SZAKADO_SZAL_MEGSZUNES:
                    {
                        return String.Format("A(z) '{0}' eszkoz szakado szal riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIBA_STRUKTURA:
                    {
                        return String.Format("A(z) '{0}' eszkoz struktura hibat jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HIBA_NINCS_CSATLAKOZVA:
                    {
                        return String.Format("A(z) '{0}' eszkoz lecsatlakozott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case CSATLAKOZVA_VAN:
                    {
                        return String.Format("A(z) '{0}' eszkoz becsatlakozott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case WATCHDOG_KI_HIBA:
                    {
                        return String.Format("A(z) '{0}' eszkoz ebrenlet figyeles riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZABOTAZS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz szabotazs riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZABOTAZS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz szabotazs megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SEBESSEG_HATAR_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz sebesseg hatar tullepest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SEBESSEG_HATAR_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz sebesseg hatar tullepes megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FELBORULT_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz felborulast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FELBORULT_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz felborulas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz tapfeszultseget kapott '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TAPFESZULTSEG_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoznek elment a tapfeszultsege '{1}'-kor!", eszkozNev, datumIdo);
                    }

                // The SMS switch has the same sensor cases as the e-mail switch, so the CSAPADEK,
                // SZELSEBESSEG and SZELIRANY pairs have no SMS text either.
                case ALLOMAS_DOLES_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz allomas doles riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case ALLOMAS_DOLES_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz allomas doles riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_PARA_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz levego ho es para szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_PARA_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz levego ho es para  szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case NYOMAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz nyomas szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case NYOMAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz nyomas szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_1_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 1 szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_1_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 1 szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_2_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 2 szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_2_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 2 szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_3_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 3 szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case TALAJNEDVESSEG_3_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajnedvesseg 3 szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PIRANOMETER_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz piranometer szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case PIRANOMETER_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz piranometer szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case LEVEL_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz level szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case LEVEL_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz level szenzor hiba riasztast megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajhomerseklet szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case HO_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz talajhomerseklet szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZENZOR_HIBA_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz szenzor hiba riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case SZENZOR_HIBA_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz szenzor hiba riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FAGYAS_BE:
                    {
                        return String.Format("A(z) '{0}' eszkoz fagyas riasztast jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                case FAGYAS_KI:
                    {
                        return String.Format("A(z) '{0}' eszkoz fagyas riasztas megszunest jelzett '{1}'-kor!", eszkozNev, datumIdo);
                    }
                // An empty string means no SMS for this code.
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Lists every shared code a device type can produce, keyed by display name. If two mapped
        /// codes share a name, such as the two "Hiba terület" entries, Add throws
        /// ArgumentException. A mapped code without a name throws KeyNotFoundException, and so does
        /// an unknown eszkozTipus.
        /// </summary>
        public static Dictionary<string, int> GetEszkozOsszesLogTipus(int eszkozTipus)
        {
            // The result is keyed by display name and holds the shared code as its value, so a
            // chosen name can be turned back into its code.
            Dictionary<string, int> tipusok = new Dictionary<string, int>();

            // The loop reads Values, so when two raw codes map to the same shared code, that code
            // is listed twice.
            foreach (int extertes in DictEszkozTipusLog[eszkozTipus].Values)
            {
                // Example: for type 42 the result has 16 entries, one for each of 0 to 14 and 20,
                // each keyed by its text, such as "Reset". If a throw happens partway through,
                // nothing is returned.
                tipusok.Add(DictErtesitesTipus[extertes], extertes);
            }

            return tipusok;
        }

        /// <summary>
        /// Same listing as GetEszkozOsszesLogTipus, returned as id–name pairs. Because it uses a
        /// list, repeated names or codes are kept rather than rejected. A missing name or an
        /// unknown device type still throws KeyNotFoundException.
        /// </summary>
        public static List<Classes.EnumEntity> GetEszkozOsszesLogTipusEnum(int eszkozTipus)
        {
            // Entries are added in the map's enumeration order, the same order that the
            // dictionary-based listing walks.
            List<Classes.EnumEntity> ret = new List<Classes.EnumEntity>();

            foreach (int extertes in DictEszkozTipusLog[eszkozTipus].Values)
            {
                // EnumEntity is built from the shared code first and its name second. The indexer
                // throws for a code with no name, as in the dictionary version.
                Classes.EnumEntity enumEntity = new Classes.EnumEntity(extertes, DictErtesitesTipus[extertes]);
                ret.Add(enumEntity);
            }

            return ret;
        }

        // MultiRFIDReader, RFIDReader4Pin
        /// <summary>
        /// Log types of the multi RFID reader records (device type 9), the codes its
        /// BaseLogPacket reads (MultiRFIDReader.LogTypes).
        /// </summary>
        public enum MultiRFIDReader
        {
            /// <summary>
            /// The members take the byte constants' values, so HardReset is 1 and KartyaBeolvasva
            /// is 102. The enum's underlying type is int.
            /// </summary>
            HardReset = RESET,
            SoftReset = FACTORY,
            Debug = DEBUG,
            BTNBelepesMegtagadva = KARTYA_ERVENYTELEN,
            KartyaTiltva = KARTYA_TILTVA_JOG,
            KartyaBeolvasva = KARTYA_ERKEZETT,
            BelepesMegengedve = BELEPES,
            /// <summary>
            /// 111 is written as a literal; among the constants above, only HNPPR_BEMENET_12_BE has
            /// that value. On type 9, raw 111 has no entry, so GetEszkozLogTipus(9, 111) returns
            /// 111 and GetErtesitesTipusNev shows "111".
            /// </summary>
            VendegBelepesModulkodKule = 111,
            VendegKilepes = KILEPES,
            VendegBelepesKartyanyelvvel = ATHALADAS
        }

        /// <summary>
        /// Log types of the RFID Reader4 PIN records, the codes its BaseLogPacket reads.
        /// </summary>
        public static class GenericLogType
        {
            /// <summary>
            /// These are aliases of the common codes, not new values: ParamReset is 1, NaploTorles
            /// is 3, ISONA is 110 and ISONAVK is 125.
            /// </summary>
            public const byte ParamReset = RESET;
            public const byte ParamWriteAndReset = FACTORY;
            public const byte NaploTorles = INIC;
            public const byte ISORTC = TIME_CHANGED;
            public const byte Debug = DEBUG;
            /// <summary>
            /// This FullStatus (20) is separate from the class-level FullStatus (147) declared
            /// further down. Inside GenericLogType the short name refers to this one, while
            /// LogType.FullStatus means the other.
            /// </summary>
            public const byte FullStatus = STATUS;
            public const byte ISORAZON = KARTYA_ERVENYTELEN;
            public const byte ISOUZENET = KARTYA_TILTVA_JOG;
            public const byte ISOHBT = KARTYA_ERKEZETT;
            public const byte ISONA = BELEPES;
            public const byte ISONAV = KILEPES;
            public const byte ISONAVK = ATHALADAS;
        }

        // RFIDReader
        /// <summary>
        /// Log types RFIDReaderDevice acts on, the codes of RFIDReaderLogType.
        /// </summary>
        public const byte Ujraindulas = RESET;
        public const byte GyariAllapot = FACTORY;
        public const byte Idszinkronizalas = TIME_CHANGED;
        /// <summary>
        /// BelepesHiba and KilepesHiba have the values of BELEPES and KILEPES (110, 120). By number
        /// alone, a record with one of these types cannot be told apart from those codes.
        /// </summary>
        public const byte BelepesHiba = BELEPES;
        public const byte KilepesHiba = KILEPES;
        public const byte SebessegHiba = 0x82;

        // Raw device log types of the weather-station families (TalsaTixWeatherStationCommon, KisNode, NagyNode, WeatherStation)
        public const byte SystemReset = RESET;
        public const byte SystemWarmStart = FACTORY;
        public const byte SystemColdStart = INIC;
        public const byte TimeSetting = TIME_CHANGED;
        public const byte TestModeDebug = DEBUG;
        public const byte SecOffsetPacket = SEC_OFFSET_EXT;
        public const byte NodeFile = FILEBAN_FILE;
        /// <summary>
        /// The records that carry a full status: STATUS and the common event pairs 60 to 73, the
        /// same set the TalsaTixWeatherStation log reads as full status (20 and 60 upwards).
        /// </summary>
        public const byte BatteryChangeBegin = STATUS;
        /// <summary>
        /// Worked example: BatteryChangeEnd is 60, the COMMON_ button value, so
        /// GetEszkozLogTipus(70, BatteryChangeEnd) returns 504.
        /// </summary>
        public const byte BatteryChangeEnd = TALSATIX_WEATHER_STATION_COMMON_GOMB_BE;
        public const byte MeasureResetBatteryError = TALSATIX_WEATHER_STATION_COMMON_GOMB_KI;
        public const byte MeasureResetMallInit = TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_BE;
        public const byte MeasureResetMallOverload = TALSATIX_WEATHER_STATION_COMMON_TAPFESZULTSEG_VALTOZAS_KI;
        public const byte MeasureResetCommandNotFound = TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_BE;
        public const byte MeasureResetFromPC = TALSATIX_WEATHER_STATION_COMMON_HIVAS_RIASZTAS_KI;
        /// <summary>
        /// MeasureResetCommandTimeout_BACKWARD has the value 66, like LIGHT1_START below, and
        /// MeasureResetUnknonwLog shares 68 with ALARM_STATION_START. A switch over these constants
        /// could not list both names of such a pair as separate cases.
        /// </summary>
        public const byte MeasureResetCommandTimeout_BACKWARD = TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_BE;
        public const byte MeasureResetWatchdogIsCleaned = TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_KI;
        public const byte MeasureResetUnknonwLog = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_BE;
        public const byte MeasureResetNodeFileVersion = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_KI;
        public const byte MeasureResetUnknown = TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE;
        public const byte MeasurePowerReferenceNotFound = TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI;
        public const byte MeasurePowerReferenceTimeout = TALSATIX_WEATHER_STATION_COMMON_FAGYAS_BE;
        public const byte MeasureResetOther = TALSATIX_WEATHER_STATION_COMMON_FAGYAS_KI;
        /// <summary>
        /// From here on the aliases take the COMMON_ measurement values 130 to 147. For example,
        /// MeasureWaitQueueTimeout is 133, a value for which type 71 has no entry.
        /// </summary>
        public const byte MeasureWriteFlashTimeout = TALSATIX_WEATHER_STATION_COMMON_MERES_130;
        public const byte MeasureCommandTimeout = TALSATIX_WEATHER_STATION_COMMON_MERES_131;
        public const byte MeasureMessageTimeout = TALSATIX_WEATHER_STATION_COMMON_MERES_132;
        public const byte MeasureWaitQueueTimeout = TALSATIX_WEATHER_STATION_COMMON_MERES_133;
        public const byte TestModePowerOn = TALSATIX_WEATHER_STATION_COMMON_MERES_141;
        public const byte TestModePowerOff = TALSATIX_WEATHER_STATION_COMMON_MERES_142;
        public const byte ResistorMeasureStationPowerOn = TALSATIX_WEATHER_STATION_COMMON_MERES_143;
        public const byte ResistorMeasureStationPowerOff = TALSATIX_WEATHER_STATION_COMMON_MERES_144;
        public const byte BeginLoadBalance = TALSATIX_WEATHER_STATION_COMMON_MERES_145;
        public const byte EndLoadBalance = TALSATIX_WEATHER_STATION_COMMON_MERES_146;
        public const byte FullStatus = TALSATIX_WEATHER_STATION_COMMON_MERES_147;
        public const byte TestModeDebugNode = TALSATIX_WEATHER_STATION_COMMON_NODE_ALLAPOT;
        /// <summary>
        /// Frost is 104, which types 70 to 73 map to NODE_FROST (782). The PIN reader types map the
        /// same value to 787.
        /// </summary>
        public const byte Frost = TALSATIX_WEATHER_STATION_COMMON_NODE_FROST;
        public const byte LIGHT1_START = TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_BE;
        public const byte LIGHT1_STOP = TALSATIX_WEATHER_STATION_COMMON_FENYERZEKELO_KI;
        public const byte ALARM_STATION_START = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_BE;
        public const byte ALARM_STATION_STOP = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_KI;

        /// <summary>
        /// A nested static class of byte aliases, reached as LogType.Naplo. Its values are DEBUG
        /// (9) and the COMMON_ values 68 to 71.
        /// </summary>
        public static class Naplo
        {
            public const byte DEBUG_MSG = DEBUG;
            public const byte INFO_ALLOMASRAJOTT = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_BE;
            public const byte INFO_ALLOMASRAJONNAN = TALSATIX_WEATHER_STATION_COMMON_ALLOMAS_DOLES_KI;
            public const byte INFO_SZENZORHIBA = TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_BE;
            public const byte INFO_SZENZORHIBA_VEGE = TALSATIX_WEATHER_STATION_COMMON_SZENZOR_HIBA_KI;
        }

        /// <summary>
        /// The members take the values 1, 2, 3, 7 and 9, in declaration order.
        /// </summary>
        public enum WEATHERSTATIONLOGTIPUS
        {
            ELSO_BEKAPCSOLAS = RESET,
            PARAMETER = FACTORY,
            INICIALIZALAS = INIC,
            DATUM_IDO = TIME_CHANGED,
            /// <summary>
            /// LogType.DEBUG is written in full because, inside this enum, the plain name DEBUG
            /// would refer to the member being declared, a circular definition that the compiler
            /// rejects.
            /// </summary>
            DEBUG = LogType.DEBUG
        }
    }
}
