/*
 * Integer event numbers 1000 through 1007, one per operation; as consts, their values are copied
 * into calling code at compile time.
 */
namespace SecUser.Remote.Entities
{
    public class T_CertEventNo
    {
        public const int EV_TEST = 1000;
        public const int EV_APPLY = 1001;
        public const int EV_GET_CERT = 1002;
        public const int EV_LOGON = 1003;
        public const int EV_UPDATE = 1004;
        public const int EV_CHECK = 1005;
        public const int EV_REVOKE = 1006;
        public const int EV_LOGOUT = 1007;
    }
}
