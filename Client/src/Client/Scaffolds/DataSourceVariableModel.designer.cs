using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
    public class DataSourceVariableModel : NSObject
    {
        #region Private Variables
        private DataSourceVariable _dataSourceVariable;
        #endregion

        #region Constructors
        public DataSourceVariableModel(IntPtr handle) : base(handle) 
        {
            _dataSourceVariable = new DataSourceVariable();
        }

        public DataSourceVariableModel(DataSourceVariable dataSourceVariable)
        {
            _dataSourceVariable = dataSourceVariable;
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Properties

        [Export("description")]
        public string DataSourceVariableDescription
        {
            get
            {
                if (_dataSourceVariable == null)
                   return null;

                if (_dataSourceVariable.Description == null)
                   return string.Empty;

                return _dataSourceVariable.Description;
            }
            set
            {
                if (_dataSourceVariable.Description != value)
                {
                    WillChangeValue("description");
                    _dataSourceVariable.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("DataSourceVariableDescription");
                }
            }
        }


        [Export("name")]
        public string Name
        {
            get
            {
                if (_dataSourceVariable == null)
                   return null;

                if (_dataSourceVariable.Name == null)
                   return string.Empty;

                return _dataSourceVariable.Name;
            }
            set
            {
                if (_dataSourceVariable.Name != value)
                {
                    WillChangeValue("name");
                    _dataSourceVariable.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");
                }
            }
        }


        [Export("value")]
        public string Value
        {
            get
            {
                if (_dataSourceVariable == null)
                   return null;

                if (_dataSourceVariable.Value == null)
                   return string.Empty;

                return _dataSourceVariable.Value;
            }
            set
            {
                if (_dataSourceVariable.Value != value)
                {
                    WillChangeValue("value");
                    _dataSourceVariable.Value = value;
                    DidChangeValue("value");
                    OnPropertyChanged("Value");
                }
            }
        }

        #endregion
        #region Export Properties Function
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            string [] manualKeys = {};

            if (manualKeys != null)
            {
                if (manualKeys.Contains(key))
                    return false;
            }

            if (key == "description" || key == "name" || key == "value")
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Accessor
        public DataSourceVariable DataSourceVariable
        {
            get
            {
                return _dataSourceVariable;
            }
        }
        #endregion
    }
}
