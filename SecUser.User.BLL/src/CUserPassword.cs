/*
 * Looks up a user by name and returns that user's id when the given password matches the stored
 * one, or null when either step fails.
 */
using System.Data.SqlClient;
using SecUser.User.DAL.Entities;
using SecUser.User.DAL.Data;
using SecUser.User.DAL.Data.Bases;

namespace SecUser.User.BLL
{
    public class CUserPassword : ISecUser.IUserPassword
    {
        public object CheckUserPassword(string username, string password)
        {
            R_UserBaseInfo userinfo = DataRepository.R_UserBaseInfoProvider.GetByUserName(username);
            if (userinfo == null)
                return null;
            // The check is an ordinary case-sensitive string comparison against the stored
            // password field.
            if (userinfo.Password != password)
                return null;
            return userinfo.UserId;
        }
    }
}
