/*
 * Empty abstract base type that the Cygnal, IV and USBXpress packet classes extend.
 */
namespace IXMENEX
{
    internal abstract class CBAPacket
    {
    }
}
