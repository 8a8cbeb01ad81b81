/*
 * Sends messages to the server on the client side. On first use it fetches the server's RSA public
 * key. Each message is then serialized, DES-encrypted with a fresh key and IV, and posted with
 * that key and IV RSA-encrypted. The reply is DES-decrypted with the same key and IV and then
 * deserialized. Server errors come back as T_SrvError responses, while network and decoding
 * failures become CCommException.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Security;

namespace WebComm
{
    /// <summary>
    /// 客户端通讯：把消息序列化、加密后POST到服务器，并解密应答
    /// </summary>
    public class CCntWebComm
    {
        /// <summary>
        /// 服务器的RSA公钥，由REQUEST_KEY取得
        /// </summary>
        private RSAParameters m_PublicKey;
        public RSAParameters PublicKey
        {
            get
            {
                return m_PublicKey;
            }
        }

        /// <summary>
        /// 发送消息并取得应答；服务器处理失败时应答为T_SrvError，通讯失败时抛出CCommException
        /// </summary>
        public void SendSecMsg(string url, int evt, object msg, out object response)
        {
            response = null;
            //还没有服务器公钥时先取公钥
            if (evt == (int)MsgEvent.REQUEST_KEY || m_PublicKey.Modulus == null)
            {
                T_SecMsg keyMsg = new T_SecMsg();
                keyMsg.Event = (int)MsgEvent.REQUEST_KEY;
                object keyReply = Post(url, keyMsg);
                if (keyReply is T_SrvError)
                {
                    response = keyReply;
                    return;
                }
                m_PublicKey = RSAEncryption.MakeKeyFromString((string)keyReply);
                if (evt == (int)MsgEvent.REQUEST_KEY)
                {
                    return;
                }
            }

            //每条消息用新的DES密钥加密，密钥用服务器公钥加密后随消息发送
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // keyIv holds the 8-byte DES key in bytes 0 to 7 and the 8-byte IV in bytes 8 to 15.
            byte[] keyIv = new byte[16];
            des.Key.CopyTo(keyIv, 0);
            des.IV.CopyTo(keyIv, 8);
            T_SecMsg secMsg = new T_SecMsg();
            secMsg.Event = evt;
            secMsg.Key = RSAEncryption.RSAEncrypt(keyIv, m_PublicKey);
            secMsg.Data = T_SecMsg.Des(T_SecMsg.Serialize(msg), keyIv, true);

            object reply = Post(url, secMsg);
            if (reply is T_SrvError)
            {
                response = reply;
                return;
            }
            try
            {
                // A reply that is not a byte array, or that fails to decrypt or deserialize,
                // becomes an InvalidReply exception.
                response = T_SecMsg.Deserialize(new MemoryStream(T_SecMsg.Des((byte[])reply, keyIv, false)));
            }
            catch (Exception e)
            {
                throw new CCommException(T_CommError.InvalidReply, e.Message);
            }
        }

        /// <summary>
        /// POST消息，返回反序列化后的应答
        /// </summary>
        private static object Post(string url, T_SecMsg msg)
        {
            byte[] reply;
            try
            {
                using (WebClient client = new WebClient())
                {
                    reply = client.UploadData(url, "POST", T_SecMsg.Serialize(msg));
                }
            }
            catch (Exception e)
            {
                // Any failure during the upload is reported as NetError.
                throw new CCommException(T_CommError.NetError, e.Message);
            }
            try
            {
                return T_SecMsg.Deserialize(new MemoryStream(reply));
            }
            catch (Exception e)
            {
                throw new CCommException(T_CommError.InvalidReply, e.Message);
            }
        }
    }
}
