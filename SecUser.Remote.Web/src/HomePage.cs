/*
 * After CBasePage's load step, writes the current user name, CertId and admin flag to the
 * response. It writes any code and message passed to SecUserPageError.
 */
using System;
using System.Web;
using SecUser.Remote.Entities;
using SecUser.Remote.Server;

namespace SecUser.Remote.Web
{
    /// <summary>
    /// 登录后的主页（HomePage与AdminHomePage）：CBasePage检查CertId和Token后显示当前用户
    /// </summary>
    public class HomePage : CBasePage
    {
        protected override void SecUserPageError(T_CertErrorCode code, string msg)
        {
            HttpContext.Current.Response.Write(string.Format("SecUserPageError: {0} {1}", code, msg));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // base.OnLoad runs first, so UserName, CertId and IsAdmin reflect the base page's
            // processing.
            Response.Write(string.Format("Home page of {0}: CertId={1} IsAdmin={2}", UserName, CertId, IsAdmin));
        }
    }
}
