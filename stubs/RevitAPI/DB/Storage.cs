// Stands in for Revit's extensible storage (Autodesk.Revit.DB.ExtensibleStorage): SchemaBuilder builds a
// Schema kept in a process-wide registry; an Entity holds field values by name and is stored on an element
// with Element.SetEntity. Simplified: values are stored as given (no unit conversion), access levels are
// recorded but not enforced.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// Schemas, fields and entities are plain in-memory objects: a finished schema sits in a static
    /// registry keyed by its GUID, and an entity keeps its values in a dictionary keyed by field
    /// name, checked only against the names of the schema's fields.
    /// </summary>
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public class SchemaBuilder
    {
        readonly Schema schema;
        public SchemaBuilder(Guid guid)
        {
            if (Schema.Lookup(guid) != null) throw new Exceptions.ArgumentException("A schema with this GUID already exists.");
            schema = new Schema(guid);
        }
        public SchemaBuilder SetSchemaName(string name) { schema.SchemaName = name; return this; }
        public SchemaBuilder SetVendorId(string id) { schema.VendorId = id; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel l) { schema.ReadAccessLevel = l; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel l) { schema.WriteAccessLevel = l; return this; }
        internal bool AcceptableName(string name) => !string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        public FieldBuilder AddMapField(string name, Type keyType, Type valueType) => Add(name, valueType, typeof(IDictionary<,>).MakeGenericType(keyType, valueType), keyType);
        FieldBuilder Add(string name, Type type, Type container, Type keyType)
        {
            if (!AcceptableName(name)) throw new Exceptions.ArgumentException("The field name is not acceptable.");
            var f = new Field(schema, name, type, container, keyType);
            schema.fields.Add(f);
            return new FieldBuilder(f);
        }
        public Schema Finish() { Schema.registry[schema.GUID] = schema; return schema; }
    }

    /// <summary>
    /// Has no setters, so a field's documentation, unit type and subschema GUID always keep their
    /// defaults, unlike Revit's FieldBuilder, which offers SetDocumentation, SetUnitType and
    /// SetSubSchemaGUID.
    /// </summary>
    public class FieldBuilder
    {
        readonly Field field;
        internal FieldBuilder(Field f) { field = f; }
    }

    public class Schema
    {
        internal static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();
        internal Schema(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
        internal string SchemaName { get; set; } = "";
        internal string VendorId { get; set; } = "";
        public Guid ApplicationGUID { get; internal set; }
        internal AccessLevel ReadAccessLevel { get; set; } = AccessLevel.Public;
        internal AccessLevel WriteAccessLevel { get; set; } = AccessLevel.Public;
        public string Documentation { get; internal set; } = "";
        public bool IsValidObject => true;
        public static Schema Lookup(Guid guid) => registry.TryGetValue(guid, out var s) ? s : null;
        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);
    }

    public enum ContainerType { Simple = 0, Array = 1, Map = 2 }

    public class Field
    {
        internal Field(Schema schema, string name, Type valueType, Type container, Type keyType)
        {
            Schema = schema; FieldName = name; ValueType = valueType; KeyType = keyType;
            ContainerType = container == null ? ContainerType.Simple : keyType == null ? ContainerType.Array : ContainerType.Map;
        }
        public Schema Schema { get; }
        internal string FieldName { get; }
        internal Type ValueType { get; }
        internal Type KeyType { get; }
        internal ContainerType ContainerType { get; }
        public string Documentation { get; internal set; } = "";
        public UnitType UnitType { get; internal set; } = UnitType.UT_Undefined;
        public Guid SubSchemaGUID { get; internal set; }
        public bool IsValidObject => true;
    }

    public class Entity
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid schemaGuid) { Schema = Schema.Lookup(schemaGuid); }
        public Entity(Entity other) { Schema = other.Schema; values = new Dictionary<string, object>(other.values); }
        public Schema Schema { get; }
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;
        Field Check(string name) => Schema?.GetField(name) ?? throw new Exceptions.ArgumentException($"The field '{name}' is not in the schema.");
        public T Get<T>(string fieldName) { Check(fieldName); return values.TryGetValue(fieldName, out var v) ? (T)Copy(v) : Default<T>(); }
        public T Get<T>(string fieldName, DisplayUnitType unit) => Get<T>(fieldName);
        public T Get<T>(Field field) => Get<T>(field.FieldName);
        public T Get<T>(Field field, DisplayUnitType unit) => Get<T>(field.FieldName);
        static T Default<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(ElementId)) return (T)(object)ElementId.InvalidElementId;
            if (typeof(T) == typeof(XYZ)) return (T)(object)XYZ.Zero;
            if (typeof(T).IsGenericType && !typeof(T).IsValueType)
                return (T)Activator.CreateInstance(typeof(T).IsInterface ? (typeof(T).GetGenericArguments().Length == 2 ? typeof(Dictionary<,>) : typeof(List<>)).MakeGenericType(typeof(T).GetGenericArguments()) : typeof(T));
            return default;
        }
        // containers are copied in and out, as Revit stores values, not references
        public void Set<T>(string fieldName, T value) { Check(fieldName); values[fieldName] = Copy(value); }
        static object Copy(object v)
        {
            var t = v?.GetType();
            if (t == null || !t.IsGenericType || !(v is System.Collections.IEnumerable) || v is string) return v;
            var args = t.GetGenericArguments();
            var copy = Activator.CreateInstance((args.Length == 2 ? typeof(Dictionary<,>) : typeof(List<>)).MakeGenericType(args));
            if (copy is System.Collections.IDictionary d) foreach (System.Collections.DictionaryEntry e in (System.Collections.IDictionary)v) d[e.Key] = e.Value;
            else foreach (var x in (System.Collections.IEnumerable)v) ((System.Collections.IList)copy).Add(x);
            return copy;
        }
        public void Set<T>(string fieldName, T value, DisplayUnitType unit) => Set(fieldName, value);
        public void Set<T>(Field field, T value) => Set(field.FieldName, value);
        public void Set<T>(Field field, T value, DisplayUnitType unit) => Set(field.FieldName, value);
        public void Clear(string fieldName) => values.Remove(fieldName);
        public void Clear(Field field) => values.Remove(field.FieldName);
    }

    public class DataStorage : Element
    {
        internal DataStorage(Document doc) : base(doc) { }
        public static DataStorage Create(Document doc) => doc.AddElement(new DataStorage(doc));
    }
}
