/*
 * Reads values from chart data items by a plain property name or by a dotted path with integer
 * indexes, then converts them to the type the caller asks for. Plain names resolve through cached
 * PropertyInfo lookups and become compiled expression trees or strongly typed getter delegates.
 * Paths are parsed once, cached by their text, and walked at read time through dictionaries,
 * lists, integer indexers and properties. Every cache is a static concurrent dictionary shared by
 * all callers and threads. Where a failure is caught, it is handed to ReportWarning, which traces
 * each context string once, and the caller gets null, default, NaN or a fallback instead of an
 * exception.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Avalonia.Media;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

internal static class PropertyAccessor
{
    /// <summary>
    /// Used as a set of context strings already traced; the byte value carries nothing. Contexts
    /// embed type and member names, so each distinct type, member and operation warns once per
    /// process.
    /// </summary>
    private static readonly ConcurrentDictionary<string, byte> ReportedWarningKeys = new();
    /// <summary>
    /// Caches parse results keyed by the exact path text, invalid results included, so a malformed
    /// path is parsed only once.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ParsedPropertyPath> ParsedPropertyPaths =
        new(StringComparer.Ordinal);
    /// <summary>
    /// Caches each (type, name) lookup, including misses and unreadable properties, so reflection
    /// runs once per pair.
    /// </summary>
    private static readonly ConcurrentDictionary<PropertyLookupKey, CachedPropertyLookup> PropertyLookups = new();
    /// <summary>
    /// Holds, per type, the first readable indexer taking one int, or null when there is none; null
    /// results stay cached too.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, PropertyInfo?> IntegerIndexers = new();
    /// <summary>
    /// These factory methods are resolved once and later closed over runtime types with
    /// MakeGenericMethod, turning a property getter into a typed delegate wrapped as
    /// Func&lt;object, ...&gt;. They are found by name through nameof, so renaming a factory keeps
    /// the lookup in step.
    /// </summary>
    private static readonly MethodInfo? NumberGetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateNumberGetter), BindingFlags.Static | BindingFlags.NonPublic);
    private static readonly MethodInfo? NullableNumberGetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateNullableNumberGetter), BindingFlags.Static | BindingFlags.NonPublic);
    private static readonly MethodInfo? ObjectGetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateObjectGetter), BindingFlags.Static | BindingFlags.NonPublic);
    private static readonly MethodInfo? Int32GetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateInt32Getter), BindingFlags.Static | BindingFlags.NonPublic);
    private static readonly MethodInfo? DateTimeGetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateDateTimeGetter), BindingFlags.Static | BindingFlags.NonPublic);
    private static readonly MethodInfo? DateTimeOffsetGetterFactory =
        typeof(PropertyAccessor).GetMethod(nameof(CreateDateTimeOffsetGetter), BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>
    /// Returns default both when the value is missing or null and when conversion fails, so callers
    /// cannot tell these cases apart from a real default value; TryGetPropertyValue keeps that
    /// distinction.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static T? GetPropertyValue<T>(object? instance, string propertyName)
    {
        return TryGetPropertyValue(instance, propertyName, out T? value) ? value : default;
    }

    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static bool TryGetPropertyValue<T>(object? instance, string propertyName, out T? value)
    {
        value = default;
        // A null raw value counts as failure even when T is a nullable type.
        if (!TryGetPropertyRawValue(instance, propertyName, out object? rawValue) || rawValue is null)
        {
            return false;
        }

        // The context names both the path and the runtime type, so a failing pair is traced once
        // rather than once per data point.
        return TryConvertValue(rawValue, $"converting property path '{propertyName}' on '{instance?.GetType().Name ?? "null"}'", out value);
    }

    /// <summary>
    /// Builds a reusable getter for items of itemType. Plain names get a typed getter that is built
    /// once. Paths are first checked against declared types, and the returned delegate then walks
    /// the path again on every call. Null comes back for an empty name, a missing property or a
    /// path that is invalid or fails the type check.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static Func<object, T?>? CreateGetter<T>(Type itemType, string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // No '.', '[' or ']' means a single property, so no path walk is needed.
        if (IsSimplePropertyName(propertyName))
        {
            return CreateSimplePropertyGetter<T>(itemType, propertyName);
        }

        ParsedPropertyPath path = GetOrParsePath(propertyName);
        if (!path.IsValid || !PathCanTraverseType(itemType, path))
        {
            return null;
        }

        // The walk uses each item's runtime type, so the type check above only filters; for
        // example "Values[2]" on an item whose list holds two elements yields default for that
        // item.
        return item => GetPropertyValue<T>(item, propertyName);
    }

    /// <summary>
    /// Binds an int property's getter to Func&lt;TItem, int&gt; through CreateInt32Getter closed
    /// over itemType, so no expression compile is needed. Only plain names and properties typed
    /// exactly int (not int?) qualify, and only where dynamic code is supported; otherwise null.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2060",
        Justification = "Creates a cached runtime data-binding delegate; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static Func<object, int>? CreateReflectedInt32Getter(Type itemType, string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || !IsSimplePropertyName(propertyName) ||
            !RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        PropertyInfo? property = GetCachedProperty(itemType, propertyName);
        if (property?.PropertyType != typeof(int) || property.GetMethod is null)
        {
            return null;
        }

        try
        {
            // Invoke wraps exceptions thrown inside the factory, such as a delegate that cannot
            // bind, in TargetInvocationException; any failure here is traced and yields null.
            return (Func<object, int>)(Int32GetterFactory!.MakeGenericMethod(itemType)
                .Invoke(null, new object[] { property.GetMethod })!);
        }
        catch (Exception ex)
        {
            ReportWarning($"creating int getter for '{itemType.Name}.{propertyName}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Compiles a typed lambda that reads the property on TItem and widens it to double; for
    /// example a decimal 1.5m reads as 1.5. It returns null for paths, missing properties, nullable
    /// properties and types outside IsNumericType.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("AOT", "IL3050",
        Justification = "Uses dynamic code only when supported; AOT falls back to the interpreter-safe path.")]
    internal static Func<TItem, double>? CompileDoubleGetter<TItem>(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || !IsSimplePropertyName(propertyName))
        {
            return null;
        }

        PropertyInfo? property = GetCachedProperty(typeof(TItem), propertyName);
        if (property is null)
        {
            return null;
        }

        Type propertyType = property.PropertyType;
        // Nullable numeric properties return null here; this lambda has no NaN mapping for a
        // missing value, unlike CreateNullableNumberGetter.
        if (Nullable.GetUnderlyingType(propertyType) is not null)
        {
            return null;
        }

        Type valueType = propertyType;
        // Only the eleven primitive numeric types accepted by IsNumericType pass, so char, enums
        // and other types return null.
        if (valueType == typeof(bool) || !IsNumericType(valueType))
        {
            return null;
        }

        ParameterExpression item = Expression.Parameter(typeof(TItem), "instance");
        MemberExpression value = Expression.Property(item, property);
        // A double property needs no conversion node.
        Expression converted = valueType == typeof(double)
            ? value
            : Expression.Convert(value, typeof(double));
        var lambda = Expression.Lambda<Func<TItem, double>>(converted, item);

        try
        {
            // Compile emits IL when dynamic code is available; otherwise it builds an interpreted
            // delegate, which runs slower but needs no code generation.
            return RuntimeFeature.IsDynamicCodeSupported
                ? lambda.Compile()
                : lambda.Compile(preferInterpretation: true);
        }
        catch (Exception ex)
        {
            // A retry with the interpreter only makes sense when the first attempt generated code;
            // if it was already interpreting, the same failure would repeat.
            if (!RuntimeFeature.IsDynamicCodeSupported)
            {
                ReportWarning($"compiling getter for '{typeof(TItem).Name}.{propertyName}'", ex);
                return null;
            }

            try
            {
                return lambda.Compile(preferInterpretation: true);
            }
            catch (Exception fallbackEx)
            {
                ReportWarning($"compiling getter for '{typeof(TItem).Name}.{propertyName}'", fallbackEx);
            }
        }

        return null;
    }

    /// <summary>
    /// Same scheme as CompileDoubleGetter, but only properties typed exactly string qualify; no
    /// ToString conversion is applied.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("AOT", "IL3050",
        Justification = "Uses dynamic code only when supported; AOT falls back to the interpreter-safe path.")]
    internal static Func<TItem, string?>? CompileStringGetter<TItem>(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || !IsSimplePropertyName(propertyName))
        {
            return null;
        }

        PropertyInfo? property = GetCachedProperty(typeof(TItem), propertyName);
        // A null property and a non-string property both fail this single comparison.
        if (property?.PropertyType != typeof(string))
        {
            return null;
        }

        ParameterExpression item = Expression.Parameter(typeof(TItem), "instance");
        var lambda = Expression.Lambda<Func<TItem, string?>>(
            Expression.Property(item, property),
            item);

        try
        {
            return RuntimeFeature.IsDynamicCodeSupported
                ? lambda.Compile()
                : lambda.Compile(preferInterpretation: true);
        }
        catch (Exception ex)
        {
            if (!RuntimeFeature.IsDynamicCodeSupported)
            {
                ReportWarning($"compiling getter for '{typeof(TItem).Name}.{propertyName}'", ex);
                return null;
            }

            try
            {
                return lambda.Compile(preferInterpretation: true);
            }
            catch (Exception fallbackEx)
            {
                ReportWarning($"compiling getter for '{typeof(TItem).Name}.{propertyName}'", fallbackEx);
            }
        }

        return null;
    }

    /// <summary>
    /// DateTime counterpart of CreateReflectedInt32Getter; DateTime? properties are rejected
    /// because the type must match exactly.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2060",
        Justification = "Creates a cached runtime data-binding delegate; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static Func<object, DateTime>? CreateReflectedDateTimeGetter(Type itemType, string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || !IsSimplePropertyName(propertyName) ||
            !RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        PropertyInfo? property = GetCachedProperty(itemType, propertyName);
        if (property?.PropertyType != typeof(DateTime) || property.GetMethod is null)
        {
            return null;
        }

        try
        {
            return (Func<object, DateTime>)(DateTimeGetterFactory!.MakeGenericMethod(itemType)
                .Invoke(null, new object[] { property.GetMethod })!);
        }
        catch (Exception ex)
        {
            ReportWarning($"creating DateTime getter for '{itemType.Name}.{propertyName}'", ex);
            return null;
        }
    }

    /// <summary>
    /// DateTimeOffset counterpart of CreateReflectedInt32Getter, with the same exact-type rule.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2060",
        Justification = "Creates a cached runtime data-binding delegate; consumers can avoid trimming issues by providing non-reflection data sources.")]
    internal static Func<object, DateTimeOffset>? CreateReflectedDateTimeOffsetGetter(Type itemType, string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || !IsSimplePropertyName(propertyName) ||
            !RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        PropertyInfo? property = GetCachedProperty(itemType, propertyName);
        if (property?.PropertyType != typeof(DateTimeOffset) || property.GetMethod is null)
        {
            return null;
        }

        try
        {
            return (Func<object, DateTimeOffset>)(DateTimeOffsetGetterFactory!.MakeGenericMethod(itemType)
                .Invoke(null, new object[] { property.GetMethod })!);
        }
        catch (Exception ex)
        {
            ReportWarning($"creating DateTimeOffset getter for '{itemType.Name}.{propertyName}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Tries strategies in order: the bool guard, then a typed numeric delegate when T is double,
    /// then a typed boxing delegate when T is object, and last an expression tree with a
    /// conversion. For example, an int property read as double goes through CreateBoxedNumberGetter
    /// and double.CreateChecked.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static Func<object, T?>? CreateSimplePropertyGetter<T>(Type itemType, string propertyName)
    {
        PropertyInfo? property = GetCachedProperty(itemType, propertyName);
        if (property is null)
        {
            return null;
        }

        // A bool property yields a getter only for bool or bool? targets, so asking for it as
        // double or object returns null.
        if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
        {
            if (typeof(T) != typeof(bool) && typeof(T) != typeof(bool?))
            {
                return null;
            }
        }

        // When dynamic code is unsupported CreateBoxedNumberGetter returns null, and control falls
        // through to the interpreted expression tree below.
        if (typeof(T) == typeof(double))
        {
            Func<object, double>? numberGetter = CreateBoxedNumberGetter(itemType, property);
            if (numberGetter is not null)
            {
                return (Func<object, T?>)(object)numberGetter;
            }
        }

        if (typeof(T) == typeof(object))
        {
            Func<object, object?>? objectGetter = CreateBoxedObjectGetter(itemType, property);
            if (objectGetter is not null)
            {
                return (Func<object, T?>)(object)objectGetter;
            }
        }

        // The parameter is object and is cast to itemType inside, so passing an item of another
        // type makes the delegate throw InvalidCastException; InvokeOrDefault catches that.
        var instance = Expression.Parameter(typeof(object), "instance");
        MemberExpression propertyAccess =
            Expression.Property(Expression.Convert(instance, itemType), property);
        Expression body = propertyAccess;
        // For example, an int property with T = long gets a numeric conversion, while a string
        // property with T = double returns null.
        if (property.PropertyType != typeof(T))
        {
            if (!IsConvertibleType(property.PropertyType, typeof(T)))
            {
                return null;
            }

            try
            {
                // Expression.Convert throws when no conversion exists between the two types; that
                // is traced and no getter is returned.
                body = Expression.Convert(propertyAccess, typeof(T));
            }
            catch (Exception ex)
            {
                ReportWarning($"creating getter for '{itemType.Name}.{propertyName}'", ex);
                return null;
            }
        }

        // With a nullable T such as double?, the conversion targets the nullable type directly.
        var lambda = Expression.Lambda<Func<object, T?>>(body, instance);

        try
        {
            return RuntimeFeature.IsDynamicCodeSupported
                ? lambda.Compile()
                : lambda.Compile(preferInterpretation: true);
        }
        catch (Exception ex)
        {
            if (!RuntimeFeature.IsDynamicCodeSupported)
            {
                ReportWarning($"compiling getter for '{itemType.Name}.{propertyName}'", ex);
                return null;
            }

            try
            {
                return lambda.Compile(preferInterpretation: true);
            }
            catch (Exception fallbackEx)
            {
                ReportWarning($"compiling getter for '{itemType.Name}.{propertyName}'", fallbackEx);
            }
        }

        return null;
    }

    /// <summary>
    /// Closes NumberGetterFactory or NullableNumberGetterFactory over (itemType, underlying value
    /// type) and invokes it with the property's get method. Needs dynamic code because the generic
    /// instantiation is built at runtime.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2060",
        Justification = "Creates a cached runtime data-binding delegate; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("AOT", "IL3050",
        Justification = "Guarded by RuntimeFeature.IsDynamicCodeSupported; AOT falls back to the interpreter-safe path.")]
    private static Func<object, double>? CreateBoxedNumberGetter(Type itemType, PropertyInfo property)
    {
        if (!RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        Type propertyType = property.PropertyType;
        Type valueType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
        if (!IsNumericType(valueType) || property.GetMethod is null)
        {
            return null;
        }

        try
        {
            // For example, an int? property picks the nullable factory with TValue = int, so null
            // reads as NaN and 5 reads as 5.0.
            return (Func<object, double>)((Nullable.GetUnderlyingType(propertyType) is null
                    ? NumberGetterFactory
                    : NullableNumberGetterFactory)!.MakeGenericMethod(itemType, valueType)
                .Invoke(null, new object[] { property.GetMethod })!);
        }
        catch (Exception ex)
        {
            ReportWarning($"creating numeric getter for '{itemType.Name}.{property.Name}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Wraps the getter so its result, boxed when it is a value type, comes back as object; it
    /// returns null without dynamic code or without a get method.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2060",
        Justification = "Creates a cached runtime data-binding delegate; consumers can avoid trimming issues by providing non-reflection data sources.")]
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("AOT", "IL3050",
        Justification = "Guarded by RuntimeFeature.IsDynamicCodeSupported; AOT falls back to the interpreter-safe path.")]
    private static Func<object, object?>? CreateBoxedObjectGetter(Type itemType, PropertyInfo property)
    {
        if (!RuntimeFeature.IsDynamicCodeSupported)
        {
            return null;
        }

        if (property.GetMethod is null)
        {
            return null;
        }

        try
        {
            return (Func<object, object?>)(ObjectGetterFactory!.MakeGenericMethod(itemType, property.PropertyType)
                .Invoke(null, new object[] { property.GetMethod })!);
        }
        catch (Exception ex)
        {
            ReportWarning($"creating object getter for '{itemType.Name}.{property.Name}'", ex);
            return null;
        }
    }

    /// <summary>
    /// Creates an open-instance delegate from the getter, so each call only casts the item and
    /// converts. double.CreateChecked widens any of the listed numeric types; long values beyond
    /// 2^53 lose precision.
    /// </summary>
    private static Func<object, double> CreateNumberGetter<TItem, TValue>(MethodInfo method)
        where TValue : struct, System.Numerics.INumberBase<TValue>
    {
        var getter = (Func<TItem, TValue>)method.CreateDelegate(typeof(Func<TItem, TValue>));
        return item => double.CreateChecked(getter((TItem)item));
    }

    /// <summary>
    /// Same as CreateNumberGetter, but a null value maps to NaN so charts can treat it as a gap.
    /// </summary>
    private static Func<object, double> CreateNullableNumberGetter<TItem, TValue>(MethodInfo method)
        where TValue : struct, System.Numerics.INumberBase<TValue>
    {
        var getter = (Func<TItem, TValue?>)method.CreateDelegate(typeof(Func<TItem, TValue?>));
        return item =>
        {
            TValue? value = getter((TItem)item);
            return value.HasValue ? double.CreateChecked(value.Value) : double.NaN;
        };
    }

    /// <summary>
    /// Returning TValue as object? boxes value types on each call.
    /// </summary>
    private static Func<object, object?> CreateObjectGetter<TItem, TValue>(MethodInfo method)
    {
        var getter = (Func<TItem, TValue>)method.CreateDelegate(typeof(Func<TItem, TValue>));
        return item => getter((TItem)item);
    }

    /// <summary>
    /// The three typed getters below cast the item to TItem and call the bound getter without
    /// boxing the result.
    /// </summary>
    private static Func<object, int> CreateInt32Getter<TItem>(MethodInfo method)
    {
        var getter = (Func<TItem, int>)method.CreateDelegate(typeof(Func<TItem, int>));
        return item => getter((TItem)item);
    }

    private static Func<object, DateTime> CreateDateTimeGetter<TItem>(MethodInfo method)
    {
        var getter = (Func<TItem, DateTime>)method.CreateDelegate(typeof(Func<TItem, DateTime>));
        return item => getter((TItem)item);
    }

    private static Func<object, DateTimeOffset> CreateDateTimeOffsetGetter<TItem>(MethodInfo method)
    {
        var getter = (Func<TItem, DateTimeOffset>)method.CreateDelegate(typeof(Func<TItem, DateTimeOffset>));
        return item => getter((TItem)item);
    }

    /// <summary>
    /// True when T is object, when the source type is assignable to the target, or when both sides
    /// are numeric once nullability is stripped. For example int to double? is true and string to
    /// double is false.
    /// </summary>
    private static bool IsConvertibleType(Type source, Type target)
    {
        if (target == typeof(object) || target.IsAssignableFrom(source))
        {
            return true;
        }

        Type? sourceValueType = Nullable.GetUnderlyingType(source) ?? source;
        Type? targetValueType = Nullable.GetUnderlyingType(target) ?? target;

        return sourceValueType.IsValueType && targetValueType.IsValueType &&
               IsNumericType(sourceValueType) && IsNumericType(targetValueType);
    }

    /// <summary>
    /// Exact type comparison, so bool, char, enums, nint and other numeric types outside this list
    /// are not numeric here.
    /// </summary>
    private static bool IsNumericType(Type type)
    {
        return type == typeof(byte)
               || type == typeof(sbyte)
               || type == typeof(short)
               || type == typeof(ushort)
               || type == typeof(int)
               || type == typeof(uint)
               || type == typeof(long)
               || type == typeof(ulong)
               || type == typeof(float)
               || type == typeof(double)
               || type == typeof(decimal);
    }

    /// <summary>
    /// A value already of type T passes through unchanged. A string target uses ToString, except
    /// for plain object instances, whose ToString gives only a type name. Other targets go through
    /// Convert.ChangeType with the invariant culture, aimed at the underlying type of a Nullable
    /// target; for example int 4 to double? becomes 4.0, and the string "3.5" becomes 3.5 in any
    /// culture.
    /// </summary>
    private static bool TryConvertValue<T>(object rawValue, string context, out T? value)
    {
        if (rawValue is T typedValue)
        {
            value = typedValue;
            return true;
        }

        Type targetType = typeof(T);
        if (targetType == typeof(string))
        {
            if (rawValue.GetType() == typeof(object))
            {
                value = default;
                return false;
            }

            value = (T)(object)rawValue.ToString()!;
            return true;
        }

        try
        {
            // Invalid casts and bad formats (for example "abc" to double) and overflow land in the
            // catch, which traces them under the caller's context and returns false.
            value = (T)Convert.ChangeType(rawValue, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.InvariantCulture)!;
            return true;
        }
        catch (Exception ex)
        {
            value = default;
            ReportWarning(context, ex);
            return false;
        }
    }

    /// <summary>
    /// NaN marks a value that is missing, null or cannot be converted, for example "abc".
    /// </summary>
    internal static double GetDoubleValue(object? instance, string propertyName)
    {
        return TryGetPropertyValue(instance, propertyName, out double value) ? value : double.NaN;
    }

    /// <summary>
    /// Reads a value without converting it. The whole name is first tried as a dictionary key, so a
    /// key such as "a.b" wins over splitting it as a path. Otherwise each segment's name and then
    /// its indexes are applied in turn. A path whose last step yields null still returns true here,
    /// and TryGetPropertyValue rejects that null.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static bool TryGetPropertyRawValue(object? instance, string propertyName, out object? value)
    {
        value = null;
        if (instance is null || string.IsNullOrEmpty(propertyName))
        {
            return false;
        }

        // Called with the string name, so overload resolution picks the object-key version, which
        // only checks dictionaries.
        if (TryGetCollectionItem(instance, propertyName, out value))
        {
            return true;
        }

        ParsedPropertyPath path = GetOrParsePath(propertyName);
        if (!path.IsValid)
        {
            return false;
        }

        // value starts as the instance and each step replaces it with the next level.
        value = instance;
        foreach (PropertyPathSegment segment in path.Segments)
        {
            if (value is null)
            {
                return false;
            }

            // The name is empty when a segment starts with '[', so "[0]" indexes the current value
            // itself.
            if (!string.IsNullOrEmpty(segment.Name) && !TryGetMemberValue(value, segment.Name, out value))
            {
                return false;
            }

            // Several indexes apply in order: "Grid[1][2]" reads Grid, then item 1, then item 2 of
            // that.
            foreach (int index in segment.Indexes)
            {
                if (value is null || !TryGetCollectionItem(value, index, out value))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Any name without these three characters counts as plain, spaces included.
    /// </summary>
    private static bool IsSimplePropertyName(string propertyName)
    {
        return propertyName.IndexOfAny(['.', '[', ']']) < 0;
    }

    /// <summary>
    /// Under contention GetOrAdd may run the parser more than once, but only one result is stored
    /// and returned.
    /// </summary>
    private static ParsedPropertyPath GetOrParsePath(string propertyName)
    {
        return ParsedPropertyPaths.GetOrAdd(propertyName, ParsePropertyPath);
    }

    /// <summary>
    /// Splits the text at dots outside brackets and hands each piece to TryParsePathSegment. For
    /// example "Series[0].Value" becomes "Series[0]" and "Value". Both "a..b" (empty segment) and
    /// "a[0" (unclosed bracket) are invalid.
    /// </summary>
    private static ParsedPropertyPath ParsePropertyPath(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
        {
            return ParsedPropertyPath.Invalid;
        }

        List<PropertyPathSegment> segments = [];
        int segmentStart = 0;
        int bracketDepth = 0;

        // The loop runs one past the end so the final segment is flushed at that virtual position.
        for (int index = 0; index <= propertyName.Length; index++)
        {
            // A dot inside brackets does not split, so "a[1.5]" stays one segment and fails later
            // when the index is parsed.
            if (index == propertyName.Length || (propertyName[index] == '.' && bracketDepth == 0))
            {
                if (bracketDepth != 0 || index == segmentStart)
                {
                    return ParsedPropertyPath.Invalid;
                }

                if (!TryParsePathSegment(propertyName.AsSpan(segmentStart, index - segmentStart), out PropertyPathSegment segment))
                {
                    return ParsedPropertyPath.Invalid;
                }

                segments.Add(segment);
                segmentStart = index + 1;
                continue;
            }

            if (propertyName[index] == '[')
            {
                bracketDepth++;
                continue;
            }

            if (propertyName[index] == ']')
            {
                bracketDepth--;
                // A ']' with no open bracket, as in "a]", is rejected at once.
                if (bracketDepth < 0)
                {
                    return ParsedPropertyPath.Invalid;
                }
            }
        }

        return new ParsedPropertyPath(true, [.. segments]);
    }

    /// <summary>
    /// Accepts an optional name followed by back-to-back "[n]" groups holding non-negative
    /// integers. For example "Items[2][ 3 ]" gives name Items and indexes 2 and 3, while
    /// "Items[2]x" and "Items[]" fail.
    /// </summary>
    private static bool TryParsePathSegment(ReadOnlySpan<char> segmentText, out PropertyPathSegment segment)
    {
        segment = default;

        string? name = null;
        List<int> indexes = [];

        int firstBracket = segmentText.IndexOf('[');
        if (firstBracket < 0)
        {
            name = segmentText.ToString();
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            segment = new PropertyPathSegment(name, Array.Empty<int>());
            return true;
        }

        if (firstBracket > 0)
        {
            name = segmentText[..firstBracket].ToString();
        }

        int current = firstBracket;
        while (current < segmentText.Length)
        {
            // Any text between groups or after the last ']' lands here and fails.
            if (segmentText[current] != '[')
            {
                return false;
            }

            // close is relative to current: -1 means no closing bracket and 1 means empty
            // brackets.
            int close = segmentText[current..].IndexOf(']');
            if (close <= 1)
            {
                return false;
            }

            // This takes only the characters strictly between the brackets; Trim allows spaces
            // around the digits.
            ReadOnlySpan<char> indexText = segmentText.Slice(current + 1, close - 1).Trim();
            // NumberStyles.None accepts digits only, so signs, separators and values above
            // int.MaxValue fail.
            if (!int.TryParse(indexText, NumberStyles.None, CultureInfo.InvariantCulture, out int index) || index < 0)
            {
                return false;
            }

            indexes.Add(index);
            // Moves past the ']' so the next character must open another group or end the segment.
            current += close + 1;
        }

        if (string.IsNullOrEmpty(name) && indexes.Count == 0)
        {
            return false;
        }

        segment = new PropertyPathSegment(name, [.. indexes]);
        return true;
    }

    /// <summary>
    /// Dictionaries are searched by key before properties, so on a dictionary without the key the
    /// name falls back to a property of the dictionary itself, such as Count.
    /// </summary>
    private static bool TryGetMemberValue(object instance, string memberName, out object? value)
    {
        if (TryGetCollectionItem(instance, memberName, out value))
        {
            return true;
        }

        Type instanceType = instance.GetType();
        PropertyInfo? property = GetCachedProperty(instanceType, memberName);
        if (property is null)
        {
            return false;
        }

        try
        {
            // Exceptions from the property getter arrive wrapped in TargetInvocationException;
            // they are traced and the step fails.
            value = property.GetValue(instance);
            return true;
        }
        catch (Exception ex)
        {
            value = null;
            ReportWarning($"reading property '{memberName}' on '{instanceType.Name}'", ex);
            return false;
        }
    }

    /// <summary>
    /// Only dictionaries match here. With generic dictionaries a key of another type, such as the
    /// string "1" against int keys, does not match.
    /// </summary>
    private static bool TryGetCollectionItem(object instance, object index, out object? value)
    {
        if (instance is IDictionary dictionary && dictionary.Contains(index))
        {
            value = dictionary[index]!;
            return true;
        }

        value = null;
        return false;
    }

    /// <summary>
    /// Tries IList (arrays included) first, then a dictionary with an int key, then a reflected int
    /// indexer. Parsed indexes are never negative, so only the upper bound is checked.
    /// </summary>
    private static bool TryGetCollectionItem(object instance, int index, out object? value)
    {
        value = null;

        if (instance is IList list)
        {
            if (index >= list.Count)
            {
                return false;
            }

            value = list[index];
            return true;
        }

        if (instance is IDictionary dictionary && dictionary.Contains(index))
        {
            value = dictionary[index];
            return true;
        }

        Type instanceType = instance.GetType();
        PropertyInfo? indexer = GetIntegerIndexer(instanceType);
        if (indexer is null)
        {
            return false;
        }

        // When no count can be read, the indexer is called anyway and an out-of-range exception is
        // traced rather than thrown.
        if (TryGetCollectionCount(instance, out int count) && index >= count)
        {
            return false;
        }

        try
        {
            value = indexer.GetValue(instance, [index]);
            return true;
        }
        catch (Exception ex)
        {
            ReportWarning($"reading index '{index}' on '{instanceType.Name}'", ex);
            return false;
        }
    }

    /// <summary>
    /// Uses ICollection when available and otherwise a readable public int property named Count;
    /// returns false when neither works.
    /// </summary>
    private static bool TryGetCollectionCount(object instance, out int count)
    {
        if (instance is ICollection collection)
        {
            count = collection.Count;
            return true;
        }

        PropertyInfo? property = GetCachedProperty(instance.GetType(), nameof(ICollection.Count));
        if (property?.PropertyType == typeof(int))
        {
            try
            {
                count = (int)property.GetValue(instance)!;
                return true;
            }
            catch (Exception ex)
            {
                ReportWarning($"reading Count on '{instance.GetType().Name}'", ex);
            }
        }

        count = 0;
        return false;
    }

    /// <summary>
    /// Type.GetProperty matches public instance or static properties by exact case. Ambiguous
    /// matches are traced and cached as misses. Indexers and properties without a getter are cached
    /// as unreadable.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static PropertyInfo? GetCachedProperty(Type type, string propertyName)
    {
        CachedPropertyLookup lookup = PropertyLookups.GetOrAdd(
            new PropertyLookupKey(type, propertyName),
            static key =>
            {
                PropertyInfo? property = null;
                try
                {
                    property = key.Type.GetProperty(key.PropertyName);
                }
                catch (Exception ex) when (ex is AmbiguousMatchException or ArgumentException)
                {
                    ReportWarning($"finding property '{key.PropertyName}' on '{key.Type.Name}'", ex);
                }

                bool isReadable = property is
                {
                    CanRead: true,
                    GetMethod: not null,
                } && property.GetIndexParameters().Length == 0;
                return new CachedPropertyLookup(property, isReadable);
            });

        // This runs on every call for unreadable properties, but ReportWarning traces the message
        // once.
        if (!lookup.IsReadable && lookup.Property is not null)
        {
            ReportWarning($"reading property '{propertyName}' on '{type.Name}'",
                new MissingMethodException(type.FullName, $"get_{propertyName}"));
        }

        // Callers only ever receive properties they can read without index arguments.
        return lookup.IsReadable ? lookup.Property : null;
    }

    /// <summary>
    /// Picks the first public readable property that takes a single int parameter; a lookup failure
    /// is traced and cached as null.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static PropertyInfo? GetIntegerIndexer(Type type)
    {
        return IntegerIndexers.GetOrAdd(type, static t =>
        {
            try
            {
                return t.GetProperties().FirstOrDefault(property =>
                {
                    if (!property.CanRead || property.GetMethod is null)
                    {
                        return false;
                    }

                    ParameterInfo[] parameters = property.GetIndexParameters();
                    return parameters.Length == 1 && parameters[0].ParameterType == typeof(int);
                });
            }
            catch (Exception ex)
            {
                ReportWarning($"finding integer indexer on '{t.Name}'", ex);
                return null;
            }
        });
    }

    /// <summary>
    /// Checks a path against declared types before any item exists. For example "Points[0].Y" on a
    /// type with List&lt;Point&gt; Points resolves Points, then Point, then Y. A dictionary or an
    /// object-typed step ends the check as passing, because only runtime values can decide from
    /// there.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static bool PathCanTraverseType(Type itemType, ParsedPropertyPath path)
    {
        Type currentType = itemType;
        foreach (PropertyPathSegment segment in path.Segments)
        {
            if (!string.IsNullOrEmpty(segment.Name))
            {
                if (IsDictionaryType(currentType))
                {
                    return true;
                }

                PropertyInfo? propertyInfo = GetCachedProperty(currentType, segment.Name);
                if (propertyInfo is null)
                {
                    return false;
                }

                // The declared property type drives the next step, so a property declared as a
                // base type only offers that base type's members.
                currentType = propertyInfo.PropertyType;
            }

            foreach (int index in segment.Indexes)
            {
                if (currentType.IsArray)
                {
                    currentType = currentType.GetElementType() ?? typeof(object);
                }
                else if (typeof(IList).IsAssignableFrom(currentType))
                {
                    // A list with no element type that can be found is treated as object, which
                    // accepts the rest of the path.
                    currentType = GetCollectionItemType(currentType) ?? typeof(object);
                }
                else
                {
                    PropertyInfo? indexer = GetIntegerIndexer(currentType);
                    if (indexer is null)
                    {
                        return false;
                    }

                    currentType = indexer.PropertyType;
                }
            }

            // Once the type is object, the remaining segments cannot be checked and are accepted.
            if (currentType == typeof(object))
            {
                return true;
            }
        }

        return true;
    }

    private static bool IsDictionaryType(Type type)
    {
        return typeof(IDictionary).IsAssignableFrom(type);
    }

    /// <summary>
    /// Arrays give their element type, and single-argument generic types such as List&lt;T&gt; give
    /// their argument. Otherwise the first IEnumerable&lt;T&gt; interface decides, and null comes
    /// back for non-generic collections such as ArrayList.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Uses reflection on runtime types for data binding; consumers can avoid trimming issues by providing non-reflection data sources.")]
    private static Type? GetCollectionItemType(Type collectionType)
    {
        if (collectionType.IsArray)
        {
            return collectionType.GetElementType();
        }

        if (collectionType.IsGenericType && collectionType.GetGenericArguments().Length == 1)
        {
            return collectionType.GetGenericArguments()[0];
        }

        return collectionType.GetInterfaces().FirstOrDefault(interfaceType =>
            interfaceType.IsGenericType &&
            interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
    }

    /// <summary>
    /// Runs a getter built by CreateGetter or a similar method, turning a null getter or a thrown
    /// exception into the fallback; warnings are traced once per warningContext.
    /// </summary>
    internal static T? InvokeOrDefault<T>(Func<object, T?>? getter, object item, string warningContext, T? fallback = default)
    {
        if (getter is null)
        {
            return fallback;
        }

        try
        {
            return getter(item);
        }
        catch (Exception ex)
        {
            ReportWarning(warningContext, ex);
            return fallback;
        }
    }

    /// <summary>
    /// Null yields the fallback without a warning. For example "3.5" converts to 3.5, while a
    /// DateTime throws InvalidCastException, which is traced before the fallback is returned.
    /// </summary>
    internal static double ConvertToDoubleOrDefault(object? obj, string warningContext, double fallback = 0)
    {
        if (obj is null)
            return fallback;

        try
        {
            return Convert.ToDouble(obj, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            ReportWarning(warningContext, ex);
            return fallback;
        }
    }

    /// <summary>
    /// The key is the context alone, so a later exception of another kind in the same context is
    /// not traced. Output goes to whatever Trace listeners are configured.
    /// </summary>
    internal static void ReportWarning(string context, Exception exception)
    {
        if (!ReportedWarningKeys.TryAdd(context, 0))
        {
            return;
        }

        Trace.TraceWarning($"Chart warning in {context}: {exception.GetType().Name}: {exception.Message}");
    }

    /// <summary>
    /// Math.Clamp throws when min exceeds max, so inverted ranges are handled by hand. For example
    /// (5, 10, 2) returns 6, the midpoint. A NaN or infinite bound also lands in the second branch
    /// and returns value, or 0 when value is not finite.
    /// </summary>
    internal static double ClampToRange(double value, double min, double max)
    {
        if (min <= max)
        {
            return Math.Clamp(value, min, max);
        }

        if (!double.IsFinite(min) || !double.IsFinite(max))
        {
            return double.IsFinite(value) ? value : 0;
        }

        return (min + max) / 2;
    }

    /// <summary>
    /// Interpolates each channel linearly after clamping amount to 0..1; the byte cast truncates,
    /// so alpha from 0 to 255 at 0.5 gives 127.
    /// </summary>
    internal static Color BlendColors(Color from, Color to, double amount)
    {
        amount = Math.Clamp(amount, 0, 1);
        byte a = (byte)(from.A + (to.A - from.A) * amount);
        byte r = (byte)(from.R + (to.R - from.R) * amount);
        byte g = (byte)(from.G + (to.G - from.G) * amount);
        byte b = (byte)(from.B + (to.B - from.B) * amount);
        return Color.FromArgb(a, r, g, b);
    }

    private readonly record struct PropertyLookupKey(Type Type, string PropertyName);

    /// <summary>
    /// Property may be set while IsReadable is false, which lets GetCachedProperty warn about a
    /// found but unreadable property.
    /// </summary>
    private readonly record struct CachedPropertyLookup(PropertyInfo? Property, bool IsReadable);

    /// <summary>
    /// Invalid is one shared instance with no segments, so a failed parse can be cached and
    /// returned like any other result.
    /// </summary>
    private readonly record struct ParsedPropertyPath(bool IsValid, PropertyPathSegment[] Segments)
    {
        public static ParsedPropertyPath Invalid { get; } = new(false, Array.Empty<PropertyPathSegment>());
    }

    /// <summary>
    /// Name is null for a segment that starts with '[', and Indexes is empty for a plain name.
    /// </summary>
    private readonly record struct PropertyPathSegment(string? Name, int[] Indexes);
}
