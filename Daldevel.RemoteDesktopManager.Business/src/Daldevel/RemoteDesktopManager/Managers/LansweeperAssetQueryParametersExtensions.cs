/*
 * Splits a non-custom asset query into pieces that each repeat every condition and take a slice of
 * the types. The pieces are sized so the filter count stays near 100. Custom queries and small
 * queries are returned unchanged as a single piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class LansweeperAssetQueryParametersExtensions
{
    private const int MAX_FILTERS_ALLOWED = 100;
    public static Business.LansweeperAssetQueryParameters[] SplitParameters(this Business.LansweeperAssetQueryParameters parameters)
    {
        if (parameters.IsCustom)
        {
            return [parameters];
        }

        var conditionCount = parameters.Conditions.Length;
        var typesCount = parameters.Types.Length;
        
        if(conditionCount + typesCount <= MAX_FILTERS_ALLOWED)
        {
            return [parameters];
        }

        var types = parameters.Types.ToList();
        var output = new List<Business.LansweeperAssetQueryParameters>();
        
        // For example, 30 conditions and 250 types give a size of 70, so the pieces get 70, 70, 70
        // and 40 types. With 100 or more conditions the size floors at 1.
        var chunkSize = Math.Max(1, MAX_FILTERS_ALLOWED - conditionCount);
        while (types.Count > chunkSize)
        {
            output.Add(new Business.LansweeperAssetQueryParameters
            {
                Conditions = parameters.Conditions,
                Types = types.Take(chunkSize).ToArray()
            });
            
            types.RemoveRange(0, chunkSize);
        }
        
        // The last piece holds whatever the loop leaves, which is at most chunkSize types.
        output.Add(new Business.LansweeperAssetQueryParameters
        {
            Conditions = parameters.Conditions,
            Types = types.ToArray()
        });

        return output.ToArray();
    }
}
