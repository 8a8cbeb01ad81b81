/*
 * Server side of the encrypted exchange. The constructor loads an RSA key pair from a file,
 * creating and saving one first when the file is missing, and keeps the public half as a string.
 * ProcessRequest reads one serialized T_SecMsg from the request stream. A REQUEST_KEY event is
 * answered with that public key string. Any other event has its DES key and IV recovered with the
 * private key, its data decrypted, deserialized and handed to the ProcessMessage delegate, whose
 * response goes back serialized and DES-encrypted with the same key. An exception raised while
 * decoding or handling is sent back as a T_SrvError instead, so ProcessMessage must be set before
 * the first non-key request.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Security;

namespace WebComm
{
    /// <summary>
    /// 处理客户端消息的业务函数
    /// </summary>
    public delegate void HandlerProcessMessage(int evt, object msg, out object response);

    /// <summary>
    /// 服务端通讯：解密客户端的消息，交给业务函数处理，并加密应答
    /// </summary>
    public class CSrvWebComm
    {
        private RSAParameters m_PrivateKey;

        /// <summary>
        /// 发给客户端的公钥字符串
        /// </summary>
        private string m_PublicKey;

        private HandlerProcessMessage m_ProcessMessage;
        public HandlerProcessMessage ProcessMessage
        {
            set
            {
                m_ProcessMessage = value;
            }
            get
            {
                return m_ProcessMessage;
            }
        }

        /// <summary>
        /// 从密钥文件加载服务器的密钥对；文件不存在时生成新的密钥对并保存到该文件
        /// </summary>
        public CSrvWebComm(string keyFile)
        {
            if (!File.Exists(keyFile))
            {
                RSAParameters pubKey, privateKey;
                RSAEncryption.CreatePairedKeys(out pubKey, out privateKey);
                // The key file's path is resolved to a full path and its folder created, so saving
                // works even when that folder does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(keyFile)));
                RSAEncryption.SaveKeyToFile(keyFile, privateKey);
            }
            m_PrivateKey = RSAEncryption.LoadKeyFromFile(keyFile);

            // Only the modulus and exponent are copied from the loaded key, so the string built
            // here carries no private parts.
            RSAParameters publicKey = new RSAParameters();
            publicKey.Modulus = m_PrivateKey.Modulus;
            publicKey.Exponent = m_PrivateKey.Exponent;
            m_PublicKey = RSAEncryption.MakeKeyToString(publicKey);
        }

        /// <summary>
        /// 用服务器私钥解密客户端用服务器公钥加密的字符串
        /// </summary>
        public string RSADecrypt(string input)
        {
            return RSAEncryption.RSADecryptString(input, m_PrivateKey);
        }

        /// <summary>
        /// 处理一个请求：input为POST的内容，应答写入output
        /// </summary>
        public void ProcessRequest(Stream input, Stream output)
        {
            object reply;
            try
            {
                T_SecMsg msg = (T_SecMsg)T_SecMsg.Deserialize(input);
                if (msg.Event == (int)MsgEvent.REQUEST_KEY)
                {
                    reply = m_PublicKey;
                }
                else
                {
                    byte[] keyIv = RSAEncryption.RSADecrypt(msg.Key, m_PrivateKey);
                    object response;
                    // If ProcessMessage was never set, invoking it throws, and the client receives
                    // a ServerError reply.
                    m_ProcessMessage(msg.Event, T_SecMsg.Deserialize(new MemoryStream(T_SecMsg.Des(msg.Data, keyIv, false))), out response);
                    // The response is encrypted with the same key and IV the client sent, and
                    // below it is serialized once more as a byte array.
                    reply = T_SecMsg.Des(T_SecMsg.Serialize(response), keyIv, true);
                }
            }
            catch (Exception e)
            {
                reply = new T_SrvError(T_CommError.ServerError, e.Message, e.StackTrace);
            }
            // Whatever the reply is (key string, encrypted bytes or T_SrvError), it goes through
            // the same Serialize wrapping that the client's Deserialize expects.
            byte[] buf = T_SecMsg.Serialize(reply);
            output.Write(buf, 0, buf.Length);
        }
    }
}
