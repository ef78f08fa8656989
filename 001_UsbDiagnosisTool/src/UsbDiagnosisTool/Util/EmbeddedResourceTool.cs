/*
 * Copies a resource embedded in the running assembly to a file on disk. GetEmbeddedStream finds
 * the resource by a substring match on the manifest names, and ExtractEmbeddedResource writes its
 * bytes to outputDir/strTargetName and reports success as a bool.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UsbDiagnosisTool.Util
{
    public class EmbeddedResourceTool
    {
        /// <summary>
        /// Overwrites any existing target file. When no resource matches, the null stream throws on
        /// Length, and the catch turns that into false, as it does with any I/O error.
        /// </summary>
        public static bool ExtractEmbeddedResource(string outputDir, string file, string strTargetName)
        {
            try
            {
                using (var resource = GetEmbeddedStream(file))
                {
                    using (FileStream fileStream = new FileStream(System.IO.Path.Combine(outputDir, strTargetName), FileMode.Create))
                    {
                        for (int i = 0; i < resource.Length; i++)
                        {
                            fileStream.WriteByte((byte)resource.ReadByte());
                        }
                        fileStream.Close();
                    }
                }

                return true;
            }
            catch { }

            return false;
        }

        private static Stream GetEmbeddedStream(string fileName)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Stream resource = null;
            string resourceName = "";
            string[] strList = thisAssembly.GetManifestResourceNames();

            // Takes the first manifest name that contains fileName, so a short name can match a
            // longer resource name.
            foreach (string str in strList)
            {
                if (str.Contains(fileName))
                {
                    resourceName = str;
                    break;
                }
            }

            if (resourceName.Equals(""))
            {
                return null;
            }

            try
            {
                resource = thisAssembly.GetManifestResourceStream(resourceName);
            }
            catch (Exception e)
            {
                if (e is FileNotFoundException)
                {
                    return null;
                }
                else
                    throw;
            }

            return resource;
        }
    }
}
