using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Essential tracking information about data
    /// </summary>
    [AngularModelGenerator]
    public class InfoMultipleDataEntity<T> : SaveInfoEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="System.Object"/> class. Required by serializers.
        /// </summary>
        public InfoMultipleDataEntity()
        {}

        /// <summary>
        /// InfoMultipleDataEntity constructor
        /// </summary>
        /// <param name="result">Indicates if the save operation is a successed</param>
        public InfoMultipleDataEntity(BaseResultEntity result) : base(result)
        {}

        /// <summary>
        /// InfoMultipleDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="result">Indicates if the save operation is a success or not</param>
        public InfoMultipleDataEntity(T[] data, BaseResultEntity result) : base(result)
        {
            // A null array becomes empty, so Data is never null after this constructor.
            if (data == null)
            {
                data = new T[] { };
            }

            // Unlike InfoDataEntity, the base copy here carries over the detail fields, Exists and
            // IsWarning as well.
            Data = data;
        }

        /// <summary>
        /// InfoMultipleDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        public InfoMultipleDataEntity(T[] data, SaveResult result)
        {
            // A null array becomes empty, so Data is never null after this constructor.
            if (data == null)
            {
                data = new T[] { };
            }

            Data = data;
            Result = result;            
        }

        /// <summary>
        /// InfoMultipleDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        public InfoMultipleDataEntity(T[] data) : this(data, SaveResult.Success)
        {}

        /// <summary>
        /// The data
        /// </summary>
        public T[] Data { get; set; }
    }
}
