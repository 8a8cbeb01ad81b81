using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ISecUser {
    /// <summary>
    /// 证书管理接口
    /// </summary>
    public interface ICertManage {
        /// <summary>
        /// 创建证书
        /// </summary>
        /// <param name="friendlyName">证书的友好名称</param>
        /// <param name="subject">证书描述</param>
        /// <param name="beginDate">证书有效日期的开始日期</param>
        /// <param name="endDate">证书有效日期的结束日期</param>
        /// <param name="serialNumber">证书序列号</param>
        /// <returns>X509Certificate2</returns>
        X509Certificate2 CreateX509Cert(string friendlyName, string subject, DateTime beginDate, DateTime endDate, int serialNumber, out RSAParameters privateKey);
    }
}
