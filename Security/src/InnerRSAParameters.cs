/*
 * Serializable copy of the eight RSA key fields, which RSAEncryption uses to turn keys into Base64
 * strings and back.
 */
using System;
using System.Security.Principal;

namespace Security
{
    [Serializable]
    public struct InnerRSAParameters
    {
        public byte[] D;
        public byte[] DP;
        public byte[] DQ;
        public byte[] Exponent;
        public byte[] InverseQ;
        public byte[] Modulus;
        public byte[] P;
        public byte[] Q;
    }
}
