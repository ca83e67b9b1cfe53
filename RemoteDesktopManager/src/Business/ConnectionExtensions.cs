/*
 * Binds application services into the delegate-taking overloads that Connection itself exposes, so
 * callers get names, labels, images, OS checks and kind checks with one call. Most text overloads
 * pass VariableManager.FormatAddhoc with false, expanding variables against the same connection.
 * Image overloads pass ImageManager lookups. The name overloads also pass a readiness test and the
 * status manager's checks and text. The ConnectionEngine overloads either hand the engine to the
 * readiness or image lookup, or ignore it and forward to the plain form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static class ConnectionExtensions
	{
		/// <summary>
		/// A new comparer around ConnectionManager.SortConnection is built on each call, so the
		/// order follows whatever rule that method applies at the time.
		/// </summary>
		public static Connection[] GetChildrenSorted(this Connection connection)
		{
			var comparer = Comparer<Connection>.Create(ConnectionManager.SortConnection);
			return connection.GetChildrenSorted(comparer);
		}

		/// <summary>
		/// The contact is resolved by ID through FindConctact, which searches only loaded Contact
		/// entries.
		/// </summary>
		public static string GetContactReference(this Connection connection)
		{
			return connection.GetContactReference(FindConctact);
		}

		/// <summary>
		/// The raw field text goes to the delegate together with the connection for variable
		/// expansion; fields 2 to 5 do the same.
		/// </summary>
		public static string GetCustomField1ValueLabel(this Connection connection)
		{
			return connection.GetCustomField1ValueLabel((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetCustomField2ValueLabel(this Connection connection)
		{
			return connection.GetCustomField2ValueLabel((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetCustomField3ValueLabel(this Connection connection)
		{
			return connection.GetCustomField3ValueLabel((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetCustomField4ValueLabel(this Connection connection)
		{
			return connection.GetCustomField4ValueLabel((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetCustomField5ValueLabel(this Connection connection)
		{
			return connection.GetCustomField5ValueLabel((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetDefaultOS(this Connection connection)
		{
			// The delegate derives the default OS from the connection type and sub-type.
			return connection.GetDefaultOS(c => ConnectionTypeManager.GetDefaultOS(c.ConnectionType, c.ConnectionSubType));
		}

		public static string GetDescriptionColumnValue(this Connection connection)
		{
			return connection.GetDescriptionColumnValue((s, c) => VariableManager.FormatAddhoc(s, false, c));
		}

		public static string GetDescriptionRtfPlain(this Connection connection)
		{
			return connection.GetDescriptionRtfPlain(RtfHelper.ToText);
		}

		public static string GetDescriptionUrlFormatted(this Connection connection)
		{
			// The description URL goes through FormatUri rather than FormatAddhoc.
			return connection.GetDescriptionUrlFormatted(c => VariableManager.FormatUri(c.DescriptionUrl, c));
		}

		public static string GetGroupMainWithParent(this Connection connection)
		{
			// Both group overloads expand GroupMain; how parent and formatting combine is left to
			// the Connection overloads.
			return connection.GetGroupMainWithParent(c => VariableManager.FormatAddhoc(c.GroupMain, false, c));
		}

		public static string GetGroupNameFormatted(this Connection connection)
		{
			return connection.GetGroupNameFormatted(c => VariableManager.FormatAddhoc(c.GroupMain, false, c));
		}

		public static string GetHostExpanded(this Connection connection)
		{
			// This delegate takes the connection first and the host text second, unlike the custom
			// field ones.
			return connection.GetHostExpanded((c, h) => VariableManager.FormatAddhoc(h, false, c));
		}

		public static string GetHostLabel(this Connection connection)
		{
			return connection.GetHostLabel((c, h) => VariableManager.FormatAddhoc(h, false, c));
		}

		public static ImagePaletteType GetImagePaletteType(this Connection connection)
		{
			// The palette is chosen by ImageManager, passed as a method group.
			return connection.GetImagePaletteType(ImageManager.GetImagePaletteType);
		}

		public static Image GetLargeImage(this Connection connection)
		{
			// Both image overloads without an engine pass the connection alone to ImageManager.
			return connection.GetLargeImage(c => ImageManager.GetLargeImage(c));
		}

		public static string GetNameExpanded(this Connection connection)
		{
			return connection.GetNameExpanded(c => VariableManager.FormatAddhoc(c.Name, false, c));
		}

		/// <summary>
		/// The engine's form: the name's variables are those of the entry itself, as without one.
		/// </summary>
		public static string GetNameExpanded(this Connection connection, ConnectionEngine engine)
		{
			// The engine argument is not used.
			return connection.GetNameExpanded();
		}

		/// <summary>
		/// As GetNameFormatted, with the status shown only while that engine is ready or offline.
		/// </summary>
		public static string GetNameFormatted(this Connection connection, ConnectionEngine engine)
		{
			// The delegates are, in order: whether the status may show, here tied to the given
			// engine's readiness; whether the status is non-default; the name expansion; and the
			// status text.
			return connection.GetNameFormatted(() => ConnectionManager.IsReadyOrOffline(engine), c => !ConnectionStatusManager.IsDefault(c.Status), c => VariableManager.FormatAddhoc(c.Name, false, c), c => ConnectionStatusManager.GetConnectionStatusText(c.Status));
		}

		public static string GetNameFormatted(this Connection connection)
		{
			// Without an engine, the readiness check uses the parameterless form of
			// IsReadyOrOffline.
			return connection.GetNameFormatted(() => ConnectionManager.IsReadyOrOffline(), c => !ConnectionStatusManager.IsDefault(c.Status), c => VariableManager.FormatAddhoc(c.Name, false, c), c => ConnectionStatusManager.GetConnectionStatusText(c.Status));
		}

		public static string GetNameFull(this Connection connection)
		{
			return connection.GetNameFull(c => VariableManager.FormatAddhoc(c.Name, false, c));
		}

		public static string GetNameLabel(this Connection connection)
		{
			return connection.GetNameLabel(c => VariableManager.FormatAddhoc(c.Name, false, c));
		}

		public static string GetNameWithParent(this Connection connection)
		{
			// Passes the readiness check, the IsDefault test on the status, the name expansion and
			// the status text, in that order.
			return connection.GetNameWithParent(() => ConnectionManager.IsReadyOrOffline(), c => ConnectionStatusManager.IsDefault(c.Status), c => VariableManager.FormatAddhoc(c.Name, false, c), c => ConnectionStatusManager.GetConnectionStatusText(c.Status));
		}

		public static string GetPermissionLabel(this Connection connection)
		{
			// The role formatter is taken from the current data source's context at each call.
			return connection.GetPermissionLabel(ConnectionManager.DataSource.Context.Role.FormatRoles);
		}

		public static Image GetSmallImage(this Connection connection)
		{
			return connection.GetSmallImage(c => ImageManager.GetSmallImage(c));
		}

		public static Image GetSmallRepositoryImage(this Connection connection)
		{
			// The repository ID is matched in turn. A fixed ID compared exactly gives the private
			// vault image at size 16. The global repository's ID string gives the system vault
			// icon in colour. Anything else takes the first known repository whose ID matches
			// ignoring case, or null when none does. Only this last test ignores case.
			return connection.SmallRepositoryImage(repositoryId =>
			{
				if (repositoryId == "B9107443-6A28-4410-A13F-A8845E12431A")
					return PrivateConnectionManager.GetRepositoryImage(16);

				if (repositoryId == RepositoryConsts.GlobalRepositoryID.ToString())
					return ImageResources.GetSvgSmallImage(SvgNames.SystemVaultRepository, imagePaletteType: ImagePaletteType.Color);

				return RepositoryManager.Repositories
						  .FirstOrDefault(x => String.Equals(x.IDString, repositoryId, StringComparison.OrdinalIgnoreCase))?
						  .SmallImage;
			});
		}

		public static string GetSvgName(this Connection connection)
		{
			return connection.GetSvgName(ImageManager.GetSvgName);
		}

		public static string GetVaultName(this Connection connection)
		{
			// The vault name comes from RepositoryManager for this connection.
			return connection.GetVaultName(c => RepositoryManager.GetRepositoryName(c));
		}

		public static bool IsLinux(this Connection connection)
		{
			return OSManager.IsLinux(connection);
		}

		public static bool IsMac(this Connection connection)
		{
			return OSManager.IsMac(connection);
		}

		public static bool IsPamCertificateType(this Connection connection)
		{
			return ConnectionDefinitionManager.IsPamCertificateType(connection, false);
		}

		public static bool IsPamRootType(this Connection connection)
		{
			return ConnectionDefinitionManager.IsPamRootType(connection, false);
		}

		/// <summary>
		/// A folder of the PAM vault (the entries the PAM navigation makes for the accounts' folders), not an
		/// account.
		/// </summary>
		public static bool IsPamGroupType(this Connection connection)
		{
			// A connection without PAM data makes the lifted comparison null == value, which is
			// false.
			return connection.PAM?.PamType == PamConnectionType.PamPasswordVaultGroup;
		}

		// The engine's forms the front end calls: the engine only says whose images and readiness
		// count, as in GetNameFormatted(engine).
		public static string GetGroupNameFormatted(this Connection connection, ConnectionEngine engine) => connection.GetGroupNameFormatted();

		/// <summary>
		/// The engine goes to ImageManager, so the image is looked up for that engine.
		/// </summary>
		public static Image GetLargeImage(this Connection connection, ConnectionEngine engine) => connection.GetLargeImage(c => ImageManager.GetLargeImage(engine, c));

		public static string GetNameWithParent(this Connection connection, ConnectionEngine engine)
		{
			return connection.GetNameWithParent(() => ConnectionManager.IsReadyOrOffline(engine), c => ConnectionStatusManager.IsDefault(c.Status), c => VariableManager.FormatAddhoc(c.Name, false, c), c => ConnectionStatusManager.GetConnectionStatusText(c.Status));
		}

		public static Image GetSmallImage(this Connection connection, ConnectionEngine engine) => connection.GetSmallImage(c => ImageManager.GetSmallImage(engine, c));

		/// <summary>
		/// The engine is not used; this forwards to the plain form.
		/// </summary>
		public static string GetSvgName(this Connection connection, ConnectionEngine engine) => connection.GetSvgName();

		// ConnectionDefinitionManager's kind checks in the extension form.
		public static bool IsContactType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsContactType(connection, checkForTemplate);

		/// <summary>
		/// checkForTemplate defaults to false and is forwarded as given.
		/// </summary>
		public static bool IsCredentialType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsCredentialType(connection, checkForTemplate);

		public static bool IsDataEntryType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsDataEntryType(connection, checkForTemplate);

		public static bool IsDocumentType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsDocumentType(connection, checkForTemplate);

		public static bool IsSessionScriptToolType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsSessionScriptToolType(connection, checkForTemplate);

		public static bool IsSessionType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsSessionType(connection, checkForTemplate);

		public static bool IsSyncType(this Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsSyncType(connection, checkForTemplate);

		public static bool IsWindows(this Connection connection)
		{
			// The OS manager gets a fallback that derives the default OS from type and sub-type.
			return OSManager.IsWindows(connection, c => ConnectionTypeManager.GetDefaultOS(c.ConnectionType, c.ConnectionSubType));
		}

		public static bool IsWindowsOrUnknown(this Connection connection)
		{
			// Short-circuit OR: the OS type is computed once when it is Windows and a second time
			// only otherwise. The result is true for Windows or Unknown.
			return
				OSManager.GetOSType(connection, c => ConnectionTypeManager.GetDefaultOS(c.ConnectionType, c.ConnectionSubType)) ==
				OSType.Windows ||
				OSManager.GetOSType(connection, c => ConnectionTypeManager.GetDefaultOS(c.ConnectionType, c.ConnectionSubType)) ==
				OSType.Unknown;
		}

		public static void SetConnectedState(this Connection connection, bool isConnected)
		{
			// The Focus icons in the Active palette are handed over as factories, so images are
			// built only when the callee invokes them.
			connection.SetConnectedState(isConnected, () => ImageResources.GetSvgSmallImage(SvgNames.Focus, ImagePaletteType.Active), () => ImageResources.GetSvgLargeImage(SvgNames.Focus, ImagePaletteType.Active));
		}

		public static IsOnlineParameter ToIsOnlineParameter(this Connection connection)
		{
			// Supplies the default-port lookup, the port trimming and the host expansion that the
			// parameter is built from.
			return connection.ToIsOnlineParameter(ConnectionTypeManager.GetDefaultPort, ConnectionBusinessHelper.TrimPort, c => VariableManager.FormatAddhoc(c.Host, false, c));
		}

		/// <summary>
		/// Filters to Contact entries, then returns the first whose ID equals the given one, or
		/// null when none does.
		/// </summary>
		private static Connection FindConctact(Guid id)
		{
			return ConnectionManager.Connections.OrEmpty()
				.Where(connection => connection.ConnectionType == ConnectionType.Contact)
				.FirstOrDefault(connection => connection.ID == id);
		}
	}
}
