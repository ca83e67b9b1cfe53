/*
 * Reads the settings of VirtualPC, VMRC and VMWare connections from an XmlReader into connection
 * objects, and also holds property setters for VNC connections. Each Load…Connection method walks
 * the child elements of one connection element. It asks GetPropertyType, using its own odd-named
 * table, which value kind an element name has, then hands the element to a per-kind setter. Each
 * setter reads the element's text, converts it with ToBool, ToInt32 or ToEnum, and assigns the
 * property whose name matches exactly. The reader is shared by all of them, so every setter must
 * leave it just past the element it consumed.
 */
using System;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Sets a VirtualPC boolean property from the current element; only Fullscreen and SinglePC
        /// are known here.
        /// </summary>
        private static void Load_VirtualPC_Bool(VirtualPCConnection connection, XmlReader reader)
        {
            // The name must be taken before reading the content, because
            // ReadElementContentAsString moves the reader past the end tag, after which Name
            // belongs to the next node.
            string name = reader.Name;
            // The text is converted before the name is checked, so an unknown element still has
            // its content consumed and the reader still ends up past it.
            bool value = ToBool(reader.ReadElementContentAsString());
            switch (name)
            {
                case "Fullscreen": connection.Fullscreen = value; break;
                case "SinglePC": connection.SinglePC = value; break;
                // Unlike the VMRC, VMWare and VNC setters below, the VirtualPC setters report
                // names they do not recognise.
                default: UnknowElement(name); break;
            }
        }

        /// <summary>
        /// Sets MachineName, the only VirtualPC string property handled; any other name is reported
        /// after its text has been consumed.
        /// </summary>
        private static void Load_VirtualPC_String(VirtualPCConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "MachineName")
                connection.MachineName = value;
            else
                UnknowElement(name);
        }

        /// <summary>
        /// Expects the reader on the start tag of the connection element, and leaves it on that
        /// element's matching end tag. endString is the end-tag name that stops the loop, so a
        /// caller can reuse the method for a wrapper element with a different name.
        /// </summary>
        private static void LoadVirtualPCConnection(XmlReader reader, VirtualPCConnection connection, string endString = "VirtualPCConnection")
        {
			//To save time ;)
			if (reader.IsEmptyElement)
			{
				// A self-closing element such as <VirtualPCConnection/> has no children and no end
				// tag, so entering the loop would read on into the following siblings.
				return;
			}

            bool finish = false;
            // moved records that a handler has already advanced the reader, so the loop must look
            // at the current node instead of calling Read again and skipping a sibling.
            bool moved = false;
            // The loop also ends when Read returns false at the end of the input, even if no
            // matching end tag was seen.
            while (!finish && (moved || reader.Read()))
            {
                moved = false;
                switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Only Bool and String are handled for VirtualPC, so a name the table maps
						// to any other kind falls into the default branch.
						switch (GetPropertyType(c65ab2362c1b184cb33800e993b12d035, reader.Name))
						{
							case ConnectionLoaderPropertyType.Bool:
                                Load_VirtualPC_Bool(connection, reader);
								break;

							case ConnectionLoaderPropertyType.String:
                                Load_VirtualPC_String(connection, reader);
								break;

							default:
								UnknowElement(reader.Name);
								// Skip moves past the whole element, including any children, so
								// unknown subtrees do not confuse the loop.
								reader.Skip();
								break;
						}
						// ReadElementContentAsString and Skip both leave the reader on the node
						// after the element, which has not been examined yet.
						moved = true;
						break;
					case XmlNodeType.EndElement:

						// End tags with other names are ignored, so only the connection's own
						// closing tag stops the loop.
						if(reader.Name == endString)
						{
							finish = true;
						}

						break;
				}
            }
        }

        /// <summary>
        /// Same walk as the VirtualPC loader, with an extra Int branch. Example: for
        /// &lt;VMRCConnection&gt;&lt;Host&gt;h&lt;/Host&gt;&lt;Port&gt;5900&lt;/Port&gt;&lt;/VMRCConnection&gt;,
        /// the first Read reaches Host, and the String setter stores "h", leaving the reader on
        /// Port. Because moved is true there is no Read, and the Int setter takes "5900", leaving
        /// the reader on the closing tag, which matches endString and ends the loop.
        /// </summary>
        private static void LoadVMRCConnection(XmlReader reader, VMRCConnection connection,  string endString = "VMRCConnection")
        {
			//To save time ;)
			if (reader.IsEmptyElement)
			{
				// Returns at once on a self-closing element, for the same reason as in the
				// VirtualPC loader.
				return;
			}

            bool finish = false;
            bool moved = false;
            // The moved flag and the end-of-input exit work here exactly as in the VirtualPC
            // loader.
            while (!finish && (moved || reader.Read()))
            {
                moved = false;
                switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (GetPropertyType(c7ab80a1099707ec4e8aa9ca07ef657a0, reader.Name))
						{                           
							case ConnectionLoaderPropertyType.Bool:
                                Load_VMRC_Bool(connection, reader);
								break;

							// Port is the only key the Int setter recognises.
							case ConnectionLoaderPropertyType.Int:
                                Load_VMRC_Int(connection, reader);
								break;

							case ConnectionLoaderPropertyType.String:
                                Load_VMRC_String(connection, reader);
								break;

							default:
								UnknowElement(reader.Name);
								reader.Skip();
								break;
						}
						moved = true;
						break;
					case XmlNodeType.EndElement:

						// Only an end tag named endString ends the loop; closing tags of child
						// elements are passed over.
						if(reader.Name == endString)
						{
							finish = true;
						}

						break;		
				}
            }
            
        }
        
        /// <summary>
        /// Content is always consumed, but an unmatched name is dropped without calling
        /// UnknowElement.
        /// </summary>
        private static void Load_VMRC_Bool(VMRCConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			// Read before the comparisons so that the reader advances for every key, matched or
			// not.
			var str = reader.ReadElementContentAsString();

            if (key == "AdministratorMode")
            {
                connection.AdministratorMode = ToBool(str);
                return;
            }
            
            if (key == "ReducedColorsMode")
            {
                connection.ReducedColorsMode = ToBool(str);
                return;
            }
            
            if (key == "ViewOnlyMode")
            {
                connection.ViewOnlyMode = ToBool(str);
                return;
            }
        }

        /// <summary>
        /// Any Int-typed name other than Port is consumed and ignored.
        /// </summary>
        private static void Load_VMRC_Int(VMRCConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			var str = reader.ReadElementContentAsString();

			if (key == "Port")
			{
				connection.Port = ToInt32(str);
				return;
			}
            
        }

        /// <summary>
        /// Stores the text unconverted. ReadElementContentAsString returns an empty string for an
        /// empty element, so &lt;Domain/&gt; sets Domain to "".
        /// </summary>
        private static void Load_VMRC_String(VMRCConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			var str = reader.ReadElementContentAsString();

            if (key == "Domain")
            {
                connection.Domain = str;
                return;
            }
            
            if (key == "Host")
            {
                connection.Host = str;
                return;
            }
            
            if (key == "SafePassword")
            {
                connection.SafePassword = str;
                return;
            }

            if (key == "UserName")
            {
                connection.UserName = str;
                return;
            }
        }
        

        /// <summary>
        /// Follows the same loop as the other loaders; VMWare adds an Enum branch and has no Int
        /// branch.
        /// </summary>
        private static void LoadVMWareConnection(XmlReader reader, VMWareConnection connection, string endString = "VMWareConnection")
        {
			//To save time ;)
			if (reader.IsEmptyElement)
			{
				// Returns at once on a self-closing element, since it has no children to read.
				return;
			}
			
            bool finish = false;
            bool moved = false;
            // A handler that has just advanced the reader sets moved, so the next node is examined
            // without another Read.
            while (!finish && (moved || reader.Read()))
            {
                moved = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetPropertyType(cf8f7be4b21d6cfcae116afdd513487a3, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                Load_VMWare_Bool(connection, reader);
                                break;

                            // Enum-typed elements go to Load_VMWare_Enum, which converts their
                            // text with ToEnum.
                            case ConnectionLoaderPropertyType.Enum:
                                Load_VMWare_Enum(connection, reader);
                                break;

                            case ConnectionLoaderPropertyType.String:
                                Load_VMWare_String(connection, reader);
                                break;

                            default:
                                UnknowElement(reader.Name);
                                reader.Skip();
                                break;
                        }
                        moved = true;
                        break;
                    case XmlNodeType.EndElement:

                        // An end tag named endString marks the close of this connection and stops
                        // the loop.
                        if (reader.Name == endString)
                        {
                            finish = true;
                        }

                        break;
                }
            }

        }
        
        /// <summary>
        /// Recognises three keys. Comparisons are exact and case-sensitive, so this Fullscreen key
        /// differs from VNC's FullScreen.
        /// </summary>
        private static void Load_VMWare_Bool(VMWareConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			var str = reader.ReadElementContentAsString();

            if (key == "AlwaysAskForPassword")
            {
                connection.AlwaysAskForPassword = ToBool(str);
                return;
            }
            
            if (key == "Fullscreen")
            {
                connection.Fullscreen = ToBool(str);
                return;
            }
            
            if (key == "UseWindowsCredential")
            {
                connection.UseWindowsCredential = ToBool(str);
                return;
            }

        }

	    /// <summary>
	    /// Each key selects its own enum type for ToEnum; an unmatched key is consumed and dropped.
	    /// </summary>
	    private static void Load_VMWare_Enum(VMWareConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			var str = reader.ReadElementContentAsString();

            if (key == "Application")
            {
                connection.Application = ToEnum<VMWareApplication>(str);
                return;
            }
            
            if (key == "VMWareRemoteConsoleMode")
            {
                connection.VMWareRemoteConsoleMode = ToEnum<VMWareConsoleType>(str);
                return;
            }
            
            if (key == "VMWareCategory")
            {
                connection.VMWareCategory = ToEnum<VMWareConsoleCategory>(str);
                return;
            }
            
        }

        /// <summary>
        /// Recognises six string keys, each copied as read with no conversion.
        /// </summary>
        private static void Load_VMWare_String(VMWareConnection connection, XmlReader reader)
        {
            var key = reader.Name;
			var str = reader.ReadElementContentAsString();

            if (key == "Domain")
            {
                connection.Domain = str;
                return;
            }
            
            if (key == "FileName")
            {
                connection.FileName = str;
                return;
            }
            
            if (key == "OtherParams")
            {
                connection.OtherParams = str;
                return;
            }
            
            if (key == "SafePassword")
            {
                connection.SafePassword = str;
                return;
            }
            
            if (key == "Server")
            {
                connection.Server = str;
                return;
            }
            
            if (key == "UserName")
            {
                connection.UserName = str;
                return;
            }
        }

		/// <summary>
		/// Recognises twelve boolean keys. The early return in each branch means at most one
		/// property is set per element.
		/// </summary>
		private static void Load_VNC_Bool(VNCConnection connection, XmlReader reader)
        {

	        var key = reader.Name;
	        var str = reader.ReadElementContentAsString();

	        // Names are compared exactly, so FullScreen here must keep its capital S.
	        if (key == "DisableClipboard")
	        {
		        connection.DisableClipboard = ToBool(str);
		        return;
	        }
	        if (key == "EmulateThreeButton")
	        {
		        connection.EmulateThreeButton = ToBool(str);
		        return;
	        }
	        if (key == "FullScreen")
	        {
		        connection.FullScreen = ToBool(str);
		        return;
	        }
	        if (key == "HideToolStrip")
	        {
		        connection.HideToolStrip = ToBool(str);
		        return;
	        }
	        if (key == "RequestSharedSession")
	        {
		        connection.RequestSharedSession = ToBool(str);
		        return;
	        }
	        if (key == "Scaled")
	        {
		        connection.Scaled = ToBool(str);
		        return;
	        }
	        if (key == "ShowStatus")
	        {
		        connection.ShowStatus = ToBool(str);
		        return;
	        }
	        if (key == "StretchMode")
	        {
		        connection.StretchMode = ToBool(str);
		        return;
	        }
	        if (key == "SwapMouseButtons")
	        {
		        connection.SwapMouseButtons = ToBool(str);
		        return;
	        }
	        if (key == "TrackMouseMovement")
	        {
		        connection.TrackMouseMovement = ToBool(str);
		        return;
	        }
	        if (key == "UseConfigFile")
	        {
		        connection.UseConfigFile = ToBool(str);
		        return;
	        }
	        if (key == "ViewOnly")
	        {
		        connection.ViewOnly = ToBool(str);
		        return;
	        }
        }

		/// <summary>
		/// Several keys, such as AltKeySymbol, CtrlKeySymbol, ShiftKeySymbol and WindowskeySymbol,
		/// share the VNCKeySymbol enum but set separate properties.
		/// </summary>
		private static void Load_VNC_Enum(VNCConnection connection, XmlReader reader)
        {

	        var key = reader.Name;
	        var str = reader.ReadElementContentAsString();

			// The element text is converted to the enum type tied to the matched key.
			if (key == "AltKeySymbol")
	        {
		        connection.AltKeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
	        if (key == "ARDAltKeySymbol")
	        {
		        connection.ARDAltKeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
	        if (key == "ARDSessionSelectRequestType")
	        {
		        connection.ARDSessionSelectRequestType = ToEnum<ARDSessionSelectRequestType>(str);
		        return;
	        }
	        if (key == "AuthentificationType")
	        {
		        connection.AuthentificationType = ToEnum<VNCAuthentificationType>(str);
		        return;
	        }
	        if (key == "CommandKeySymbol")
	        {
		        connection.CommandKeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
	        if (key == "CtrlKeySymbol")
	        {
		        connection.CtrlKeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
	        if (key == "KeyboardLayout")
	        {
		        connection.KeyboardLayout = ToEnum<VNCKeyboardLayout>(str);
		        return;
	        }
	        if (key == "MouseCursorMode")
	        {
		        connection.MouseCursorMode = ToEnum<VNCCursorMode>(str);
		        return;
	        }
	        if (key == "PreferredEncoding")
	        {
		        connection.PreferredEncoding = ToEnum<VNCEncoding>(str);
		        return;
	        }
	        if (key == "RenderingEngineMac")
	        {
		        connection.RenderingEngineMac = ToEnum<RenderingEngine>(str);
		        return;
	        }
	        if (key == "ScreenColorDepth")
	        {
		        connection.ScreenColorDepth = ToEnum<VNCColorDepth>(str);
		        return;
	        }
	        if (key == "SelectDisplayMode")
	        {
		        connection.SelectDisplayMode = ToEnum<VNCSelectDisplayMode>(str);
		        return;
	        }
	        if (key == "ShiftKeySymbol")
	        {
		        connection.ShiftKeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
	        if (key == "VNCEmbeddedType")
	        {
		        connection.VNCEmbeddedType = ToEnum<VNCEmbeddedType>(str);
		        return;
	        }
	        if (key == "VNCType")
	        {
		        connection.VNCType = ToEnum<VNCType>(str);
		        return;
	        }
	        if (key == "WindowskeySymbol")
	        {
		        connection.WindowskeySymbol = ToEnum<VNCKeySymbol>(str);
		        return;
	        }
        }

		/// <summary>
		/// Recognises five integer keys; Port here sets the VNC connection's own Port property.
		/// </summary>
		private static void Load_VNC_Int(VNCConnection connection, XmlReader reader)
        {

	        var key = reader.Name;
	        var str = reader.ReadElementContentAsString();

			// Each value goes through ToInt32 before it is assigned.
			if (key == "CustomCompressionLevel")
	        {
		        connection.CustomCompressionLevel = ToInt32(str);
		        return;
	        }
	        if (key == "EmbeddedDelayx64Only")
	        {
		        connection.EmbeddedDelayx64Only = ToInt32(str);
		        return;
	        }
	        if (key == "JPEGCompressionLevel")
	        {
		        connection.JPEGCompressionLevel = ToInt32(str);
		        return;
	        }
	        if (key == "Port")
	        {
		        connection.Port = ToInt32(str);
		        return;
	        }
	        if (key == "SelectDisplayIndex")
	        {
		        connection.SelectDisplayIndex = ToInt32(str);
		        return;
	        }
        }

		/// <summary>
		/// Recognises twelve string keys, including the Ms-prefixed credential fields, all stored
		/// as read.
		/// </summary>
		private static void Load_VNC_String(VNCConnection connection, XmlReader reader)
        {

	        var key = reader.Name;
	        var str = reader.ReadElementContentAsString();

			// Any key not listed below is consumed and ignored without being reported.
			if (key == "ConfigFileName")
	        {
		        connection.ConfigFileName = str;
		        return;
	        }
	        if (key == "DSM")
	        {
		        connection.DSM = str;
		        return;
	        }
	        if (key == "EmbeddedConfiguration")
	        {
		        connection.EmbeddedConfiguration = str;
		        return;
	        }
	        if (key == "Host")
	        {
		        connection.Host = str;
		        return;
	        }
	        if (key == "LogPath")
	        {
		        connection.LogPath = str;
		        return;
	        }
	        if (key == "MsDomain")
	        {
		        connection.MsDomain = str;
		        return;
	        }
	        if (key == "MsSafePassword")
	        {
		        connection.MsSafePassword = str;
		        return;
	        }
	        if (key == "MsUser")
	        {
		        connection.MsUser = str;
		        return;
	        }
	        if (key == "Options")
	        {
		        connection.Options = str;
		        return;
	        }
	        if (key == "OtherParameters")
	        {
		        connection.OtherParameters = str;
		        return;
	        }
	        if (key == "ProxyHost")
	        {
		        connection.ProxyHost = str;
		        return;
	        }
	        if (key == "SafePassword")
	        {
		        connection.SafePassword = str;
		        return;
	        }

        }
    }
}
