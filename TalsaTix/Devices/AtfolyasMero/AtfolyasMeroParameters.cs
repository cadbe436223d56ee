/*
 * Holds the AtfolyasMero parameter set in a dictionary keyed by each parameter's DBName, and
 * serialises it as a version number followed by the parameters. The default constructor builds
 * five ParameterNumber entries with default values. The copy constructor and Copy duplicate each
 * parameter with its own Copy and rebind ListAzonosErtekuParameterek to the new instances. ToBytes
 * and FromBytes walk the parameters by casting 1 to 5 to AtfolyasMeroParameterName, so the enum
 * names for those values must match dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.AtfolyasMero
{
	/// <summary>
	/// Paraméter csomag osztály.
	/// Ezt küldi a szerver.
	/// </summary>
	public class AtfolyasMeroParameters : AParameters
	{
		/// <summary>
		/// The serialising loops stop before this value, so parameters 1 to 5 are written and read;
		/// GetSizeFromBytes sums at most six.
		/// </summary>
		private const Int32 MIN_PARAMETER_COUNT = 6;

		#region konstruktor

		public AtfolyasMeroParameters()
		{
			ListAzonosErtekuParameterek = new List<AParameter>();

			DictParameters = new Dictionary<string, AParameter>();

			// The enum indexer looks entries up by enum name, so it finds this entry only while
			// its DBName equals that name.
			AParameter parameterNumber = new ParameterNumber(AtfolyasMeroParameterName.TANKOLAS_HATARIDO.ToString(), 1, "20", ParameterType.Byte, "Tankolás határideje [másodperc]", @"Tankolás közben ha ennyi ideig nem jön impulzus akkor lezárás", VisualType.NumBox, true, 5, 100);
			// Dictionary.Add throws ArgumentException if two parameters share a DBName.
			DictParameters.Add(parameterNumber.DBName, parameterNumber);

			parameterNumber = new ParameterNumber(AtfolyasMeroParameterName.IMPULZUS_EGYSEG.ToString(), 2, "20", ParameterType.UInt32, "Impulzus egység [tizedmilliliter]", "1 impulzus hány tizedmililiter", VisualType.NumBox, true, 6, 100000);
			DictParameters.Add(parameterNumber.DBName, parameterNumber);

			parameterNumber = new ParameterNumber(AtfolyasMeroParameterName.NYELV.ToString(), 3, "0", ParameterType.Byte, "Nyelv", "", VisualType.ComboBox, true, new List<string>() { "Magyar", "Román" });
			DictParameters.Add(parameterNumber.DBName, parameterNumber);

			parameterNumber = new ParameterNumber(AtfolyasMeroParameterName.IMPULZUS_SZABALYTALAN.ToString(), 4, "10", ParameterType.UInt32, "Szabálytalan vételezés vizsgálatának impulzus egysége [darab]", "",VisualType.NumBox, true, 5, 1000);
			DictParameters.Add(parameterNumber.DBName, parameterNumber);

			parameterNumber = new ParameterNumber(AtfolyasMeroParameterName.SZABALYTALAN_TIUMEOUT.ToString(), 5, "10", ParameterType.Byte, "Szabálytalan vételezés vizsgálatának időegysége [másodperc] ", "",VisualType.NumBox, true, 5, 100);
			DictParameters.Add(parameterNumber.DBName, parameterNumber);
		}
		#endregion

		/// <summary>
		/// Parameters are copied before the list is rebuilt from the new dictionary. In the copy,
		/// list entries and dictionary values are the same objects, separate from the source's
		/// objects.
		/// </summary>
		public AtfolyasMeroParameters(AtfolyasMeroParameters p)
		{
			DictParameters = new Dictionary<string, AParameter>();
			foreach(AParameter paramater in p.DictParameters.Values)
			{
				DictParameters.Add(paramater.DBName, paramater.Copy());
			}
			ListAzonosErtekuParameterek = new List<AParameter>();
			foreach(AParameter paramater in p.ListAzonosErtekuParameterek)
			{
				// Throws KeyNotFoundException if a list entry's DBName is not in the dictionary.
				ListAzonosErtekuParameterek.Add(DictParameters[paramater.DBName]);
			}
		}

		#region indexelok
		public AParameter this[AtfolyasMeroParameterName dpn]
		{
			// The getter throws KeyNotFoundException for a missing name; the setter adds or
			// replaces the entry.
			get { return DictParameters[dpn.ToString()]; }
			set { DictParameters[dpn.ToString()] = value; }
		} 
		#endregion

		#region metódusok
		public override IParameters Copy()
		{
			// The new instance first gets default parameters from its constructor, which are then
			// replaced by copies of this instance's parameters.
			AtfolyasMeroParameters paramateretek = new AtfolyasMeroParameters();
			paramateretek.Verzio = Verzio;
			paramateretek.DictParameters = new Dictionary<string, AParameter>();
			foreach(AParameter paramater in DictParameters.Values)
			{
				paramateretek.DictParameters.Add(paramater.DBName, paramater.Copy());
			}
			paramateretek.ListAzonosErtekuParameterek = new List<AParameter>();
			foreach(AParameter paramater in ListAzonosErtekuParameterek)
			{
				paramateretek.ListAzonosErtekuParameterek.Add(paramateretek.DictParameters[paramater.DBName]);
			}

			return paramateretek;
		} 
		#endregion

		#region IPacket Members

		public override int GetSize()
		{
			// Counts 2 bytes for the version, which FromBytes reads as UInt16, plus each
			// parameter's own size.
			int Size = 2; // taille

			foreach(AParameter paramater in DictParameters.Values)
			{
				Size += paramater.GetSize();
			}
			return Size;
		}

		public override int GetSizeFromBytes()
		{
			int Size = 2; // taille

			// Sums dictionary entries in enumeration order and stops after six; with the five
			// built by the constructor, all five are summed.
			int i = 1;
			foreach (AParameter paramater in DictParameters.Values)
			{
				Size += paramater.GetSize();
				if (i==MIN_PARAMETER_COUNT)
				{
					break;
				}
				i ++;
			}
			return Size;
		}


		public override byte[] ToBytes()
		{
			using(MemoryStream packet = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(packet);

				writer.Write(Verzio);

				ushort i = 1;
				while(i < MIN_PARAMETER_COUNT)
				{
					// Casts the counter to the enum, so values 1 to 5 must name parameters present
					// in the dictionary.
					AParameter paramater = this[(AtfolyasMeroParameterName)(byte)i];
					writer.Write(paramater.ToBytes());
					i++;
				}
				writer.Flush();

				return packet.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			int size = GetSizeFromBytes();

			// Rejects arrays shorter than the version plus the parameters' sizes.
			if (data.Length < size)
				throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}",data.Length, size));

			using(Stream ms = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(ms);

				// The first two bytes are the version, little-endian as BinaryReader reads them.
				Verzio = reader.ReadUInt16();

				ushort i = 1;
				while(i < MIN_PARAMETER_COUNT)
				{
					AParameter paramater = this[(AtfolyasMeroParameterName)(byte)i];
					// Each parameter consumes exactly its own length, in enum order 1 to 5, so
					// this order must match ToBytes.
					paramater.FromBytes(reader.ReadBytes(paramater.GetSizeFromBytes()));
					i++;
				}
			}
		}

		#endregion
	}
}
