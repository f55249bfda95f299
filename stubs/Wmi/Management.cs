// Stand-in for WMI (System.Management), which Linux lacks: only the members the CALDEMEX
// fingerprint calls. Instances and their properties come from MachineData, which reads this
// machine's /sys, /proc and /etc/machine-id. Named Wmi, so Mono never swaps in its own copy.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string className)
        {
            this.className = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(MachineData.Instances(className));
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return instances.GetEnumerator();
        }
    }

    /// <summary>
    /// One instance: its properties in ordinal name order, and its object path.
    /// </summary>
    public class ManagementObject
    {
        private readonly string path;
        private readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        /// <summary>
        /// Takes name, value pairs; a null value has no source and is left out.
        /// </summary>
        internal ManagementObject(string path, params object[] namesAndValues)
        {
            this.path = path;
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                if (namesAndValues[i + 1] != null)
                    values[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                return values.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(values); }
        }

        public override string ToString()
        {
            return path;
        }
    }

    public class PropertyDataCollection
    {
        private readonly SortedDictionary<string, object> values;

        internal PropertyDataCollection(SortedDictionary<string, object> values)
        {
            this.values = values;
        }

        public PropertyDataEnumerator GetEnumerator()
        {
            return new PropertyDataEnumerator(values.GetEnumerator());
        }

        public class PropertyDataEnumerator
        {
            private SortedDictionary<string, object>.Enumerator inner;

            internal PropertyDataEnumerator(SortedDictionary<string, object>.Enumerator inner)
            {
                this.inner = inner;
            }

            public PropertyData Current
            {
                get { return new PropertyData(inner.Current.Key, inner.Current.Value); }
            }

            public bool MoveNext()
            {
                return inner.MoveNext();
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
