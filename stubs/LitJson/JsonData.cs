// Stand-in for LitJson's JsonData, JsonType and JsonMapper (parsing handed on to System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonData : IEnumerable
    {
        JsonType type;
        object value;
        Dictionary<string, JsonData> obj;
        List<JsonData> list;

        public JsonData() { }
        public JsonData(bool v) { type = JsonType.Boolean; value = v; }
        public JsonData(int v) { type = JsonType.Int; value = v; }
        public JsonData(long v) { type = JsonType.Long; value = v; }
        public JsonData(double v) { type = JsonType.Double; value = v; }
        public JsonData(string v) { type = JsonType.String; value = v; }

        public bool IsObject => type == JsonType.Object;
        public bool IsArray => type == JsonType.Array;
        public bool IsString => type == JsonType.String;
        public bool IsInt => type == JsonType.Int;
        public bool IsLong => type == JsonType.Long;
        public bool IsDouble => type == JsonType.Double;
        public bool IsBoolean => type == JsonType.Boolean;
        public JsonType GetJsonType() => type;

        public void SetJsonType(JsonType t)
        {
            type = t;
            obj = t == JsonType.Object ? new Dictionary<string, JsonData>() : null;
            list = t == JsonType.Array ? new List<JsonData>() : null;
        }

        Dictionary<string, JsonData> Obj => Ensure(JsonType.Object) ? obj : null;
        List<JsonData> List => Ensure(JsonType.Array) ? list : null;

        bool Ensure(JsonType t)
        {
            if (type == JsonType.None) SetJsonType(t);
            if (type != t) throw new InvalidOperationException("Instance of JsonData is not a " + t);
            return true;
        }

        public int Count => IsArray ? list.Count : IsObject ? obj.Count : throw new InvalidOperationException("JsonData is not a collection");
        public ICollection<string> Keys => Obj.Keys;

        public JsonData this[string key]
        {
            get => Obj[key];
            set => Obj[key] = value;
        }

        public JsonData this[int index]
        {
            get => IsObject ? obj.Values.ElementAt(index) : List[index];
            set { if (IsObject) obj[obj.Keys.ElementAt(index)] = value; else List[index] = value; }
        }

        public bool ContainsKey(string key) => IsObject && obj.ContainsKey(key);
        public bool Contains(object key) => IsObject ? key is string k && obj.ContainsKey(k) : IsArray && list.Contains(key as JsonData ?? Wrap(key));
        public int Add(object v) { List.Add(v as JsonData ?? Wrap(v)); return list.Count - 1; }
        public void Clear() { if (IsObject) obj.Clear(); else if (IsArray) list.Clear(); }
        public bool Remove(object key) => IsObject ? key is string k && obj.Remove(k) : IsArray && list.Remove(key as JsonData ?? Wrap(key));

        public IEnumerator GetEnumerator() => IsObject ? obj.Values.GetEnumerator() : List.GetEnumerator();

        static JsonData Wrap(object v)
        {
            switch (v)
            {
                case null: return null;
                case bool b: return new JsonData(b);
                case int i: return new JsonData(i);
                case long l: return new JsonData(l);
                case float f: return new JsonData((double)f);
                case double d: return new JsonData(d);
                case string s: return new JsonData(s);
                default: throw new ArgumentException("Unable to wrap " + v.GetType() + " with JsonData");
            }
        }

        T Get<T>(JsonType t)
        {
            if (type != t) throw new InvalidCastException("Instance of JsonData doesn't hold a " + t);
            return (T)value;
        }

        public static implicit operator JsonData(bool v) => new JsonData(v);
        public static implicit operator JsonData(int v) => new JsonData(v);
        public static implicit operator JsonData(long v) => new JsonData(v);
        public static implicit operator JsonData(double v) => new JsonData(v);
        public static implicit operator JsonData(string v) => new JsonData(v);
        public static explicit operator bool(JsonData d) => d.Get<bool>(JsonType.Boolean);
        public static explicit operator int(JsonData d) => d.Get<int>(JsonType.Int);
        public static explicit operator long(JsonData d) => d.IsInt ? (int)d.value : d.Get<long>(JsonType.Long);
        public static explicit operator double(JsonData d) => d.Get<double>(JsonType.Double);
        public static explicit operator string(JsonData d) => d == null ? null : d.Get<string>(JsonType.String);

        public override bool Equals(object o) => o is JsonData d && d.type == type && (type == JsonType.Object || type == JsonType.Array ? d.ToJson() == ToJson() : Equals(d.value, value));
        public override int GetHashCode() => value?.GetHashCode() ?? (int)type;

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.String: return (string)value;
                case JsonType.Double: return ((double)value).ToString(CultureInfo.InvariantCulture);
                case JsonType.Object: case JsonType.Array: return ToJson();
                default: return value?.ToString() ?? "";
            }
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            Write(this, sb);
            return sb.ToString();
        }

        static void Write(JsonData d, StringBuilder sb)
        {
            switch (d?.type ?? JsonType.None)
            {
                case JsonType.Object:
                    sb.Append('{');
                    int n = 0;
                    foreach (KeyValuePair<string, JsonData> kv in d.obj)
                    {
                        if (n++ > 0) sb.Append(',');
                        sb.Append(JsonSerializer.Serialize(kv.Key)).Append(':');
                        Write(kv.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d.list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(d.list[i], sb);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String: sb.Append(JsonSerializer.Serialize((string)d.value)); break;
                case JsonType.Boolean: sb.Append((bool)d.value ? "true" : "false"); break;
                case JsonType.Double: sb.Append(((double)d.value).ToString("R", CultureInfo.InvariantCulture)); break;
                case JsonType.None: sb.Append("null"); break;
                default: sb.Append(d.value); break;
            }
        }

        internal static JsonData From(JsonElement e)
        {
            JsonData d = new JsonData();
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    d.SetJsonType(JsonType.Object);
                    foreach (JsonProperty p in e.EnumerateObject()) d.obj[p.Name] = From(p.Value);
                    return d;
                case JsonValueKind.Array:
                    d.SetJsonType(JsonType.Array);
                    foreach (JsonElement i in e.EnumerateArray()) d.list.Add(From(i));
                    return d;
                case JsonValueKind.String: return new JsonData(e.GetString());
                case JsonValueKind.True: return new JsonData(true);
                case JsonValueKind.False: return new JsonData(false);
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i32)) return new JsonData(i32);
                    if (e.TryGetInt64(out long i64)) return new JsonData(i64);
                    return new JsonData(e.GetDouble());
                default: return null;
            }
        }
    }

    public static class JsonMapper
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static JsonData ToObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return JsonData.From(doc.RootElement);
        }

        public static T ToObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
