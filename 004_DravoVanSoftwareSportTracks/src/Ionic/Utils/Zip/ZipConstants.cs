/*
 * Holds the four ZIP record signature values, as unsigned and signed integer constants.
 */
namespace Ionic.Utils.Zip
{
    internal class ZipConstants
    {
        public const uint EndOfCentralDirectorySignature = 0x06054b50;
        public const int ZipDirEntrySignature = 0x02014b50;
        public const int ZipEntryDataDescriptorSignature = 0x08074b50;
        public const int ZipEntrySignature = 0x04034b50;
    }
}
