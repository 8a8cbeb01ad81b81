/*
 * Holds one constant marker string, shaped as an HTML comment.
 */
namespace SecUser.Remote.Entities
{
	public class WebConst
	{
		public const string INIT_PAGE_MSG = "<!--InvalidVisitor_NeedCertId!-->";
	}
}
