/*
 * Carries a user's account, rights and group membership, along with the result objects that
 * service calls return. RDMOUserInfo keeps its custom security both as an XML string and as a
 * parsed object. It parses the string on first read and caches the object until the string is
 * replaced. BaseResultEntity holds the outcome, the error text and flags. SaveInfoEntity and
 * DeleteInfoEntity set these for save and delete outcomes, and InfoDataEntity and
 * InfoMultipleDataEntity add one value or an array of values. ToString on the base joins the error
 * parts into the text used when a result is converted to string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOUserInfo
    {
        public static string ColumnIncludedName;
        private string customSecurity;
        private CustomSecurity customSecurityValue;

        /// <summary>
        /// Each new instance gets a fresh ID and starts enabled with all five access flags on. A
        /// deserializer that calls this constructor replaces these only where its input supplies a
        /// value.
        /// </summary>
        public RDMOUserInfo()
        {
            IsEnabled = true;
            ID = Guid.NewGuid();

            HasAccessRDM = true;
            HasAccessPVM = true;
            HasAccessWeb = true;
            HasAccessWebLogin = true;
            HasAccessLauncher = true;

        }

        public bool CanAdd { get; set; }
        public bool CanDelete { get; set; }
        public bool CanEdit { get; set; } 
        public string ConnectionOverrides { get; set; }
        public string CustomSecurity
        {
            get
            {
                return customSecurity;
            }
            set
            {
                customSecurity = value;
                // Drops the parsed object so the next read of CustomSecurityValue parses this new
                // string instead of returning the old object.
                customSecurityValue = null;
            }
        }

        /// <summary>
        /// Parsed form of CustomSecurity, built on first read and then cached. It is not serialized
        /// itself, since the string carries the same data.
        /// </summary>
        [XmlIgnore]
        public CustomSecurity CustomSecurityValue
        {
            get
            {

                if (customSecurityValue == null)
                {
                    customSecurityValue = CustomSecurity.FromXml<CustomSecurity>(true);
                    // Administrator rights are merged in only when the object is first built, so
                    // IsAdministrator must already be set by then. Changing it later leaves the
                    // cached object as it was until CustomSecurity is assigned again.
                    if (IsAdministrator)
                    {
                        customSecurityValue.AllowDragAndDrop = true;
                        customSecurityValue.CanExport = true;
                        customSecurityValue.CanImport = true;
                        customSecurityValue.CanViewInformations = true;
                    }
                }

                return customSecurityValue;
            }
            set
            {
                // Keeps the object only as its serialized string and clears the cache, so the next
                // read re-parses it and applies the administrator rights again.
                customSecurityValue = null;
                customSecurity = value == null ? null : value.XmlSerializeToString();
            }
        }
        public string Email { get; set; }

        public string FullName { get; set; }
        public Guid[] GroupInfos { get; set; }
        public bool HasAccessPVM { get; set; }
        public bool HasAccessRDM { get; set; }
        public bool HasAccessWeb { get; set; }
        public bool HasAccessWebLogin { get; set; }
        public bool HasAccessLauncher { get; set; }
        public Guid ID { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsChangePasswordAllowed { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsGroupLoaded { get; set; }
        public bool IsOwner { get; set; }
        public string Name { get; set; }
        public Guid[] RoleGroupInfos { get; set; }
        public string[] Roles { get; set; }
        public ServerUserType UserType { get; set; }

        /// <summary>
        /// Copies every property to a UserInfoEntity. Reading CustomSecurityValue here can trigger
        /// the first parse of the string.
        /// </summary>
        public UserInfoEntity ToUserInfoEntity()
        {
            return new UserInfoEntity()
            {
                ID = this.ID,
                CanAdd = this.CanAdd,
                CanDelete = this.CanDelete,
                CanEdit = this.CanEdit,
                ConnectionOverrides = this.ConnectionOverrides,
                CustomSecurity = this.CustomSecurity,
                CustomSecurityValue = this.CustomSecurityValue,
                Email = this.Email,
                FullName = this.FullName,
                GroupInfos = this.GroupInfos,
                IsAdministrator = this.IsAdministrator,
                IsChangePasswordAllowed = this.IsChangePasswordAllowed,
                IsEnabled = this.IsEnabled,
                IsGroupLoaded = this.IsGroupLoaded,
                IsOwner = this.IsOwner,
                Name = this.Name,
                RoleGroupInfos = this.RoleGroupInfos,
                Roles = this.Roles,
                UserType = this.UserType,

                HasAccessRDM = this.HasAccessRDM,
                HasAccessPVM = this.HasAccessPVM,
                HasAccessWeb = this.HasAccessWeb,
                HasAccessWebLogin = this.HasAccessWebLogin,
                HasAccessLauncher = this.HasAccessLauncher
            };
        }

        /// <summary>
        /// Writes the current parsed object back into the string, so edits made to the object, and
        /// the administrator flags added when it was parsed, end up in the XML. For example, for an
        /// administrator this stores CanExport as true even if the original string had it false.
        /// </summary>
        public void UpdateCustomSecurity()
        {
            // Assigns the field, not the property, because the property setter would discard the
            // cached object that was just serialized.
            this.customSecurity = CustomSecurityValue == null ? null : CustomSecurityValue.XmlSerializeToString();
        }

        /// <summary>
        /// Finds groupID in GroupInfos by a linear search. The empty GUID and a null array both
        /// give false.
        /// </summary>
        private bool IsIncluded(Guid groupID)
        {
            if (groupID == Guid.Empty)
                return false;

            if (GroupInfos == null)
                return false;

            return Array.IndexOf(GroupInfos, groupID) > -1;
        }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [ValidateSerializationAttribute]
    public class SaveInfoEntity : BaseResultEntity
    {
        /// <summary>
        /// An outcome not yet decided: Result is Unknown and the message is empty.
        /// </summary>
        public SaveInfoEntity() : this(SaveResult.Unknown, String.Empty)
        {
        }

        /// <summary>
        /// Chains to the SaveResult constructor, so Result is Error and the empty message set there
        /// is then replaced by errorMessage.
        /// </summary>
        public SaveInfoEntity(string errorMessage) : this(SaveResult.Error)
        {
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Copies the six outcome fields from another result, but not ProfilerLogs. A null result
        /// throws NullReferenceException.
        /// </summary>
        public SaveInfoEntity(BaseResultEntity result)
        {
            this.Result = result.Result;
            this.ErrorMessage = result.ErrorMessage;
            this.DetailedErrorID = result.DetailedErrorID;
            this.DetailedErrorMessage = result.DetailedErrorMessage;
            this.Exists = result.Exists;
            this.IsWarning = result.IsWarning;
        }

        public SaveInfoEntity(SaveResult result)
        {
            this.Result = result;
            this.ErrorMessage = String.Empty;
        }

        public SaveInfoEntity(SaveResult result, string errorMessage)
        {
            this.Result = result;
            this.ErrorMessage = errorMessage;
        }

        public SaveInfoEntity(SaveResult result, int errorID)
            : this(result)
        {
            this.DetailedErrorID = errorID;
        }

        /// <summary>
        /// The chain runs in order: Result with an empty message, then the error ID, then the
        /// message given here.
        /// </summary>
        public SaveInfoEntity(SaveResult result, int errorID, string errorMessage)
            : this(result, errorID)
        {
            this.ErrorMessage = errorMessage;
        }

        public SaveInfoEntity(SaveResult result, bool? exists)
            : this(result)
        {
            this.Exists = exists;
        }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [ValidateSerializationAttribute]
    public class DeleteInfoEntity : BaseResultEntity
    {
        /// <summary>
        /// Unlike SaveInfoEntity, a new delete result starts as Error, so Success has to be set
        /// explicitly.
        /// </summary>
        public DeleteInfoEntity()
        {
            this.ErrorMessage = string.Empty;
            this.Result = SaveResult.Error;
        }

        public DeleteInfoEntity(string errorMessage)
            : this()
        {
            this.Result = SaveResult.Error;
            this.ErrorMessage = errorMessage;
        }

        public DeleteInfoEntity(SaveResult result) : this()
        {
            this.Result = result;
        }
    }

    [ValidateSerializationAttribute]
    public class InfoDataEntity<T> : SaveInfoEntity
    {
        /// <summary>
        /// As with the other constructors here that name no chain, SaveInfoEntity's parameterless
        /// constructor runs first, so Result starts as Unknown and ErrorMessage as empty.
        /// </summary>
        public InfoDataEntity() { } // for serialization

        /// <summary>
        /// Wraps data as a Success. Exists stays null unless it is given.
        /// </summary>
        public InfoDataEntity(T data, bool? exists = null) : this(data, SaveResult.Success, exists) { }

        public InfoDataEntity(SaveResult result)
        {
            this.Result = result;
        }

        /// <summary>
        /// Copies only Result and ErrorMessage. The detailed error, Exists and IsWarning of
        /// baseResult are not taken, unlike SaveInfoEntity's copying constructor.
        /// </summary>
        public InfoDataEntity(BaseResultEntity baseResult)
        {
            this.Result = baseResult.Result;
            this.ErrorMessage = baseResult.ErrorMessage;
        }


        public InfoDataEntity(T data, SaveResult result, bool? exists = null)
        {
            this.Data = data;
            this.Result = result;
            this.Exists = exists;
        }

        public InfoDataEntity(T data, BaseResultEntity result)
        {
            this.Result = result.Result;
            this.ErrorMessage = result.ErrorMessage;
            this.Data = data;
        }

        public T Data { get; set; }
    }


    [ValidateSerializationAttribute]
    public class InfoMultipleDataEntity<T> : SaveInfoEntity
    {
        public InfoMultipleDataEntity() { } // for serialization
        public InfoMultipleDataEntity(BaseResultEntity result) : base(result) { }
        /// <summary>
        /// A null array is replaced by an empty one, so Data is non-null after this constructor and
        /// the next two. The parameterless and result-only constructors leave it null.
        /// </summary>
        public InfoMultipleDataEntity(T[] data, BaseResultEntity result) : base(result)
        {
            if (data == null)
                data = new T[0];

            this.Data = data;
        }
        public InfoMultipleDataEntity(T[] data, SaveResult result)
        {
            if (data == null)
                data = new T[0];

            this.Data = data;
            this.Result = result;
        }

        public InfoMultipleDataEntity(T[] data) : this(data, SaveResult.Success) { }
        
        public T[] Data { get; set; }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [ValidateSerializationAttribute]
    public class BaseResultEntity
    {
        public BaseResultEntity()
        {
        }

        /// <summary>
        /// The server's profiler lines sent with the result.
        /// </summary>
        public System.Collections.Generic.List<string> ProfilerLogs { get; set; }

        [DefaultValue(null)]
        public int? DetailedErrorID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string DetailedErrorMessage
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ErrorMessage
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public bool? Exists
        {
            get;
            set;
        }

        public bool IsWarning
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public SaveResult Result
        {
            get;
            set;
        }

        /// <summary>
        /// A null result converts to an empty string rather than throwing.
        /// </summary>
        public static implicit operator string(BaseResultEntity result)
        {
            if (result == null)
                return string.Empty;

            return result.ToString();
        }

        /// <summary>
        /// Adds one line for each part that is set, in this order: error message, "Error ID: " with
        /// the number in invariant culture, then the detailed message. For example, ErrorMessage
        /// "Save failed" with DetailedErrorID 42 gives the two lines "Save failed" and "Error ID:
        /// 42". Result, Exists and IsWarning are left out, and with nothing set the text is empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(1024);

            if (!String.IsNullOrEmpty(ErrorMessage))
                sb.AppendLine(ErrorMessage);

            if (this.DetailedErrorID.HasValue)
            {
                sb.Append("Error ID: ");
                sb.AppendLine(this.DetailedErrorID.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (!String.IsNullOrEmpty(DetailedErrorMessage))
                sb.AppendLine(DetailedErrorMessage);

            return sb.ToString();
        }
    }
}
