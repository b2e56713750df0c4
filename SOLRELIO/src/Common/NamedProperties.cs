namespace SOLRELIO.Common
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using SOLRELIO.Util;

    /// <summary>
    /// Set of named connection properties (KEY=VALUE), e.g. PORT, BAUDRATE, ADDRESS, CONNECTION_TYPE.
    /// The indexer behaves like a dictionary: reading a key that is not set throws.
    /// </summary>
    public class NamedProperties : SerializableDictionary<string, string>, IDisposable
    {
        #region --- Constructors ---

        public NamedProperties()
            : base()
        {
        }

        public NamedProperties(IDictionary<string, string> dictionary)
            : base(dictionary)
        {
        }

        #endregion

        #region --- Static Methods ---

        /// <summary>
        /// Splits a connection string of the form "KEY=value;KEY=value;" into properties. Pieces
        /// without '=' are skipped and a repeated key keeps its last value.
        /// </summary>
        public static NamedProperties Split(string connectionString)
        {
            Guard.ArgumentNotNullOrEmptyString(connectionString, "connectionString");

            NamedProperties properties = new NamedProperties();

            foreach (string line in connectionString.Split(new char[] { ';' }))
            {
                string[] pair = line.Split(new char[] { '=' });
                if (pair.Length > 1)
                {
                    properties[pair[0]] = pair[1];
                }
            }

            return properties;
        }

        /// <summary>
        /// Writes the properties back as "KEY=value;KEY=value;", the form Split reads.
        /// </summary>
        public static string ToString(NamedProperties namedProperties)
        {
            Guard.CollectionNotNullOrEmpty(namedProperties, "namedProperties");

            return Join(namedProperties);
        }

        /// <summary>
        /// Expands an address set such as "0-15" or "1,3-5" into the single addresses, in the
        /// order given: "1,3-5" gives 1, 3, 4, 5. A part that is not a number counts as 0, and a
        /// range whose start is above its end adds nothing.
        /// </summary>
        public static List<int> ToList(string addressSet)
        {
            List<int> addresses = new List<int>();

            if (string.IsNullOrEmpty(addressSet))
            {
                return addresses;
            }

            foreach (string part in addressSet.Split(new char[] { ',' }))
            {
                string[] range = part.Split(new char[] { '-' });

                int start;
                int.TryParse(range[0].Trim(), out start);

                int end = start;
                if (range.Length > 1)
                {
                    int.TryParse(range[1].Trim(), out end);
                }

                for (int address = start; address <= end; address++)
                {
                    addresses.Add(address);
                }
            }

            return addresses;
        }

        private static string Join(IEnumerable<KeyValuePair<string, string>> properties)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in properties)
            {
                builder.Append(pair.Key);
                builder.Append("=");
                builder.Append(pair.Value);
                builder.Append(";");
            }
            return builder.ToString();
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Value of the key, or an empty string when the key is not set.
        /// </summary>
        public string GetFailSafeString(string key)
        {
            string value;
            if (key != null && TryGetValue(key, out value) && value != null)
            {
                return value;
            }
            return string.Empty;
        }

        public string GetValueAsString(string key)
        {
            return Convert.ToString(this[key]);
        }

        public int GetAsInteger(string key)
        {
            return Convert.ToInt32(this[key]);
        }

        public override string ToString()
        {
            return Join(this);
        }

        public void Dispose()
        {
            Clear();
        }

        #endregion
    }
}
