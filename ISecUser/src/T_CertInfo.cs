using System.Security.Cryptography.X509Certificates;

namespace ISecUser {
    /// <summary>
    /// 证书列表信息
    /// </summary>
    public class T_CertInfo {
        /// <summary>
        /// 证书ID
        /// </summary>
        public int CertId;

        /// <summary>
        /// 证书字符串
        /// </summary>
        public	string CertString;

        /// <summary>
        /// 证书私钥
        /// </summary>
        public string PrivateKey;

        /// <summary>
        /// 证书区分名
        /// </summary>
        public string Distinguish;
    }
}
