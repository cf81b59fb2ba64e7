// Stand-in for the program's public-key check of licence activation codes and privileged
// plug-in keys. The real key pair belongs to the licence server, which these machines lack, so
// this stand-in holds no key and refuses every code: Decrypt always throws. Licensing then
// reports the activation code as not decryptable (the trial limits stay in force) and
// PluginManager treats every plug-in other than the program itself as unprivileged.
namespace DravoVanSoftware.SportTracks.Util
{
    using System.Security.Cryptography;

    internal static class PublicKeyCrypto
    {
        /// <summary>The public exponent; none here.</summary>
        public static readonly string DefaultPublicKey = "";

        /// <summary>The modulus; none here.</summary>
        public static readonly string DefaultModulo = "";

        /// <summary>
        /// Would return the plain text signed with the private key. With no key nothing can be
        /// verified, so every code is refused.
        /// </summary>
        public static string Decrypt(string encrypted, string publicKey, string modulo)
        {
            throw new CryptographicException("No public key: the code can't be verified.");
        }
    }
}
