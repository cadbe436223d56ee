/*
 * Combines a 10-byte StatusPacket with a FullStatusPacket that follows it in the same buffer.
 * FromBytes hands the first 10 bytes to the status part and all remaining bytes to the full status
 * part. ToBytes writes the two parts' own bytes one after the other.
 */
using System;using System.Collections.Generic;using System.IO;using System.Windows;using TalsaTix.Communications;using TalsaTix.Devices.TalsaTixWeatherStationCommon;namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode{
public class StatusExtendedPacket : IPacket{
private StatusPacket _statusPacket;private FullStatusPacket _fullStatusPacket;
public StatusExtendedPacket(){
StatusPacket = new StatusPacket();FullStatusPacket = new FullStatusPacket();}
/// <summary>
/// Size is 10 plus FullStatusPacket.Size, 28 with its value of 18. When the second part is a plain
/// FullStatusPacket, ToBytes ends in its NotSupportedException.
/// </summary>
public StatusPacket StatusPacket{get{return this._statusPacket;}set{this._statusPacket = value;}}public FullStatusPacket FullStatusPacket{get{return this._fullStatusPacket;}set{this._fullStatusPacket = value;}}public static int Size = 10 + FullStatusPacket.Size;public int GetSize(){return Size;}public int GetSizeFromBytes(){return Size;}public byte[] ToBytes(){using (var s = new MemoryStream(GetSize())){var bw = new BinaryWriter(s);bw.Write(StatusPacket.ToBytes());bw.Write(FullStatusPacket.ToBytes());bw.Flush();return s.GetBuffer();}}public void FromBytes(byte[] data){int size = GetSizeFromBytes();if (data == null)throw new ArgumentNullException("A 'data' értéke null.");if (data.Length < size)throw new PacketException("A 'data' mérete túl kicsi.");using (var s = new MemoryStream(data)){var br = new BinaryReader(s);_statusPacket.FromBytes(br.ReadBytes(10));_fullStatusPacket.FromBytes(br.ReadBytes(data.Length -10));}}}}
