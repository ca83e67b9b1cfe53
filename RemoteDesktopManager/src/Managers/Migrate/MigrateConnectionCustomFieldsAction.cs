/*
 * Moves the values of hidden custom fields into their sensitive storage. This only happens on
 * connections that serialize their own meta information and are not sealed. Each of the five fixed
 * custom fields is checked in the same way. Each entry in CustomFieldEntities is then made
 * consistent, so that hidden and Secret go together, before its value is moved. Returns true if
 * any field or entry changed.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateConnectionCustomFieldsAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            bool hasChanged = false;

            //When Global or when sealed we should not migrate
            if (!connection.ShouldSerializeMetaInformation() || connection.SealState == SealState.Sealed)
            {
                return false;
            }

            // A fixed field is migrated only when it is hidden, has no sensitive value yet and has
            // a plain value. Fields that already have a sensitive value are skipped, so a rerun
            // leaves migrated fields alone.
            if (connection.MetaInformation.CustomField1Hidden && string.IsNullOrEmpty(connection.MetaInformation.SafeCustomField1ValueSensitive) && !string.IsNullOrEmpty(connection.MetaInformation.CustomField1Value))
            {
                // The plain CustomField1Value is passed to the setter and is not cleared by this
                // method itself.
                connection.MetaInformation.SetCustomField1ValueOrSensitive(connection.MetaInformation.CustomField1Value);
                hasChanged = true;
            }

            if (connection.MetaInformation.CustomField2Hidden && string.IsNullOrEmpty(connection.MetaInformation.SafeCustomField2ValueSensitive) && !string.IsNullOrEmpty(connection.MetaInformation.CustomField2Value))
            {
                connection.MetaInformation.SetCustomField2ValueOrSensitive(connection.MetaInformation.CustomField2Value);
                hasChanged = true;
            }

            if (connection.MetaInformation.CustomField3Hidden && string.IsNullOrEmpty(connection.MetaInformation.SafeCustomField3ValueSensitive) && !string.IsNullOrEmpty(connection.MetaInformation.CustomField3Value))
            {
                connection.MetaInformation.SetCustomField3ValueOrSensitive(connection.MetaInformation.CustomField3Value);
                hasChanged = true;
            }

            if (connection.MetaInformation.CustomField4Hidden && string.IsNullOrEmpty(connection.MetaInformation.SafeCustomField4ValueSensitive) && !string.IsNullOrEmpty(connection.MetaInformation.CustomField4Value))
            {
                connection.MetaInformation.SetCustomField4ValueOrSensitive(connection.MetaInformation.CustomField4Value);
                hasChanged = true;
            }

            if (connection.MetaInformation.CustomField5Hidden && string.IsNullOrEmpty(connection.MetaInformation.SafeCustomField5ValueSensitive) && !string.IsNullOrEmpty(connection.MetaInformation.CustomField5Value))
            {
                connection.MetaInformation.SetCustomField5ValueOrSensitive(connection.MetaInformation.CustomField5Value);
                hasChanged = true;
            }


            // The three checks run in order for each entry: a visible Secret becomes hidden, a
            // hidden non-Secret becomes Secret, then a hidden entry with a plain value but no
            // sensitive value has that value moved. Because of this order, an unhidden Secret with
            // a plain value is both hidden and migrated in the same pass.
            foreach (var custom in connection.MetaInformation.CustomFieldEntities)
            {
                if (custom.CustomFieldType == CustomFieldType.Secret && custom.CustomFieldHidden == false)
                {
                    custom.CustomFieldHidden = true;
                    hasChanged = true;
                }

                // Together with the check above, this makes hidden and Secret match in both
                // directions. A hidden field of any other type becomes Secret, while a visible
                // non-Secret field is left untouched.
                if (custom.CustomFieldHidden && custom.CustomFieldType != CustomFieldType.Secret)
                {
                    custom.CustomFieldType = CustomFieldType.Secret;
                    hasChanged = true;
                }

                if (custom.CustomFieldHidden && string.IsNullOrEmpty(custom.SafeCustomFieldValueSensitive) && !string.IsNullOrEmpty(custom.CustomFieldValue))
                {
                    custom.SetCustomFieldValueOrSensitive(custom.CustomFieldValue);
                    hasChanged = true;
                }
            }

            return hasChanged;
        }

    }
}
