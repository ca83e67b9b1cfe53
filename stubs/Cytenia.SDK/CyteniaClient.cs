// Stand-in for the Cytenia SDK (not to be had): the client of a workspace, driving the Cytenia command-line tool at
// cliPath. Each call runs one command of the tool with the workspace (--workspace URL) and, once signed in, the
// session (CYTENIA_SESSION in its environment); the tool answers in JSON on its standard output and ends with 0 on
// success. The session is kept in the registered settings store under "Session:<workspace>".
//   login                                    -> {"session": "..."}
//   device validate                          -> {"trusted": true|false}
//   device activate --name N                 -> (ends with 0 when the activation code was sent)
//   device register --code C --name N        -> (ends with 0 when the device is registered)
//   account get --id I                       -> {"id", "name", "username"}
//   account search --name N --limit L --start S -> [{"id", "name", "username"}, ...]
//   account password --id I                  -> {"password": "..."}
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Threading.Tasks;
using Cytenia.SDK.DTOs;
using Cytenia.SDK.Helpers;
using Cytenia.SDK.Interfaces;

namespace Cytenia.SDK
{
    public class CyteniaClient
    {
        private readonly string cliPath;

        public CyteniaClient(string workspace, string cliPath)
        {
            Workspace = workspace;
            this.cliPath = cliPath;
        }

        public string Workspace { get; }

        public bool IsAuthenticated => !string.IsNullOrEmpty(Session);

        private string SessionKey => "Session:" + Workspace;

        private string Session
        {
            get => KeyValueHelper.Store?.GetStringValue(SessionKey) ?? session;
            set
            {
                session = value;
                KeyValueHelper.Store?.SaveStringValue(SessionKey, value);
            }
        }

        private string session;

        public void Authenticate()
        {
            var (success, output, _) = Run("login").GetAwaiter().GetResult();
            Session = success ? JsonDocument.Parse(output).RootElement.GetProperty("session").GetString() : null;
        }

        public async Task<bool> ValidateRegisteredDevice()
        {
            var (success, output, _) = await Run("device", "validate");
            return success && JsonDocument.Parse(output).RootElement.GetProperty("trusted").GetBoolean();
        }

        public async Task<bool> RequestDeviceActivation(string deviceIdentifier) => (await Run("device", "activate", "--name", deviceIdentifier)).success;

        public async Task<bool> RegisterDevice(string code, string deviceIdentifier) => (await Run("device", "register", "--code", code, "--name", deviceIdentifier)).success;

        public async Task<GetAccountResponse> GetAccount(string accountId)
        {
            var (success, output, error) = await Run("account", "get", "--id", accountId);
            return new GetAccountResponse { IsSuccess = success, ReasonPhrase = error, Account = success ? JsonSerializer.Deserialize<Account>(output) : null };
        }

        public async Task<SearchAccountsResponse> SearchAccounts(string accountName, int limit, int startIndex)
        {
            var (success, output, error) = await Run("account", "search", "--name", accountName, "--limit", limit.ToString(), "--start", startIndex.ToString());
            var response = new SearchAccountsResponse { IsSuccess = success, ReasonPhrase = error };
            if (success)
            {
                response.Accounts = JsonSerializer.Deserialize<List<Account>>(output);
            }

            return response;
        }

        public async Task<GetPasswordResponse> GetAccountPassword(string accountId)
        {
            var (success, output, error) = await Run("account", "password", "--id", accountId);
            return new GetPasswordResponse { IsSuccess = success, ReasonPhrase = error, Password = success ? JsonDocument.Parse(output).RootElement.GetProperty("password").GetString() : null };
        }

        private async Task<(bool success, string output, string error)> Run(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(cliPath) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            startInfo.ArgumentList.Add("--workspace");
            startInfo.ArgumentList.Add(Workspace);
            if (IsAuthenticated)
            {
                startInfo.Environment["CYTENIA_SESSION"] = Session;
            }

            using var process = Process.Start(startInfo);
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();
            var success = process.ExitCode == 0;
            LogHelper.Log($"{arguments[0]} {(arguments.Length > 1 ? arguments[1] : string.Empty)}: exit {process.ExitCode}", success ? LogType.Debug : LogType.Error);
            return (success, await output, success ? null : (await error).Trim());
        }
    }
}
