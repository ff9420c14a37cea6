// Stand-in for the SmartFox 2X client's Sfs2X.Entities.Data array types (library not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Sfs2X.Entities.Data
{
    public interface ISFSArray : ICollection
    {
        int Size();
        SFSDataWrapper GetWrappedElementAt(int index);
        int GetInt(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        ISFSArray GetSFSArray(int index);
        ISFSObject GetSFSObject(int index);
        void Add(SFSDataWrapper val);
        void AddSFSArray(ISFSArray val);
        string GetDump(bool format = true);
        string ToJson();
    }

    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> data = new List<SFSDataWrapper>();

        public int Size() { return data.Count; }
        public int Count { get { return data.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public SFSDataWrapper GetWrappedElementAt(int index) { return index >= 0 && index < data.Count ? data[index] : null; }
        public int GetInt(int index) { return SFSData.Cast<int>(GetWrappedElementAt(index)); }
        public double GetDouble(int index) { return SFSData.Cast<double>(GetWrappedElementAt(index)); }
        public string GetUtfString(int index) { return SFSData.Cast<string>(GetWrappedElementAt(index)); }
        public ISFSArray GetSFSArray(int index) { return SFSData.Cast<ISFSArray>(GetWrappedElementAt(index)); }
        public ISFSObject GetSFSObject(int index) { return SFSData.Cast<ISFSObject>(GetWrappedElementAt(index)); }
        public void Add(SFSDataWrapper val) { data.Add(val); }
        public void AddSFSArray(ISFSArray val) { Add(new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
        public string GetDump(bool format = true) { StringBuilder sb = new StringBuilder(); SFSData.Dump(sb, Entries, 1); return sb.ToString(); }
        public string ToJson() { return SFSData.ToJson(new SFSDataWrapper(SFSDataType.SFS_ARRAY, this)); }
        public override string ToString() { return ToJson(); }
        public void CopyTo(Array array, int index) { foreach (object o in this) array.SetValue(o, index++); }
        public IEnumerator GetEnumerator() { foreach (SFSDataWrapper w in data) yield return w.Data; }

        internal IEnumerable<KeyValuePair<string, SFSDataWrapper>> Entries
        {
            get { for (int i = 0; i < data.Count; i++) yield return new KeyValuePair<string, SFSDataWrapper>(i.ToString(), data[i]); }
        }
    }
}
