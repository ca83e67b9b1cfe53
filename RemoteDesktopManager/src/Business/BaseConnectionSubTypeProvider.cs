/*
 * Describes the three terminal script kinds (command list, script file, typing macro) as sortable,
 * displayable descriptors. The abstract base holds the display name, the TerminalScriptType value,
 * an SVG icon name and a sub-type that starts empty. It builds its icons on demand in the fixed
 * Terminal palette. Each subclass only passes its resource-string name, enum member and icon name
 * to the base constructor.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class BaseTerminalScriptTypeDescriptor : IComparable, ITypeDescriptor
    {
        private string internalConnectionSubType;

        /// <summary>
        /// The same type is stored twice: typed in Type and boxed in TypeValue. Subclasses may
        /// later replace TypeValue, since its setter is protected.
        /// </summary>
        protected BaseTerminalScriptTypeDescriptor(string name, TerminalScriptType type, string svgName)
        {
            TypeValue = type;
            SubType = string.Empty;
            Name = name;
            Type = type;
            SvgName = svgName;
        }

        /// <summary>
        /// The image is rendered anew on each read from SvgName, with the Terminal palette, no
        /// effect and a null last argument.
        /// </summary>
        public Daldevel.Drawing.Image DefaultLargeImage
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType, Daldevel.RemoteDesktopManager.Managers.ImageEffect.None, default(int?));
            }
        }

        public Daldevel.Drawing.Image DefaultSmallImage
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType, Daldevel.RemoteDesktopManager.Managers.ImageEffect.None, default(int?));
            }
        }

        public Daldevel.RemoteDesktopManager.Managers.ImagePaletteType ImagePaletteType
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Terminal;
            }
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Reads pass the backing field through NullToEmpty; the constructor starts it as an empty
        /// string.
        /// </summary>
        public string SubType
        {
            get
            {
                return global::Daldevel.Utils.StringUtils.NullToEmpty(internalConnectionSubType);
            }
            protected set
            {
                internalConnectionSubType = value;
            }
        }

        public string SvgName { get; private set; }

        public TerminalScriptType Type { get; private set; }

        public object TypeValue { get; protected set; }

        /// <summary>
        /// Anything that is not a descriptor, null included, gives -1, so this instance sorts
        /// first. Names compare ordinally by character code, so case matters: "Zip" against "apple"
        /// is negative because 'Z' (90) precedes 'a' (97).
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            var other = obj as BaseTerminalScriptTypeDescriptor;

            if (other == null)
            {
                return -1;
            }

            return string.CompareOrdinal(Name, other.Name);
        }

        /// <summary>
        /// The base has no sub-modes; subclasses may override this to list some.
        /// </summary>
        public virtual string[] GetSubModes()
        {
            return global::Daldevel.Utils.ArrayUtils.Empty;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CommandsTerminalScriptTypeDescriptor : BaseTerminalScriptTypeDescriptor
    {
        public CommandsTerminalScriptTypeDescriptor()
            : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.TerminalScriptType_Commands, TerminalScriptType.Commands, Daldevel.RemoteDesktopManager.Managers.SvgNames.CommandLine)
        {
        }
    }

    public class ScriptFileTerminalScriptTypeDescriptor : BaseTerminalScriptTypeDescriptor
    {
        public ScriptFileTerminalScriptTypeDescriptor()
            : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.TerminalScriptType_ScriptFile, TerminalScriptType.ScriptFile, Daldevel.RemoteDesktopManager.Managers.SvgNames.VBScript)
        {
        }
    }

    public class TypingMacroTerminalScriptTypeDescriptor : BaseTerminalScriptTypeDescriptor
    {
        public TypingMacroTerminalScriptTypeDescriptor()
            : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.TerminalScriptType_TypingMacro, TerminalScriptType.TypingMacro, Daldevel.RemoteDesktopManager.Managers.SvgNames.TypingMacro)
        {
        }
    }
}
