/*
 * Tests the SLDAXE and SL2DAXE packet interpreters against RingByteArray. Encode wraps a payload
 * in a frame. Decode returns the payload, or returns null and sets deleteable to say whether the
 * bytes may be dropped. Decode raises DataInterpretedEvent with the payload and the whole frame
 * but leaves the read index where it was, so the caller advances past the frame. The tests also
 * cover wrapped, partial and corrupt frames, and stray bytes before a frame.
 */
using TalsaTix.Collections;
using TalsaTix.Communications;
using Xunit;

namespace Babilon.Tests.Core
{
    public class InterpreterTests
    {
        static readonly byte[] Payload = { 0x10, 0x80, 0x90, 0xFF, 0x00 };

        static Interpreter Create(string name)
        {
            // Maps a theory's interpreter name to an instance, so each theory runs once per
            // interpreter type.
            return name == SLDAXEPacketInterpreter.NAME ? (Interpreter)new SLDAXEPacketInterpreter() : new SL2DAXEPacketInterpreter();
        }

        [Theory]
        [InlineData(SLDAXEPacketInterpreter.NAME)]
        [InlineData(SL2DAXEPacketInterpreter.NAME)]
        public void Packet_wrapped_by_interpreter_is_taken_back_out_of_ring_buffer(string name)
        {
            Interpreter interpreter = Create(name);
            byte[] frame = interpreter.Encode(Payload);
            // A frame adds exactly FrameSize bytes to the payload, so the 5-byte payload gives a
            // frame of 5 + FrameSize bytes.
            Assert.Equal(Payload.Length + interpreter.FrameSize, frame.Length);

            RingByteArray buffer = new RingByteArray(64);
            buffer.AddRange(frame);
            byte[] eventFrame = null;
            interpreter.DataInterpretedEvent += (s, p, pwf) => eventFrame = pwf;

            bool deleteable;
            Assert.Equal(Payload, interpreter.Decode(buffer, out deleteable));
            Assert.Equal(frame, eventFrame);

            // The caller takes the frame out, as LowLevelDevice does after the event.
            buffer.IncReadIndex(eventFrame.Length);
            Assert.Equal(0, buffer.DataLength);
        }

        [Fact]
        public void Frame_wrapping_around_the_end_of_the_ring_buffer_is_decoded()
        {
            SL2DAXEPacketInterpreter interpreter = new SL2DAXEPacketInterpreter();
            RingByteArray buffer = new RingByteArray(16);
            // Filling and then consuming 12 of the 16 bytes moves the write position near the end.
            // The frame written next therefore wraps past index 15 to the start, which the
            // DataBufferIndex assertion confirms.
            buffer.AddRange(new byte[12]);
            buffer.IncReadIndex(12);

            byte[] frame = interpreter.Encode(Payload);
            buffer.AddRange(frame);
            Assert.Equal(frame.Length, buffer.DataLength);
            Assert.True(buffer.DataBufferIndex + frame.Length > buffer.Size);

            bool deleteable;
            Assert.Equal(Payload, interpreter.Decode(buffer, out deleteable));
            buffer.IncReadIndex(frame.Length);
            Assert.Equal(0, buffer.DataLength);
        }

        [Theory]
        [InlineData(SLDAXEPacketInterpreter.NAME)]
        [InlineData(SL2DAXEPacketInterpreter.NAME)]
        public void Short_frame_is_not_decoded_and_waits_for_the_rest(string name)
        {
            Interpreter interpreter = Create(name);
            byte[] frame = interpreter.Encode(Payload);
            RingByteArray buffer = new RingByteArray(64);
            // Only the first three bytes arrive. Decode must return null and mark them not
            // deleteable, so they stay in the buffer until the rest arrives.
            buffer.AddRange(new[] { frame[0], frame[1], frame[2] });

            bool deleteable;
            Assert.Null(interpreter.Decode(buffer, out deleteable));
            Assert.False(deleteable);

            byte[] rest = new byte[frame.Length - 3];
            System.Array.Copy(frame, 3, rest, 0, rest.Length);
            buffer.AddRange(rest);
            Assert.Equal(Payload, interpreter.Decode(buffer, out deleteable));
        }

        [Theory]
        [InlineData(SLDAXEPacketInterpreter.NAME)]
        [InlineData(SL2DAXEPacketInterpreter.NAME)]
        public void Corrupt_frame_is_refused_and_its_start_may_be_dropped(string name)
        {
            Interpreter interpreter = Create(name);
            byte[] frame = interpreter.Encode(Payload);
            // With its check broken, the frame is refused, no event is raised, and its start is
            // marked deleteable.
            frame[frame.Length - 3]++; // sum byte
            RingByteArray buffer = new RingByteArray(64);
            buffer.AddRange(frame);
            bool raised = false;
            interpreter.DataInterpretedEvent += (s, p, pwf) => raised = true;

            bool deleteable;
            Assert.Null(interpreter.Decode(buffer, out deleteable));
            Assert.True(deleteable);
            Assert.False(raised);
        }

        /// <summary>
        /// A minimal layer whose ReceiveData runs the base ReceiveCore directly, so a test can
        /// drive one receive pass over bytes placed in its ring buffer.
        /// </summary>
        class Layer : LowLevelLayer
        {
            public override void SendData(byte[] data) { }
            public override void ReceiveData() { ReceiveCore(); }
            public override void Dispose(bool disposing) { }
        }

        [Fact]
        public void Frame_after_more_stray_bytes_than_its_length_is_decoded_in_one_receive()
        {
            SLDAXEPacketInterpreter interpreter = new SLDAXEPacketInterpreter();
            byte[] frame = interpreter.Encode(Payload);
            Layer layer = new Layer { Interpreters = new System.Collections.Generic.List<IInterpreter> { interpreter } };
            // Zero bytes, two more than the frame's length, come before the frame, so one receive
            // must step over more stray bytes than a frame holds and still decode it.
            layer.RingByteArray.AddRange(new byte[frame.Length + 2]);
            layer.RingByteArray.AddRange(frame);
            byte[] decoded = null;
            interpreter.DataInterpretedEvent += (s, p, pwf) => decoded = p;

            layer.ReceiveData();
            Assert.Equal(Payload, decoded);
        }

        [Fact]
        public void DecodeBuffer_finds_a_frame_after_more_stray_bytes_than_its_length()
        {
            SLDAXEPacketInterpreter interpreter = new SLDAXEPacketInterpreter();
            byte[] frame = interpreter.Encode(Payload);
            RingByteArray buffer = new RingByteArray(64);
            buffer.AddRange(new byte[frame.Length + 2]);
            buffer.AddRange(frame);

            Assert.Equal(Payload, interpreter.DecodeBuffer(buffer));
        }
    }
}
