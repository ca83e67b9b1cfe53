/*
 * Lists three control kinds: button, toggle and radio.
 */
namespace Client.Views.Controls;


public enum ControlType { Button, Toggle, Radio };
