using System;
using TalsaTix.Collections;
using System.IO;

namespace TalsaTix.Communications
{
    /// <summary>
    /// SL2 - DAXE kézbesítés adatcsomagjainak kódolója és dekódolója
    /// </summary>
    public class SL2DAXEPacketInterpreter : Interpreter
    {
        #region Constants
        /// <summary>
        /// Az interpreter neve
        /// </summary>
        public const string NAME = "S2axe";

        /// <summary>
        /// Csomag kezdete
        /// </summary>
        public const byte STX = 0x02;

        /// <summary>
        /// Csomag végének jele
        /// </summary>
        public const byte ETX = 0x03;
        #endregion

        #region Fields
        /// <summary>
        /// Az interpreter neve
        /// </summary>
        string _name;

        /// <summary>
        /// Csomag keretmérete
        /// </summary>
        int _frameSize;

        /// <summary>
        /// Csomagok mérete (max.)
        /// </summary>
        public int DATA_MAXIMUM_SIZE = 1500;
        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public SL2DAXEPacketInterpreter()
        {
            // The frame adds 6 bytes to the data: STX, a 2-byte length, the sum byte, the XOR byte
            // and ETX.
            _name = NAME;
            _frameSize = 6;
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// Az interpreter neve.
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Csomag keretmérete.
        /// </summary>
        public override int FrameSize
        {
            get { return _frameSize; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Kódolja a megadott bájtokat.
        /// </summary>
        /// <param name="data">Kódolandó bájtok.</param>
        /// <param name="offset">Kezdőpozíció a tömbben.</param>
        /// <param name="count">Kódolandó bájtok száma.</param>
        /// <returns>A kódolt csomag bájtjai.</returns>
        public override byte[] Encode(byte[] data, int offset, int count)
        {
            // The 2-byte length field could hold up to 65535, but DATA_MAXIMUM_SIZE sets the real
            // limit. Decode checks the same field, so both sides must share the value.
            if (count > DATA_MAXIMUM_SIZE)
                throw new System.ArgumentException("Az adat mérete nagyobb, mint a maximálisan megengedett " + DATA_MAXIMUM_SIZE.ToString() + " bájt.");

            // The capacity is exactly the finished frame size, so the buffer returned by GetBuffer
            // holds only the frame. For example, 3 data bytes give a 9-byte array.
            using (MemoryStream mstream = new MemoryStream(count + FrameSize))
            {
                BinaryWriter writer = new BinaryWriter(mstream);
                writer.Write(STX);
                // BinaryWriter writes the ushort little-endian, low byte first. DecodePart reads
                // it back in the same order.
                writer.Write((ushort)(count));
                byte checkByte = 0, xorByte = 0;
                for (int i = 0; i < count; i++)
                {
                    byte b = data[offset++];
                    writer.Write(b);
                    // Both check bytes wrap modulo 256. For data 0x80,0x90 the sum is 0x10 and the
                    // XOR is 0x10.
                    checkByte += b;
                    xorByte ^= b;
                }

                writer.Write(checkByte);
                writer.Write(xorByte);
                writer.Write(ETX);
                writer.Flush();
                return mstream.GetBuffer();
            }
        }

        /// <summary>
        /// Dekódolja a megadott puffer tartalmát, és visszatérési értékként a dekódolt adatot.
        /// </summary>
        /// <param name="buffer">Dekódolandó puffer.</param>
        /// <returns>A dekódolt adat, ha nincs dekódolható adat, akkor <c>null</c>.</returns>
        public override byte[] Decode(RingByteArray buffer, out bool byteIsDeleteableByInterpreter)
        {
            // True tells the caller the bytes at the read position cannot start a valid packet and
            // may be dropped. False means the data so far may be an incomplete packet, so the
            // caller should wait for more bytes.
            byteIsDeleteableByInterpreter = true;

            byte[] packet, packetWithFrame;
            switch (DecodePart(buffer, out packet, out packetWithFrame))
            {
                // Too few bytes have arrived yet, so nothing may be discarded.
                case DecodePartFlags.FrameSizeError:
                case DecodePartFlags.DataLengthError:
                    byteIsDeleteableByInterpreter = false;
                    break;
                case DecodePartFlags.DataMaxLengthError:
                case DecodePartFlags.FrameStartError:
                case DecodePartFlags.CheckError:
                case DecodePartFlags.FrameEndError:
                    break;
                case DecodePartFlags.DataDecoded:
                    RaiseDataInterpretedEvent(this, packet, packetWithFrame);
                    return packet;
            }
            return null;
        }

        /// <summary>
        /// Dekódolja a megadott puffer tartalmát, és visszatérési értékként a dekódolt adatot.
        /// </summary>
        /// <param name="buffer">Dekódolandó puffer.</param>
        /// <returns>A dekódolt adat, ha nincs dekódolható adat, akkor <c>null</c>.</returns>
        public override byte[] DecodeAll(RingByteArray buffer)
        {
            // Unlike Decode, this gives no hint about discarding; every failure simply returns
            // null.
            byte[] packet, packetWithFrame;
            switch (DecodePart(buffer, out packet, out packetWithFrame))
            {
                case DecodePartFlags.FrameSizeError:
                case DecodePartFlags.FrameStartError:
                case DecodePartFlags.DataLengthError:
                case DecodePartFlags.DataMaxLengthError:
                case DecodePartFlags.CheckError:
                case DecodePartFlags.FrameEndError:
                    break;
                case DecodePartFlags.DataDecoded:
                    RaiseDataInterpretedEvent(this, packet, packetWithFrame);
                    return packet;
            }
            return null;
        }

        /// <summary>
        /// Dekódolja a megadott pufferből a csomagot, és visszatérési értékként a dekódolt adatot.
        /// </summary>
        /// <param name="buffer">Puffer amiből dekódol.</param>
        /// <param name="packet">Dekódolás utáni csomag.</param>
        /// <param name="packetWithFrame">Dekódolds utáni csomag keretekkel együtt.</param>
        /// <returns>Hibakód.</returns>    
        private DecodePartFlags DecodePart(RingByteArray buffer, out byte[] packet, out byte[] packetWithFrame)
        {
            packet = null;
            packetWithFrame = null;

            int index = buffer.DataBufferIndex;
            int length = buffer.DataLength;
            if (buffer[index] != STX)
                return DecodePartFlags.FrameStartError;

            RingByteArray.Inc(buffer, ref index);

            // The start byte plus the two length bytes must already be present before the length
            // is read.
            if (length < 3)//2 hosszt + belépő -> 3
                return DecodePartFlags.FrameSizeError;

            int dataLength = buffer[index];

            RingByteArray.Inc(buffer, ref index);
            // The second length byte is the high byte. For example, 0x05,0x01 gives 261.
            dataLength += buffer[index] << 8;
            RingByteArray.Inc(buffer, ref index);

            if (dataLength > DATA_MAXIMUM_SIZE)
                return DecodePartFlags.DataMaxLengthError;

            // The whole frame, FrameSize plus the data, must be buffered before the checks can
            // run.
            if (length < (FrameSize + dataLength))
                return DecodePartFlags.DataLengthError;

            packet = new byte[dataLength];
            byte checkByte = 0, xorByte = 0;
            for (int i = 0; i < dataLength; i++)
            {
                packet[i] = buffer[index];
                RingByteArray.Inc(buffer, ref index);

                checkByte += packet[i];
                xorByte ^= packet[i];
            }

            // The sum is compared first, then the XOR. Either mismatch returns the same
            // CheckError.
            if (buffer[index] != checkByte)
                return DecodePartFlags.CheckError;

            RingByteArray.Inc(buffer, ref index);

            if (buffer[index] != xorByte)
                return DecodePartFlags.CheckError;

            RingByteArray.Inc(buffer, ref index);

            if (buffer[index] != ETX)
                return DecodePartFlags.FrameEndError;

            RingByteArray.Inc(buffer, ref index);
            packetWithFrame = new byte[FrameSize + dataLength];

            int framePacketLength = FrameSize + dataLength;
            // Restarts at the read position so the raw frame, with STX and ETX, is copied for the
            // event.
            index = buffer.DataBufferIndex;
            for (int i = 0; i < framePacketLength; i++)
            {
                packetWithFrame[i] = buffer[index];
                RingByteArray.Inc(buffer, ref index);
            }
            return DecodePartFlags.DataDecoded;
        }
        #endregion
    }
}
