/*
 * Serves propagation script templates and configurations from in-memory arrays rather than a
 * remote store, seeded from three embedded JSON templates and four configurations. Both arrays are
 * static, so every instance reads and writes the same data. Each constructor call replaces them
 * with fresh seed data and discards earlier changes. Every public read and write runs its body
 * inside Run, which passes any thrown exception to the parent's handler and returns a fallback
 * value. Writes never edit an array in place: each builds a new array and assigns it back to the
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.Pam.Dto;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Templates are keyed by Id, and configurations point at a template only through TemplateID.
    /// The non-forced template delete counts those links before it removes anything.
    /// </summary>
    public class HubPamPropagationScriptsSubDataSource : PamPropagationScriptsSubDataSource
    {
        /// <summary>
        /// Shared by all instances and reset by each constructor call. Nothing here removes
        /// configurations when their template is deleted, so a TemplateID can refer to a template
        /// that no longer exists.
        /// </summary>
        static PamScriptConfiguration[] mockConfigurationData;
        /// <summary>
        /// Starts as the three templates parsed from the JSON strings below. Add, Update and Delete
        /// each replace the whole array.
        /// </summary>
        static PamScriptTemplate[] mockTemplateData;

        /// <summary>
        /// Verbatim string, so each doubled quote becomes one quote in the JSON, and the command
        /// holds a whole script whose line breaks are \n escapes. The script splits the
        /// comma-separated ProfileName and CredentialsFilePath, runs a block on Endpoint with the
        /// given user and password, finds credentials-file profiles whose key id equals
        /// OldIAMAccessKeyId, and rewrites their key id and secret. A remoting transport failure is
        /// rethrown as a message naming the endpoint. Its id equals the TemplateID of the first
        /// three seeded configurations.
        /// </summary>
        readonly string jsonTemplateA = @"{
    ""command"": ""[CmdletBinding()]\nparam(\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [string]$Endpoint,\n    \n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [string]$EndpointUserName,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [securestring]$EndpointPassword,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [string]$OldIAMAccessKeyId,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [string]$NewIAMAccessKeyId,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [securestring]$NewPassword,\n\n    [Parameter()]\n    [string]$ProfileName,\n\n    [Parameter()]\n    [string]$CredentialsFilePath\n)\n\n# Output the script parameters and the current user running the script\nWrite-Output -InputObject “Running script with parameters: $($PSBoundParameters | Out-String) as [$(whoami)]”\n\n#region Functions\n# Function to create a new PSCredential object\nfunction newCredential([string]$UserName, [securestring]$Password) {\n    New-Object -TypeName System.Management.Automation.PSCredential -ArgumentList $UserName, $Password\n}\n#endregion\n\n# Create a new PSCredential object using the provided EndpointUserName and EndpointPassword\n$credential = newCredential $EndpointUserName $EndpointPassword\n\n# Define a script block to be executed remotely on the Windows server\n$scriptBlock = {\n\n    $ErrorActionPreference = 'Stop'\n\n    #region functions\n    function decryptPassword {\n        param(\n            [securestring]$Password\n        )\n        try {\n            $ptr = [System.Runtime.InteropServices.Marshal]::SecureStringToBSTR($Password)\n            [System.Runtime.InteropServices.Marshal]::PtrToStringBSTR($ptr)\n        } finally {\n            ## Clear the decrypted password from memory\n            [System.Runtime.InteropServices.Marshal]::ZeroFreeBSTR($ptr)\n        }\n    }\n\n    function Find-AWSCredentialFileProfile {\n        [CmdletBinding()]\n        param (\n            [Parameter()]\n            [ValidateScript({ Test-Path -Path $_ -PathType Leaf })]\n            [string[]]$CredentialsFilePath,\n\n            [Parameter()]\n            [ValidateNotNullOrEmpty()]\n            [string[]]$ProfileName\n        )\n\n        if ($PSBoundParameters.ContainsKey('CredentialsFilePath')) {\n            $credentialFiles = Get-ChildItem -Path $CredentialsFilePath\n        } else {\n            ## Look for credentials file across all user profiles\n            $profilesDirectory = (Get-ItemProperty -Path “HKLM:\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList”).ProfilesDirectory\n            $profilesDirectory = [Environment]::ExpandEnvironmentVariables($profilesDirectory)\n\n            $credentialFiles = Get-ChildItem -Path $profilesDirectory -Recurse -Filter “credentials” -File -ErrorAction SilentlyContinue |\n            Where-Object { $_.Directory.Name -eq '.aws' }\n        }\n\n        foreach ($credFile in $credentialFiles) {\n    \n            $content = Get-Content -Path $credFile.FullName -Raw\n            $profiles = @() # Initialize an array to hold all profiles\n            $currentProfile = $null\n\n            foreach ($line in $content -split “\\r?\\n”) {\n                if ($line -match '^\\[([^]]+)\\]') {\n                    # Before resetting $currentProfile, add it to $profiles if it's not null\n                    if ($null -ne $currentProfile) {\n                        $profiles += [pscustomobject]$currentProfile\n                    }\n                    $currentProfile = [ordered]@{\n                        Name                = $matches[1] -replace '^profile\\s+', ''\n                        CredentialsFilePath = $credFile.FullName\n                    }\n                } elseif ($line -match '^(aws_access_key_id|aws_secret_access_key|aws_session_token)\\s*=\\s*(.*)') {\n                    if ($null -ne $currentProfile) {\n                        $currentProfile[$matches[1]] = $matches[2]\n                    }\n                }\n            }\n            # Add the last profile after exiting the loop\n            if ($null -ne $currentProfile) {\n                $profiles += [pscustomobject]$currentProfile\n            }\n\n            $profiles.where({ !$ProfileName -or $_.name -in $ProfileName })\n        }\n    }\n    \n    function Update-AWSCredentialsFileProfile {\n        [CmdletBinding()]\n        param (\n            [Parameter(Mandatory, ValueFromPipeline)]\n            [PSCustomObject]$AwsProfile,\n            [Parameter(Mandatory)]\n            [string]$NewAccessKeyID,\n            [Parameter(Mandatory)]\n            [string]$NewSecretAccessKey\n        )\n    \n        Process {\n            $content = Get-Content -Path $AwsProfile.CredentialsFilePath\n            $updatedContent = @()\n    \n            $insideProfile = $false\n            foreach ($line in $content) {\n                if ($line -match '^\\[' + [regex]::Escape($AwsProfile.name) + '\\]') {\n                    $insideProfile = $true\n                    $updatedContent += $line\n                } elseif ($line -match '^\\[') {\n                    $insideProfile = $false\n                    $updatedContent += $line\n                } elseif ($insideProfile) {\n                    if ($line -match '^aws_access_key_id\\s*=') {\n                        $updatedContent += “aws_access_key_id = $NewAccessKeyID”\n                    } elseif ($line -match '^aws_secret_access_key\\s*=') {\n                        $updatedContent += “aws_secret_access_key = $NewSecretAccessKey”\n                    } else {\n                        $updatedContent += $line\n                    }\n                } else {\n                    $updatedContent += $line\n                }\n            }\n            $updatedContent | Set-Content -Path $AwsProfile.CredentialsFilePath\n            Write-Verbose “Updated profile $($AwsProfile.name) in the credentials file.”\n        }\n    }\n    #endregion\n\n    $findCredFileParams = @{}\n    if ($args[3]) {\n        $findCredFileParams.CredentialsFilePath = $args[3]\n    }\n    if ($args[4]) {\n        $findCredFileParams.ProfileName = $args[4]\n    }\n\n    $foundCredentialFileProfiles = Find-AWSCredentialFileProfile @findCredFileParams\n \n    ## Must assign this arg it's own var because it's being used inside of the where filter where $args is a thing\n    $oldIAMAccessKeyId = $args[0]\n\n    $matchingCredentialFileProfiles = @($foundCredentialFileProfiles).where({ $_.aws_access_key_id -eq $oldIAMAccessKeyId })\n\n    $matchingCredentialFileProfiles | Update-AWSCredentialsFileProfile -NewAccessKeyID $args[1] -NewSecretAccessKey (decryptPassword($args[2]))\n}\n\nif ($PSBoundParameters.ContainsKey('ProfileName')) {\n    $profileNames = $ProfileName -split ','\n}\nif ($PSBoundParameters.ContainsKey('CredentialsFilePath')) {\n    $credentialsFilePaths = $CredentialsFilePath -split ','\n}\n\ntry {\n    $invParams = @{\n        ComputerName = $Endpoint\n        ScriptBlock  = $scriptBlock\n        Credential   = $credential\n        ArgumentList = $OldIAMAccessKeyId, $NewIAMAccessKeyId, $NewPassword, $credentialsFilePaths, $profileNames\n    }\n    Invoke-Command @invParams\n} catch [System.Management.Automation.Remoting.PSRemotingTransportException] {\n    throw \""Script is unable to connect to the remote computer [$Endpoint].\""\n}"",
    ""configurationProperties"": [
      {
        ""id"": ""1c45c405-d1dc-42af-9e79-b64feaa8f782"",
        ""isMandatory"": true,
        ""name"": ""Endpoint""
      },
      {
        ""id"": ""74f08447-97a2-4681-90e3-84517ef1ad34"",
        ""isMandatory"": true,
        ""name"": ""EndpointUserName""
      },
      {
        ""id"": ""386db471-ec6d-4a65-884f-565991332d77"",
        ""isMandatory"": true,
        ""name"": ""EndpointPassword"",
        ""type"": 5
      }
    ],
    ""description"": ""Searches for existing IAM access key IDs in AWS credentials files and updates both the access key ID and secret access key associated with one or more profiles."",
    ""executionProperties"": [
      {
        ""id"": ""cac3fa13-a9dd-4142-b2c9-1a97d051ee19"",
        ""isMandatory"": true,
        ""name"": ""OldIAMAccessKeyId"",
        ""type"": 8
      },
      {
        ""id"": ""e0cb7f14-a22f-47ff-9892-fac826b41ba8"",
        ""isMandatory"": true,
        ""name"": ""NewIAMAccessKeyId""
      },
      {
        ""id"": ""1b3e0943-e54d-4e4c-aabb-786f8812667f"",
        ""isMandatory"": true,
        ""name"": ""ProfileName""
      },
      {
        ""id"": ""fa9cd0f6-cb49-42ca-acc0-ab4f2f25b851"",
        ""isMandatory"": true,
        ""name"": ""CredentialsFilePath""
      }
    ],
    ""id"": ""ac4ad7a3-2cf0-437b-9d04-a32a5de8979a"",
    ""imageName"": """",
    ""name"": ""AWS Credentials File""           
}";

        /// <summary>
        /// Same layout as jsonTemplateA. Its script builds a message from UserName and the optional
        /// Message, then posts it as JSON to WebhookUrl together with Channel and the decrypted
        /// token. It throws unless the status is 200 and the body is 'ok'. Its id matches the
        /// seeded Corporate configuration, and it is the only template here with a non-empty
        /// imageName.
        /// </summary>
        readonly string jsonTemplateB = @"{
    ""command"": ""[CmdletBinding()]\nParam (\n    [Parameter(Mandatory)]\n    [string]$UserName,\n\n    [Parameter(Mandatory)]\n    [string]$Channel,\n\n    [Parameter(Mandatory)]\n    [securestring]$SlackOAuthToken,\n\n    [Parameter(Mandatory)]\n    [string]$WebhookUrl,\n\n    [Parameter()]\n    [string]$Message,\n\n    ## Not used. Only here for AnyId\n    [Parameter()]\n    [securestring]$NewPassword\n)\n\n#region Functions\n\nfunction decryptSecret ([securestring]$Secret) {\n    # Decrypts a secure string\n    try {\n        $ptr = [System.Runtime.InteropServices.Marshal]::SecureStringToBSTR($Secret)\n        [System.Runtime.InteropServices.Marshal]::PtrToStringBSTR($ptr)\n    } finally {\n        ## Clear the decrypted secret from memory\n        [System.Runtime.InteropServices.Marshal]::ZeroFreeBSTR($ptr)\n    }\n}\n\nfunction invokeSlackApiCall {\n    # Invokes an API call to Slack\n    param(\n        [Parameter(Mandatory)]\n        [ValidateNotNullOrEmpty()]\n        [hashtable]$RequestBody,\n    \n        [Parameter()]\n        [ValidateNotNullOrEmpty()]\n        [ValidateSet('POST')]\n        [string]$Method = 'POST'\n    )\n\n    # Setup the headers for the API call, including the API key\n    $headers = @{\n        'Content-type' = 'application/json'\n    }\n\n    # Initialize parameters for Invoke-RestMethod\n    $irmParams = @{\n        Uri                = $WebhookUrl\n        Method             = $Method # HTTP method (GET, POST, etc.)\n        Headers            = $headers # Headers including the API key\n        StatusCodeVariable = 'respStatus' # Capture the status code of the API response\n        SkipHttpErrorCheck = $true\n        Body               = ($RequestBody | ConvertTo-Json)\n    }\n\n    # Make the API call\n    $response = Invoke-RestMethod @irmParams\n    # If the response status code is not 200, throw the response as an error\n    if ($respStatus -ne 200 -or $response -ne 'ok') {\n        if ($response.errors) {\n            throw $response.errors.detail\n        } else {\n            throw $response\n        }\n    }\n}\n#endregion\n\n## This is useful to see what parameters BRAROVAN passed to the script\nWrite-Output -InputObject \""Running script with parameters: $($PSBoundParameters | Out-String) as [$(whoami)]...\""\n\n# Set the preference to stop the script on any errors encountered\n$ErrorActionPreference = 'Stop'\n\nif (-not $Message) {\n    $Message = \""User [$UserName] password has been reset.\""\n} else {\n    $Message = \""User [$UserName] password has been reset : $Message\""\n}\n\n$requestBody = @{\n    'text' = $Message\n    'channel' = $Channel\n    'token' = (decryptSecret $SlackOAuthToken)\n}\n\ninvokeSlackApiCall -RequestBody $requestBody"",
    ""configurationProperties"": [
      {
        ""id"": ""006ab5d8-61b9-4f6b-a5a7-b8c151036078"",
        ""isMandatory"": true,
        ""name"": ""Channel""
      },
      {
        ""id"": ""890780dc-dbf4-4586-aa7d-fc61fa9b95eb"",
        ""isMandatory"": true,
        ""name"": ""SlackOAuthToken"",
        ""type"": 5
      },
      {
        ""id"": ""d8198cf0-518f-499c-94bb-bd6b4827115b"",
        ""isMandatory"": true,
        ""name"": ""WebhookUrl""
      }
    ],
    ""description"": ""Sends a message to a Slack channel"",
    ""executionProperties"": [
      {
        ""id"": ""4d04e114-2caf-4b65-bce6-3c891fcb512f"",
        ""isMandatory"": true,
        ""name"": ""UserName"",
        ""type"": 8
      },
      {
        ""id"": ""3efa2b59-2d8c-44d4-bea6-72a34bff74bc"",
        ""name"": ""Message""
      }
    ],
    ""id"": ""fb6ac67f-a520-46fa-af6a-01466e7f3d73"",
    ""imageName"": ""SampleLetterSBlack"",
    ""name"": ""Slack Message""
  }";

        /// <summary>
        /// Its script looks up a password record through a REST API, filtering by PasswordName,
        /// then sends a PATCH with the decrypted NewPassword to that record's id. An empty
        /// EndpointUri falls back to a fixed base address. A 'Record not found' error becomes a
        /// message naming the password. No seeded configuration refers to this template's id, so a
        /// non-forced delete of it succeeds at once.
        /// </summary>
        readonly string jsonTemplateC = @"{
    ""command"": ""[CmdletBinding()]\nParam (\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [securestring]$EndpointApiKey,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [string]$PasswordName,\n\n    [Parameter(Mandatory)]\n    [ValidateNotNullOrEmpty()]\n    [securestring]$NewPassword,\n\n    [Parameter()]\n    [string]$EndpointUri\n)\n\n#region Functions\nfunction decryptPassword ([securestring]$Password) {\n    # Decrypts a secure string password\n    try {\n        $ptr = [System.Runtime.InteropServices.Marshal]::SecureStringToBSTR($Password)\n        [System.Runtime.InteropServices.Marshal]::PtrToStringBSTR($ptr)\n    } finally {\n        ## Clear the decrypted password from memory\n        [System.Runtime.InteropServices.Marshal]::ZeroFreeBSTR($ptr)\n    }\n}\n\nfunction newQueryString([Hashtable]$QueryParams) {\n    # Generates a URL-encoded query string from a hashtable of parameters\n    # Load the System.Web assembly to access HttpUtility class\n    Add-Type -AssemblyName System.Web\n\n    # Initialize an empty query string collection\n    $query = [System.Web.HttpUtility]::ParseQueryString([String]::Empty)\n\n    # Iterate over each key-value pair in the provided Hashtable of query parameters\n    $QueryParams.GetEnumerator() | ForEach-Object {\n        # Add each key-value pair to the query string collection\n        $query.Add($_.Key, [System.Net.WebUtility]::UrlEncode($_.Value))\n    }\n\n    # Return the completed query string\n    $query.ToString()\n}\n\nfunction invokeITGlueApiCall {\n    # Invokes an API call to IT Glue\n    param(\n        [Parameter(Mandatory)]\n        [ValidateNotNullOrEmpty()]\n        [string]$ResourceURI,\n    \n        [Parameter()]\n        [ValidateNotNullOrEmpty()]\n        [ValidateSet('GET', 'POST', 'PATCH', 'DELETE')]\n        [string]$Method = 'GET',\n    \n        [Parameter()]\n        [ValidateNotNullOrEmpty()]\n        [hashtable]$ApiParameter,\n    \n        [Parameter()]\n        [ValidateNotNullOrEmpty()]\n        [hashtable]$RequestBody\n    )\n\n    # Construct the full API URI by appending the resource URI to the base URI\n    $apiUri = \""$script:EndpointUri/$ResourceURI\""\n\n    # Setup the headers for the API call, including the API key\n    $headers = @{\n        'x-api-key' = (decryptPassword $script:EndpointApiKey) # Decrypt the API key for use in the header\n    }\n\n    # Initialize parameters for Invoke-RestMethod\n    $irmParams = @{\n        Uri                = $apiUri\n        Method             = $Method # HTTP method (GET, POST, etc.)\n        Headers            = $headers # Headers including the API key\n        StatusCodeVariable = 'respStatus' # Capture the status code of the API response\n        SkipHttpErrorCheck = $true\n    }\n\n    # If the method is not GET, specify the content type explicitly\n    if ($Method -ne 'GET') {\n        $irmParams.ContentType = 'application/vnd.api+json'\n    }\n    \n    # If a request body is provided, convert it to JSON and add it to the parameters\n    if ($PSBoundParameters.ContainsKey('RequestBody')) {\n        $irmParams.Body = ($RequestBody | ConvertTo-Json)\n    }\n    \n    # Add query string to the URI if ApiParameter is provided and AllResults is not present\n    if ($PSBoundParameters.ContainsKey('ApiParameter')) {\n        $queryString = newQueryString -Uri $apiUri -QueryParams $ApiParameter\n        $irmParams.Uri = '{0}?{1}' -f $apiUri, $queryString\n    }\n\n    # Make the API call\n    $response = Invoke-RestMethod @irmParams\n    # If the response status code is not 200, throw the response as an error\n    if ($respStatus -ne 200) {\n        if ($response.errors) {\n            throw $response.errors.detail\n        } else {\n            throw $response\n        }\n    }\n    $response\n}\n\nfunction getITGluePassword($PasswordName) {\n    # Retrieves a password from IT Glue by name\n    $resourceUri = \""passwords\""\n    $result = invokeITGlueApiCall -ResourceURI $resourceUri -ApiParameter @{ 'filter[name]' = $PasswordName }\n    $result.data\n}\n\nfunction setITGluePassword($PasswordId, $Password) {\n    # Updates a password in IT Glue by ID\n    $resourceUri = \""passwords/$PasswordId\""\n\n    $data = @{\n        'data' = @{\n            'type'       = 'passwords'\n            'attributes' = @{\n                'password' = (decryptPassword $Password)\n            }\n        }\n    }\n    $null = invokeITGlueApiCall -Method PATCH -ResourceURI $resourceUri -RequestBody $data -ApiParameter @{'show_password' = 'true' }\n}\n#endregion\n\n## This is useful to see what parameters BRAROVAN passed to the script\nWrite-Output -InputObject \""Running script with parameters: $($PSBoundParameters | Out-String) as [$(whoami)]...\""\n\n# Set the preference to stop the script on any errors encountered\n$ErrorActionPreference = 'Stop'\n\n# If EndpointUri is not provided, use the default IT Glue API endpoint\nif (!$EndPointUri) {\n    $EndpointUri = 'https://api.itglue.com'\n}\n\n# Store the API key and endpoint URI in script-scoped variables for use in functions\n$script:EndpointApiKey = $EndpointApiKey\n$script:EndpointUri = $EndpointUri\n\ntry {\n    # Retrieve the password from IT Glue by name\n    $pw = getITGluePassword -PasswordName $PasswordName\n    Write-Output -InputObject \""Resetting password for password [$($PasswordName)] (ID: [$($pw.id)])...\""\n    \n    # Update the password in IT Glue\n    setITGluePassword -PasswordId $pw.id -Password $NewPassword\n    Write-Output -InputObject 'Successfully reset password.'\n    $true\n} catch {\n    # If the password is not found, throw a specific error message\n    if ($_.Exception.Message -eq 'Record not found') {\n        throw \""The requested password [$($PasswordName)] was not found.\""\n    }\n    # Otherwise, re-throw the caught exception\n    throw $_\n}"",
    ""configurationProperties"": [
      {
        ""id"": ""67899843-bccb-457c-964f-7c69ccccc2af"",
        ""isMandatory"": true,
        ""name"": ""EndpointApiKey"",
        ""type"": 5
      },
      {
        ""id"": ""b60c4b03-2040-4af1-85cb-2821dfdb99c0"",
        ""name"": ""EndpointUri""
      }
    ],
    ""description"": ""Updates a password value in IT Glue given a password name."",
    ""executionProperties"": [
      {
        ""id"": ""7765d466-4fae-4270-8470-d2d111673e47"",
        ""isMandatory"": true,
        ""name"": ""PasswordName"",
        ""type"": 8
      }
    ],
    ""id"": ""0ade4fe6-18a4-4f1c-ae85-6b4955d20ee4"",
    ""imageName"": """",
    ""name"": ""IT Glue Password""
  }";

        /// <summary>
        /// Runs on every construction and overwrites the static arrays, so templates or
        /// configurations added through an earlier instance are lost.
        /// </summary>
        public HubPamPropagationScriptsSubDataSource()
        {
            // JObject.Parse throws on malformed JSON, and this runs outside Run, so such an error
            // escapes the constructor. ToObject maps the JSON keys onto PamScriptTemplate
            // properties by name, and Newtonsoft falls back to case-insensitive matching, so the
            // lower-case id key fills Id.
            mockTemplateData = [JObject.Parse(jsonTemplateA).ToObject<PamScriptTemplate>(), JObject.Parse(jsonTemplateB).ToObject<PamScriptTemplate>(), JObject.Parse(jsonTemplateC).ToObject<PamScriptTemplate>()];
            // Configuration Ids are new random Guids each time, so an Id read before another
            // instance is created no longer resolves afterwards. Template Ids come from the JSON
            // and stay fixed. Three entries point to the first template and one to the second.
            mockConfigurationData =
            [
                new() { Id = Guid.NewGuid(), TemplateID = Guid.Parse("ac4ad7a3-2cf0-437b-9d04-a32a5de8979a"), Name = "Dev Environment"},
                new () { Id = Guid.NewGuid(), TemplateID = Guid.Parse("ac4ad7a3-2cf0-437b-9d04-a32a5de8979a"), Name = "Production Environment"},
                new () { Id = Guid.NewGuid(), TemplateID = Guid.Parse("ac4ad7a3-2cf0-437b-9d04-a32a5de8979a"), Name = "Staging Environment"},
                new () { Id = Guid.NewGuid(), TemplateID = Guid.Parse("fb6ac67f-a520-46fa-af6a-01466e7f3d73"), Name = "Corporate"}
           ];
        }

        public override bool IsSupported
        {
            get
            {
                // Reports the source as usable only on a development computer. No method in this
                // class checks this value itself.
                return SystemManager.IsDevelopmentComputer;
            }
        }

        public override bool IsUpdateSupported
        {
            get
            {
                // Returns a constant false, whatever the stored data.
                return false;
            }
        }

        /// <summary>
        /// Appends without checking Id. Adding a configuration whose Id already exists leaves two
        /// entries, and the by-ID lookup then returns the earlier one.
        /// </summary>
        public override bool AddPamPropagationScriptConfiguration(PamScriptConfiguration configuration)
        {
            // The false passed here is returned only when the lambda throws, after the exception
            // has gone to HandleException.
            return Run(() =>
            {
                // The spread copies the old elements into a new array one longer, e.g. the four
                // seeded entries become five.
                mockConfigurationData = [.. mockConfigurationData, configuration ];
                // Length is at least one after the append, so any call that does not throw returns
                // true.
                return mockConfigurationData.Length != 0;
            }, false);
        }

        /// <summary>
        /// Same append as for configurations. A duplicate template Id leaves two entries, and
        /// GetPamPropagationScriptTemplateByID returns the earlier one.
        /// </summary>
        public override bool AddPamPropagationScriptTemplate(PamScriptTemplate template)
        {            
            return Run(() =>
            {
                mockTemplateData = [.. mockTemplateData, template];
                // True whenever the append did not throw, since the array now holds at least the
                // new template.
                return mockTemplateData.Length != 0;
            }, false);
        }

        /// <summary>
        /// Removes every configuration with the given Id. It reports Deleted whether or not
        /// anything matched.
        /// </summary>
        public override PamDeletePropagationWarning DeletePropagationScriptConfiguration(Guid configurationID, bool force)
        {
            // Run's result is discarded, so if the filter throws, the exception still reaches
            // HandleException but the method goes on to return Deleted = true.
            Run(() =>
            {
                // The lambda returns the value of the assignment so that Run can infer T as the
                // configuration array and accept null as its default.
                return mockConfigurationData = [.. mockConfigurationData.Where(x => x.Id != configurationID)];
            }, null);
            return new PamDeletePropagationWarning { Deleted = true };
        }

        /// <summary>
        /// With force, the template is removed even if configurations still name it, and those
        /// configurations keep their TemplateID. Without force, removal happens only when no
        /// configuration refers to the template. Otherwise the caller gets a warning carrying the
        /// count, and nothing changes.
        /// </summary>
        public override PamDeletePropagationWarning DeletePropagationScriptTemplate(Guid templateID, bool force)
        {
            if (force)
            {
                Run(() =>
                {
                    // Filters out every template with this Id, so duplicates added earlier go too.
                    return mockTemplateData = [.. mockTemplateData.Where(x => x.Id != templateID)];
                }, null);
                return new PamDeletePropagationWarning { Deleted = true };
            }

            // Counted outside Run, so an exception here is not routed to HandleException. With the
            // seed data, the first template's id gives 3 (Dev, Production, Staging), the second's
            // gives 1 (Corporate), and the third's gives 0.
            var warning = new PamDeletePropagationWarning { ConfigurationCount = mockConfigurationData.Count(x => x.TemplateID == templateID) };
            // Zero means no configuration would be left pointing at a missing template, so removal
            // proceeds without force, e.g. the third seeded template is deleted on the first call.
            if (warning.ConfigurationCount == 0)
            {
                Run(() =>
                {
                    return mockTemplateData = [.. mockTemplateData.Where(x => x.Id != templateID)];
                }, null);
                // A fresh object is returned, so the counted warning is not reused here.
                return new PamDeletePropagationWarning { Deleted = true };
            }
            // Deleted is not set on this object, and the template array is untouched. Calling
            // again with force set to true removes the template regardless of the count.
            return warning;
        }

        public override PamScriptConfiguration GetPamPropagationScriptConfigurationByID(Guid id)
        {
            // FirstOrDefault yields null when no Id matches, which is also what Run returns on an
            // exception, so a null result does not tell the two cases apart.
            return Run(() => mockConfigurationData.FirstOrDefault(x => x.Id == id), null);
        }

        public override PamScriptTemplate GetPamPropagationScriptTemplateByID(Guid id)
        {
            // Null both for an unknown Id and for a failure reported through HandleException.
            return Run(() => mockTemplateData.FirstOrDefault(x => x.Id == id), null);
        }

        public override PamScriptConfigurationSummary[] GetPropagationScriptConfigurations()
        {
            // Each call projects the current configurations through ConfigurationToSummary into a
            // new array in stored order. That order changes when an update moves the item to the
            // end.
            return Run(() => mockConfigurationData.Select(PamScriptConfigurationSummary.ConfigurationToSummary).ToArray(), null);
        }

        public override PamScriptTemplateSummary[] GetPropagationScriptTemplates()
        {
            // Same projection for templates, via TemplateToSummary. The result is null only if the
            // projection throws.
            return Run(() =>  mockTemplateData.Select(PamScriptTemplateSummary.TemplateToSummary).ToArray(), null);
        }

        /// <summary>
        /// Acts as an upsert: any entry with the same Id is dropped and the given configuration is
        /// appended. An unknown Id therefore simply adds it.
        /// </summary>
        public override bool UpdatePamPropagationScriptConfiguration(PamScriptConfiguration configuration)
        {           
            return Run(() =>
            {                
                //Remove existing prior to re-add the updated object.
                var mockTemplateList = new List<PamScriptConfiguration>(); 
                // Drops every entry with this Id, including duplicates left by the Add method.
                mockTemplateList.AddRange(mockConfigurationData.Where(x => x.Id != configuration.Id));
                // Appended last, so the item moves to the end, e.g. updating Dev in Dev,
                // Production, Staging, Corporate gives Production, Staging, Corporate, Dev.
                mockTemplateList.Add(configuration);
                // Assigns and tests in one expression. Length is at least one, so success returns
                // true and only an exception yields the false default.
                return (mockConfigurationData = mockTemplateList.ToArray()).Length != 0;
            }, false);
        }

        /// <summary>
        /// Same upsert as the configuration update, applied to templates by Id. It reorders the
        /// list the same way.
        /// </summary>
        public override bool UpdatePamPropagationScriptTemplate(PamScriptTemplate template)
        {
            return Run(() =>
            {
                //Remove existing prior to re-add the updated object.
                var mockTemplateList = new List<PamScriptTemplate>();                
                // Removes all templates sharing this Id before the replacement is added.
                mockTemplateList.AddRange(mockTemplateData.Where(x => x.Id != template.Id));
                mockTemplateList.Add(template);
                // Returns true whenever nothing threw, since the new array holds at least the
                // given template.
                return (mockTemplateData = mockTemplateList.ToArray()).Length != 0;
            }, false);
        }

        /// <summary>
        /// Reports through the parent only when Parent implements IHubExceptionHandler. Otherwise
        /// the null-conditional call does nothing, the exception is dropped, and Run still returns
        /// its default.
        /// </summary>
        private void HandleException(Exception e)
        {
            (this.Parent as IHubExceptionHandler)?.HandleException(e);
        }

        /// <summary>
        /// Runs an arbitrary function and handles exceptions if thrown.
        /// </summary>
        /// <returns>Default value specified when an exception occurs, otherwise result of provided action.</returns>
        
        private T Run<T>(Func<T> runFunction, T defaultValue = default)
        {
            // Catches every Exception type, so no exception thrown inside a Run lambda reaches the
            // callers of the public methods.
            try
            {
                // Only code inside runFunction is guarded. Arguments the caller evaluates before
                // calling Run are not.
                return runFunction();
            }
            catch (Exception e)
            {
                // Reported before returning, so the parent sees the error even though the caller
                // gets only defaultValue.
                HandleException(e);
                // For the bool methods this is false. For the lookups, lists and delete lambdas it
                // is null.
                return defaultValue;
            }
        }

    }
}
