// Own enum SFSInterface: the SmartFox protocol of a connection; the spellings the code uses, 1X spellings share 0, 2X spellings share 1.
namespace SmartFox
{
    public enum SFSInterface
    {
        SFS1X = 0,
        Sfs1X = SFS1X,
        V1X = SFS1X,
        X1 = SFS1X,
        SmartFox1X = SFS1X,
        Version140 = SFS1X,

        SFS2X = 1,
        Sfs2X = SFS2X,
        Sfs2x = SFS2X,
        V2X = SFS2X,
        X2 = SFS2X,
        TWO_X = SFS2X,
        SFSINTERFACE_2X = SFS2X,
        SmartFox2X = SFS2X,
        SmartFox = SFS2X
    }
}
