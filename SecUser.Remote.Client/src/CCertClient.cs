/*
 * Wraps a remote certificate service in a client that applies for a certificate, fetches and saves
 * it, and then logs on, updates, checks, revokes and logs out with it. Every request goes through
 * SendMsg, which sends it over one shared CCntWebComm to Url. SendMsg turns error replies and
 * exceptions into the two error callbacks, so public methods report only a bool, null or -1. The
 * caller supplies the identifier, the certificate load and the certificate save through delegates.
 * Most requests build their credentials in GetLogonInfo, which loads the local certificate, lets
 * GetIdentifier produce an identifier and encrypts the password with the certificate's public key.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SecUser.Remote.Client
{
    using SecUser.Remote.Entities;
    using T_Opr=SecUser.Remote.Entities.T_Opr;
    using T_CertErrorCode=SecUser.Remote.Entities.T_CertErrorCode;

    /**
     * identifier：客户端的hash值，通过委托调用者返回，须在SendSecMsg之前放到MsgHeader.Identifier上，这样Server收到合法消息后，就可以把此hash当成客户端地址，可以在Server里自由设置此值。
     * privateKey：identifier对应的rsa私钥，在RemotingController发送消息时用到，实际实现中，如果用DES加密消息，则无需此值，若无法保证根密钥唯一，可以每次都用不同的密钥加密。
     * publicKey：用于回传identifier和rsa私钥的公钥，用Server端的公钥加密。
     * **/
    public delegate string HanderGetIdentifier(RSAParameters publicKey, out string privateKey);

    //回调发生webcomm/remoting错误，errrorMsg由webcomm/remoting返回
    public delegate void HanderOnWebCommError(WebComm.T_CommError errorCode, string errorMsg, string stackTrace);
    //回调发生证书相关错误，errrorMsg可以直接返回到到界面，或转成其他描述信息
    public delegate void HanderOnCertError(T_CertErrorCode errorCode, string errorMsg, string stackTrace);
    /**
     * 本地证书操作委托，调用者在实现中，负责验证返回的证书是否是自己的证书（验证序列号与客户端保存的一致）
     * 调用者可以在GetLocalCert直接返回保存的证书，SaveLocalCert不用处理，
     * 也可以存储服务器上的证书，以便这此调用时，根据该另一份证书验证当前证书，
     * 但应注意，用户可能会修改请求权限，并不意味着服务器上的证书会自动与客户端上的相同。
     * **/
    public delegate X509Certificate2 HanderGetLocalCert();
    public delegate void HanderSaveLocalCert(X509Certificate2 cert);

    //
    // 完整的客户端，包括远程调用额外控制部分
    //
    public class CCertClient
    {
        /// <summary>
        /// Apply returns this on any failure; every other public method rejects a negative certId
        /// before anything is sent.
        /// </summary>
        public const int INVALID_CERT_ID = -1;

        /// <summary>
        /// One comm object serves all requests; GetIdentifier reads its PublicKey after the
        /// REQUEST_KEY request, so that read depends on the request going through this same
        /// instance.
        /// </summary>
        private WebComm.CCntWebComm m_CntWebComm = new WebComm.CCntWebComm();
        //
        // 事件
        //
        private string m_Url;
        private HanderOnWebCommError m_OnWebCommError;
        private HanderOnCertError m_OnCertError;
        /// <summary>
        /// When this is left null, GetIdentifier succeeds with a null identifier and null key
        /// instead of failing.
        /// </summary>
        private HanderGetIdentifier m_GetIdentifier;
        /// <summary>
        /// Update, Check and Revoke only Debug.Assert that this is set, which does nothing in
        /// release builds; a null delegate then throws inside the try in GetLogonInfo and is
        /// reported as GetLocalCertFail.
        /// </summary>
        private HanderGetLocalCert m_GetLocalCert;
        /// <summary>
        /// If null, the call in GetRemoteCert throws inside its try and is reported as
        /// SaveLocalCertFail, and null is returned.
        /// </summary>
        private HanderSaveLocalCert m_SaveLocalCert;
        public string Url {
            get{return m_Url;}
            set{m_Url = value;}
        }
        public HanderOnCertError OnCertErrorEvent {
            get {return m_OnCertError;}
            set {m_OnCertError = value;}
        }
        public HanderOnWebCommError OnWebCommErrorEvent {
            get {return m_OnWebCommError;}
            set {m_OnWebCommError = value;}
        }
        public HanderGetIdentifier GetIdentifierEvent {
            get {return m_GetIdentifier;}
            set {m_GetIdentifier = value;}
        }
        public HanderGetLocalCert GetLocalCertEvent {
            get {return m_GetLocalCert;}
            set {m_GetLocalCert = value;}
        }
        public HanderSaveLocalCert SaveLocalCert {
            get {return m_SaveLocalCert;}
            set {m_SaveLocalCert = value;}
        }

        //
        public CCertClient()
        {
        }

        //
        // 以下内部函数用于操作客户端
        //

        //调用者通过GetIdentifier获得identifier
        private bool SendMsg(int evt, object msg, out object response)
        {
            // Assigned first because the out parameter must be set even when SendSecMsg throws.
            response = null;
            try
            {
                m_CntWebComm.SendSecMsg(m_Url, evt, msg, out response);

                //处理应答错误
                if (response != null) {
                    // A server-side error arrives as an ordinary response object; it is reported
                    // and control falls through to return false, so callers never cast an error
                    // object to their ack type.
                    if (response is WebComm.T_SrvError) {
                        WebComm.T_SrvError srvError = (WebComm.T_SrvError) response;
                        if (OnWebCommErrorEvent != null)
                            OnWebCommErrorEvent(srvError.Error, srvError.ErrMsg, srvError.StackTrace);
                    } else if (response is T_CertError) {
                        T_CertError certError = (T_CertError) response;
                        if (OnCertErrorEvent != null)
                            OnCertErrorEvent(certError.Error, certError.ErrMsg, certError.StackTrace);
                    } else {
                        // Any other object, and a null response, counts as success; the caller
                        // casts it to the ack type it expects.
                        return true;
                    }
                } else {
                    return true;
                }
            }
            catch(WebComm.CCommException ex)
            {
                // Transport failures keep their own error code; all other exceptions are reported
                // as cert errors with code Unknow.
                OnWebCommErrorEvent?.Invoke(ex.ErrorCode, ex.Message, ex.StackTrace);
            }
            catch (Exception e)
            {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.Unknow, e.Message, e.StackTrace);
            }
            return false;
        }

        //调用者负责把identifier放到MsgHeader.Identifier上
        bool GetIdentifier(out string identifier, out string idPrivateKey, RSACryptoServiceProvider RSA)
        {
            identifier = null;
            idPrivateKey = null;
            if (GetIdentifierEvent != null)
            {
                RSAParameters pubKey;
                if (RSA == null) {
                    //发送请求公钥
                    object response;
                    // Without a key from the caller, the server's public key is requested first;
                    // SendMsg has already reported a failure, so only false is returned here.
                    if (!SendMsg((int)WebComm.MsgEvent.REQUEST_KEY, null, out response))
                        return false;

                    pubKey = m_CntWebComm.PublicKey;
                } else {
                    // false exports only the public parameters; passing a certificate key skips
                    // the REQUEST_KEY round trip.
                    pubKey = RSA.ExportParameters(false);
                }

                try {
                    // The handler returns the identifier and fills idPrivateKey; any exception it
                    // throws goes to the callbacks, and the method returns false at the end.
                    identifier = GetIdentifierEvent(pubKey, out idPrivateKey);
                    return true;
                }
                catch(WebComm.CCommException ex)
                {
                    OnWebCommErrorEvent?.Invoke(ex.ErrorCode, ex.Message, ex.StackTrace);
                }
                catch (Exception e)
                {
                    OnCertErrorEvent?.Invoke(T_CertErrorCode.Unknow, e.Message, e.StackTrace);
                }
            }
            else
            {
                //客户端没有注册GetIdentifier，可以按当前应用程序一样的处理
                idPrivateKey = null;
                identifier = null;
                return true;
            }
            return false;
        }

        //
        public int Apply(string userName, string password, string friendName, bool isAdmin)
        {
            //调用服务器申请证书
            T_Apply apply = new T_Apply();
            //get identifier
            if (!GetIdentifier(out apply.Identifier, out apply.IdPrivateKey, null))
                return INVALID_CERT_ID;
            // Unlike GetLogonInfo, the password goes into this request as given, not
            // RSA-encrypted.
            apply.UserName = userName;
            apply.Password = password;
            apply.FriendName = friendName;
            apply.IsAdmin = isAdmin;

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_APPLY, apply, out response))
                return INVALID_CERT_ID;

            // The EV_APPLY answer carries the certificate id that the caller passes back to
            // GetRemoteCert, Logon and the other requests.
            T_ApplyAck applyAck = (T_ApplyAck) response;
            return applyAck.CertId;
        }

        //执行申请后，需返回并保存证书
        public X509Certificate2 GetRemoteCert(string userName, string password, int certId)
        {
            // Checked only in debug builds; a null delegate is otherwise caught around the save
            // call below.
            System.Diagnostics.Debug.Assert(SaveLocalCert != null);
            T_GetCert getCert = new T_GetCert();
            //get identifier
            if (!GetIdentifier(out getCert.Identifier, out getCert.IdPrivateKey, null)) 
                return null;
            getCert.UserName = userName;
            getCert.Password = password;
            //需要传递cert id过去
            getCert.CertId = certId;
            object response;
            if (!SendMsg((int)T_CertEventNo.EV_GET_CERT, getCert, out response))
                return null;

            T_GetCertAck certAck = (T_GetCertAck) response;
            // Certificate data arrives as a string; if conversion yields null, the call ends with
            // null and raises no callback.
            X509Certificate2 cert = Security.X509Certificate.StringToCert(certAck.CertData);
            if (cert == null)
                return null;

            //回调保存证书
            try {
                // The certificate is returned only after the save handler succeeds; if saving
                // throws, the caller gets null although the server has already sent it.
                SaveLocalCert(cert);
                return cert;
            }
            catch(Exception e)
            {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.SaveLocalCertFail, e.Message, e.StackTrace);
            }
            return null;
        }

        //
        //只读取公钥，要求服务器的同名属性必须存在，如果公钥改变，服务器要返回Identifier错误
        //

        T_LogonInfo GetLogonInfo(string userName, string password, int certId, out RSAParameters pubKey)
        {
            System.Diagnostics.Debug.Assert(GetLocalCertEvent != null);
            X509Certificate2 cert = null;
            // Set because the out parameter must be assigned on every return path, including the
            // early null returns.
            pubKey = new RSAParameters();	//用于初始化，这里不用管
            try {
                cert = GetLocalCertEvent();
            }
            catch(Exception e)
            {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.GetLocalCertFail, e.Message, e.StackTrace);
                return null;
            }
            if (cert == null) {
                // There is no exception here, so the message is empty and the method name fills
                // the stack trace slot.
                OnCertErrorEvent?.Invoke(T_CertErrorCode.GetLocalCertFail, "", "GetLogonInfo");
                return null;
            }
            T_LogonInfo logonInfo = new T_LogonInfo();
            //只能用此种模式签名
            RSACryptoServiceProvider RSA = (RSACryptoServiceProvider)cert.PublicKey.Key;
            pubKey = RSA.ExportParameters(false);
            //get identifier
            if (!GetIdentifier(out logonInfo.Identifier, out logonInfo.IdPrivateKey, RSA))
                return null;
            logonInfo.UserName = userName;
            // The same public key is returned through pubKey, so callers can encrypt further
            // fields for the same holder.
            logonInfo.Password = Security.RSAEncryption.RSAEncryptString(password, pubKey);
            logonInfo.CertId = certId;
            return logonInfo;
        }
	

        public bool Logon(string userName, string password, int certId,
            out T_LogonAck logonAck, out string privateKey)
        {
            logonAck = null;
            privateKey = null;
            // A negative id such as INVALID_CERT_ID from a failed Apply is rejected before any
            // callback or request.
            if (certId < 0) {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.InvalidCertId, "", "");
                return false;
            }
            System.Diagnostics.Debug.Assert(GetLocalCertEvent != null);
            X509Certificate2 cert = null;
            try {
                cert = GetLocalCertEvent();
            }
            catch(Exception e)
            {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.GetLocalCertFail, e.Message, e.StackTrace);
                return false;
            }
            //本地没有证书时，从服务器取回并保存
            if (cert == null)
                cert = GetRemoteCert(userName, password, certId);

            T_Logon logonObj = new T_Logon();
            RSAParameters pubKey;
            logonObj.LogonInfo = GetLogonInfo(userName, password, certId, out pubKey);
            if (logonObj.LogonInfo == null)
                return false;

            //加入此请求相关的随机密钥
            privateKey = CSecurity.GetRandPKey();
            logonObj.PrivateKey = Security.RSAEncryption.RSAEncryptString(privateKey, pubKey);

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_LOGON, logonObj, out response))
                return false;

            logonAck = (T_LogonAck) response;
            return true;
        }

        /// <summary>
        /// Uses the same path as Check and Revoke, GetLogonInfo and then one request; unlike Logon
        /// it never fetches a missing certificate, so no local certificate ends in
        /// GetLocalCertFail.
        /// </summary>
        public bool Update(string userName, string password, int certId, out T_UpdateAck updateAck)
        {
            updateAck = null;
            if (certId < 0) {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.InvalidCertId, "", "");
                return false;
            }
            System.Diagnostics.Debug.Assert(GetLocalCertEvent != null);
            T_Update updateObj = new T_Update();
            RSAParameters pubKey;
            updateObj.LogonInfo = GetLogonInfo(userName, password, certId, out pubKey);
            if (updateObj.LogonInfo == null)
                return false;

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_UPDATE, updateObj, out response))
                return false;

            updateAck = (T_UpdateAck) response;
            return true;
        }

        public bool Check(T_Opr opr, string userName, string password, int certId)
        {
            if (certId < 0) {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.InvalidCertId, "", "");
                return false;
            }
            System.Diagnostics.Debug.Assert(GetLocalCertEvent != null);
            T_Check checkObj = new T_Check();
            checkObj.Opr = opr;
            RSAParameters pubKey;
            checkObj.LogonInfo = GetLogonInfo(userName, password, certId, out pubKey);
            if (checkObj.LogonInfo == null)
                return false;

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_CHECK, checkObj, out response))
                return false;

            // True only means the server sent no error object; the content of the response is not
            // examined.
            return true;
        }

        public bool Revoke(string userName, string password, int certId)
        {
            if (certId < 0) {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.InvalidCertId, "", "");
                return false;
            }
            System.Diagnostics.Debug.Assert(GetLocalCertEvent != null);
            T_Revoke revokeObj = new T_Revoke();
            RSAParameters pubKey;
            revokeObj.LogonInfo = GetLogonInfo(userName, password, certId, out pubKey);
            if (revokeObj.LogonInfo == null)
                return false;

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_REVOKE, revokeObj, out response))
                return false;

            return true;
        }

        /// <summary>
        /// Calls neither GetLocalCertEvent nor GetIdentifier; only the id and the token are sent.
        /// </summary>
        public bool Logout(int certId, string token)
        {
            if (certId < 0) {
                OnCertErrorEvent?.Invoke(T_CertErrorCode.InvalidCertId, "", "");
                return false;
            }
            T_Logout logoutObj = new T_Logout();
            logoutObj.CertId = certId;
            logoutObj.Token = token;

            object response;
            if (!SendMsg((int)T_CertEventNo.EV_LOGOUT, logoutObj, out response))
                return false;

            return true;
        }

    }
}
