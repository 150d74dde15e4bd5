/*
 * Manages RSA key pairs kept in the machine-wide key store and uses them to open encrypted
 * payloads. GenerateKeys creates and persists a 2048-bit pair under a fresh GUID container name,
 * and GetStatus reopens a named container and reports its public key. Decrypt reopens a named
 * container, unwraps the symmetric key at the payload's start with RSA-OAEP, and decrypts the
 * rest. GetKeyStore builds the container parameters for all three.
 */
using System;
using System.Security.Cryptography;

namespace Solnozo.ReceiveData
{

    public static class Crypto
    {
        public static string GenerateKeys()
        {
            var guid = Guid.NewGuid();
            var cspParams = GetKeyStore(guid.ToString(), false);
            using (var rsaProvider = new RSACryptoServiceProvider(2048, cspParams) { PersistKeyInCsp = true })
            {
                // The reply has the form "OK <base64 public blob> <container name>".
                // ExportCspBlob(false) leaves out the private key.
                return "OK " + Convert.ToBase64String(rsaProvider.ExportCspBlob(false)) + " " + guid.ToString();
            }
        }

        public static byte[] Decrypt(byte[] input, string filename, string encryptionKeyName)
        {
            try
            {
                var cspParams = GetKeyStore(encryptionKeyName, true);

                using (var rsaProvider = new RSACryptoServiceProvider(cspParams) { PersistKeyInCsp = true })
                using (var sha = SymmetricAlgorithm.Create())
                {
                    // The payload is laid out as the RSA-wrapped key, then the IV, then the
                    // ciphertext. The wrapped key fills one RSA block, so a 2048-bit key gives
                    // 2048 >> 3 = 256 bytes.
                    var header = new byte[rsaProvider.KeySize >> 3];

                    Buffer.BlockCopy(input, 0, header, 0, header.Length);

                    var deformatter = new RSAOAEPKeyExchangeDeformatter(rsaProvider);
                    var keydata = deformatter.DecryptKeyExchange(header);

                    var iv = new byte[sha.IV.Length];

                    Buffer.BlockCopy(input, header.Length, iv, 0, iv.Length);

                    // The ciphertext starts after both prefixes. With a 256-byte header and a
                    // 16-byte IV it begins at offset 272.
                    return sha.CreateDecryptor(keydata, iv).TransformFinalBlock(input, header.Length + iv.Length,
                        input.Length - (header.Length + iv.Length));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Failed to decrypt file '{0}' using key with name '{1}': {2} --- {3}", filename, encryptionKeyName, ex.Message, ex.StackTrace));
            }
        }

        private static CspParameters GetKeyStore(string keyId, bool shouldExist)
        {
            var cspParams = new CspParameters()
            {
                KeyContainerName = keyId,
                Flags = CspProviderFlags.UseMachineKeyStore
            };

            // UseExistingKey makes opening fail when the container is absent, rather than creating
            // a new key under that name.
            if (shouldExist)
                cspParams.Flags |= CspProviderFlags.UseExistingKey;

            return cspParams;
        }

        public static string GetStatus(string encryptionKeyName)
        {
            string result;

            try
            {
                var cspParams = GetKeyStore(encryptionKeyName, true);


                using (var rsaProvider = new RSACryptoServiceProvider(cspParams) { PersistKeyInCsp = true })
                {
                    result = "OK - '" + encryptionKeyName + "'@" + System.DateTime.Now.ToShortDateString() + "\n\n" + Convert.ToBase64String(rsaProvider.ExportCspBlob(false));

                }
            }
            catch (Exception ex)
            {
                result = "Failed - '" + encryptionKeyName + "': " + ex.Message;
            }

            return result;
        }
    }
}
