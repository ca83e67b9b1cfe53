using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Microsoft.Data.SqlClient;
using ErrorService = Daldevel.RemoteDesktopManager.Mac.ErrorService;
using LocalizationService = Daldevel.RemoteDesktopManager.Mac.LocalizationService;
using RegistrationService = Daldevel.RemoteDesktopManager.Mac.RegistrationService;

namespace Client.Tests;

/// <summary>
/// The core's managers hand on to Kernel's services; the services are registered as 024's ServiceInitializer does.
/// </summary>
public class KernelServicesTests
{
    public KernelServicesTests()
    {
        ServiceContainer.Register(typeof(IErrorService), new ErrorService());
        ServiceContainer.Register(typeof(ILocalizationService), new LocalizationService());
        ServiceContainer.Register(typeof(IPingService), new PingService());
        ServiceContainer.Register(typeof(IRegistrationService), new RegistrationService());
    }

    /// <summary>
    /// SQL Server gives no way to build its exceptions; this fills the driver's own internal factory.
    /// </summary>
    private static SqlException CreateSqlException(int number, byte errorClass)
    {
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        var ctor = typeof(SqlError).GetConstructors(flags).OrderByDescending(c => c.GetParameters().Length).First();
        var error = ctor.Invoke(ctor.GetParameters().Select(p => p.Name switch
        {
            "infoNumber" => number,
            "errorClass" => errorClass,
            _ => p.ParameterType == typeof(string) ? "server" : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null,
        }).ToArray());
        var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
        typeof(SqlErrorCollection).GetMethod("Add", flags).Invoke(errors, new[] { error });
        var create = typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(SqlErrorCollection), typeof(string) });
        return (SqlException)create.Invoke(null, new object[] { errors, "16.0" });
    }

    [Fact]
    public void SqlErrorsAreFoundByNumberAndSeverityInsideOtherErrors()
    {
        var refused = new InvalidOperationException("insert failed", CreateSqlException(547, 16));

        Assert.True(Kernel.ErrorService.IsSQLException(refused, new[] { 547 }));
        Assert.False(Kernel.ErrorService.IsSQLException(refused, new[] { 2627 }));
        Assert.False(Kernel.ErrorService.IsSQLException(new InvalidOperationException("547"), new[] { 547 }));
        Assert.False(Kernel.ErrorService.IsSqlConnectionTypeException(refused));
        Assert.True(Kernel.ErrorService.IsSqlConnectionTypeException(new AggregateException(CreateSqlException(0, 20))));
    }

    [Fact]
    public void AUserCancelIsHandledAndOtherErrorsAreLeftToTheCaller()
    {
        Assert.True(LogManager.LogError(new AggregateException(new UserCancelConnectionException("cancelled"))));
        Assert.False(Kernel.ErrorService.HandleError(new InvalidOperationException("failed")));
    }

    [Fact]
    public void EntryKindsReadTheirResourceTextElseTheirName()
    {
        Assert.Equal("ConnectionType_RDPConfigured", new ConnectionHistoryEntity { ConnectionType = (int)ConnectionType.RDPConfigured }.ConnectionTypeDescription);
        Assert.Equal("Putty", new ConnectionHistoryEntity { ConnectionType = (int)ConnectionType.Putty }.ConnectionTypeDescription);
    }

    [Fact]
    public void WakeOnLanRefusesAMacAddressThatIsNotSixHexadecimalBytes()
    {
        foreach (var mac in new[] { "00:11:22:33:44", "GG:11:22:33:44:55" })
        {
            var connection = new Connection();
            connection.MetaInformation.MAC = mac;
            Assert.False(Kernel.PingService.WakeUp(connection));
        }
    }

    [Fact]
    public void NoSerialRegistersAndBuyingGrantsNothing()
    {
        var serial = RegistrationManager.Serial;
        try
        {
            ((ITrayNotifierService)null).ExecuteNotificationAction(NotificationAction.OpenBuyWebSite);
            Kernel.RegistrationService.RequestTrial();
            Assert.False(ConnectionControlStates.IsReady);
            Assert.Equal(RegistrationStatus.SerialNotValid, Kernel.RegistrationService.CheckRegistration());

            foreach (var candidate in new[] { RegistrationManager.TRIAL_SERIAL, "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY" })
            {
                Kernel.RegistrationService.Serial = candidate;
                Assert.False(Kernel.RegistrationService.IsValidLicense(candidate));
                Assert.False(Kernel.RegistrationService.IsReady());
                Assert.Equal(RegistrationStatus.SerialNotValid, Kernel.RegistrationService.CheckRegistration());
            }

            Assert.False(Kernel.RegistrationService.IsTrial);
            Assert.Equal(0, Kernel.RegistrationService.TrialRemainingDays);
        }
        finally
        {
            RegistrationManager.Serial = serial;
        }
    }
}
