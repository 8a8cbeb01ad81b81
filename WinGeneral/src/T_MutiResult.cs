/*
 * Choices a multi-answer dialog returns: yes, yes to all, no, no to all.
 */
namespace WinGeneral
{
    /// <summary>
    ///     YesAllYesNoAllNoCancel对话框的返回值
    /// </summary>
    public enum T_MutiResult
    {
        Yes,
        AllYes,
        No,
        AllNo
    };
}
