using System;
using TalsaTix.Collections;
using System.IO;

namespace TalsaTix.Communications
{
    /// <summary>
    /// SL - DAXE kézbesítés adatcsomagjainak kódolója és dekódolója
    /// </summary>
    public class SLDAXEPacketInterpreter : Interpreter
    {
        #region Constants
        /// <summary>
        /// Az interpreter neve
        /// </summary>
        public const string NAME = "Saxe";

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
        /// Az interpreter neve.
        /// </summary>
        string _name;

        /// <summary>
        /// Csomag keretmérete.
        /// </summary>
        int _frameSize;
        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public SLDAXEPacketInterpreter()
        {
            // The frame adds 5 bytes: STX, a 1-byte length, the sum byte, the XOR byte and ETX.
            _name = NAME;
            _frameSize = 5;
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
            // The length field is a single byte, so more than 255 data bytes cannot be framed.
            if (count > 255)
                throw new System.ArgumentException("Az adat mérete nagyobb, mint a maximálisan megengedett 255 bájt.");

            // The capacity equals the frame size, so GetBuffer returns exactly the frame. For
            // example, 4 data bytes give 9 bytes.
            using (MemoryStream mstream = new MemoryStream(count + FrameSize))
            {
                mstream.WriteByte(STX);
                mstream.WriteByte((byte)count);
                byte checkByte = 0, xorByte = 0;
                for (int i = 0; i < count; i++)
                {
                    byte b = data[offset++];
                    mstream.WriteByte(b);
                    // Both check bytes wrap modulo 256, the same way DecodePart computes them.
                    checkByte += b;
                    xorByte ^= b;
                }

                mstream.WriteByte(checkByte);
                mstream.WriteByte(xorByte);
                mstream.WriteByte(ETX);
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
            // False is reported only when more bytes may complete the packet. True means the
            // current start byte may be dropped.
            byteIsDeleteableByInterpreter = true;

            byte[] packet, packetWithFrame;
            switch (DecodePart(buffer, out packet, out packetWithFrame))
            {
                case DecodePartFlags.FrameSizeError:
                case DecodePartFlags.DataLengthError:
                    byteIsDeleteableByInterpreter = false;
                    break;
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
            byte[] packet, packetWithFrame;
            switch (DecodePart(buffer, out packet, out packetWithFrame))
            {
                case DecodePartFlags.FrameSizeError:
                case DecodePartFlags.FrameStartError:
                case DecodePartFlags.DataLengthError:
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
        public byte[] DecodeBuffer(RingByteArray buffer)
        {
            byte[] packet, packetWithFrame;
            int i = 0;
            int count = buffer.DataLength;
            while (i < count)
            {
                switch (DecodePart(buffer, out packet, out packetWithFrame))
                {
                    // The data seen so far may be a packet that is still arriving, so the scan
                    // stops without consuming it.
                    case DecodePartFlags.FrameSizeError:
                    case DecodePartFlags.DataLengthError:
                        return null;
                    case DecodePartFlags.FrameStartError:
                    case DecodePartFlags.CheckError:
                    case DecodePartFlags.FrameEndError:
                        break;
                    case DecodePartFlags.DataDecoded:
                        RaiseDataInterpretedEvent(this, packet, packetWithFrame);
                        return packet;
                }

                // Drops the current byte from the buffer itself before trying again at the next
                // position.
                buffer.IncReadIndex();
                i++;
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

            // The start byte and the length byte must both be present before the length is read.
            if (length < 2)
                return DecodePartFlags.FrameSizeError;

            int dataLength = buffer[index];
            RingByteArray.Inc(buffer, ref index);
            // Worked example: a 10-byte payload needs 15 buffered bytes.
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
            // Goes back to the read position to copy the raw frame, including the frame bytes, for
            // the event.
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
