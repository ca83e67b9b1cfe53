namespace Daldevel.RemoteDesktopManager.Business.Entities.Database
{
    using System.Collections.Generic;
    using System;
    using System.Linq;

    public abstract class InventoryGenericEntity : InventoryEntity
    {
        protected InventoryGenericEntity()
        {
        }

        #region IInventoryEntity
        /// <summary>
        /// Creates a dictionary where the keys are field names and the values are their respective values.
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, object> ToFields()
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Returns field name mapped to (value in the argument, value in this instance) for each
        /// differing database field; returns null when the argument is null.
        /// </summary>
        public Dictionary<string, KeyValuePair<object, object>> GetDifferentFieldNames(InventoryGenericEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // Get all the object's properties
            System.Reflection.PropertyInfo[] entityProperties = entity.GetType().GetProperties();
            Dictionary<string, KeyValuePair<object, object>> differentFields = new Dictionary<string, KeyValuePair<object, object>>();
            string[] databaseFields = this.GetDatabaseFields();

            // For each database column name
            for (int i = 0; i < databaseFields.Length; i++)
            {
                string propertyName = databaseFields[i];
                // Keys differ on every scan, so comparing them would flag every field set as
                // changed.
                if (propertyName == "ID" || propertyName == "DeviceID" || propertyName == "ScanID")
                {
                    // We don't compare the ID, ScanID, DeviceID
                    continue;
                }
                // Extract from the properties the property that has the same name as the column
                object actualObject = entityProperties.First(property => property.Name == propertyName).GetValue(entity);
                object expectedObject = entityProperties.First(property => property.Name == propertyName).GetValue(this);
                // The static Equals treats two nulls as equal and compares boxed values by value,
                // so an int 5 equals another 5.
                if (!Equals(actualObject, expectedObject))
                {
                    // Add the different fields into the dictionary
                    differentFields.Add(propertyName, new KeyValuePair<object, object>(actualObject, expectedObject));
                }
            }

            return differentFields;
        }

        /// <summary>
        /// Subclasses must override this, or GetDifferentFieldNames throws NotImplementedException.
        /// </summary>
        protected virtual string[] GetDatabaseFields()
        {
            throw new NotImplementedException();
        }
    }
}
