/*
 * Decodes a status message from a weather-station node into alarm, error, state, LoRa signal, GPS
 * speed, satellite count, position and radio fields. FromBytes reads the fields in wire order
 * through a BinaryReader and fills both the raw values and derived ones: speed in km/h, and
 * latitude and longitude as signed decimal degrees built by GPSKoordinata and FokPerc. Writing
 * back to bytes is not supported, so an instance gets its values by parsing or through its
 * setters. The input array is kept in Adat once parsing ends.
 */
using System;using System.Collections.Generic;using System.Diagnostics;using System.IO;using TalsaTix.Classes;using TalsaTix.Communications;using TalsaTix.Devices.TalsaTixWeatherStationCommon;using System.Windows;namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode{
public class FullStatusPacket : EntityBase, IFullStatusPacket, ILog, IPacket{
public const double KNOT_TO_KMH = 1.852;
public static int MinSize = 18;
public static int Size = 18;public byte[] Adat{get; set;}

private byte _riasztas;
private byte _c_error_1;
private byte _allapot;
private sbyte _loraPktRssi;
private sbyte _loraCurrentRssi;
private sbyte _loraSnr;
private byte _gpsSebesseg;
private byte _gpsMuholdakSzama;
private UInt32 _gpsSzelesseg;
private UInt32 _gpsHosszusag;
private byte _beaconLost;
private byte _radioOnTime;
private byte _c_error_2;
private byte _gpsSebessegKMH;
private double _gpsSzelessegDouble;
/// <summary>
/// IsGPSValos reads bit 0 and IsGPSBekapcsolva bit 2 of Allapot, so 0x05 sets both and 0x04 sets
/// only IsGPSBekapcsolva.
/// </summary>
private double _gpsHosszusagDouble;public byte Riasztas{get { return _riasztas; }set { _riasztas = value; }}public byte C_Error_1{get { return _c_error_1; }set { _c_error_1 = value; }}public byte Allapot{get { return _allapot; }set { _allapot = value; }}public bool IsGPSValos{get { return ((Allapot & 0x01) > 0) ? true : false; }}public bool IsGPSBekapcsolva{get { return ((Allapot & 0x04) > 0) ? true : false; }}public sbyte LoraPktRssi{get { return _loraPktRssi; }set { _loraPktRssi = value; }}public sbyte LoraCurrentRssi{get { return _loraCurrentRssi; }set { _loraCurrentRssi = value; }}public sbyte LoraSnr{get { return _loraSnr; }set { _loraSnr = value; }}public byte GPSSebesseg{get { return _gpsSebesseg; }set { _gpsSebesseg = value; }}public byte GPSMuholdakSzama{get { return _gpsMuholdakSzama; }set { _gpsMuholdakSzama = value; }}public UInt32 GPSSzelesseg{get { return _gpsSzelesseg; }set { _gpsSzelesseg = value; }}public UInt32 GPSHosszusag{get { return _gpsHosszusag; }set { _gpsHosszusag = value; }}public byte BeaconLost{get { return _beaconLost; }set { _beaconLost = value; }}public byte RadioOnTime{get { return _radioOnTime; }set { _radioOnTime = value; }}public byte C_Error_2{get { return _c_error_2; }set { _c_error_2 = value; }}public short Error{get{
// Error widens C_Error_1 to a short after FromBytes has cut it to 7 bits. The two GSM properties
// have no backing data and return 0. FokPerc divides the minute value by 600000 and appends only
// the digits after the point to the whole degrees. For example, fok 47 and 300000 give 0.5, then
// "47.50000000", then 47.5. A whole part of the quotient does not reach the result.
short r = this.C_Error_1;return r;}}public byte GSMStatusz{ get { return 0;} }public byte GSMTereroSzazalek { get { return 0;} }public byte GPSSebessegKMH{get { return _gpsSebessegKMH; }set { _gpsSebessegKMH = value; }}public double GPSSzelessegDouble{get { return _gpsSzelessegDouble; }set { _gpsSzelessegDouble = value; }}public double GPSHosszusagDouble{get { return _gpsHosszusagDouble; }set { _gpsHosszusagDouble = value; }}public static double FokPerc(byte fok, uint fokperc){ 
// The split on '.' and the joined "{0}.{1}" string use the invariant culture, so the decimal
// separator is always a dot whatever the current culture is.
string sec = (((float)fokperc)/600000.0f).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture); //142486500 / 600 0000 = 237.4775
double val = double.Parse(String.Format("{0}.{1}", fok.ToString(), sec.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
// GPSKoordinata takes byte 3 as whole degrees and bytes 0 to 2 as a 24-bit value. BitConverter
// reads that value with a zero fourth byte, in the machine's byte order.
return val;}public static double GPSKoordinata(byte[] val){byte fok = val[3];byte[] p = new byte[4];Buffer.BlockCopy(val, 0, p, 0, 3);
// The top bit of byte 2 is a sign flag and is cleared before the number is built. A clear flag
// makes the result negative, so only 0x80 set in byte 2 keeps it positive.
byte elojel = (byte)(p[2] & 0x80);  
p[2] &= 0x7F;uint ido = BitConverter.ToUInt32(p, 0);double pos = FokPerc(fok, ido);if(elojel == 0){pos *= -1;}return pos;}						
public FullStatusPacket(){
}
/// <summary>
/// FromBytes rejects null and arrays shorter than GetSizeFromBytes before reading anything. The
/// first error byte then drops its top bit.
/// </summary>
public string ToStringAll(){return String.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);}public virtual int GetSize(){return Size;}public virtual int GetSizeFromBytes(){return MinSize;}public virtual byte[] ToBytes(){throw new NotSupportedException();}public virtual void FromBytes(byte[] data){int size = GetSizeFromBytes();if (data == null)throw new ArgumentNullException("A 'data' értéke null.");if (data.Length < size)throw new PacketException("A 'data' mérete túl kicsi.");using (var s = new MemoryStream(data)){var br = new BinaryReader(s);Packets.ReadFromReader(br, ref this._riasztas);
Packets.ReadFromReader(br, ref this._c_error_1);_c_error_1 &= 0x7F;Packets.ReadFromReader(br, ref this._allapot);Packets.ReadFromReader(br, ref this._loraPktRssi);
// Knots become km/h truncated into a byte: 10 knots times 1.852 is 18.52, stored as 18. Each
// coordinate's four bytes are kept raw as a UInt32 and also decoded to degrees.
Packets.ReadFromReader(br, ref this._loraCurrentRssi);Packets.ReadFromReader(br, ref this._loraSnr);Packets.ReadFromReader(br, ref this._gpsSebesseg);this.GPSSebessegKMH = (byte)(this.GPSSebesseg * KNOT_TO_KMH);Packets.ReadFromReader(br, ref this._gpsMuholdakSzama);byte[] tempBytes = br.ReadBytes(4);this._gpsSzelesseg = BitConverter.ToUInt32(tempBytes, 0);this._gpsSzelessegDouble = GPSKoordinata(tempBytes);tempBytes = br.ReadBytes(4);this._gpsHosszusag = BitConverter.ToUInt32(tempBytes, 0);this._gpsHosszusagDouble = GPSKoordinata(tempBytes);Packets.ReadFromReader(br, ref this._beaconLost);Packets.ReadFromReader(br, ref this._radioOnTime);
// Adat is assigned only after every read has returned, so a read that throws leaves it as it was.
Packets.ReadFromReaderCheckLength(br, ref this._c_error_2);}Adat = data;}
}
}
