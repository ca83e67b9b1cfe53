using Daldevel.ModelGenerator.Attributes;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// One Windows service in the remote inventory. The uint fields have no constructor setup
	/// because their default of 0 already equals their DefaultValue(0), so they are not written
	/// until nonzero.
	/// </summary>
	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	[AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api, ModelCodeGenerationTarget.Angular })]
	public class RemoteService
	{
		#region Properties
		/// <summary>
		/// Eine Angabe, die beschreibt, welche Verbindungsanfragen zum Beenden der Prozedur akzeptiert werden. Diese Eigenschaft wird verwendet, um Dienste zu steuern.
		/// </summary>
		[DefaultValue("")]
		public string AcceptPause { get; set; }

		/// <summary>
		/// Eine Angabe, die beschreibt, welche Verbindungsanfragen zur Beendigung eines Dienstes akzeptiert werden. Diese Methode wird verwendet, um Dienste zu steuern.
		/// </summary>
		[DefaultValue("")]
		public string AcceptStop { get; set; }

		/// <summary>
		/// Kurze Beschreibung des Objekts - der angezeigte Name in einem bestimmten Sprachidentifizierer, falls dies unterstützt wird.
		/// </summary>
		[DefaultValue("")]
		public string Caption { get; set; }

		/// <summary>
		/// Den momentanen Prüfpunkt des Diensts, wenn der Dienst gestartet wird, das gestoppt oder pausiert wird. Dieser Zähler erhöht sich regelmäßig, um anzuzeigen, dass ein längere Operation erfolgt. Dieser Eigenschaft ist aussagekräftig, wenn der Dienst selbst ausdrücklich gesendet wird, muss aber nicht von anderen Dienstanbietern geführt werden. In diesem Fall wird sie auf 0 gesetzt.
		/// </summary>
		[DefaultValue(0)]
		public uint CheckPoint { get; set; }

		/// <summary>
		/// Bei einer Unterklasse, die die Wertigkeit des Systems angibt, stammt die CreationClassName Eigenschaft zusammen mit den Eigenschaften Key und Name von dem Verweis, um die laufende Instanz einzigartig zu identifizieren. Ein Schlüssel für CIM_Service ist der Name und CreationClassName des Dienstes.
		/// </summary>
		[DefaultValue("")]
		[Inventory(Hide = true)]
		public string CreationClassName { get; set; }

		/// <summary>
		/// Beschreibung des Diensts.
		/// </summary>
		[DefaultValue("")]
		public string Description { get; set; }

		/// <summary>
		/// Ein Wert, der angibt, ob der Dienst mit der Desktopanwendung verbunden ist.
		/// </summary>
		[DefaultValue("")]
		public string DesktopInteract { get; set; }

		/// <summary>
		/// Name, unter welchem ein Dienst angezeigt werden soll. Bei einem Eintrag wie "DisplayName" ist zu beachten, dass ein Dienstobjekt angezeigt werden soll, um unter Verwendung des Namens der Eigenschaft eine Reihe von Eigenschaften abzurufen.
		/// </summary>
		[DefaultValue("")]
		public string DisplayName { get; set; }

		/// <summary>
		/// Eine Angabe, die beschreibt, welchen Fehlercontroller der Dienst während des Startvorgangs verwendet. Mögliche Werte: 
		/// Unknown, 
		/// Ignore, 
		/// Normal, 
		/// Severe, 
		///	Critical
		/// </summary>
		[DefaultValue("")]
		public string ErrorControl { get; set; }

		/// <summary>
		/// Exitcode, der von der Dienstanwendung zurückgegeben wird, nachdem dieser Dienst beendet wurde. Normalerweise gibt die Dienstanwendung 0 für erfolgreiche Abläufe und bei Fehlern Fehlercodes zurück. Wenn der Selbstanwendungsfehlercode nicht 0 ist, ist die Dienstanwendung definiert. Um zwischen beiden Fehlertypen zu differenzieren, prüfen Sie ob Win32ExitCode gleich ERROR_SERVICE_SPECIFIC_ERROR ist.
		/// </summary>
		[DefaultValue(0)]
		public uint ExitCode { get; set; }

		/// <summary>
		/// Datum, wann der Dienst installiert wurde.
		/// </summary>
		[DefaultValue("")]
		public string InstallDate { get; set; }

		/// <summary>
		/// Name des Diensts.
		/// </summary>
		[DefaultValue("")]
		public string Name { get; set; }

		/// <summary>
		/// Pfad zur EXE-Datei des Diensts.
		/// </summary>
		[DefaultValue("")]
		public string PathName { get; set; }

		/// <summary>
		/// ID des aktuellen Prozesses, der vom Dienst verwaltet wird, unter der Voraussetzung dass er gestartet wurde.
		/// </summary>
		[DefaultValue(0)]
		public uint ProcessId { get; set; }

		/// <summary>
		/// Systemspezifischer Fehlercode, der von der Dienstanwendung zurückgegeben wird, nachdem dieser Dienst beendet wurde. Wenn der Win32Exitcode gleich ERROR_SERVICE_SPECIFIC_ERROR ist, kann dieser Zugriff verwendet werden, um anzuzeigen, ob ein Fehler in der Anwendung entdeckt wurde oder nicht. Andernfalls ist der Wert 0.
		/// </summary>
		[DefaultValue(0)]
		public uint ServiceSpecificExitCode { get; set; }

		/// <summary>
		/// Art des Diensts.
		/// </summary>
		[DefaultValue("")]
		public string ServiceType { get; set; }

		/// <summary>
		/// Ein Wert, der angibt, ob der Dienst gestartet wird.
		/// </summary>
		[DefaultValue("")]
		public string Started { get; set; }

		/// <summary>
		/// Eine Angabe, die beschreibt, auf welche Art der Dienst gestartet wird. Kann entweder auf "Auto", "Manual" oder "Disabled" eingestellt werden. Bei Einstellung auf "Auto", der Dienstmanager startet den Dienst, wenn das System hochfährt. Bei "Manual" startet der Dienstmanager den Dienst nur bei einem Anfrageaufruf einer Anwendung. Bei "Disabled" wird der Dienst nicht gestartet und gibt einen Fehlercode zurück, wenn eine Bitte um einen Startdienst eingeht.
		/// </summary>
		[DefaultValue("")]
		public string StartMode { get; set; }

		/// <summary>
		/// Name des Kontos unter dem der Dienst gestartet wird.
		/// </summary>
		[DefaultValue("")]
		public string StartName { get; set; }

		/// <summary>
		/// Angabe des momentanen Stadiums des Diensts. Mögliche Werte:
		/// UNKNOWN, 
		///	STOPPED, 
		///	START PENDING, 
		///	STOP PENDING, 
		///	RUNNING, 
		///	CONTINUE PENDING, 
		///	PAUSE PENDING or 
		///	PAUSED.
		/// </summary>
		[DefaultValue("")]
		public string State { get; set; }

		// Has a DefaultValue but no summary, unlike the other properties around it; like them, it
		// is left out of the XML while empty.
		[DefaultValue("")]
		public string Status { get; set; }

		/// <summary>
		/// Der Wert der CreationClassName Eigenschaft vom Hostsystem, der der Dienst zugeordnet wird.
		/// </summary>
		[DefaultValue("")]
		[Inventory(Hide = true)]
		public string SystemCreationClassName { get; set; }

		/// <summary>
		/// Der Name des Hostsystems, mit welchem der Dienst zugeordnet ist.
		/// </summary>
		[DefaultValue("")]
		public string SystemName { get; set; }

		/// <summary>
		/// ID, die der Dienst mit anderen Diensten in seiner Prozedur sicher stellt. Dieser Wert ist kann nicht null sein, wenn sich der Dienst in einer "Start Pending" oder "Stop Pending" Stadium befindet und zeigt die Ordnung, wenn der Dienst startet oder herunterfährt. Der Dienstmanager zeigt die Dienste von 0 bis null bis h in numerischer Reihenfolge an.
		/// </summary>
		[DefaultValue(0)]
		public uint TagId { get; set; }


		// Elements with no matching property land here and are written back, keeping newer or
		// unknown fields through a round trip.
		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		/// <summary>
		/// Geschätzte Zeit (in Millisekunden) für den aktuellen betroffenen Dienst eine ausstehende "Start", "Stopp", "Pause" oder "Fortsetzung" abzuschließen. Bevor die Zeit verstrichen ist, sollte der Dienst einen neuen Wert für die CheckPoint Eigenschaft setzen. Wenn die Wartezeit hinter der geschätzten Zeit zurückbleibt, kann der Dienstmanager einen Fehler annehmen und feststellen, dass der Dienstvorgang fehlgeschlagen ist. 
		/// </summary>
		[DefaultValue(0)]
		public uint WaitHint { get; set; }
		#endregion

		// Only the strings are set. Each must start as "" rather than null so it equals
		// DefaultValue("") and stays out of the XML until filled.
		public RemoteService()
		{
			AcceptPause = string.Empty;
			AcceptStop = string.Empty;
			Caption = string.Empty;
			CreationClassName = string.Empty;
			Description = string.Empty;
			DesktopInteract = string.Empty;
			DisplayName = string.Empty;
			ErrorControl = string.Empty;
			InstallDate = string.Empty;
			Name = string.Empty;
			PathName = string.Empty;
			ServiceType = string.Empty;
			Started = string.Empty;
			StartMode = string.Empty;
			StartName = string.Empty;
			State = string.Empty;
			Status = string.Empty;
			SystemCreationClassName = string.Empty;
			SystemName = string.Empty;
		}

		// Shallow copy. Strings and numbers behave as values, but UnknownProperties is the same
		// array in both objects.
		public RemoteService Clone()
		{
			return this.MemberwiseClone() as RemoteService;
		}
	}
}
