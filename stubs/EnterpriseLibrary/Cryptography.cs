// Stand-in for Enterprise Library's Cryptography block: a DPAPI-protected key kept in a key file, and the
// symmetric providers named in the securityCryptographyConfiguration section (the key file's path is the
// provider's protectedKeyFilename).
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Security.Cryptography.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Security.Cryptography
{
    /// <summary>A key protected with DPAPI.</summary>
    public class ProtectedKey
    {
        private readonly byte[] encryptedKey;
        private readonly DataProtectionScope protectionScope;

        private ProtectedKey(byte[] encryptedKey, DataProtectionScope protectionScope)
        {
            this.encryptedKey = encryptedKey;
            this.protectionScope = protectionScope;
        }

        public static ProtectedKey CreateFromEncryptedKey(byte[] encryptedKey, DataProtectionScope protectionScope)
        {
            return new ProtectedKey(encryptedKey, protectionScope);
        }

        public byte[] EncryptedKey
        {
            get { return (byte[])encryptedKey.Clone(); }
        }

        public byte[] DecryptedKey
        {
            get { return ProtectedData.Unprotect(encryptedKey, null, protectionScope); }
        }
    }

    /// <summary>Writes and reads key files: the protected key's bytes.</summary>
    public class KeyReaderWriter
    {
        public void Write(Stream outputStream, ProtectedKey key)
        {
            byte[] bytes = key.EncryptedKey;
            outputStream.Write(bytes, 0, bytes.Length);
        }

        public ProtectedKey Read(Stream protectedKeyStream, DataProtectionScope protectionScope)
        {
            MemoryStream buffer = new MemoryStream();
            protectedKeyStream.CopyTo(buffer);
            return ProtectedKey.CreateFromEncryptedKey(buffer.ToArray(), protectionScope);
        }
    }

    /// <summary>Encrypts and decrypts with a configured symmetric provider; the IV leads the cipher text.</summary>
    public static class Cryptographer
    {
        public static string EncryptSymmetric(string symmetricInstance, string plaintext)
        {
            using (SymmetricAlgorithm algorithm = CreateAlgorithm(symmetricInstance))
            {
                algorithm.GenerateIV();
                byte[] plain = Encoding.Unicode.GetBytes(plaintext);
                byte[] cipher = algorithm.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[algorithm.IV.Length + cipher.Length];
                algorithm.IV.CopyTo(result, 0);
                cipher.CopyTo(result, algorithm.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string DecryptSymmetric(string symmetricInstance, string ciphertextBase64)
        {
            using (SymmetricAlgorithm algorithm = CreateAlgorithm(symmetricInstance))
            {
                byte[] data = Convert.FromBase64String(ciphertextBase64);
                byte[] iv = new byte[algorithm.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                algorithm.IV = iv;
                byte[] plain = algorithm.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.Unicode.GetString(plain);
            }
        }

        private static SymmetricAlgorithm CreateAlgorithm(string symmetricInstance)
        {
            CryptographySettings settings = (CryptographySettings)ConfigurationManager.GetSection(CryptographySettings.SectionName);
            SymmetricProviderElement provider = settings == null ? null : settings.SymmetricCryptoProviders[symmetricInstance];
            if (provider == null)
                throw new ConfigurationErrorsException(string.Format("The symmetric provider '{0}' is not configured.", symmetricInstance));
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)Activator.CreateInstance(Type.GetType(provider.AlgorithmType, true));
            using (FileStream file = File.OpenRead(provider.ProtectedKeyFilename))
                algorithm.Key = new KeyReaderWriter().Read(file, provider.ProtectedKeyProtectionScope).DecryptedKey;
            return algorithm;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Security.Cryptography.Configuration
{
    /// <summary>The securityCryptographyConfiguration section.</summary>
    public class CryptographySettings : ConfigurationSection
    {
        public const string SectionName = "securityCryptographyConfiguration";

        /// <summary>
        /// Only symmetricCryptoProviders is declared here, so a section that also has the
        /// hashProviders element or the defaultHashInstance or defaultSymmetricCryptoInstance
        /// attribute fails to load with a ConfigurationErrorsException. Enterprise Library's own
        /// section accepts all of these.
        /// </summary>
        [ConfigurationProperty("symmetricCryptoProviders")]
        public SymmetricProviderCollection SymmetricCryptoProviders
        {
            get { return (SymmetricProviderCollection)this["symmetricCryptoProviders"]; }
        }
    }

    public class SymmetricProviderCollection : ConfigurationElementCollection
    {
        public new SymmetricProviderElement this[string name]
        {
            get { return (SymmetricProviderElement)BaseGet(name); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SymmetricProviderElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SymmetricProviderElement)element).Name;
        }
    }

    public class SymmetricProviderElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        [ConfigurationProperty("algorithmType", DefaultValue = "System.Security.Cryptography.RijndaelManaged")]
        public string AlgorithmType { get { return (string)this["algorithmType"]; } }

        [ConfigurationProperty("protectedKeyFilename", IsRequired = true)]
        public string ProtectedKeyFilename { get { return (string)this["protectedKeyFilename"]; } }

        [ConfigurationProperty("protectedKeyProtectionScope", DefaultValue = DataProtectionScope.LocalMachine)]
        public DataProtectionScope ProtectedKeyProtectionScope { get { return (DataProtectionScope)this["protectedKeyProtectionScope"]; } }

        /// <summary>Other attributes of the provider's entry (its type, ...) are accepted and ignored.</summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }
    }
}
