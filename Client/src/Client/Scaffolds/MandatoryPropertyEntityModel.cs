/*
 * Wraps a MandatoryPropertyEntity in an NSObject so Cocoa bindings can read and write it through
 * exported Key-Value Coding keys. The length setters post KVO change notifications themselves and
 * also raise the .NET PropertyChanged event, while AutomaticallyNotifiesObserversForKey turns off
 * automatic notification for those keys. Getters fall back to defaults when no entity is held, but
 * the setters dereference it directly. The list of selectable properties is built once from
 * ExcludedMandatoryProperties, so exclusions must be set before it is first read.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class MandatoryPropertyEntityModel : NSObject
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Properties

        [Export("maximumLength")]
        public int MaximumLength
        {
            get
            {
                // A null entity is possible only through the constructor taking an entity, and
                // reads as 0.
                if (entity == null)
                {
                    return 0;
                }
                return entity.MaximumLength;
            }
            set
            {
                // Setting an unchanged value sends no notifications. This setter, unlike the
                // getter, needs a non-null entity.
                if (entity.MaximumLength != value)
                {
                    // Will/Did bracket the change by hand because automatic notification is off
                    // for this key.
                    WillChangeValue("maximumLength");
                    entity.MaximumLength = value;
                    DidChangeValue("maximumLength");
                    OnPropertyChanged("maximumLength");
                }
            }
        }

        [Export("maximumLengthDisplayText")]
        public string MaximumLengthDisplayText => entity == null ? null : entity.MaximumLengthDisplayText ?? string.Empty;

        [Export("minimumLength")]
        public int MinimumLength
        {
            get
            {
                if (entity == null)
                {
                    return 0;
                }
                return entity.MinimumLength;
            }
            set
            {
                if (entity.MinimumLength != value)
                {
                    WillChangeValue("minimumLength");
                    entity.MinimumLength = value;
                    DidChangeValue("minimumLength");
                    OnPropertyChanged("minimumLength");
                }
            }
        }

        [Export("minimumLengthDisplayText")]
        public string MinimumLengthDisplayText => entity == null ? null : entity.MinimumLengthDisplayText ?? string.Empty;

        [Export("propertyName")]
        public string PropertyName => entity == null ? null : entity.PropertyName ?? string.Empty;

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (excludedProperties != null)
            {
                if (excludedProperties.Contains(key))
                {
                    return false;
                }
            }
            // These two setters send their own Will/Did calls, so automatic notification as well
            // would reach observers twice per change.
            if (key == "maximumLength" || key == "minimumLength")
            {
                return false;
            }
            return true;
        }

        MandatoryPropertyEntity entity;

        static readonly string[] excludedProperties = null;

        MandatoryProperty[] excludedMandatoryProperties;

        NSArray availableMandatoryProperties;

        [Export("availableMandatoryProperties")]
        public NSArray AvailableMandatoryProperties
        {
            get
            {
                if (availableMandatoryProperties == null)
                {
                    // Cached after the first read, so later changes to ExcludedMandatoryProperties
                    // do not alter this list.
                    availableMandatoryProperties =
                    UIHelper.GetEnumValues<MandatoryProperty>(ExcludedMandatoryProperties, null);
                }
                return availableMandatoryProperties;
            }
        }

        public MandatoryProperty[] ExcludedMandatoryProperties
        {
            get
            {
                return excludedMandatoryProperties;
            }
            set
            {
                excludedMandatoryProperties = value;
            }
        }

        #endregion

        public MandatoryPropertyEntity MandatoryPropertyEntity
        {
            get
            {
                return entity;
            }
        }

        public MandatoryPropertyEntityModel(IntPtr handle) : base(handle)
        {
            // Starts with a new entity so the setters have one to write to.
            entity = new MandatoryPropertyEntity();
        }

        public MandatoryPropertyEntityModel(MandatoryPropertyEntity mandatoryPropertyEntity) : base()
        {
            // The entity is held, not copied, so edits through this model change the caller's
            // object.
            entity = mandatoryPropertyEntity;
        }

        [Export("mandatoryProperty")]
        public EnumValueModel MandatoryPropertyValue
        {
            set
            {
                WillChangeValue("mandatoryProperty");
                // A null model, or a Value matching no MandatoryProperty member, stores 0 instead
                // of an undefined enum value.
                if (value == null || !Enum.IsDefined(typeof(MandatoryProperty), value.Value))
                {
                    entity.Property = 0;
                }
                else
                {
                    entity.Property = (MandatoryProperty)value.Value;
                }
                DidChangeValue("mandatoryProperty");
            }
        }

        bool isEqualToSelectedMandatoryProperty(EnumValueModel obj)
        {
            // Matches when the model's integer Value equals the entity's current Property cast to
            // int. obj must be non-null.
            return obj.Value == (int)entity.Property;
        }
    }
}
