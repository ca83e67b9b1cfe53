/*
 * LinkParents replaces each region's Parent with the matching instance from the same list, so
 * GetRegionPath can then walk Parent links up to the root.
 */
namespace Daldevel.RemoteDesktopManager.Business.NetBox
{
    public static class RegionUtils
    {
        public static List<NestedObject> GetRegionPath(NestedObject region)
        {
            List<NestedObject> list = [];
            while (region is not null)
            {
                // Inserting at the front orders the path root first: for C under B under A, the
                // result is [A, B, C].
                list.Insert(0, region);
                region = region.Parent!;
            }
            return list;
        }

        public static void LinkParents(List<NestedObject> regions)
        {
            // ToDictionary throws if two regions share an Id.
            var byId = regions.ToDictionary(r => r.Id);

            foreach (var region in regions)
            {
                if (region.Parent is not null && byId.TryGetValue(region.Parent.Id, out var parent))
                {
                    region.Parent = parent;
                }
            }
        }
    }
}
