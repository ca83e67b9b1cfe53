/*
 * Defines three int-backed enums shared across the program: a user-limit choice, the toolbar
 * button kinds, and validation outcomes. Each member has an explicit value, so its stored integer
 * stays fixed even if members are reordered.
 */
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// MaximumAllowed is 0, so an unset or default UserLimit reads as MaximumAllowed.
    /// </summary>
    public enum UserLimit : int
    {
        MaximumAllowed = 0,

        AllowThisNumber = 1
    }

    /// <summary>
    /// Values run without gaps from 0 to 40, and ButToolbarEmpty is 0, so it is the default value.
    /// </summary>
    public enum ToolbarButtonType : int
    {
        ButToolbarEmpty = 0,
        ButToolbarKeyboard = 1,
        ButToolbarKeyboardExtended = 2,
        ButToolbarRightClick = 3,
        ButToolbarTouchpad = 4,
        ButToolbarCtrl = 5,
        ButToolbarAlt = 6,
        ButToolbarCommand = 7,
        ButToolbarShift = 8,
        ButToolbarOverflow = 9,
        ButToolbarTilde = 10,
        ButToolbarSlash = 11,
        ButToolbarMinus = 12,
        ButToolbarVerticalBar = 13,
        ButToolbarArrowLeft = 14,
        ButToolbarArrowDown = 15,
        ButToolbarArrowRight = 16,
        ButToolbarArrowUp = 17,
        ButToolbarPgUp = 18,
        ButToolbarPgDown = 19,
        ButToolbarHome = 20,
        ButToolbarEnd = 21,
        ButToolbarTab = 22,
        ButToolbarEsc = 23,
        ButToolbarEnter = 24,
        ButToolbarDelete = 25,
        ButToolbarAdd = 26,
        ButToolbarMultiply = 27,
        ButToolbarEqual = 28,
        ButToolbarLeftParen = 29,
        ButToolbarRightParen = 30,
        ButToolbarDot = 31,
        ButToolbarCut = 32,
        ButToolbarCopy = 33,
        ButToolbarPaste = 34,
        ButToolbarUndo = 35,
        ButToolbarRedo = 36,
        ButToolbarMiddleClick = 37,
        ButToolbarMicrophone = 38,
        ButToolbarViewOnlyVNC = 39,
        ButToolbarCurtainModeARD = 40
    }

    /// <summary>
    /// None is 0, so a default ValidationAction means None.
    /// </summary>
    public enum ValidationAction : int
    {
        None = 0,

        Cancel = 1,

        Error = 2
    }
}
