/*
 * Writes UI objects to files and reads them back, using XmlSerializer when the type carries
 * SerializationByXMLAttribute and DataContractSerializer otherwise. The versioned methods put the
 * file in the user's temp folder as TypeName_Version.dat, taking the version from
 * SerializationVersionAttribute or "1.0", so changing a type's version makes it use a different
 * file. The Serialize and Deserialize methods catch all exceptions and return false, and the
 * path-taking Serialize always writes XML with no version. A binder resolves serialized type names
 * by loading the named assembly.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Reflection;

namespace BelviLix.Modify.UI.Serialization
{
    #region Serialization Attribute
    // 定义version的attribute
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    sealed class SerializationVersionAttribute : Attribute
    {
        public SerializationVersionAttribute()
        {

        }

        /// <summary>
        /// Inherited = false means a subclass without its own attribute gets "1.0", not its base
        /// class's version.
        /// </summary>
        public string Version { get; set; } = "1.0";
    }

    // 当包含这个attribute后，会使用Xml的序列化，没有则使用DataContract的序列化
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    sealed class SerializationByXMLAttribute : Attribute
    {
        /// <summary>
        /// Declared Inherited = true and checked with Attribute.IsDefined, which searches base
        /// classes, so subclasses of a marked class also use XML.
        /// </summary>
        public SerializationByXMLAttribute()
        {

        }
    }
    #endregion

    sealed class SerializationUtil
    {
        private SerializationUtil()
        {

        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the one instance on first access, even when
        /// threads race.
        /// </summary>
        private static readonly Lazy<SerializationUtil> _instance = new Lazy<SerializationUtil>(() => new SerializationUtil());
        public static SerializationUtil Instance => _instance.Value;
        private string _version = "1.0";

        /// <summary>
        /// 将UI类对象序列化到本地的文件
        /// 获取类中的SerializationVersionAttribute，得到版本号
        /// 如果该类没有SerializationVersionAttribute，则版本号为“1.0”，与下面的类似
        /// [SerializationVersionAttribute(Version = "2.0")]
        /// class SerializationTest
        /// {
        /// }
        /// </summary>
        /// <typeparam name="T">要序列化T的类型</typeparam>
        /// <param name="obj">要序列化的obj类</param>
        /// <returns>成功与否</returns>
        public bool Serialize<T>(T obj)
        {
            try
            {
                // Example: SerializationTest marked Version = "2.0" goes to
                // <temp>\SerializationTest_2.0.dat. The file name uses the runtime type but
                // Deserialize uses typeof(T).Name, so read it back with T equal to that runtime
                // type.
                var version = TryGetVersion(typeof(T));

                var path = Path.GetTempPath();
                var file = Path.Combine(path, obj.GetType().Name + "_" + version + ".dat");

                // FileMode.Create replaces an existing file, so only the latest state is kept.
                using (var sw = new FileStream(file, FileMode.Create))
                {
                    if (Attribute.IsDefined(typeof(T), typeof(SerializationByXMLAttribute)))
                    {
                        var xs = new XmlSerializer(typeof(T));
                        xs.Serialize(sw, obj);
                    }
                    else
                    {
                        var xs = new DataContractSerializer(obj.GetType());
                        xs.WriteObject(sw, obj);
                    }
                    sw.Close();
                }
            }
            catch (Exception)
            {
                // A null obj also ends here, since obj.GetType() throws.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 将UI类对象序列化到本地的文件
        /// </summary>
        /// <typeparam name="T">要序列化T的类型</typeparam>
        /// <param name="obj">要序列化的obj类</param>
        /// <param name="filePathName">目标文件路径</param>
        /// <returns>成功与否</returns>
        public bool Serialize<T>(T obj, string filePathName)
        {
            try
            {
                // No attribute checks here: always XML, at the path as given.
                using (var sw = new FileStream(filePathName, FileMode.Create))
                {
                    var xs = new XmlSerializer(typeof(T));
                    xs.Serialize(sw, obj);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 将存于本地的序列化文件反序列化回类对象
        /// 获取类中的SerializationVersionAttribute，得到版本号
        /// 如果该类没有SerializationVersionAttribute，则版本号为“1.0”，与下面的类似
        /// [SerializationVersionAttribute(Version = "2.0")]
        /// class SerializationTest
        /// {
        /// }
        /// </summary>
        /// <typeparam name="T">要序列化T的类型</typeparam>
        /// <param name="obj">反序列化回来的类对象</param>
        /// <returns>成功与否</returns>
        public bool Deserialize<T>(out T obj) where T : new()
        {
            try
            {
                var version = TryGetVersion(typeof(T));

                var path = Path.GetTempPath();
                var file = Path.Combine(path, typeof(T).Name + "_" + version + ".dat");

                // A missing file makes FileMode.Open throw, which lands in the catch.
                using (var sw = new FileStream(file, FileMode.Open))
                {
                    if (Attribute.IsDefined(typeof(T), typeof(SerializationByXMLAttribute)))
                    {
                        var xs = new XmlSerializer(typeof(T));
                        obj = (T)xs.Deserialize(sw);
                    }
                    else
                    {
                        var xs = new DataContractSerializer(typeof(T));
                        obj = (T)xs.ReadObject(sw);
                    }
                    sw.Close();
                }
            }
            catch (Exception)
            {
                // This fresh T is why new() is required; callers must check the return value to
                // tell it from loaded data.
                obj = new T();

                return false;
            }

            return true;
        }

        private string TryGetVersion(Type t)
        {
            string version = _version;
            var att = (SerializationVersionAttribute)Attribute.GetCustomAttribute(t, typeof(SerializationVersionAttribute));
            if (null != att)
            {
                version = att.Version;
            }

            return version;
        }
    }

    sealed class SerializationUtilBinder : SerializationBinder
    {
        /// <summary>
        /// Assembly.Load throws when the assembly can't be found; GetType returns null when that
        /// assembly lacks the type.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            var assemblyToLoad = Assembly.Load(assemblyName);

            return assemblyToLoad.GetType(typeName);
        }
    }
}
