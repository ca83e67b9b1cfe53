using System;
using System.Collections.Generic;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The data source kinds the add-data-source windows offer: those this program can edit, that is each data source
    /// class a scaffold model is made from (the model BgalvoTecSourceViewController picks by its constructor), one new
    /// instance of each; then those registered.
    /// </summary>
    public class DataSourceTypeService : IDataSourceTypeService
    {
        private List<BaseConnectionDataSource> dataSourceTypes;

        public string ServiceName => "DataSourceTypeService";

        public BaseConnectionDataSource[] DataSourceTypes => List.ToArray();

        private List<BaseConnectionDataSource> List => dataSourceTypes ??= CreateEditableKinds();

        public void RegisterDataSource(BaseConnectionDataSource dataSource)
        {
            if (dataSource != null && !List.Exists(d => d.GetType() == dataSource.GetType()))
            {
                List.Add(dataSource);
            }
        }

        private static List<BaseConnectionDataSource> CreateEditableKinds()
        {
            var kinds = DescriptorLoader.Types<IConnectionDataSourceModel>(false)
                .SelectMany(t => t.GetConstructors())
                .Select(c => c.GetParameters())
                .Where(p => p.Length == 1 && typeof(BaseConnectionDataSource).IsAssignableFrom(p[0].ParameterType))
                .Select(p => p[0].ParameterType)
                .Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Distinct();
            return DescriptorLoader.Create<BaseConnectionDataSource>(kinds).ToList();
        }
    }
}
