/*
 * Lists the two button shapes a caller can pick: rectangular or rounded.
 */
namespace Daldevel.UIGrid
{
    public enum UIButtonStyle
    {
        Rectangle,
        Rounded
    }
}
