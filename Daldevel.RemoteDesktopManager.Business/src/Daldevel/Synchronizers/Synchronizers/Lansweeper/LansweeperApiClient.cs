#nullable enable

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;

namespace Daldevel.Synchronizers.Synchronizers.Lansweeper;

public class LansweeperApiClient
{
    public class BuiltInLansweeperApiClientExecutionContext : ILansweeperApiClientExecutionContext
    {
        private readonly Action<Exception> logSilentErrorWithoutErrorHandlingAction;
        private readonly Action<string> showErrorMessageAction;

        public BuiltInLansweeperApiClientExecutionContext(Action<string> showErrorMessageAction, Action<Exception> logSilentErrorWithoutErrorHandlingAction)
        {
            this.showErrorMessageAction = showErrorMessageAction;
            this.logSilentErrorWithoutErrorHandlingAction = logSilentErrorWithoutErrorHandlingAction;
        }

        public void LogSilentErrorWithoutErrorHandling(Exception e)
        {
            this.logSilentErrorWithoutErrorHandlingAction(e);
        }

        public void ShowErrorMessage(string message)
        {
            this.showErrorMessageAction(message);
        }
    }
    
    private const int ASSET_PAGING_LIMIT = 500;

    private const string GRAPHQL_ENDPOINT = "https://api.lansweeper.com/api/v2/graphql";
    
    private static readonly HttpClient client = HttpUtils.CreateHttpClient();

    private readonly ILansweeperApiClientExecutionContext context;
    
    public LansweeperApiClient(ILansweeperApiClientExecutionContext context)
    {
        this.context = context;
    }
    
    public LansweeperApiClient(Action<string> showErrorMessageAction, Action<Exception> logSilentErrorWithoutErrorHandlingAction): this(new BuiltInLansweeperApiClientExecutionContext(showErrorMessageAction, logSilentErrorWithoutErrorHandlingAction))
    {
    }

    public static string GetAPIFormattedExpression(SearchItemText expression)
    {
        return expression switch
        {
            SearchItemText.Contains => "LIKE",
            _ => "EQUAL"
        };
    }

    public static string GetAPIFormattedProperty(LansweeperFilterProperty property)
    {
        return property switch
        {
            LansweeperFilterProperty.Description => "assetBasicInfo.description",
            LansweeperFilterProperty.Domain => "assetBasicInfo.domain",
            LansweeperFilterProperty.IP => "assetBasicInfo.ipAddress",
            LansweeperFilterProperty.Mac => "assetBasicInfo.mac",
            LansweeperFilterProperty.Name => "assetBasicInfo.name",
            LansweeperFilterProperty.UserName => "assetBasicInfo.userName",
            LansweeperFilterProperty.Host => "assetCustom.dnsName",
            LansweeperFilterProperty.Manufacturer => "assetCustom.manufacturer",
            LansweeperFilterProperty.Model => "assetCustom.model",
            LansweeperFilterProperty.SerialNumber => "assetCustom.serialNumber",
            LansweeperFilterProperty.State => "assetCustom.stateName",
            _ => string.Empty
        };
    }
    
    public LansweeperAsset[] GetAssets(string siteID, string identityCode, string cursor = "", LansweeperAssetQueryParameters[]? parameters = null, bool silent = false)
    {
        try
        {
            var assets = new List<LansweeperAsset>();
            parameters ??= [new LansweeperAssetQueryParameters()];
            
            foreach (var parameter in parameters)
            {
                const string requestBody = @"{{""query"":""query getAssetResources {{site(id: \""{0}\"") {{assetResources(assetPagination: {{limit: {1}, cursor: \""{2}\""}} fields: [\""url\""\""assetBasicInfo.name\""\""assetBasicInfo.description\""\""assetBasicInfo.domain\""\""assetBasicInfo.ipAddress\""\""assetBasicInfo.mac\""\""assetCustom.dnsName\""\""assetCustom.manufacturer\""\""assetCustom.model\""\""assetCustom.serialNumber\""\""assetCustom.purchaseDate\""\""assetCustom.orderNumber\""\""assetCustom.warrantyDate\""] {3}) {{total pagination {{limit current next page}} items}}}}}}""}}";
                var content = string.Format(requestBody, siteID, ASSET_PAGING_LIMIT, cursor, string.IsNullOrEmpty(parameter.CustomQuery) ? GetFilters(parameter) : FormatCustomQuery(parameter.CustomQuery));

                var message = InitializeRequestMessage(identityCode);
                message.Content = new StringContent(content, Encoding.UTF8, "application/json");

                var response = client.SendAsync(message).Result;

                if (!ValidateResponse(response, silent))
                {
                    return [];
                }

                var content2 = response.Content.ReadAsStringAsync().Result;
                var json = JObject.Parse(content2);

                if (json["data"]?["site"]?["assetResources"]?["items"] is not JArray items)
                {
                    return [];
                }

                var size = 0;
                foreach (var item in items)
                {
                    var asset = new LansweeperAsset
                    {
                        Key = item["key"]?.Value<string>() ?? string.Empty,
                        Url = item["url"]?.Value<string>() ?? string.Empty
                    };

                    if (item["assetBasicInfo"] is { } assetBasicInfo)
                    {
                        asset.Name = assetBasicInfo["name"]?.Value<string>() ?? string.Empty;
                        asset.Description = assetBasicInfo["description"]?.Value<string>() ?? string.Empty;
                        asset.MAC = assetBasicInfo["mac"]?.Value<string>() ?? string.Empty;
                        asset.IP = assetBasicInfo["ipAddress"]?.Value<string>() ?? string.Empty;
                        asset.Domain = assetBasicInfo["domain"]?.Value<string>() ?? string.Empty;
                    }
                    
                    if (item["assetCustom"] is { } assetCustom)
                    {
                        asset.Host = assetCustom["dnsName"]?.Value<string>() ?? string.Empty;
                        asset.Manufacturer = assetCustom["manufacturer"]?.Value<string>() ?? string.Empty;
                        asset.Model = assetCustom["model"]?.Value<string>() ?? string.Empty;
                        asset.SerialNumber = assetCustom["serialNumber"]?.Value<string>() ?? string.Empty;
                        asset.PurchaseDate = assetCustom["purchaseDate"]?.Value<DateTime>().ToLocalTime();
                        asset.OrderNumber = assetCustom["orderNumber"]?.Value<string>() ?? string.Empty;
                        asset.WarrantyDate = assetCustom["warrantyDate"]?.Value<DateTime>().ToLocalTime();
                    }
                    
                    assets.Add(asset);
                    size++;
                }

                var nextPage = json["data"]?["site"]?["assetResources"]?["pagination"]?["next"]?.Value<string>() ?? string.Empty;
                if (size >= ASSET_PAGING_LIMIT && !string.IsNullOrEmpty(nextPage))
                {
                    assets.AddRange(GetAssets(siteID, identityCode, nextPage, [parameter], silent));
                }
            }

            return assets.ToArray();
        }
        catch (Exception ex)
        {
            if (!silent)
            {
                context.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAssets);
            }

            context.LogSilentErrorWithoutErrorHandling(ex);
        }

        return [];
    }

    public string[] GetAssetTypes(string siteID, string identityCode)
    {
        try
        {
            var message = InitializeRequestMessage(identityCode);
            var requestBody = @"{{""query"":""query getAssetTypes {{site(id: \""{0}\"") {{assetTypes}}}}""}}";
            var content = string.Format(requestBody, siteID);
            message.Content = new StringContent(content, Encoding.UTF8, "application/json");

            var response = client.SendAsync(message).Result;
            if (!ValidateResponse(response, true))
            {
                return [];
            }

            var content2 = response.Content.ReadAsStringAsync().Result;
            var json = JObject.Parse(content2);
            return (json["data"]?["site"]?["assetTypes"] as JArray)?.ToObject<string[]>() ?? [];
        }
        catch (Exception ex)
        {
            context.LogSilentErrorWithoutErrorHandling(ex);
        }

        return [];
    }
    
    public LansweeperSite[] GetAuthorizedSites(string identityCode)
    {
        try
        {
            var message = InitializeRequestMessage(identityCode);
            var requestBody = @"{""query"":""{ authorizedSites { sites { id name } } }""}";
            message.Content = new StringContent(requestBody, Encoding.UTF8, "application/json");

            var response = client.SendAsync(message).Result;
            response.EnsureSuccessStatusCode();
            var content = response.Content.ReadAsStringAsync().Result;
            var json = JObject.Parse(content);

            if (json["data"]?["authorizedSites"]?["sites"] is not JArray sites)
            {
                return [];
            }
            
            var authorizedSites = new List<LansweeperSite>();
            foreach (var site in sites)
            {
                authorizedSites.Add(new LansweeperSite
                {
                    ID = site["id"]?.Value<string>(),
                    Name = site["name"]?.Value<string>()
                });
            }
            
            return authorizedSites.ToArray();

        }
        catch (Exception ex)
        {
            context.LogSilentErrorWithoutErrorHandling(ex);
        }
        
        return [];
    }

    private static string FormatCustomQuery(string query)
    {
        return "filters: {" + query
            .Replace("\r\n", string.Empty)
            .Replace("\n", string.Empty)
            .Replace("\t", string.Empty)
            .Replace("\"", "\\\"") + "}";
    }

    private static string GetFilters(LansweeperAssetQueryParameters parameters)
    {
        if (!string.IsNullOrEmpty(parameters.CustomQuery))
        {
            return string.Empty;
        }
        
        var hasType = !ArrayUtils.IsNullOrEmpty(parameters.Types);
        var hasCondition = !ArrayUtils.IsNullOrEmpty(parameters.Conditions);

        if (!hasType && !hasCondition)
        {
            return string.Empty;
        }
        
        var content = new StringBuilder();
        content.Append("conjunction: AND, groups: [");

        if (hasType)
        {
            content.Append("{conjunction: OR, conditions: [");
            
            var first = true;
            foreach (var type in parameters.Types)
            {
                if (!first)
                {
                    content.Append(',');
                }
                
                first = false;
            
                content.Append($@"{{operator: EQUAL path: \""assetBasicInfo.type\"" value: \""{type}\""}}");
            }
            
            content.Append("]}");
        }

        if (hasCondition)
        {
            if (hasType)
            {
                content.Append(',');
            }
            
            content.Append("{conjunction: OR, conditions: [");
            
            var first = true;
            foreach (var condition in parameters.Conditions)
            {
                if (!first)
                {
                    content.Append(',');
                }
                
                first = false;

                content.Append(
                    $@"{{operator: {GetAPIFormattedExpression(condition.Expression)} path: \""{GetAPIFormattedProperty(condition.Property)}\"" value: \""{condition.Value}\""}}");

                content.Append(',');
            }
            
            content.Append("]}");
        }
        
        content.Append(']');

        return $@"filters: {{{content}}}";
    }

    private static HttpRequestMessage InitializeRequestMessage(string identityCode)
    {
        var message = new HttpRequestMessage
        {
            Method = HttpMethod.Post, RequestUri = new Uri(GRAPHQL_ENDPOINT)
        };
        message.Headers.Add("Authorization", "Token " + identityCode);
        message.Headers.Add("ContentType", "application/json");

        return message;
    }

    private bool ValidateResponse(HttpResponseMessage responseMessage, bool silent = false)
    {
        if (responseMessage.IsSuccessStatusCode)
        {
            return true;
        }

        var content = responseMessage.Content.ReadAsStringAsync().Result;
        var json = JObject.Parse(content);
        
        var error = (json["errors"] as JArray)?.First?["message"]?.Value<string>();
        
        if (!string.IsNullOrEmpty(error))
        {
            if (!silent)
            {
                context.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAssets);
            }

            context.LogSilentErrorWithoutErrorHandling(new Exception(error));
        }
        
        return false;
    }
}
