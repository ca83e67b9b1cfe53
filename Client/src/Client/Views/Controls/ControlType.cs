/*
 * Three control kinds for a button: plain button, toggle or radio.
 */
using Client.Enums;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls;

public enum ControlType
{
    Button,
    Toggle,
    Radio
}
