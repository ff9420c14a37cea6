// Stand-in for the SmartFox 2X client's Sfs2X.Entities.Data object types (library not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public enum SFSDataType
    {
        NULL, BOOL, BYTE, SHORT, INT, LONG, FLOAT, DOUBLE, UTF_STRING, BOOL_ARRAY, BYTE_ARRAY, SHORT_ARRAY, INT_ARRAY,
        LONG_ARRAY, FLOAT_ARRAY, DOUBLE_ARRAY, UTF_STRING_ARRAY, SFS_ARRAY, SFS_OBJECT, CLASS, TEXT
    }

    public class SFSDataWrapper
    {
        public SFSDataWrapper(int type, object data) { Type = type; Data = data; }
        public SFSDataWrapper(SFSDataType type, object data) : this((int)type, data) { }
        public int Type { get; private set; }
        public object Data { get; private set; }
    }

    public interface ISFSObject
    {
        bool IsNull(string key);
        bool ContainsKey(string key);
        string[] GetKeys();
        int Size();
        SFSDataWrapper GetData(string key);
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        int[] GetIntArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSArray GetSFSArray(string key);
        ISFSObject GetSFSObject(string key);
        void Put(string key, SFSDataWrapper val);
        void PutBool(string key, bool val);
        void PutInt(string key, int val);
        void PutUtfString(string key, string val);
        void PutIntArray(string key, int[] val);
        string GetDump(bool format = true);
        string ToJson();
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> data = new Dictionary<string, SFSDataWrapper>();

        public static SFSObject NewInstance() { return new SFSObject(); }

        public static SFSObject NewFromJsonData(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(json) ? "{}" : json))
                return (SFSObject)SFSData.FromJson(doc.RootElement).Data;
        }

        public bool IsNull(string key) { SFSDataWrapper w; return !data.TryGetValue(key, out w) || w.Data == null; }
        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public string[] GetKeys() { return new List<string>(data.Keys).ToArray(); }
        public int Size() { return data.Count; }
        public SFSDataWrapper GetData(string key) { SFSDataWrapper w; return data.TryGetValue(key, out w) ? w : null; }
        public bool GetBool(string key) { return SFSData.Cast<bool>(GetData(key)); }
        public int GetInt(string key) { return SFSData.Cast<int>(GetData(key)); }
        public long GetLong(string key) { return SFSData.Cast<long>(GetData(key)); }
        public float GetFloat(string key) { return SFSData.Cast<float>(GetData(key)); }
        public double GetDouble(string key) { return SFSData.Cast<double>(GetData(key)); }
        public string GetUtfString(string key) { return SFSData.Cast<string>(GetData(key)); }
        public int[] GetIntArray(string key) { return SFSData.Cast<int[]>(GetData(key)); }
        public string[] GetUtfStringArray(string key) { return SFSData.Cast<string[]>(GetData(key)); }
        public ISFSArray GetSFSArray(string key) { return SFSData.Cast<ISFSArray>(GetData(key)); }
        public ISFSObject GetSFSObject(string key) { return SFSData.Cast<ISFSObject>(GetData(key)); }
        public void Put(string key, SFSDataWrapper val) { data[key] = val; }
        public void PutBool(string key, bool val) { Put(key, new SFSDataWrapper(SFSDataType.BOOL, val)); }
        public void PutInt(string key, int val) { Put(key, new SFSDataWrapper(SFSDataType.INT, val)); }
        public void PutUtfString(string key, string val) { Put(key, new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
        public void PutIntArray(string key, int[] val) { Put(key, new SFSDataWrapper(SFSDataType.INT_ARRAY, val)); }
        public string GetDump(bool format = true) { StringBuilder sb = new StringBuilder(); SFSData.Dump(sb, Entries, 1); return sb.ToString(); }
        public string ToJson() { return SFSData.ToJson(new SFSDataWrapper(SFSDataType.SFS_OBJECT, this)); }
        public override string ToString() { return ToJson(); }

        internal IEnumerable<KeyValuePair<string, SFSDataWrapper>> Entries { get { return data; } }
    }

    // JSON in and out, dumps and lenient typed reads shared by SFSObject and SFSArray.
    internal static class SFSData
    {
        public static T Cast<T>(SFSDataWrapper w)
        {
            object v = w == null ? null : w.Data;
            if (v == null) return default(T);
            if (v is T) return (T)v;
            Type t = typeof(T);
            IEnumerable seq = v is string ? null : v as IEnumerable;
            if (t == typeof(ISFSArray) && seq != null)
            {
                SFSArray arr = new SFSArray();
                foreach (object o in seq) arr.Add(o is SFSDataWrapper ? (SFSDataWrapper)o : Wrap(o));
                return (T)(object)arr;
            }
            if (t.IsArray && seq != null)
            {
                List<object> src = new List<object>();
                foreach (object o in seq) src.Add(o is SFSDataWrapper ? ((SFSDataWrapper)o).Data : o);
                Array res = Array.CreateInstance(t.GetElementType(), src.Count);
                for (int i = 0; i < src.Count; i++)
                    res.SetValue(src[i] == null ? null : Convert.ChangeType(src[i], t.GetElementType(), CultureInfo.InvariantCulture), i);
                return (T)(object)res;
            }
            return (T)Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public static SFSDataWrapper Wrap(object o)
        {
            if (o == null) return new SFSDataWrapper(SFSDataType.NULL, null);
            if (o is bool) return new SFSDataWrapper(SFSDataType.BOOL, o);
            if (o is byte) return new SFSDataWrapper(SFSDataType.BYTE, o);
            if (o is short) return new SFSDataWrapper(SFSDataType.SHORT, o);
            if (o is int) return new SFSDataWrapper(SFSDataType.INT, o);
            if (o is long) return new SFSDataWrapper(SFSDataType.LONG, o);
            if (o is float) return new SFSDataWrapper(SFSDataType.FLOAT, o);
            if (o is double) return new SFSDataWrapper(SFSDataType.DOUBLE, o);
            if (o is string) return new SFSDataWrapper(SFSDataType.UTF_STRING, o);
            if (o is ISFSObject) return new SFSDataWrapper(SFSDataType.SFS_OBJECT, o);
            if (o is ISFSArray) return new SFSDataWrapper(SFSDataType.SFS_ARRAY, o);
            return new SFSDataWrapper(SFSDataType.CLASS, o);
        }

        public static SFSDataWrapper FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    SFSObject obj = new SFSObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Put(p.Name, FromJson(p.Value));
                    return new SFSDataWrapper(SFSDataType.SFS_OBJECT, obj);
                case JsonValueKind.Array:
                    List<SFSDataWrapper> items = new List<SFSDataWrapper>();
                    foreach (JsonElement i in e.EnumerateArray()) items.Add(FromJson(i));
                    return TypedArray(items);
                case JsonValueKind.String: return new SFSDataWrapper(SFSDataType.UTF_STRING, e.GetString());
                case JsonValueKind.True: case JsonValueKind.False: return new SFSDataWrapper(SFSDataType.BOOL, e.GetBoolean());
                case JsonValueKind.Number:
                    int i32; long i64;
                    if (e.TryGetInt32(out i32)) return new SFSDataWrapper(SFSDataType.INT, i32);
                    if (e.TryGetInt64(out i64)) return new SFSDataWrapper(SFSDataType.LONG, i64);
                    return new SFSDataWrapper(SFSDataType.DOUBLE, e.GetDouble());
                default: return new SFSDataWrapper(SFSDataType.NULL, null);
            }
        }

        // A JSON array whose items share one simple type becomes that typed array, any other an SFSArray.
        private static SFSDataWrapper TypedArray(List<SFSDataWrapper> items)
        {
            int type = items.Count == 0 ? -1 : items[0].Type;
            foreach (SFSDataWrapper w in items)
            {
                if (w.Type == type) continue;
                bool num = (w.Type == (int)SFSDataType.INT || w.Type == (int)SFSDataType.LONG || w.Type == (int)SFSDataType.DOUBLE)
                    && (type == (int)SFSDataType.INT || type == (int)SFSDataType.LONG || type == (int)SFSDataType.DOUBLE);
                type = num ? Math.Max(type, w.Type) : -1;
                if (type < 0) break;
            }
            switch ((SFSDataType)type)
            {
                case SFSDataType.BOOL: return new SFSDataWrapper(SFSDataType.BOOL_ARRAY, Cast<bool[]>(new SFSDataWrapper(0, items)));
                case SFSDataType.INT: return new SFSDataWrapper(SFSDataType.INT_ARRAY, Cast<int[]>(new SFSDataWrapper(0, items)));
                case SFSDataType.LONG: return new SFSDataWrapper(SFSDataType.LONG_ARRAY, Cast<long[]>(new SFSDataWrapper(0, items)));
                case SFSDataType.DOUBLE: return new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, Cast<double[]>(new SFSDataWrapper(0, items)));
                case SFSDataType.UTF_STRING: return new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, Cast<string[]>(new SFSDataWrapper(0, items)));
            }
            SFSArray arr = new SFSArray();
            foreach (SFSDataWrapper w in items) arr.Add(w);
            return new SFSDataWrapper(SFSDataType.SFS_ARRAY, arr);
        }

        public static string ToJson(SFSDataWrapper w)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter jw = new Utf8JsonWriter(ms)) Write(jw, w.Data);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter jw, object v)
        {
            if (v is SFSDataWrapper) v = ((SFSDataWrapper)v).Data;
            if (v == null) jw.WriteNullValue();
            else if (v is SFSObject)
            {
                jw.WriteStartObject();
                foreach (KeyValuePair<string, SFSDataWrapper> p in ((SFSObject)v).Entries) { jw.WritePropertyName(p.Key); Write(jw, p.Value); }
                jw.WriteEndObject();
            }
            else if (v is SFSArray || (v is Array && !(v is byte[])))
            {
                jw.WriteStartArray();
                foreach (object o in (IEnumerable)v) Write(jw, o);
                jw.WriteEndArray();
            }
            else if (v is Sfs2X.Util.ByteArray) jw.WriteBase64StringValue(((Sfs2X.Util.ByteArray)v).Bytes);
            else if (v is string) jw.WriteStringValue((string)v);
            else if (v is bool) jw.WriteBooleanValue((bool)v);
            else if (v.GetType().IsPrimitive) jw.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else jw.WriteStringValue(v.ToString());
        }

        public static void Dump(StringBuilder sb, IEnumerable<KeyValuePair<string, SFSDataWrapper>> entries, int indent)
        {
            foreach (KeyValuePair<string, SFSDataWrapper> p in entries)
            {
                sb.Append('\n').Append('\t', indent).Append('(').Append(((SFSDataType)p.Value.Type).ToString().ToLowerInvariant()).Append(") ").Append(p.Key).Append(':');
                object v = p.Value.Data;
                if (v is SFSObject) Dump(sb, ((SFSObject)v).Entries, indent + 1);
                else if (v is SFSArray) Dump(sb, ((SFSArray)v).Entries, indent + 1);
                else sb.Append(' ').Append(v is Array ? ToJson(p.Value) : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
        }
    }
}
