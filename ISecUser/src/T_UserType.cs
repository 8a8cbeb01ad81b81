/*
 * Normal is 0, the zero value and the default in both user info classes.
 */
namespace ISecUser {
    public enum T_UserType {
        Normal = 0,

        Admin = 1
    }
}
