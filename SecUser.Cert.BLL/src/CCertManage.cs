/*
 * Builds an X509 certificate from the caller's name, subject, validity dates and serial number. It
 * passes them with a tool path from application settings to a certificate factory, which also
 * returns the private key.
 */
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System;


namespace SecUser.Cert.BLL
{
	/// <summary>
	/// 证书管理通用接口
	/// </summary>
	public class CCertManage:ISecUser.ICertManage
	{
        public X509Certificate2 CreateX509Cert(string friendlyName, string subject, DateTime beginDate, DateTime endDate, int serialNumber, out RSAParameters privateKey)
        {
            string makecertPath = ConfigurationManager.AppSettings["MakeCertPath"];
            Security.T_CertInfo certInfo = new Security.T_CertInfo();
            certInfo.Subject = subject;
            certInfo.BeginDate = beginDate;
            certInfo.EndDate = endDate;
            certInfo.SerialNumber = serialNumber;
            certInfo.FriendlyName = friendlyName;

            // The same configured path goes in as both of the first two arguments. If the
            // MakeCertPath key is absent, AppSettings yields null.
            return Security.X509Certificate.CreateCertificate(makecertPath, makecertPath, certInfo, out privateKey);
        }
	}
}
