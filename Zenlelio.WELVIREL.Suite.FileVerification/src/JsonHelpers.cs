/*
 * Builds a canonical JSON string from a JsonNode, using a JSON Schema to guide it.
 * CanonicalizeNode walks the tree and sends objects, arrays and scalars to their own handlers,
 * handing each child the matching sub-schema: "properties"[key] for members and "items" for
 * elements. Objects come out in ordinal key order. A member that is not required is left out when
 * it equals its schema "default". Scalars are rebuilt in one fixed form, so numbers that don't fit
 * Int64 become invariant-culture strings.
 */
using System.Linq;
using System.Text.Json.Nodes;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

internal static class JsonHelpers
{
    public static string ToCanonicalJsonString(this JsonNode jsonNode, string jsonSchema, bool writeIndented = false)
    {
        // The schema text must parse to a JSON object. If it parses to null, no defaults are
        // pruned and no sub-schemas are passed down.
        var schemaObject = JsonNode.Parse(jsonSchema)?.AsObject();
        var sortedNode = CanonicalizeNode(jsonNode, schemaObject);
        return sortedNode.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = writeIndented });
    }

    private static JsonNode? CanonicalizeNode(JsonNode? jsonNode, JsonObject? schemaObject)
    {
        return jsonNode switch
        {
            JsonObject obj => CanonicalizeObject(obj, schemaObject),
            JsonArray array => CanonicalizeArray(array, schemaObject),
            JsonValue val => CanonicalizeValue(val),
            _ => jsonNode?.DeepClone() // fallback
        };
    }

    private static JsonObject CanonicalizeObject(JsonObject obj, JsonObject? schemaObject)
    {
        var sortedObject = new JsonObject();
        // When the schema has no "required" array, the set is empty, so only the default
        // comparison decides whether a member is kept.
        var requiredSet = schemaObject?["required"]?.AsArray().Select(x => x.GetValue<string>()).ToHashSet() ?? new HashSet<string>();
        var properties = schemaObject?["properties"]?.AsObject();

        // Ordinal ordering makes the output independent of the input order and of culture; for
        // example "B" sorts before "a" because uppercase code points are lower.
        foreach (var (key, value) in obj.OrderBy(p => p.Key, StringComparer.Ordinal))
        {
            JsonNode? defaultValue = null;
            JsonObject? propSchema = null;

            if (properties is not null && properties.TryGetPropertyValue(key, out var prop))
            {
                defaultValue = prop?["default"];
                propSchema = prop as JsonObject;
            }

            var canonicalValue = CanonicalizeNode(value, propSchema);
                        // A member is kept when it is required, when it has no default, when its
                        // canonical value is JSON null, or when it differs from the default. With
                        // default 5, a non-required value of 5 is dropped and 6 is kept.
                        if (requiredSet.Contains(key) || defaultValue is null || canonicalValue is null || !JsonNodesEqual(canonicalValue, defaultValue))
            {
                sortedObject[key] = canonicalValue;
            }
        }

        return sortedObject;
    }

    private static JsonArray CanonicalizeArray(JsonArray array, JsonObject? schemaObject)
    {
        var sortedArray = new JsonArray();
        // Only an object-valued "items" is passed on; any other form of "items" leaves the
        // elements without a schema.
        var itemsSchema = schemaObject?["items"] as JsonObject;

        foreach (var item in array)
        {
            // A JSON null element reaches the fallback branch of CanonicalizeNode and is added
            // back as null.
            sortedArray.Add(CanonicalizeNode(item!, itemsSchema));
        }

        return sortedArray;
    }

    private static JsonNode CanonicalizeValue(JsonValue val)
    {
        // Values that came from parsing are backed by a JsonElement. Values built from CLR objects
        // take the second switch below.
        if(val.TryGetValue<System.Text.Json.JsonElement>(out var element))
        {
            return element.ValueKind switch
            {
                System.Text.Json.JsonValueKind.String => JsonValue.Create(element.GetString()),
                System.Text.Json.JsonValueKind.Number => element.TryGetInt64(out var i64)
                    ? JsonValue.Create(i64)
                    : element.TryGetDouble(out var dbl)
                        ? JsonValue.Create(dbl.ToString("R", System.Globalization.CultureInfo.InvariantCulture))
                        : JsonValue.Create(element.GetRawText()),
                System.Text.Json.JsonValueKind.True => JsonValue.Create(true),
                System.Text.Json.JsonValueKind.False => JsonValue.Create(false),
                System.Text.Json.JsonValueKind.Null => null, // JSON null
                _ => val.DeepClone() // fallback
            };
        }
        
        // Int, long, string and bool keep their JSON types. Double and float become "R" strings
        // and decimal becomes an invariant string; for example 1.5 becomes "1.5". Any other CLR
        // type throws NotSupportedException.
        return val.GetValue<object>() switch
        {
            string s => JsonValue.Create(s),
            int i => JsonValue.Create(i),
            long l => JsonValue.Create(l),
            double d => JsonValue.Create(d.ToString("R", System.Globalization.CultureInfo.InvariantCulture)),
            float f => JsonValue.Create(f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)),
            decimal m => JsonValue.Create(m.ToString(System.Globalization.CultureInfo.InvariantCulture)),
            bool b => JsonValue.Create(b),
            null => null,
            _ => throw new NotSupportedException($"Type {val.GetValue<object>()!.GetType().Name} is not supported.")
        };

    }

    private static bool JsonNodesEqual(JsonNode x, JsonNode y)
    {
        // Normalize both to JSON string, then compare
        var xJson = x?.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = false });
        // The comparison is textual, so equal numbers written differently, or a number and its
        // string form, count as different.
        var yJson = y?.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = false });
        return xJson == yJson;
    }
}
