/*
 * Defines byte error codes for log reading, an exception that carries one of them, and a lookup
 * that turns any code into a Hungarian display text. LogException keeps the byte passed to it and
 * exposes it through Serult. Callers pair that byte with the LogError constants, and
 * GetLogErrorString maps every byte value, listed or not, to a message.
 */
using System;

namespace TalsaTix.Devices
{

	/// <summary>
	/// Exception carrying a one-byte code. When it is built without arguments, Serult stays 0, the
	/// same value as LogError.NoError.
	/// </summary>
	public class LogException : Exception
	{
		byte _serult;

		public LogException()
			: base()
		{ 
		}
		public LogException(byte serult, string message)
			: base(message)
		{
			this._serult = serult;
		}
		public byte Serult
		{
			get {  return _serult; }
		}
	}

	public static class LogError
	{
		/// <summary>
		/// The codes 0x00 to 0x0F are consecutive, while 0xFE and 0xFF sit apart at the top of the
		/// byte range.
		/// </summary>
		public const byte NoError = 0x00;
		public const byte WriteIndexEqualFF = 0x01;
		public const byte CRCError = 0x02;
		public const byte WriteIndexNotEqualReadIndex = 0x03;
		public const byte PacketException = 0x04;
		public const byte FileInterpretingError = 0x05;
		public const byte InvalidStructureVersion = 0x06;
		public const byte StructureVersionEqualNull = 0x07;
		public const byte TulNagyIndex = 0x08;
		public const byte ElsodlegesMemoriaOlvasasiHiba = 0x09;
		public const byte ElsodlegesMemoriaFileIndexEltero = 0x0A;
		public const byte BackupMemoriaOlvasasiHiba = 0x0B;
		public const byte BackupMemoriaOlvasottFileIndexEltero = 0x0C;
		public const byte BackupMemoriaKikapcsolva = 0x0D;
		public const byte SDFileInterpretingError = 0x0E;
		public const byte ElsodlegesMemoriaKikapcsolva = 0x0F;

		public const byte Ismeretlen = 0xFE;				// Ez az érték ismeretlen
		public const byte Jelolo = 0xFF;					// Jelölő file, amit a berendezés eltárol sok logszálon előfordul

		public static string GetLogErrorString( byte value )
		{
			// The default label comes first, but case order in a C# switch does not matter. Only
			// bytes with no case of their own, such as 0x10 to 0xFD, reach it and get the generic
			// text.
			switch (value)
			{
				default: return "Hiba";
				case NoError: return "Nem";
				case WriteIndexEqualFF: return "A napló file már nem található";
				case CRCError: return "CRC hiba";
				case WriteIndexNotEqualReadIndex: return "Write index nem egyezik a Read index-szel";
				case PacketException: return "A file hossza kevesebb a minimálisnál";
				case FileInterpretingError: return "File kibontási hiba";
				case InvalidStructureVersion: return "Érvénytelen struktúra verzió";
				case StructureVersionEqualNull: return "A struktúra verzió = 0x00";
				case Jelolo: return "Jelölő file (inicializálás miatt)";
				case TulNagyIndex: return "Túl nagy index";
				case ElsodlegesMemoriaOlvasasiHiba: return "Elsődleges memória olvasási hiba";
				case ElsodlegesMemoriaFileIndexEltero: return "Elsődleges memória file index eltérő";
				case BackupMemoriaOlvasasiHiba: return "Backup memória olvasási hiba";
				case BackupMemoriaOlvasottFileIndexEltero: return "Backup memória olvasott file index eltérő";
				case BackupMemoriaKikapcsolva: return "Backup memória kikapcsolva";
				case SDFileInterpretingError: return "File kibontási hiba backup memóriáról";
				case ElsodlegesMemoriaKikapcsolva: return "Elsődleges memória kikapcsolva";
				
				case Ismeretlen: return "Ismeretlen hiba";
			}
		}
	}
}
