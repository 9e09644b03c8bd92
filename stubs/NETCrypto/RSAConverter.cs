// Stand-in for the NETCrypto library's RSAConverter (not served), written from FileShuffler's one call:
// RSAConverter.FromDERPrivateKey(der).ToPuttyPrivateKey(). The served BouncyCastle reads the PKCS#1 DER key; the
// result is an unencrypted PuTTY key file, version 2 ("PuTTY-User-Key-File-2: ssh-rsa", HMAC-SHA1 MAC).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Math;

namespace NETCrypto
{
    public sealed class RSAConverter
    {
        private readonly RsaPrivateKeyStructure key;

        private RSAConverter(RsaPrivateKeyStructure key) { this.key = key; }

        /// <summary>Reads a PKCS#1 RSAPrivateKey in DER form (the body of "BEGIN RSA PRIVATE KEY").</summary>
        public static RSAConverter FromDERPrivateKey(byte[] der)
        {
            return new RSAConverter(RsaPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(der)));
        }

        public string ToPuttyPrivateKey()
        {
            const string algorithm = "ssh-rsa", encryption = "none", comment = "imported-openssh-key";
            byte[] publicBlob = Blob(w => { SshString(w, Encoding.ASCII.GetBytes(algorithm)); Mpint(w, key.PublicExponent); Mpint(w, key.Modulus); });
            byte[] privateBlob = Blob(w => { Mpint(w, key.PrivateExponent); Mpint(w, key.Prime1); Mpint(w, key.Prime2); Mpint(w, key.Coefficient); });
            byte[] macData = Blob(w =>
            {
                SshString(w, Encoding.ASCII.GetBytes(algorithm));
                SshString(w, Encoding.ASCII.GetBytes(encryption));
                SshString(w, Encoding.UTF8.GetBytes(comment));
                SshString(w, publicBlob);
                SshString(w, privateBlob);
            });
            string mac;
            using (var sha1 = SHA1.Create())
            using (var hmac = new HMACSHA1(sha1.ComputeHash(Encoding.ASCII.GetBytes("putty-private-key-file-mac-key"))))
                mac = BitConverter.ToString(hmac.ComputeHash(macData)).Replace("-", "").ToLowerInvariant();

            var sb = new StringBuilder();
            sb.Append("PuTTY-User-Key-File-2: ").Append(algorithm).Append('\n');
            sb.Append("Encryption: ").Append(encryption).Append('\n');
            sb.Append("Comment: ").Append(comment).Append('\n');
            Lines(sb, "Public-Lines", publicBlob);
            Lines(sb, "Private-Lines", privateBlob);
            sb.Append("Private-MAC: ").Append(mac).Append('\n');
            return sb.ToString();
        }

        private static void Lines(StringBuilder sb, string header, byte[] data)
        {
            string b64 = Convert.ToBase64String(data);
            int count = (b64.Length + 63) / 64;
            sb.Append(header).Append(": ").Append(count).Append('\n');
            for (int i = 0; i < b64.Length; i += 64)
                sb.Append(b64.Substring(i, Math.Min(64, b64.Length - i))).Append('\n');
        }

        private static byte[] Blob(Action<BinaryWriter> write)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                write(w);
                w.Flush();
                return ms.ToArray();
            }
        }

        private static void SshString(BinaryWriter w, byte[] data)
        {
            w.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            w.Write(data);
        }

        private static void Mpint(BinaryWriter w, BigInteger value) => SshString(w, value.ToByteArray());
    }
}
