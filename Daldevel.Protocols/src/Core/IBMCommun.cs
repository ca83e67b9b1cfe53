/*
 * Defines the enums behind keyboard mapping. eTouche3270 and eTouche5250 list terminal functions,
 * and eToucheMac lists physical key combinations. IBM5250Client.DefaultKeymap uses eToucheMac
 * values as array indexes and stores eTouche5250 values in the slots. No member has an explicit
 * value, so each is numbered from 0 in declaration order.
 */
using System.Net.Sockets;
using System.Numerics;

namespace Daldevel.Protocols.Core
{
    public class IBMCommun
    {
        /// <summary>
        /// None is member 0, so it is the default value of this enum.
        /// </summary>
        public enum eTouche3270
        {
            None, ATTN, CLEAR, DELETE, DOWN, DUP, ENDF, ENTER, ERASEINPUT, ERASEALLINPUTS, ERASETOEOF, FM, HOME
          , INSERT, LEFT, LEFTDELETE, NEWLINE, TAB, BACKTAB, RESET, RIGTH, ROLLUP, ROLLDOWN, SYSREQ, UP, PA1, PA2
          , PA3, PF1, PF2, PF3, PF4, PF5, PF6, PF7, PF8, PF9, PF10, PF11, PF12, PF13, PF14, PF15, PF16, PF17, PF18
          , PF19, PF20, PF21, PF22, PF23, PF24
        };

        /// <summary>
        /// None must stay first: keymap slots that are never assigned hold 0, and they are read as
        /// None only because None is 0.
        /// </summary>
        public enum eTouche5250
        {
            None, ATTN, SYSREQ, HELP, CLEAR, RESET, ENTER, FIELDEXIT, NEWLINE, TAB, BACKTAB, INSERT, DELETE, LEFTDELETE, HOME, END
          , UP, DOWN, LEFT, RIGTH, ROLLUP, ROLLDOWN, ERASEEOF, ERASEINPUT, ERASEALLINPUTS, DUP, FIELDPLUS, FIELDMINUS, PA1, PA2, PA3
          , PF1, PF2, PF3, PF4, PF5, PF6, PF7, PF8, PF9, PF10, PF11, PF12, PF13, PF14, PF15, PF16, PF17, PF18, PF19, PF20, PF21
          , PF22, PF23, PF24
        }

        /// <summary>
        /// The order of members fixes each key's slot in the keymap array. Function keys with
        /// modifiers are named two ways: F1Shift to F8Shift but ShiftF9 to ShiftF24, and the same
        /// split holds for Option and Control.
        /// </summary>
        public enum eToucheMac
        {
            Backspace, 
            Begin, 
            Delete, DeleteControl, DeleteOption, DeleteShift, 
            End, 
            Enter, EnterShift, 
            Esc, 
            Help, 
            Home, 
            Insert, 
            PageDown, 
            PageUp, 
            Tab, TabOption, TabShift, 
            ArrowUp, ArrowUpControl, ArrowUpOption, ArrowUpShift, 
            ArrowDown, ArrowDownControl, ArrowDownOption, ArrowDownShift, 
            ArrowLeft, ArrowLeftControl, ArrowLeftOption, ArrowLeftShift, 
            ArrowRigth, ArrowRigthControl, ArrowRigthOption, ArrowRigthShift, 
            F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, F16, F17, F18, F19, F20, F21, F22, F23, F24,
            F1Shift, F2Shift, F3Shift, F4Shift, F5Shift, F6Shift, F7Shift, F8Shift, 
            ShiftF9, ShiftF10, ShiftF11, ShiftF12, ShiftF13, ShiftF14, ShiftF15, ShiftF16, ShiftF17, ShiftF18, ShiftF19, ShiftF20, ShiftF21, ShiftF22, ShiftF23, ShiftF24,
            F1Option, F2Option, F3Option, F4Option, F5Option, F6Option, F7Option, F8Option, 
            OptionF9, OptionF10, OptionF11, OptionF12, OptionF13, OptionF14, OptionF15, OptionF16, OptionF17, OptionF18, OptionF19, OptionF20, OptionF21, OptionF22, OptionF23, OptionF24,
            F1Control, F2Control, F3Control, F4Control, F5Ctrl, F6Control, F7Control, F8Control, 
            CtrlF9, CtrlF10, CtrlF11, CtrlF12, CtrlF13, CtrlF14, CtrlF15, CtrlF16, CtrlF17, CtrlF18, CtrlF19, CtrlF20, CtrlF21, CtrlF22, CtrlF23, CtrlF24,

            /// <summary>
            /// Being last, MaxEnum equals the number of keys and sizes the keymap array. Any member
            /// added after it would index past the end of that array.
            /// </summary>
            MaxEnum
        };
    }
}
