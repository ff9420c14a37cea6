// Stand-in for the SmartFox 2X client's Sfs2X.Util.ByteArray (library not available here).
namespace Sfs2X.Util
{
    public class ByteArray
    {
        public ByteArray(byte[] buf) { Bytes = buf; }
        public byte[] Bytes { get; set; }
    }
}
