using System;
using System.Runtime.InteropServices;


namespace TalsaTix.Communications
{
    /// <summary>
    /// Struktúraként tárolt adatok és byte tömb közti konverziót biztosító osztály.
    /// </summary>
    public static class PacketConverter
    {
        /// <summary>
        /// Az 'item' által reprezentált típus első bájtjától a struktúra méretéig visszatér a megfelelő byte tömbbel.
        /// </summary>
        public static byte[] ToBytes(object item)
        {
            // The parameter name is not set; the message goes into the paramName slot.
            if (item == null)
                throw new ArgumentNullException("Az 'item' értéke nem lehet null.");

            if (item is IPacket)
            {
                IPacket i = item as IPacket;
                return i.ToBytes();
            }

            // Leellenőrizzük, hogy az 'item' típusa struktúra-e.
            Type itemType = item.GetType();

            if (!(itemType.IsValueType))
                throw new ArgumentException("Az 'item' típusa struktúra, vagy IPacketből származó kell hogy legyen.");


            // Kiszámítjuk a típus méretét.
            int itemSize = Marshal.SizeOf(itemType);


            // Lefoglalunk a struktúra méretének megfelelő nem felügyelt memóriaterületet,
            // és megkapjuk a lefoglalt memóriaterület kezdeti címét.
            IntPtr ip = Marshal.AllocHGlobal(itemSize);

            // Létrehozunk egy byte tömb, melyben a visszatérési értéket fogjuk összeállítani.
            byte[] data = new byte[itemSize];

            try
            {
                // Átmásoljuk a lefoglalt memóriáterületre az 'item' adatait.
                Marshal.StructureToPtr(item, ip, false);

                // Kimásoljuk a lefoglalt memóriaterület tartalmát a 'data' byte tömbbe.
                Marshal.Copy(ip, data, 0, itemSize);

                // Befejeztük, visszatérhetünk a létrehozott byte tömbbel.
                return data;
            }
            finally
            {
                // Felszabadítjuk az 'ip' által mutatott memóriaterületet.
                Marshal.FreeHGlobal(ip);
            }
        }

        /// <summary>
        /// Adott típusú érték, amíg a hossza 'data' hosszával azonos, a bájtok az 'data'-ban tárolt értékből vételével áll elő.
        /// Amennyiben az átadott tömb hossza rövidebb a struktúra méreténél a hiányzó helyek 0 tartalommal lesznek kitöltve.
        /// E fölött a méret fölött a tömb felesleges adatai eldobásra kerülnek.
        /// </summary>
        public static T FromBytes<T>(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Lekérdezzük a 'T' típusát.
            Type t = typeof(T);

            // IPacket types are created with their parameterless constructor and fill themselves,
            // so the padding below does not apply to them.
            if (typeof(IPacket).IsAssignableFrom(t))
            {
                IPacket packet = (IPacket)Activator.CreateInstance<T>();
                packet.FromBytes(data);
                return (T)packet;
            }

            // Lekérdezzük a struktúra méretét.
            int count = Marshal.SizeOf(t);

            // A short input is zero-padded to the structure size so Marshal.Copy never reads past
            // the array. A longer input is used only up to count bytes.
            if (data.Length < count)
            {
                byte[] bData = new byte[count];
                Buffer.BlockCopy(data, 0, bData, 0, data.Length);
                data = bData;
            }

            // Lefoglalunk a struktúra méretének megfelelő nem felügyelt memóriaterületet,
            // és megkapjuk a lefoglalt memóriaterület kezdeti címét.
            IntPtr ip = Marshal.AllocHGlobal(count);

            try
            {
                // Kimásoljuk a 'data' byte tömbből a lefoglalt memóriaterületre.
                Marshal.Copy(data, 0, ip, count);

                // Kimásoljuk a lefoglalt memóriaterület tartalmát a visszatérési értékre.
                return (T)Marshal.PtrToStructure(ip, t);
            }
            finally
            {
                // Felszabadítjuk az 'ip' által mutatott memóriaterületet.
                Marshal.FreeHGlobal(ip);
            }
        }
    }
}
