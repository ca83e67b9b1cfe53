using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    public class TicketingSystemServiceNow : TicketingSystemAny
    {

        private static readonly List<TicketingSystemField> ticketingSystemFields = new List<TicketingSystemField> {
            new TicketingSystemField("active","Active",true, false, false),
            new TicketingSystemField("assigned_to","Assigned to",true, false, false),
            new TicketingSystemField("close_notes","Resolution notes",false, false, false),
            new TicketingSystemField("description","Description",true, false, false),
            new TicketingSystemField("due_date","Due date",false, false, false),
            new TicketingSystemField("impact","Impact",true, false, false),
            new TicketingSystemField("incident_state","Incident state",true, false, false),
            new TicketingSystemField("number","Number",true, false, true),
            new TicketingSystemField("opened_at","Opened",true, false, false),
            new TicketingSystemField("opened_by","Opened by",false, false, false),
            new TicketingSystemField("priority","Priority",true, false, false),
            new TicketingSystemField("problem_id","Problem",false, false, false),
            new TicketingSystemField("resolved_by","Resolved by",false, false, false),
            new TicketingSystemField("severity","Severity",true, false, false),
            new TicketingSystemField("short_description","Short description",true, false, false),
            new TicketingSystemField("state","State",true, false, false),
            new TicketingSystemField("sys_class_name","Task type",false, false, false),
            new TicketingSystemField("sys_created_by","Created by",false, false, false),
            new TicketingSystemField("sys_created_on","Created",true, true, false),
            new TicketingSystemField("sys_id","Sys ID",false, false, false),
            new TicketingSystemField("sys_updated_by","Updated by",false, false, false),
            new TicketingSystemField("sys_updated_on","Updated",true, true, false),
            new TicketingSystemField("urgency","Urgency",true, false, false),
        };

        internal static class Tables
        {
            public const string ChangeRequest = "change_request";
            public const string Incident = "incident";
            public const string Problem = "problem";
        }

        internal static class Arguments
        {
            public const string ApiCreds = "apicreds";
            public const string AssignedToMe = "assignedToMe";
            public const string BaseUri = "baseUri";
            public const string Creds = "creds";
            public const string Fields = "fields";
            public const string Limit = "limit";
            public const string Query = "query";
            public const string Table = "table";
        }
        
        public override List<TicketingSystemField> TicketingSystemFields => ticketingSystemFields;
        public override IDictionary<string, object> BuildQuery(IDictionary<string, object> parameters)
        {
            string query = "active=true";
            
            foreach(TicketingSortClause sortClause in SortClauses)
            {
                if (sortClause.IsAscending)
                {
                    query += "^ORDERBY" + sortClause.FieldName;
                }
                else
                {
                    query += "^ORDERBYDESC" + sortClause.FieldName;
                }
            }
            
            if (this.IsAssignedToMe)
            {
                query += "^assigned_to=~MYSELF~";
            }
         
            if (this.ShortDescriptionContains != null) {
                query += "^short_descriptionLIKE" + this.ShortDescriptionContains.Replace("^", "^^");
            }
            if (this.LongDescriptionContains != null) {
                query += "^descriptionLIKE" + this.LongDescriptionContains.Replace("^", "^^");
            }

            parameters["query"] = query;

            return parameters;
        }

        public override IDictionary<string, object> GetDefaultParameters()
        {
            return new Dictionary<string, object>
            {
                { Arguments.Table, Tables.Incident },
                { Arguments.Query, $"active=true^ORDERBYDESC{ "sys_updated_on" }" },
                { Arguments.Fields, "number,short_description,priority,sys_created_on,sys_updated_on,state" },
                { Arguments.Limit,  1000 },
            };
        }

        protected override string GetScript()
        {
            return GUTIL_SCRIPT;
        }

        #region PowerShell script

        private const string GUTIL_SCRIPT = """
[CmdletBinding()]
param(
    [Parameter(Mandatory = $true)]
    [string]$baseuri,
    [Parameter(Mandatory = $true)]
    [pscredential]$creds,
    [string]$mode = "basic",
    [pscredential]$apicreds,
    [string]$table = "incident",
    [string]$query = "active=true^ORDERBYDESCsys_created_on",
    [string]$fields = "number,short_description,priority,opened_by,sys_created_on,sys_updated_on,state,assigned_to",
    [int]$limit = 1000,
    [string]$customQuery = $null
)

Write-Verbose "baseuri: $baseuri"
Write-Verbose "table: $table"
Write-Verbose "mode: $mode"
Write-Verbose "query: $query"
Write-Verbose "fields: $fields"
Write-Verbose "limit: $limit"

class TicketingServiceTicket {
    [string]$Code = ""
    [string]$Description = ""
    [string]$Project = ""
    [string]$Summary = ""
    [string]$Url
    [string]$Assignee = ""
    [string]$Reporter = ""
    [string]$Status = ""
    [string]$Priority = ""
    [string]$Type = ""
    [datetime]$CreationDateTime = [datetime]::MinValue
    [datetime]$LastUpdatedDateTime = [datetime]::MinValue
    [datetime]$DueDate = [datetime]::MinValue
    [string]$Resolution = ""
    [string]$Comments = ""
    [string]$Tags = ""
    [string]$Severity = ""
    [string]$Environment = ""
}

class TicketingSystemPSOutput {
    [string]$ExecutionMessage
    [int]$HttpStatusCode
    [string]$HttpStatusMessage
    [string]$NextPageUri
    [bool]$Success = $false
    [int]$TotalResults = -1
    [System.Collections.Generic.List[TicketingServiceTicket]]$Tickets = @()
}

function Get-OAuthToken {
    param (
        [string]$Username,
        [string]$Passwd,
        [string]$ClientId,
        [string]$ClientSecret,
        [string]$TokenEndpoint
    )

    $body = @{
        grant_type    = "password"
        client_id     = $ClientId
        client_secret = $ClientSecret
        username      = $Username
        password      = $Passwd
    }

    $response = Invoke-RestMethod -Uri $TokenEndpoint -Method Post -ContentType "application/x-www-form-urlencoded" -Body $body
    Write-Verbose "get access token: $response"
    return $response.access_token
}

function Get-LinkHeader {
    param (
        [string]$LinkHeader
    )

    $linkHeader = if ($rawHeader -is [array]) { $rawHeader[0] } else { $rawHeader }
    $linkPattern = '<([^>]+)>;\s*rel="([^"]+)"'
    $linkSegments = [regex]::Matches($LinkHeader, $linkPattern) 

    foreach ($segment in $linkSegments) {
        if ($segment.Value -match 'rel="next"') {
            # Extract the URL within the < and > characters
            $nextLink = $segment.Value -replace '.*<([^>]+)>.*', '$1'
            $nextLink = $nextLink.Trim()
            Write-Verbose "Next Page URI: $nextLink"
            return $nextLink
        }
    }

    return $null
}

function Get-Ticket {
    param (
        [pscustomobject]$ticket
    )

    $ticketDTO = [TicketingServiceTicket]::new()

    $ticketDTO.Code = $ticket.number
    $ticketDTO.Description = $ticket.description
    $ticketDTO.Project = ""
    $ticketDTO.Summary = $ticket.short_description
    $ticketDTO.Url = ""
    $ticketDTO.Assignee = if ($ticket.assigned_to) { $ticket.assigned_to.display_value } else { "" }
    $ticketDTO.Reporter = if ($ticket.opened_by) { $ticket.opened_by.display_value } else { "" }
    $ticketDTO.Status = $ticket.state
    $ticketDTO.Priority = $ticket.priority
    $ticketDTO.Type = $ticket.category
    $ticketDTO.CreationDateTime = [datetime]$ticket.sys_created_on
    $ticketDTO.LastUpdatedDateTime = [datetime]$ticket.sys_updated_on
    $ticketDTO.DueDate = [datetime]::MinValue
    $ticketDTO.Resolution = ""
    $ticketDTO.Comments = ""
    $ticketDTO.Tags = ""
    $ticketDTO.Severity = $ticket.urgency
    $ticketDTO.Environment = ""

    return $ticketDTO
}

$baseuri = $baseuri.TrimEnd("/")
$TokenEndpoint = "$baseuri/oauth_token.do"
$headers = @{}

if ($Mode -eq "OAuth") {
    if (-not $apicreds) {
        throw "You must provide the apicreds parameter when using OAuth authentication."
    }
    $token = Get-OAuthToken -Username $creds.UserName -Passwd $creds.GetNetworkCredential().Password -ClientId $apicreds.UserName -ClientSecret $apicreds.GetNetworkCredential().Password -TokenEndpoint $TokenEndpoint
    $headers["Authorization"] = "Bearer $token"
}
elseif ($Mode -eq "Basic") {
    $pair = $creds.UserName + ":" + $creds.GetNetworkCredential().Password
    $encodedCredentials = [Convert]::ToBase64String([Text.Encoding]::UTF8.GetBytes($pair))
    $headers["Authorization"] = "Basic $encodedCredentials"
}
else {
    throw "Invalid authentication mode. Use 'OAuth' or 'Basic'."
}

if ($customQuery) {
    Write-Verbose "Received paged query"
    $uri = $customQuery
}
else {

    # if the query contains the token MYSELF, replace it with the current user's sys_id
    if ($query -match "~MYSELF~") {
        Write-Verbose "query contains ~MYSELF~"
        $uriUser = "$baseuri/api/now/table/sys_user?user_name=" + $creds.UserName
        $responseUser = Invoke-RestMethod -Uri $uriUser -Headers $headers -Method Get
        $currentUserSysId = $responseUser.result[0].sys_id
        Write-Verbose "currentUserSysId: $currentUserSysId"
        $query = $query -replace "~MYSELF~", $currentUserSysId
        Write-Verbose "query after replacement: $query"
    }

    # Define the query parameters
    $queryParams = @{
        sysparm_query         = $query
        sysparm_fields        = $fields
        sysparm_limit         = $limit
        sysparm_display_value = "true"
    }

    # Construct the URI with query parameters
    $queryString = ($queryParams.GetEnumerator() | ForEach-Object { "$($_.Key)=$([uri]::EscapeDataString([string]$_.Value))" }) -join "&"

    if ($baseuri.EndsWith("/")) {
        $baseuri = $BaseUri.TrimEnd("/")
    }

    $uri = $baseuri + "/api/now/table/" + $table + "?" + $queryString
}

# Define the ExecutionDetails object structure
$executionDetails = [TicketingSystemPSOutput]::new()

try {
    $response = Invoke-WebRequest -Uri $uri -Method Get -Headers $headers 

    $executionDetails.HttpStatusCode = $response.StatusCode
    $executionDetails.HttpStatusMessage = $response.StatusDescription

    if ($response.Headers['X-Total-Count']) {
        $executionDetails.TotalResults = [int]$response.Headers['X-Total-Count'][0]
        Write-Verbose "Total Results (X-Total-Count): $($executionDetails.TotalResults)"
    }
    
    # Check for the Link header and extract the 'next' URL
    $nextLink = $null
    if ($response.Headers['Link']) {
        $rawHeader = $response.Headers['Link']
        $nextLink = Get-LinkHeader -LinkHeader $rawHeader

        if ($nextLink) {
            $executionDetails.NextPageUri = $nextLink
        }
    }

    $temp = $response.Content | ConvertFrom-Json

    foreach ($ticket in $temp.result) {
        $flatTicket =  Get-Ticket -ticket $ticket
        $executionDetails.Tickets += $flatTicket
    }
    $executionDetails.Success = $true
    $executionDetails.ExecutionMessage = "Execution completed successfully."
}
catch {
    $executionDetails.Success = $false
    if ($_.Exception.Response.StatusCode) {
        $executionDetails.HttpStatusCode = $_.Exception.Response.StatusCode.value__
        $executionDetails.HttpStatusMessage = $_.Exception.Response.StatusDescription
    }
    else {
        $executionDetails.HttpStatusCode = -1
        $executionDetails.HttpStatusMessage = "Unknown Error"
    }
    $executionDetails.ExecutionMessage = $_.Exception.Message
}

$json = $executionDetails | ConvertTo-Json -Depth 2
$json

""";

        #endregion
    }
}
