using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Settings
{
    /// <summary>
    /// Converts an ExtraInfo object to and from its stored string form. It does no database access
    /// itself.
    /// </summary>
    public static class GetDbExtraInfo
    {
        /// <summary>
        /// Extracts and decrypts the serialized ExtraInfo object into a 
        /// strongly typed ExtraInfo object.
        /// </summary>
        public static ExtraInfo GetExtraInfo(string Cipherkey, string extraInfoData)
        {
                string FinalString;
                // A null or empty key means the input is read as plain serialized text. It must be
                // the same key that was given to SetExtraInfo.
                if (!string.IsNullOrEmpty(Cipherkey))
                {
                    FinalString = StringEncryption.Decrypt(extraInfoData, Cipherkey);
                }
                else
                {
                    FinalString = extraInfoData;
                }
                return Utils.Deserialize<ExtraInfo>(FinalString);
        }

        /// <summary>
        /// Encrypts and serializes the Provided ExtraInfo object and converts it into a 
        /// string. If the Cipherkey is empty the entire item remains unencrypted.
        /// </summary>
        public static string SetExtraInfo(string Cipherkey, ExtraInfo extraInfoData)
        {
            // Serializes first, then encrypts, the reverse of the order in GetExtraInfo.
            string SerilaizedString = Utils.Serialize<ExtraInfo>(extraInfoData);
            string FinalString = "";
            if (!string.IsNullOrEmpty(Cipherkey))
            {
                FinalString = StringEncryption.Encrypt(SerilaizedString, Cipherkey);
            }
            else
            {
                FinalString = SerilaizedString;
            }
            return FinalString;
        }
    }
}
