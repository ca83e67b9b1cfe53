using Gtk;

namespace Client.Utils;

// ReSharper disable once InconsistentNaming
public class UI : Builder.ObjectAttribute;
