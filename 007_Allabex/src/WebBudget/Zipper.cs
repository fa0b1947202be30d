/*
 * Zips files under sourceDirectory matching fileFilter, optionally recursing, into zipFileName via
 * SharpZipLib's FastZip.
 */
using ICSharpCode.SharpZipLib.Zip;

namespace WebBudget {
    public sealed class Zipper {
        public static void compress(string zipFileName, string sourceDirectory, bool recurse, string fileFilter) {
            FastZip zip = new FastZip();
            zip.CreateZip(zipFileName, sourceDirectory, recurse, fileFilter);
        }
    }
}
