using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// The named selection sets of the cable tray filling, kept in a file.
    /// </summary>
    [DataContract]
    public class CableTrayFillingConfig
    {
        public CableTrayFillingConfig()
        {
            m_items = new List<CableTrayFillingConfigItem>();
        }

        public IEnumerable<CableTrayFillingConfigItem> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Stores the set in place of the set of the same id, or adds it; a set needs a name.
        /// </summary>
        public bool SaveItem(CableTrayFillingConfigItem item)
        {
            if (String.IsNullOrEmpty(item.Name))
            {
                return false;
            }
            int index = m_items.FindIndex(i => i.Id == item.Id);
            if (index < 0)
            {
                m_items.Add(item);
            }
            else
            {
                m_items[index] = item;
            }
            return true;
        }

        /// <summary>
        /// Drops the set of the id; false when there is none.
        /// </summary>
        public bool DeleteItem(string id)
        {
            return m_items.RemoveAll(i => i.Id == id) > 0;
        }

        /// <summary>
        /// The sets of the file; none when there is no file yet.
        /// </summary>
        public static CableTrayFillingConfig Load(string path)
        {
            if (!File.Exists(path))
            {
                return new CableTrayFillingConfig();
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (CableTrayFillingConfig)sm_serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Writes the sets to the file; false when it can't be written.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                using (FileStream stream = File.Create(path))
                {
                    sm_serializer.WriteObject(stream, this);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static readonly DataContractSerializer sm_serializer = new DataContractSerializer(typeof(CableTrayFillingConfig));

        [DataMember]
        private List<CableTrayFillingConfigItem> m_items;
    }
}
