/*
 * Wraps a PermissionSet in an NSObject so AppKit views can bind to its permission flags and names
 * through the Key-Value Coding keys given by each Export attribute. Reads pass straight through to
 * the wrapped set; a null set reads as false for flags and as null for strings. Writes go through
 * setters that compare first, then bracket the change with WillChangeValue and DidChangeValue, and
 * finally raise the .NET PropertyChanged event, so Cocoa observers and INotifyPropertyChanged
 * listeners both see the same change. Because the setters notify by hand,
 * AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notification for those keys.
 * Read-only image properties turn selected flags into a green success or red error icon for
 * display.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Foundation;
using AppKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Color = Daldevel.Drawing.Color;

namespace Client.Scaffolds
{
    /// <summary>
    /// Instances come either from the Objective-C runtime through the handle constructor or from
    /// managed code through the engine constructor. Every exported member reads the same
    /// permissionSet property, so replacing that property changes what all bindings see, but
    /// nothing is notified when it is replaced.
    /// </summary>
    public class PermissionSetModel : NSObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only by the two-argument constructor; instances built by the handle or
        /// parameterless constructor leave it null.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;

        /// <summary>
        /// Used when a native Objective-C object needs a managed peer. It starts with an empty
        /// PermissionSet rather than null, so the setters, which dereference permissionSet without
        /// a check, work on such instances.
        /// </summary>
        public PermissionSetModel(NativeHandle handle) : base(handle)
        {
            permissionSet = new PermissionSet();
        }

        /// <summary>
        /// This is the single backing store for every exported property. The image getters return
        /// null when it is null.
        /// </summary>
        protected PermissionSet permissionSet { get; set; }

        /// <summary>
        /// Stores both arguments as given, without copying or validating them. Passing a null set
        /// makes every flag read false and every string read null, and any setter call would then
        /// throw a NullReferenceException.
        /// </summary>
        public PermissionSetModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, PermissionSet permissionSet)
        {
            // The model keeps this reference rather than a copy, so setter writes land on the
            // caller's PermissionSet and are visible to anything else holding it.
            this.permissionSet = permissionSet;
            this.engine = engine;
        }

        /// <summary>
        /// Leaves permissionSet null, so until a derived class assigns it, the getters return false
        /// or null and the setters throw.
        /// </summary>
        protected PermissionSetModel() 
        {
        }

        /// <summary>
        /// The Export name is the Key-Value Coding key that bindings use. It must match the strings
        /// passed to WillChangeValue and DidChangeValue below and the case in
        /// AutomaticallyNotifiesObserversForKey, or observers of this key miss the change.
        /// </summary>
        [Export("add")]
        public bool Add
        {
            get
            {
                // The set is null only after the protected parameterless constructor or a null
                // constructor argument; a flag then reads as off.
                if (permissionSet == null)
                    return false;
                return permissionSet.Add;
            }
            set
            {
                // Writing the value the flag already holds does nothing, so pushing a checkbox's
                // current state back sends no notifications.
                if (permissionSet.Add != value)
                {
                    // WillChangeValue must come before the write so Cocoa can capture the old
                    // value for observers that asked for it; DidChangeValue after the write then
                    // delivers the new value.
                    WillChangeValue("add");
                    permissionSet.Add = value;
                    DidChangeValue("add");
                    // Raised after the Cocoa notification, using the C# name "Add" rather than the
                    // key "add", since INotifyPropertyChanged listeners go by property names.
                    OnPropertyChanged(nameof(Add));
                }
            }
        }

        /// <summary>
        /// Has no matching image property, so its value reaches views only through this key.
        /// </summary>
        [Export("approveCheckoutRequest")]
        public bool ApproveCheckoutRequest
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ApproveCheckoutRequest;
            }
            set
            {
                if (permissionSet.ApproveCheckoutRequest != value)
                {
                    WillChangeValue("approveCheckoutRequest");
                    permissionSet.ApproveCheckoutRequest = value;
                    DidChangeValue("approveCheckoutRequest");
                    OnPropertyChanged(nameof(ApproveCheckoutRequest));
                }
            }
        }

        [Export("attachment")]
        public bool Attachment
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Attachment;
            }
            set
            {
                if (permissionSet.Attachment != value)
                {
                    WillChangeValue("attachment");
                    permissionSet.Attachment = value;
                    DidChangeValue("attachment");
                    OnPropertyChanged(nameof(Attachment));
                }
            }
        }

        /// <summary>
        /// Like ApproveCheckoutRequest, this flag has no image property and is shown only through
        /// its own key.
        /// </summary>
        [Export("checkout")]
        public bool Checkout
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Checkout;
            }
            set
            {
                if (permissionSet.Checkout != value)
                {
                    WillChangeValue("checkout");
                    permissionSet.Checkout = value;
                    DidChangeValue("checkout");
                    OnPropertyChanged(nameof(Checkout));
                }
            }
        }

        [Export("connectionHistory")]
        public bool ConnectionHistory
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ConnectionHistory;
            }
            set
            {
                if (permissionSet.ConnectionHistory != value)
                {
                    WillChangeValue("connectionHistory");
                    permissionSet.ConnectionHistory = value;
                    DidChangeValue("connectionHistory");
                    OnPropertyChanged(nameof(ConnectionHistory));
                }
            }
        }

        /// <summary>
        /// The key here is "permissionSetDelete" rather than "delete", so bindings, the
        /// notification calls and the switch in AutomaticallyNotifiesObserversForKey all use that
        /// longer key for the Delete flag.
        /// </summary>
        [Export("permissionSetDelete")]
        public bool Delete
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Delete;
            }
            set
            {
                if (permissionSet.Delete != value)
                {
                    WillChangeValue("permissionSetDelete");
                    permissionSet.Delete = value;
                    DidChangeValue("permissionSetDelete");
                    OnPropertyChanged(nameof(Delete));
                }
            }
        }

        [Export("deleteHandbook")]
        public bool DeleteHandbook
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.DeleteHandbook;
            }
            set
            {
                if (permissionSet.DeleteHandbook != value)
                {
                    WillChangeValue("deleteHandbook");
                    permissionSet.DeleteHandbook = value;
                    DidChangeValue("deleteHandbook");
                    OnPropertyChanged(nameof(DeleteHandbook));
                }
            }
        }

        /// <summary>
        /// Read-only, so there is no setter to notify from. Its key is absent from both
        /// manual-notification lists, which makes AutomaticallyNotifiesObserversForKey return true
        /// for it.
        /// </summary>
        [Export("displayName")]
        public string DisplayName
        {
            get
            {
                if (permissionSet == null)
                    return null;
                // A set with no display name yields an empty string, so null comes back only when
                // the whole set is missing; code checking for null can tell the two cases apart.
                if (permissionSet.DisplayName == null)
                    return string.Empty;
                return permissionSet.DisplayName;
            }
        }

        [Export("edit")]
        public bool Edit
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Edit;
            }
            set
            {
                if (permissionSet.Edit != value)
                {
                    WillChangeValue("edit");
                    permissionSet.Edit = value;
                    DidChangeValue("edit");
                    OnPropertyChanged(nameof(Edit));
                }
            }
        }
        [Export("editAttachment")]
        public bool EditAttachment
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditAttachment;
            }
            set
            {
                if (permissionSet.EditAttachment != value)
                {
                    WillChangeValue("editAttachment");
                    permissionSet.EditAttachment = value;
                    DidChangeValue("editAttachment");
                    OnPropertyChanged(nameof(EditAttachment));
                }
            }
        }
        [Export("editHandbook")]
        public bool EditHandbook
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditHandbook;
            }
            set
            {
                if (permissionSet.EditHandbook != value)
                {
                    WillChangeValue("editHandbook");
                    permissionSet.EditHandbook = value;
                    DidChangeValue("editHandbook");
                    OnPropertyChanged(nameof(EditHandbook));
                }
            }
        }
        [Export("editInformation")]
        public bool EditInformation
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditInformation;
            }
            set
            {
                if (permissionSet.EditInformation != value)
                {
                    WillChangeValue("editInformation");
                    permissionSet.EditInformation = value;
                    DidChangeValue("editInformation");
                    OnPropertyChanged(nameof(EditInformation));
                }
            }
        }
        [Export("editSecurity")]
        public bool EditSecurity
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditSecurity;
            }
            set
            {
                if (permissionSet.EditSecurity != value)
                {
                    WillChangeValue("editSecurity");
                    permissionSet.EditSecurity = value;
                    DidChangeValue("editSecurity");
                    OnPropertyChanged(nameof(EditSecurity));
                }
            }
        }
        [Export("editSessionRecordingConfiguration")]
        public bool EditSessionRecordingConfiguration
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditSessionRecordingConfiguration;
            }
            set
            {
                if (permissionSet.EditSessionRecordingConfiguration != value)
                {
                    WillChangeValue("editSessionRecordingConfiguration");
                    permissionSet.EditSessionRecordingConfiguration = value;
                    DidChangeValue("editSessionRecordingConfiguration");
                    OnPropertyChanged(nameof(EditSessionRecordingConfiguration));
                }
            }
        }
        [Export("editVPNSSHGatewayConfiguration")]
        public bool EditVPNSSHGatewayConfiguration
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.EditVPNSSHGatewayConfiguration;
            }
            set
            {
                if (permissionSet.EditVPNSSHGatewayConfiguration != value)
                {
                    WillChangeValue("editVPNSSHGatewayConfiguration");
                    permissionSet.EditVPNSSHGatewayConfiguration = value;
                    DidChangeValue("editVPNSSHGatewayConfiguration");
                    OnPropertyChanged(nameof(EditVPNSSHGatewayConfiguration));
                }
            }
        }

        /// <summary>
        /// Also drives connectImage further down, but setting it notifies only the "execute" key.
        /// </summary>
        [Export("execute")]
        public bool Execute
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Execute;
            }
            set
            {
                if (permissionSet.Execute != value)
                {
                    WillChangeValue("execute");
                    permissionSet.Execute = value;
                    DidChangeValue("execute");
                    OnPropertyChanged(nameof(Execute));
                }
            }
        }

        [Export("forceCheckin")]
        public bool ForceCheckin
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ForceCheckin;
            }
            set
            {
                if (permissionSet.ForceCheckin != value)
                {
                    WillChangeValue("forceCheckin");
                    permissionSet.ForceCheckin = value;
                    DidChangeValue("forceCheckin");
                    OnPropertyChanged(nameof(ForceCheckin));
                }
            }
        }

        [Export("handbook")]
        public bool Handbook
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Handbook;
            }
            set
            {
                if (permissionSet.Handbook != value)
                {
                    WillChangeValue("handbook");
                    permissionSet.Handbook = value;
                    DidChangeValue("handbook");
                    OnPropertyChanged(nameof(Handbook));
                }
            }
        }

        /// <summary>
        /// The key is "iD", the C# name with only its first letter lowered, and bindings must use
        /// that exact form.
        /// </summary>
        [Export("iD")]
        public string ID
        {
            get
            {
                if (permissionSet == null)
                    return null;
                if (permissionSet.ID == null)
                    return string.Empty;
                return permissionSet.ID;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string sends no
                // notification. Assigning an empty string when the stored ID is null counts as a
                // change and notifies, even though the getter read both as an empty string.
                if (permissionSet.ID != value)
                {
                    WillChangeValue("iD");
                    permissionSet.ID = value;
                    DidChangeValue("iD");
                    OnPropertyChanged(nameof(ID));
                }
            }
        }

        [Export("inventory")]
        public bool Inventory
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Inventory;
            }
            set
            {
                if (permissionSet.Inventory != value)
                {
                    WillChangeValue("inventory");
                    permissionSet.Inventory = value;
                    DidChangeValue("inventory");
                    OnPropertyChanged(nameof(Inventory));
                }
            }
        }

        [Export("move")]
        public bool Move
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.Move;
            }
            set
            {
                if (permissionSet.Move != value)
                {
                    WillChangeValue("move");
                    permissionSet.Move = value;
                    DidChangeValue("move");
                    OnPropertyChanged(nameof(Move));
                }
            }
        }
        /// <summary>
        /// Same null handling as ID: a missing set reads null, and a missing name reads an empty
        /// string.
        /// </summary>
        [Export("name")]
        public string Name
        {
            get
            {
                if (permissionSet == null)
                    return null;
                if (permissionSet.Name == null)
                    return string.Empty;
                return permissionSet.Name;
            }
            set
            {
                // As with ID, a null stored name and an empty incoming name differ here, so the
                // write goes through and observers are told even though the getter's result stays
                // the same.
                if (permissionSet.Name != value)
                {
                    WillChangeValue("name");
                    permissionSet.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        [Export("passwordHistory")]
        public bool PasswordHistory
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.PasswordHistory;
            }
            set
            {
                if (permissionSet.PasswordHistory != value)
                {
                    WillChangeValue("passwordHistory");
                    permissionSet.PasswordHistory = value;
                    DidChangeValue("passwordHistory");
                    OnPropertyChanged(nameof(PasswordHistory));
                }
            }
        }

        /// <summary>
        /// No image property reads this flag; only the "readLogs" key exposes it.
        /// </summary>
        [Export("readLogs")]
        public bool ReadLogs
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ReadLogs;
            }
            set
            {
                if (permissionSet.ReadLogs != value)
                {
                    WillChangeValue("readLogs");
                    permissionSet.ReadLogs = value;
                    DidChangeValue("readLogs");
                    OnPropertyChanged(nameof(ReadLogs));
                }
            }
        }

        [Export("remoteTools")]
        public bool RemoteTools
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.RemoteTools;
            }
            set
            {
                if (permissionSet.RemoteTools != value)
                {
                    WillChangeValue("remoteTools");
                    permissionSet.RemoteTools = value;
                    DidChangeValue("remoteTools");
                    OnPropertyChanged(nameof(RemoteTools));
                }
            }
        }
        [Export("resetPassword")]
        public bool ResetPassword
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ResetPassword;
            }
            set
            {
                if (permissionSet.ResetPassword != value)
                {
                    WillChangeValue("resetPassword");
                    permissionSet.ResetPassword = value;
                    DidChangeValue("resetPassword");
                    OnPropertyChanged(nameof(ResetPassword));
                }
            }
        }

        [Export("view")]
        public bool View
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.View;
            }
            set
            {
                if (permissionSet.View != value)
                {
                    WillChangeValue("view");
                    permissionSet.View = value;
                    DidChangeValue("view");
                    OnPropertyChanged(nameof(View));
                }
            }
        }

        /// <summary>
        /// The same flag feeds viewPasswordImage below, which has no notification of its own.
        /// </summary>
        [Export("viewPassword")]
        public bool ViewPassword
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ViewPassword;
            }
            set
            {
                if (permissionSet.ViewPassword != value)
                {
                    WillChangeValue("viewPassword");
                    permissionSet.ViewPassword = value;
                    DidChangeValue("viewPassword");
                    OnPropertyChanged(nameof(ViewPassword));
                }
            }
        }

        [Export("viewSensitiveInformation")]
        public bool ViewSensitiveInformation
        {
            get
            {
                if (permissionSet == null)
                    return false;
                return permissionSet.ViewSensitiveInformation;
            }
            set
            {
                if (permissionSet.ViewSensitiveInformation != value)
                {
                    WillChangeValue("viewSensitiveInformation");
                    permissionSet.ViewSensitiveInformation = value;
                    DidChangeValue("viewSensitiveInformation");
                    OnPropertyChanged(nameof(ViewSensitiveInformation));
                }
            }
        }

        /// <summary>
        /// Holds the C# property names, such as "Add" and "ID", not the exported keys. Contains
        /// uses ordinal, case-sensitive string equality, so "add" does not match here and is
        /// handled by the switch instead.
        /// </summary>
        private static readonly string[] KeysIgnoringAutoNotification = [ nameof(Add), nameof(ApproveCheckoutRequest), nameof(Attachment),  nameof(Checkout), nameof(ConnectionHistory), nameof(Delete), nameof(DeleteHandbook), nameof(Edit), nameof(EditAttachment), nameof(EditHandbook), nameof(EditInformation),
                            nameof(EditSecurity), nameof(EditSessionRecordingConfiguration), nameof(EditVPNSSHGatewayConfiguration), nameof(Execute), nameof(ForceCheckin), nameof(Handbook), nameof(ID), nameof(Inventory), nameof(Move), nameof(Name), nameof(PasswordHistory), nameof(ReadLogs), 
                            nameof(RemoteTools), nameof(ResetPassword), nameof(View), nameof(ViewPassword), nameof(ViewSensitiveInformation)];
        /// <summary>
        /// Cocoa asks the class whether to generate change notifications itself when a KVC setter
        /// runs. Returning false for keys whose setters already call WillChangeValue and
        /// DidChangeValue stops observers from being told twice about one change.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (KeysIgnoringAutoNotification != null && KeysIgnoringAutoNotification.Contains(key))
                return false;
            // Every settable exported key is listed here, including "permissionSetDelete" and
            // "iD". A new settable property needs its key added here as well as its own manual
            // notification calls.
            switch (key)
            {
                case "add":
                case "approveCheckoutRequest":
                case "attachment":
                case "checkout":
                case "connectionHistory":
                case "permissionSetDelete":
                case "deleteHandbook":
                case "edit":
                case "editAttachment":
                case "editHandbook":
                case "editInformation":
                case "editSecurity":
                case "editSessionRecordingConfiguration":
                case "editVPNSSHGatewayConfiguration":
                case "execute":
                case "forceCheckin":
                case "handbook":
                case "iD":
                case "inventory":
                case "move":
                case "name":
                case "passwordHistory":
                case "readLogs":
                case "remoteTools":
                case "resetPassword":
                case "view":
                case "viewPassword":
                case "viewSensitiveInformation":
                    return false;
            }
            // Keys not listed, such as "displayName" and the image keys, keep automatic
            // notification. For example, "addImage" matches neither the array nor a case, so the
            // method returns true.
            return true;
        }

        // Allows an external class to access the permission set
        public PermissionSet PermissionSet
        {
            // Returns the wrapped instance itself, so changes made through it bypass the setters
            // above and raise neither Cocoa nor PropertyChanged notifications.
            get
            {
                return permissionSet;
            }
        }
        
        /// <summary>
        /// The image properties have no access modifier and so are private in C#, but Export still
        /// publishes each getter to Objective-C, which is how bindings reach them.
        /// </summary>
        [Export("addImage")
        ]
        NSImage AddImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Add);
            }
        }
        
        /// <summary>
        /// The key "connectImage" follows the Execute flag.
        /// </summary>
        [Export("connectImage")
        ]
        NSImage ConnectImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Execute);
            }
        }
        
        [Export("deleteImage")
        ]
        NSImage DeleteImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Delete);
            }
        }
        
        /// <summary>
        /// Shows the EditInformation flag under the key "editAssetImage".
        /// </summary>
        [Export("editAssetImage")
        ]
        NSImage EditAssetImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.EditInformation);
            }
        }
        
        [Export("editAttachmentsImage")
        ]
        NSImage EditAttachmentsImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.EditAttachment);
            }
        }
        
        [Export("editDocumentationImage")
        ]
        NSImage EditDocumentationImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.EditHandbook);
            }
        }
        
        [Export("editImage")
        ]
        NSImage EditImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Edit);
            }
        }
        
        /// <summary>
        /// Shows the EditSecurity flag under the key "editPermissionsImage".
        /// </summary>
        [Export("editPermissionsImage")
        ]
        NSImage EditPermissionsImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.EditSecurity);
            }
        }
        
        /// <summary>
        /// The key "deleteDocumentationImage" belongs to the property named EntryHistory, and its
        /// value comes from the DeleteHandbook flag. Bindings go by the key, so the property name
        /// has no effect on what is shown.
        /// </summary>
        [Export("deleteDocumentationImage")
        ]
        NSImage EntryHistory
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.DeleteHandbook);
            }
        }
        
        /// <summary>
        /// The key "entryHistoryImage" reflects the ConnectionHistory flag.
        /// </summary>
        [Export("entryHistoryImage")
        ]
        NSImage EntryHistoryImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.ConnectionHistory);
            }
        }
        
        [Export("inventoryImage")
        ]
        NSImage InventoryImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Inventory);
            }
        }
        
        [Export("moveImage")
        ]
        NSImage MoveImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Move);
            }
        }
        
        [Export("passwordHistoryImage")
        ]
        NSImage PasswordHistoryImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.PasswordHistory);
            }
        }
        
        [Export("remoteToolsImage")
        ]
        NSImage RemoteToolsImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.RemoteTools);
            }
        }
        
        /// <summary>
        /// The key "viewAttachmentsImage" reflects the Attachment flag, and
        /// "viewDocumentationImage" below reflects Handbook.
        /// </summary>
        [Export("viewAttachmentsImage")
        ]
        NSImage ViewAttachmentsImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Attachment);
            }
        }
        
        [Export("viewDocumentationImage")
        ]
        NSImage ViewDocumentationImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.Handbook);
            }
        }
        
        [Export("viewImage")
        ]
        NSImage ViewImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.View);
            }
        }
        
        [Export("viewPasswordImage")
        ]
        NSImage ViewPasswordImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.ViewPassword);
            }
        }
        
        /// <summary>
        /// The key "viewSensitiveImage" reflects the ViewSensitiveInformation flag.
        /// </summary>
        [Export("viewSensitiveImage")
        ]
        NSImage ViewSensitiveImage
        {
            get
            { 
                return permissionSet == null ? null : GetImage(permissionSet.ViewSensitiveInformation);
            }
        }

        /// <summary>
        /// Builds the icon on every call rather than storing one: true asks ImageResources for the
        /// "Success" image with Color.Green, and false asks for the "Error" image with Color.Red.
        /// For example, with Move set to true, moveImage yields the green success icon.
        /// </summary>
        NSImage GetImage(bool property)
        {
            return (NSImage) (property ? ImageResources.GetSvgSmallImage("Success", Color.Green) : ImageResources.GetSvgSmallImage("Error", Color.Red));
        }
        

        
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so the check avoids invoking a null
            // delegate, and nothing is raised in that case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Raised only from the setters above, after the matching Cocoa notification, with the C#
        /// property name as its argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


    }
}
