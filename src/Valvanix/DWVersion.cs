// Own version label of the app: version code and the patch number of CCConst.
namespace Valvanix
{
    public static class DWVersion
    {
        private const string VersionCode = "1.0";

        public static string FullVersionCodeWithPach
        {
            get { return VersionCode + "." + CCConst.VERSION_PATCH_NUMBER; }
        }
    }
}
