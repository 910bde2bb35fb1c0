// Stand-in for MPModel's MpAes (the outside MPModel library can't be had here).
using System.Security.Cryptography;
using MPModel.Conversions;

namespace MPModel.Tools
{
    /// <summary>
    /// AES-128 on hex text: the data is whole 16-byte blocks, the key 16 bytes.
    /// </summary>
    public static class MpAes
    {
        public static string Decrypt(string dataHex, string keyHex)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = CHexTools.ConvertHexStringToBytes(keyHex);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                var data = CHexTools.ConvertHexStringToBytes(dataHex);
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, data.Length).ConvertBytesToHexString();
                }
            }
        }
    }
}
