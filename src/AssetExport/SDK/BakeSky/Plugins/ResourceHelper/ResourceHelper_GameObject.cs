/*
 * Holds the row types and the abstract base every helper derives from. A subclass's Extract scans
 * objects and calls the protected Add methods. Per-frame rows, each stamped with uBox's current
 * frame, gather in dataTab and move to allDataTab in chunks of max_data_count. Per-asset details
 * gather in propertysTab, keyed by size then name. Save moves the last partial chunk to allDataTab
 * and writes the property table to a file under RootPath. SaveRealDataTable writes one chunk to
 * its own numbered file. Every output line joins its fields with "@@" under a "values" header.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using System.IO;
using System;

namespace Braririx.test.autotest.Plugins
{
    public class KGameObjectTag
    {
        public int frame;
        public string tagName;
        public float size;
        public int count;
    }

    public class KResouceTag
    {
        public int frame;
        public string name;
        public float size;
        public int instanceID;

    }
    public class KSkinnedMesh
    {
        public int frame;
        public string objectName;
        public string meshName;
        public float meshSize;
        public int instanceID;
        public int vertexCount;

    }
    public class KMeshCollider
    {
        public int frame;
        public int count;

    }
    public class KGameObject
    {
        public int frame;
        public string name;
        public float size;
        public string tag;
        public int instanceID;

    }

    public class KResouceExtract
    {
        public Texture2D texture2D;
        public float size;
    }

    public abstract class KResource
    {

        /// <summary>
        /// Chunk size: after 25000 rows, allDataTab holds two chunks of 10000 and dataTab holds the
        /// other 5000 until Save.
        /// </summary>
        private const int max_data_count = 10000;
        /// <summary>
        /// Counts rows in the current dataTab chunk and is reset to 0 each time a chunk is moved.
        /// </summary>
        private int instance_index = 0;
        private string rootPath = string.Empty;
        protected string RootPath { get { return rootPath; } }
        private string textTag = string.Empty;
        protected string TextTag { get { return textTag; } }
        /// <summary>
        /// Suffix of the next file SaveRealDataTable writes, starting at 1, so a "Mesh" helper
        /// writes "Mesh_1", then "Mesh_2".
        /// </summary>
        private int textCount = 1;
        protected int TextCount { get { return textCount; } }


        /// <summary>
        /// Outer key is the size in kilobytes and inner key the object name. A name and size pair
        /// holds one record, so objects sharing both keep only the record set first through the
        /// HasExist checks.
        /// </summary>
        protected Dictionary<float, Dictionary<string, object>> propertysTab = new Dictionary<float, Dictionary<string, object>>();
        /// <summary>
        /// Finished chunks of row objects, each list appended whole under a lock on this list.
        /// </summary>
        public List<List<object>> allDataTab = new List<List<object>>();
        protected List<object> dataTab = new List<object>();
        protected List<object> realDataAsyn = new List<object>();

        /// <summary>
        /// The tag names both output files, and the root path comes from uBox when the helper is
        /// built.
        /// </summary>
        public KResource(string textTag)
        {
            this.textTag = textTag;
            rootPath = uBox.Instance.GetPath();
        }

        public abstract void Extract();
        private int GetCurrentFrame()
        {
            return uBox.Instance.GetCurrentFrame();
        }

        /// <summary>
        /// Appends a row to the current chunk and hands the chunk to allDataTab once it reaches
        /// max_data_count rows.
        /// </summary>
        private void AddRealData(object objectData)
        {
            dataTab.Add(objectData);
            instance_index++;
            if (instance_index >= max_data_count)
            {
                instance_index = 0;
                SaveRealDataTableToMem(dataTab);
                // SaveRealDataTableToMem sets dataTab to null, so a fresh list must be assigned
                // here or the next Add would fail.
                dataTab = new List<object>();
            }
        }

        private void SaveRealDataTableToMem()
        {
            SaveRealDataTableToMem(dataTab);
        }
        /// <summary>
        /// Empty or null chunks are dropped. Otherwise the list itself, not a copy, is appended to
        /// allDataTab and dataTab is set to null.
        /// </summary>
        private void SaveRealDataTableToMem(List<object> dataTable)
        {

            if (dataTable == null || dataTable.Count <= 0)
                return;
            lock (allDataTab)
            {
                allDataTab.Add(dataTable);
            }
            dataTab = null;
        }
        /// <summary>
        /// Writes one chunk to RootPath as TextTag_TextCount, one ResourceDataToString line per row
        /// under a "values" header, then empties the given list.
        /// </summary>
        public void SaveRealDataTable(List<object> dataTable)
        {
            if (dataTable == null || dataTable.Count <= 0)
                return;

            string filepath = Path.Combine(RootPath, string.Format("{0}_{1}", TextTag, TextCount));
            using (StreamWriter sw = new StreamWriter(filepath))
            {
                // Incremented once the file is open, so each written chunk gets the next number
                // even if a later write fails.
                textCount++;
                sw.WriteLine("values");
                foreach (object objec in dataTable)
                {
                    sw.WriteLine(ResourceDataToString(objec));
                }
            }
            dataTable.Clear();
            dataTable = null;
        }

        private void SavePropertysTable()
        {
            if (propertysTab == null || propertysTab.Count <= 0)
                return;

            string filepath = Path.Combine(RootPath, string.Format("{0}{1}", TextTag, "Table"));
            using (StreamWriter sw = new StreamWriter(filepath))
            {
                sw.WriteLine("values");
                foreach (float key in propertysTab.Keys)
                {
                    foreach (string name in propertysTab[key].Keys)
                    {
                        // When the subclass returns an empty string the line has only name and
                        // size, e.g. "hero@@12.5".
                        if (!string.IsNullOrEmpty(ToStringProperytTableData(propertysTab[key][name])))
                        {
                            sw.WriteLine(string.Format("{0}@@{1}@@{2}", name, key, ToStringProperytTableData(propertysTab[key][name])));
                        }
                        else
                        {
                            sw.WriteLine(string.Format("{0}@@{1}", name, key));
                        }
                    }
                }
            }
            propertysTab = null;
        }

        /// <summary>
        /// Chooses the line layout from the row's runtime type. KResouceTag gives frame, name, size
        /// and ID. KSkinnedMesh adds the mesh name and vertex count. KGameObject includes the tag,
        /// and KMeshCollider gives frame and count.
        /// </summary>
        private string ResourceDataToString(object objec)
        {
            if (objec is KResouceTag)
            {
                KResouceTag data = (KResouceTag)objec;
                return string.Format("{0}@@{1}@@{2}@@{3}",
                    data.frame,
                    data.name,
                    data.size,
                    data.instanceID
                );
            }
            else if (objec is KSkinnedMesh)
            {
                KSkinnedMesh data = (KSkinnedMesh)objec;
                return string.Format("{0}@@{1}@@{2}@@{3}@@{4}@@{5}",
                    data.frame,
                    data.objectName,
                    data.meshName,
                    data.meshSize,
                    data.instanceID,
                    data.vertexCount
                );
            }
            else if (objec is KGameObject)
            {
                KGameObject data = (KGameObject)objec;
                return string.Format("{0}@@{1}@@{2}@@{3}@@{4}",
                    data.frame,
                    data.name,
                    data.size,
                    data.tag,
                    data.instanceID
                );
            }
            else if (objec is KMeshCollider)
            {
                KMeshCollider data = (KMeshCollider)objec;
                return string.Format("{0}@@{1}",
                    data.frame,
                    data.count
                );
            }
            // Any other type yields an empty string, which SaveRealDataTable writes as a blank
            // line.
            return string.Empty;
        }

        /// <summary>
        /// Creates the inner dictionary for a new size. A second call with the same name and size
        /// replaces the earlier record.
        /// </summary>
        protected void AddProperytTab(string name, float size, object dataObject)
        {
            if (!propertysTab.ContainsKey(size))
            {
                propertysTab[size] = new Dictionary<string, object>();
            }
            propertysTab[size][name] = dataObject;
        }
        /// <summary>
        /// True only when the exact size key and the name under it are both present. A clip of 12.5
        /// KB named "hero" does not match one of 12.6 KB.
        /// </summary>
        protected bool HasExist(string name, float size)
        {
            if (!propertysTab.ContainsKey(size))
            {
                return false;
            }
            if (!propertysTab[size].ContainsKey(name))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each call adds one row stamped with the current frame, whether or not the object was
        /// already in the property table.
        /// </summary>
        protected void AddResourceRealData(string name, float size, int id)
        {
            AddRealData(new KResouceTag
            {
                frame = GetCurrentFrame(),
                name = name,
                size = size,
                instanceID = id
            });
        }

        protected void AddMeshColliderData(int count)
        {

            AddRealData(new KMeshCollider
            {
                frame = GetCurrentFrame(),
                count = count
            });
        }

        protected void AddSkinnedMeshData(string name, string meshName, float size, int vertexCount, int id)
        {
            AddRealData(new KSkinnedMesh
            {
                frame = GetCurrentFrame(),
                objectName = name,
                meshName = meshName,
                meshSize = size,
                instanceID = id,
                vertexCount = vertexCount
            });
        }
        protected void AddGameObjectData(string name, string tag, float size, int id)
        {
            AddRealData(new KGameObject
            {
                frame = GetCurrentFrame(),
                name = name,
                tag = tag,
                size = size,
                instanceID = id
            });
        }

        /// <summary>
        /// Moves the partial chunk first, then writes the property table. Afterwards dataTab and
        /// propertysTab are both null.
        /// </summary>
        public void Save()
        {
            SaveRealDataTableToMem();
            SavePropertysTable();
        }
        /// <summary>
        /// Default used by SavePropertysTable for helpers without an override. It returns the
        /// record's ToString().
        /// </summary>
        public virtual string ToStringProperytTableData(object objectData)
        {
            return objectData.ToString();
        }
        protected virtual void SaveLocalData()
        {
        }
    }
}
