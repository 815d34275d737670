// Stand-in for Aspose.Cells handing on to NPOI: the licence.
namespace Aspose.Cells
{
    public class License
    {
        /// <summary>
        /// False until a licence is accepted; while false the workbooks run in evaluation mode.
        /// </summary>
        internal static bool Licensed;

        /// <summary>
        /// The stand-in holds no key to check a licence file's signature, so no file is accepted:
        /// with or without one the library stays in evaluation mode.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            Licensed = false;
        }
    }
}
