namespace ZaltaVex.Licensing.Core
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;

    /// <summary>
    /// Rijndael whose generated keys and IVs, and any key or IV left null when a transform is
    /// created, come from one shared RNGCryptoServiceProvider.
    /// </summary>
    internal class RandomKeyRijndael : Rijndael
    {
        internal static readonly RNGCryptoServiceProvider RandomGenerator = new RNGCryptoServiceProvider();

        public RandomKeyRijndael()
        {
        }

        public override void GenerateIV()
        {
            // BlockSizeValue is in bits, so a 128-bit block gives a 16-byte IV.
            base.IVValue = new byte[base.BlockSizeValue / 8];
            RandomGenerator.GetBytes(base.IVValue);
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so a 256-bit key gives 32 bytes.
            base.KeyValue = new byte[base.KeySizeValue / 8];
            RandomGenerator.GetBytes(base.KeyValue);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return ExecuteMethod(rgbKey, base.ModeValue, rgbIV, base.FeedbackSizeValue, 1);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return ExecuteMethod(rgbKey, base.ModeValue, rgbIV, base.FeedbackSizeValue, 0);
        }

        /// <summary>
        /// encryptDecrypt is 0 for an encryptor and 1 for a decryptor, and it is passed through as
        /// the constructor's last argument.
        /// </summary>
        private ICryptoTransform ExecuteMethod(byte[] rgbKey, CipherMode mode, byte[] rgbIV, int feedBackSize, int encryptDecrypt)
        {
            // A null key is replaced by fresh random bytes of the current key size.
            if (rgbKey == null)
            {
                rgbKey = new byte[base.KeySizeValue / 8];
                RandomGenerator.GetBytes(rgbKey);
            }
            // ECB uses no IV, so none is made for it. Every other mode gets a random IV when none
            // is given.
            if ((mode != CipherMode.ECB) && (rgbIV == null))
            {
                rgbIV = new byte[base.BlockSizeValue / 8];
                RandomGenerator.GetBytes(rgbIV);
            }
            Type type = typeof(RijndaelManagedTransform);
            // The transform constructor is not public, so it is found by reflection.
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (ConstructorInfo info in constructors)
            {
                ParameterInfo[] parameters = info.GetParameters();
                // Only a constructor with exactly seven parameters of these types, in this order,
                // is used.
                if (((parameters != null) && (parameters.Length == 7)) && (((parameters[0].ParameterType == typeof(byte[])) && (parameters[1].ParameterType == typeof(CipherMode))) && ((parameters[2].ParameterType == typeof(byte[])) && (parameters[3].ParameterType == typeof(int)))) && (((parameters[4].ParameterType == typeof(int)) && (parameters[5].ParameterType == typeof(PaddingMode))) && (parameters[6].ParameterType.ToString() == "System.Security.Cryptography.RijndaelManagedTransformMode")))
                {
                    return (info.Invoke(new object[] { rgbKey, mode, rgbIV, base.BlockSizeValue, feedBackSize, base.PaddingValue, encryptDecrypt }) as ICryptoTransform);
                }
            }
            // Reached only when no non-public constructor matches the signature above.
            throw new NotSupportedException();
        }
    }
}
