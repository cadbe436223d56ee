/*
 * Decodes the 88-byte device status payload carried by type 20 log records. FromBytes reads the
 * fields strictly in declaration order. Right after each packed byte it splits that byte into
 * one-bit flag fields for alerts, unacknowledged alerts and errors, and it splits the GSM byte
 * into a signal percentage and a 3-bit status. Scaled readings are exposed as computed properties,
 * and the battery and signal percentages come from the two static converters. Writing is not
 * supported.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Eszkoz statusz
    /// </summary>
    [Serializable()]
    public class TalsaTixBSSDFullStatusPacket : EntityBase, ILog
    {
        #region Fields

        /// <summary>
        /// Adds up as 26 bytes of single and 16-bit fields, seven 16-bit readings, 8 two-byte DS
        /// temperatures and 8 four-byte power values: 26 + 14 + 16 + 32 = 88.
        /// </summary>
        public static int MinSize = 88;
        /// <summary>
        /// Max méret = Min méret
        /// 88 byte
        /// </summary>
        public static int Size = 88;

        public ushort AlertInput;           /// < Ez megegyezik az unackitlanokkal, mivel, amit mi kiolvasunk az a mcu-bol csak metszet
        public ushort AlertDsTemp;
        public byte AlertShtHum;
        public byte AlertShtTemp;
        public byte AlertOther;
        public byte ErrorDs;
        public byte ErrorOrno;
        public byte ErrorOther;                          /// < RTC , ROM, FLASH, STS_ERR , SHT_ERR , Ultrahang ERR. 6 bitet használja
        public byte StateInput;
        public byte StateOutput;
        public byte StateShtEnabled;
        public byte StateDsEnabled;
        public byte StateOrwe514ActiveModules;
        public ushort UnacknowledgedAlertInput;
        public ushort UnacknowledgedAlertDsTemp;
        public byte UnacknowledgedAlertShtHum;
        public byte UnacknowledgedAlertShtTemp;
        public byte UnacknowledgedAlertOther;
        public byte Ch0Status;
        public byte Ch1Status;
        public byte Ch2Status;
        public byte GsmStatuszTerero;
        public UInt16 Distance;
        public UInt16 Vin;
        public UInt16 Battery;
        public Int16 McuTemp;
        public Int16 Sts;
        public Int16 ShtTemp;
        public UInt16 ShtHum;
        /*1b*/ public byte AlertDoor;          // Ajtó nyitás
        /*1b*/ public byte AlertPing;           // Ha nincs adat a TCP/IP szerverről
        /*1b*/ public byte AlertChargeError;           // Váltó áram lehúz, és kevesebb jön be az akkura mint ki megy!
        /*1b*/ public byte AlertPowerError;          // Van áram be, de kevesebb a bejövõ áram, mint várt
        /*1b*/ public byte UnacknowledgedAlertDoor;         
        /*1b*/ public byte UnacknowledgedAlertPing;          
        /*1b*/ public byte UnacknowledgedAlertChargeError;           
        /*1b*/ public byte UnacknowledgedAlertPowerError;
        /*1b*/ public byte ErrorRtc;          
        /*1b*/ public byte ErrorEeprom;          
        /*1b*/ public byte ErrorFlash;           
        /*1b*/ public byte ErrorSts;          
        /*1b*/ public byte ErrorSht;           
        /*1b*/ public byte ErrorDistance;          
        /// <summary>
        /// Created with 8 elements, and the DsTemp1 to DsTemp8 properties index 0 to 7, so this
        /// length must stay 8.
        /// </summary>
        public Int16[] DsTemp = new Int16[8];
        public UInt32[] OrnoActivePower = new UInt32[8];

        public byte GsmTereroSzazalek;
        public byte GsmStatusz;
        #endregion Fields

        #region Constructors

        public TalsaTixBSSDFullStatusPacket()
        {

        }

        #endregion Constructors

        #region Properties

        public byte[] Adat { get; set; }

        /// <summary>
        /// Readings in tenths: an Sts of 235 gives 23.5, and ShtTemp and each DsTemp scale the same
        /// way.
        /// </summary>
        public float StsSzamitott { get { return this.Sts / 10.0F; } }
        public float ShtTempSzamitott { get { return this.ShtTemp / 10.0F; } }
        /// <summary>
        /// Humidity in hundredths: 4512 gives 45.12.
        /// </summary>
        public float ShtHumSzamitott { get { return this.ShtHum / 100.0F; } }
        public float DsTemp1Szamitott { get { return DsTemp[0] / 10.0F; } }
        public float DsTemp2Szamitott { get { return DsTemp[1] / 10.0F; } }
        public float DsTemp3Szamitott { get { return DsTemp[2] / 10.0F; } }
        public float DsTemp4Szamitott { get { return DsTemp[3] / 10.0F; } }
        public float DsTemp5Szamitott { get { return DsTemp[4] / 10.0F; } }
        public float DsTemp6Szamitott { get { return DsTemp[5] / 10.0F; } }
        public float DsTemp7Szamitott { get { return DsTemp[6] / 10.0F; } }
        public float DsTemp8Szamitott { get { return DsTemp[7] / 10.0F; } }
        /// <summary>
        /// Percentage derived from the raw battery value by ConvertAkku.
        /// </summary>
        public Byte BatterySzamitott { get { return TalsaTixBSSDFullStatusPacket.ConvertAkku(this.Battery); } }
        #endregion Properties

        /// <summary>
        /// Clamps to 3580..4100 and maps that range linearly onto 0..100, truncating the result.
        /// For example, 3840 gives (260 / 520) × 100 = 50, 3600 gives 3, and anything at or above
        /// 4100 gives 100.
        /// </summary>
        public static byte ConvertAkku(ushort val)
        {
            if (val > 4100)
                val = 4100;
            else if (val < 3580)
                val = 3580;
            return (byte)(((val - 3580D) / (520.0D))*100.0D);
        }
        /// <summary>
        /// Clamps to 31 and scales to 0..100 with truncation: 15 gives 48, 31 gives 100 and 0 gives
        /// 0.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            if (val > 31)
                val = 31;
            return (byte)((val / 31.0D) * 100.0D);
        }
        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual byte[] ToBytes()
        {
            // Always throws NotSupportedException, so BaseLogPacket.ToBytes also throws for a type
            // 20 record.
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            int len = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input longer than 88 bytes passes this check, and the whole input is kept in Adat.
            if (data.Length < len)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref this.AlertInput);
                Packets.ReadFromReader(br, ref this.AlertDsTemp);
                Packets.ReadFromReader(br, ref this.AlertShtHum);
                Packets.ReadFromReader(br, ref this.AlertShtTemp);
                Packets.ReadFromReader(br, ref this.AlertOther);
                // Bits 0 to 3 of AlertOther become the door, ping, charge and power flags. For
                // example, 0x0A sets AlertPing and AlertPowerError.
                this.AlertDoor = (byte)(this.AlertOther & 0x01);
                this.AlertPing = (byte)((this.AlertOther >> 1) &0x01);
                this.AlertChargeError = (byte)((this.AlertOther >> 2) & 0x01);
                this.AlertPowerError = (byte)((this.AlertOther >> 3) & 0x01);

                Packets.ReadFromReader(br, ref this.ErrorDs);
                Packets.ReadFromReader(br, ref this.ErrorOrno);
                Packets.ReadFromReader(br, ref this.ErrorOther);
                // Bits 0 to 5 become the RTC, EEPROM, flash, STS, SHT and distance error flags.
                // For example, 0x05 sets ErrorRtc and ErrorFlash.
                this.ErrorRtc = (byte)(this.ErrorOther & 0x01);
                this.ErrorEeprom = (byte)((this.ErrorOther >> 1) & 0x01);
                this.ErrorFlash = (byte)((this.ErrorOther >> 2) & 0x01);
                this.ErrorSts = (byte)((this.ErrorOther >> 3) & 0x01);
                this.ErrorSht = (byte)((this.ErrorOther >> 4) & 0x01);
                this.ErrorDistance = (byte)((this.ErrorOther >> 5) & 0x01);

                Packets.ReadFromReader(br, ref this.StateInput);
                Packets.ReadFromReader(br, ref this.StateOutput);
                Packets.ReadFromReader(br, ref this.StateShtEnabled);
                Packets.ReadFromReader(br, ref this.StateDsEnabled);
                Packets.ReadFromReader(br, ref this.StateOrwe514ActiveModules);

                Packets.ReadFromReader(br, ref this.UnacknowledgedAlertInput);
                Packets.ReadFromReader(br, ref this.UnacknowledgedAlertDsTemp);
                Packets.ReadFromReader(br, ref this.UnacknowledgedAlertShtHum);
                Packets.ReadFromReader(br, ref this.UnacknowledgedAlertShtTemp);
                Packets.ReadFromReader(br, ref this.UnacknowledgedAlertOther);
                // Same bit layout as AlertOther, applied to alerts not yet acknowledged.
                this.UnacknowledgedAlertDoor = (byte)(this.UnacknowledgedAlertOther & 0x01);
                this.UnacknowledgedAlertPing = (byte)((this.UnacknowledgedAlertOther >> 1) & 0x01);
                this.UnacknowledgedAlertChargeError = (byte)((this.UnacknowledgedAlertOther >> 2) & 0x01);
                this.UnacknowledgedAlertPowerError = (byte)((this.UnacknowledgedAlertOther >> 3) & 0x01);

                Packets.ReadFromReader(br, ref this.Ch0Status);
                Packets.ReadFromReader(br, ref this.Ch1Status);
                Packets.ReadFromReader(br, ref this.Ch2Status);

                Packets.ReadFromReader(br, ref this.GsmStatuszTerero);
                // The low 5 bits are the signal level and the top 3 bits the status. For example,
                // 0xAF gives level 15, which is 48 percent, and status 5.
                this.GsmTereroSzazalek = TalsaTixBSSDFullStatusPacket.ConvertGSMTerero((byte)(this.GsmStatuszTerero & 0x1F));
                this.GsmStatusz = (byte)((this.GsmStatuszTerero & 0xE0)>>5);

                Packets.ReadFromReader(br, ref this.Distance);
                Packets.ReadFromReader(br, ref this.Vin);
                Packets.ReadFromReader(br, ref this.Battery);
                Packets.ReadFromReader(br, ref this.McuTemp);
                Packets.ReadFromReader(br, ref this.Sts);
                Packets.ReadFromReader(br, ref this.ShtTemp);
                Packets.ReadFromReader(br, ref this.ShtHum);
                // Read last, after the seven 16-bit readings: the 8 temperatures, then the 8 power
                // values.
                Packets.ReadFromReader(br, ref this.DsTemp);
                Packets.ReadFromReader(br, ref this.OrnoActivePower);
            }

            // The raw input is kept only after every field has been read.
            this.Adat = data;
        }
    }
}
