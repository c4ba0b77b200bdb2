/*
 * Wraps a Device_Cygnal.CBARptBlock as a CBAPacket, holding the reference fixed for the packet's
 * lifetime.
 */
namespace IXMENEX
{
    internal class CygnalPacket : CBAPacket
    {
        private readonly Device_Cygnal.CBARptBlock _rptBlock;

        public CygnalPacket(Device_Cygnal.CBARptBlock rptBlock)
        {
            _rptBlock = rptBlock;
        }

        public Device_Cygnal.CBARptBlock RptBlock { get { return _rptBlock; } }
    }
}
