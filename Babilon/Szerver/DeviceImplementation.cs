using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Szerver
{
    /// <summary>
    /// Factory for the devices of one channel (TCP socket or serial port): each connection gets a
    /// ProjectDevice for the channel, whose default packet interpreter is the one the channel's
    /// ErtelmezoTipus names.
    /// </summary>
    public class DeviceImplementation : ILowLevelDeviceImplementation, ILowLevelInterpreterImplementation
    {
        protected FormSzerver _form;
        protected DBCsatorna _csatorna;

        public DeviceImplementation(FormSzerver form, DBCsatorna csatorna)
        {
            _form = form;
            _csatorna = csatorna;
        }

        public ILowLevelDevice CreateDevice()
        {
            return new ProjectDevice(this, _form, _csatorna);
        }

        public IInterpreter[] CreateInterpreters()
        {
            // The first interpreter is the device's default PacketInterpreter; both packet
            // interpreters stay in the list, because a firmware upgrade switches between them.
            if (_csatorna.ErtelmezoTipus == InterpreterTypes.SLDAXE)
                return new IInterpreter[] { new SLDAXEPacketInterpreter(), new SL2DAXEPacketInterpreter(), new AnyPacketInterpreter() };

            return new IInterpreter[] { new SL2DAXEPacketInterpreter(), new SLDAXEPacketInterpreter(), new AnyPacketInterpreter() };
        }
    }
}
