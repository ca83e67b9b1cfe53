/*
 * Turns GeoJSON text into GeoJsonFeature objects. The root may be a FeatureCollection or a single
 * Feature, and any other root type yields an empty list. Each feature gets an id, its Polygon or
 * MultiPolygon rings projected through MapProjection.LatLonToViewport, and its scalar properties.
 * Errors go to PropertyAccessor.ReportWarning and are swallowed: a failing feature is skipped, and
 * a document-level failure returns whatever was parsed before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls.Charts;

/// <summary>
/// Parser for GeoJSON map data.
/// </summary>
internal static class GeoJsonParser
{
    /// <summary>
    /// Parses GeoJSON text and extracts features with their geographic coordinates.
    /// </summary>
    internal static List<GeoJsonFeature> ParseFeatures(string geoJson, string idProperty = "id")
    {
        var features = new List<GeoJsonFeature>();

        try
        {
            using var doc = JsonDocument.Parse(geoJson);
            var root = doc.RootElement;

            // A missing "type" or "features" property throws and ends in the catch below.
            var type = root.GetProperty("type").GetString();

            if (type == "FeatureCollection")
            {
                var featuresArray = root.GetProperty("features");
                foreach (var feature in featuresArray.EnumerateArray())
                {
                    var parsedFeature = ParseFeature(feature, idProperty);
                    if (parsedFeature != null)
                        features.Add(parsedFeature);
                }
            }
            else if (type == "Feature")
            {
                var parsedFeature = ParseFeature(root, idProperty);
                if (parsedFeature != null)
                    features.Add(parsedFeature);
            }
        }
        catch (Exception ex)
        {
            PropertyAccessor.ReportWarning("parsing GeoJSON source", ex);
        }

        return features;
    }

    // https://geojson.org/schema/Feature.json
    private static GeoJsonFeature? ParseFeature(JsonElement feature, string idProperty)
    {
        try
        {
            string? id = null;

            // A numeric id is formatted through double with the invariant culture, so 42 becomes
            // "42". Any other kind but string or null makes GetString throw, and the catch drops
            // the feature.
            if (feature.TryGetProperty("id", out var idElement))
                id = idElement.ValueKind == JsonValueKind.Number ? idElement.GetDouble().ToString(CultureInfo.InvariantCulture) : idElement.GetString();

            if (string.IsNullOrEmpty(id) && feature.TryGetProperty("properties", out var propsForId))
            {
                if (propsForId.ValueKind == JsonValueKind.Object)
                {
                    foreach (var prop in propsForId.EnumerateObject())
                    {
                        // idProperty is matched case-insensitively, and the first matching
                        // property wins.
                        if (string.Equals(prop.Name, idProperty, StringComparison.OrdinalIgnoreCase))
                        {
                            id = prop.Value.ValueKind == JsonValueKind.Number ? prop.Value.GetDouble().ToString(CultureInfo.InvariantCulture) : prop.Value.GetString();
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(id))
                    {
                        // Fallback keys are checked in this fixed order, and the first non-empty
                        // value wins.
                        foreach (var prop in new[] { "NAME", "name", "id", "ISO_A2", "iso_a2", "ISO_A3", "iso_a3" })
                        {
                            if (propsForId.TryGetProperty(prop, out var propVal))
                            {
                                id = propVal.ValueKind == JsonValueKind.Number ? propVal.GetDouble().ToString(CultureInfo.InvariantCulture) : propVal.GetString();
                                if (!string.IsNullOrEmpty(id))
                                    break;
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(id))
                id = "feature_" + feature.GetHashCode();

            // A feature without geometry produces nothing.
            if (!feature.TryGetProperty("geometry", out var geometry))
                return null;

            var geomType = geometry.GetProperty("type").GetString();
            var coordinates = geometry.GetProperty("coordinates");

            var allPolygons = new List<List<List<Point>>>();

            // GeoJSON rings are arrays of positions: [longitude, latitude, optional altitude].
            if (geomType == "Polygon")
            {
                // Ring order is preserved, so the first ring becomes the outer boundary and the
                // rest become holes in GeoJsonFeature.
                var rings = ParseRings(coordinates);
                if (rings.Count > 0)
                    allPolygons.Add(rings);
            }
            else if (geomType == "MultiPolygon")
            {
                // https://geojson.org/schema/MultiPolygon.json
                foreach (var polygon in coordinates.EnumerateArray())
                {
                    var rings = ParseRings(polygon);
                    if (rings.Count > 0)
                        allPolygons.Add(rings);
                }
            }

            // Only string, number and boolean values are kept; nulls, objects and arrays are
            // dropped.
            var properties = new Dictionary<string, object>();
            if (feature.TryGetProperty("properties", out var propsElement) && propsElement.ValueKind == JsonValueKind.Object)
            {
                foreach (var prop in propsElement.EnumerateObject())
                {
                    object? value = null;
                    switch (prop.Value.ValueKind)
                    {
                        case JsonValueKind.String: value = prop.Value.GetString(); break;
                        case JsonValueKind.Number: value = prop.Value.GetDouble(); break;
                        case JsonValueKind.True: value = true; break;
                        case JsonValueKind.False: value = false; break;
                    }
                    if (value != null)
                        properties[prop.Name] = value;
                }
            }

            // Other geometry types, or polygons with no non-empty ring, return null.
            if (allPolygons.Count > 0)
                return new GeoJsonFeature(id, allPolygons, properties);
        }
        catch (Exception ex)
        {
            PropertyAccessor.ReportWarning("parsing GeoJSON feature", ex);
            return null;
        }

        return null;
    }

    // Convert RFC 7946 [longitude,latitude] positions into viewport space.
    private static List<List<Point>> ParseRings(JsonElement coords)
    {
        var rings = new List<List<Point>>();

        foreach (var ring in coords.EnumerateArray())
        {
            var points = new List<Point>();
            foreach (var coord in ring.EnumerateArray())
            {
                var lon = 0.0;
                var lat = 0.0;
                var index = 0;
                // Values after the second, such as altitude, are ignored; a missing value stays 0.
                foreach (var value in coord.EnumerateArray())
                {
                    if (index == 0)
                        lon = value.GetDouble(); // First = longitude
                    if (index == 1)
                        lat = value.GetDouble(); // Second = latitude
                    index++;
                }
                // The projection takes latitude first, the reverse of GeoJSON's position order.
                points.Add(MapProjection.LatLonToViewport(lat, lon));
            }

            // Empty rings are dropped, so a polygon whose rings are all empty is skipped by the
            // caller.
            if (points.Count > 0)
                rings.Add(points);
        }

        return rings;
    }
}
