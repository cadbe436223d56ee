/*
 * Writes the embedded manifest resources of an assembly to disk, finds a resource stream by part
 * of its name, and loads assemblies stored as embedded resources. CopyResources decides for each
 * resource through evaluateResourceType, which looks for a marker segment in the name. The
 * segments before the marker become a folder path relative to the current directory, and the
 * segments after it become the file name. Load and Get share the static dictionary dic, keyed by
 * assembly full name, so Get returns an assembly only after Load has added it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TalsaTix.Classes.ResourceFileManager
{
    public class ResourceFileManager
    {
        #region Semmiképp ne bántsuk
        /// <summary>
        /// The switch in evaluateResourceType matches these marker segments exactly; a marker of
        /// the same res-xxxx shape with any other letters causes the resource to be skipped.
        /// </summary>
        private const string _COPY_ALWAYS = "res-caxx";
        private const string _COPY_IfNotExist = "res-cine";
        private const string _CHECK_BROTHERS = "res-cbxx";
        #endregion

        private readonly Assembly _assembly;
        private readonly string[] _resourceNames;
        /// <summary>
        /// Static, so all instances share it; it stays null until the first Load call, and Get
        /// treats null as empty.
        /// </summary>
        private static Dictionary<string, Assembly> dic;

        /// <summary>
        /// With no assembly given, the resources come from the assembly that contains this class;
        /// the name list is read once here and reused by CopyResources and GetStream.
        /// </summary>
        public ResourceFileManager(Assembly assembly = null)
        {
            _assembly = assembly ?? Assembly.GetExecutingAssembly();
            _resourceNames = _assembly.GetManifestResourceNames();
        }

        public void CopyResources(string namespaceName)
        {
            var globalPath = namespaceName;
            var brotherDirsToCopy = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            foreach (var resName in _resourceNames)
            {
                try
                {
                    // Drops the namespace prefix and the dot after it. Example: with namespaceName
                    // "App", "App.Data.res-cine.config.xml" becomes "Data.res-cine.config.xml". A
                    // name shorter than the prefix throws, and the catch below then skips that
                    // resource.
                    var fileName = resName.Substring(globalPath.Length + 1);
                    var resourceTypeIndex = default(int);
                    string[] fileNameParts;
                    var resourceType = evaluateResourceType(fileName, out fileNameParts, out resourceTypeIndex);

                    if (resourceType == ResourceType.None) continue;

                    var curPath = ".";
                    var curFileName = "";

                    // Segments before the marker become folders, and segments after it are
                    // rejoined with dots; the example gives the folder ./Data and the file name
                    // config.xml.
                    for (var i = 0; i < fileNameParts.Length; i++)
                    {
                        if (i == resourceTypeIndex) continue;

                        string context = fileNameParts[i];

                        if (i < resourceTypeIndex)
                            curPath = System.IO.Path.Combine(curPath, context);
                        else
                            curFileName += "." + context;
                    }

                    // Removes the leading dot that was added before the first file-name segment.
                    curFileName = curFileName.Substring(1);

                    var resFilePath = System.IO.Path.Combine(curPath, curFileName);
                    var dir = new DirectoryInfo(curPath);
                    var resourceShouldBeCopied = false;

                    if (resourceType == ResourceType.CopyAlways)
                    {
                        resourceShouldBeCopied = true;
                    }
                    else if (resourceType == ResourceType.CopyIfNotExist)
                    {
                        var fi = new System.IO.FileInfo(resFilePath);
                        if (!fi.Exists) resourceShouldBeCopied = true;
                    }
                    else if (resourceType == ResourceType.CheckBrothers)
                    {
                        // CheckBrothers copies only when the target directory was missing or had no
                        // files in it when first checked in this call.
                        bool dirWasEmpty;
                        // The first result for each directory is kept for the rest of the call.
                        // Once the first sibling is written the directory is no longer empty, so a
                        // fresh check would skip all the others.
                        if (!brotherDirsToCopy.TryGetValue(dir.FullName, out dirWasEmpty))
                        {
                            dirWasEmpty = !dir.Exists || dir.GetFiles().Length == 0;
                            brotherDirsToCopy[dir.FullName] = dirWasEmpty;
                        }
                        if (dirWasEmpty) resourceShouldBeCopied = true;
                    }

                    if (resourceShouldBeCopied)
                    {
                        if (!dir.Exists) dir.Create();
                        using (var stream = _assembly.GetManifestResourceStream(resName))
                        {
                            // The whole resource is read with one Read call into a buffer of its
                            // length, then written over any existing file, since FileMode.Create
                            // truncates.
                            var length = (int) stream.Length;
                            var bytes = new byte[stream.Length];
                            stream.Read(bytes, 0, length);
                            using (var fsDest = new FileStream(resFilePath, FileMode.Create))
                            {
                                fsDest.Write(bytes, 0, length);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the stream of the single resource whose name contains name anywhere as a
        /// substring, or null if none does. If two or more contain it, as "logo.png" would for
        /// "A.logo.png" and "A.big.logo.png", IndexOutOfRangeException is thrown.
        /// </summary>
        public Stream GetStream(string name)
        {
            string resName = null;
            foreach (var resourceName in _resourceNames)
            {
                if (resourceName.IndexOf(name) != -1)
                {
                    if (string.IsNullOrEmpty(resName))
                        resName = resourceName;
                    else
                        throw new IndexOutOfRangeException("A megadott névvel több elem is létezik!");
                }
            }

            return string.IsNullOrEmpty(resName) ? null : _assembly.GetManifestResourceStream(resName);
        }

        /// <summary>
        /// Loads an assembly stored as an embedded resource of this assembly and caches it in dic
        /// under its full name. Loading directly from the bytes is tried first; if that throws, the
        /// bytes are written to fileName in the temp folder and the assembly is loaded from there.
        /// </summary>
        public static void Load(string embeddedResource, string fileName)
        {
            if (dic == null)
                dic = new Dictionary<string, Assembly>();

            byte[] ba = null;
            Assembly asm = null;
            Assembly curAsm = Assembly.GetExecutingAssembly();

            using (Stream stm = curAsm.GetManifestResourceStream(embeddedResource))
            {
                if (stm == null)
                    throw new Exception(embeddedResource + " is not found in Embedded Resources.");

                ba = new byte[(int)stm.Length];
                stm.Read(ba, 0, (int)stm.Length);

                try
                {
                    asm = Assembly.Load(ba);
                    // An exception here, from Assembly.Load or from Add finding the name already
                    // in dic, skips the return and falls through to the temp-file path.
                    dic.Add(asm.FullName, asm);
                    return;

                }
                catch (Exception ex)
                {
					ex.ToString();
                }
            }

            bool fileOk = false;
            string tempFile = "";

            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                // Comparing the SHA-1 hashes of the embedded bytes and of any existing temp file
                // means the file is rewritten only when it is missing or different.
                string hash1 = BitConverter.ToString(sha1.ComputeHash(ba)).Replace("-", string.Empty);
               
                tempFile = Path.GetTempPath() + fileName; 

                if (File.Exists(tempFile))
                {
                    byte[] bb2 = File.ReadAllBytes(tempFile);
                    string hash2 = BitConverter.ToString(sha1.ComputeHash(bb2)).Replace("-", string.Empty);
                    
                    if (hash1 == hash2)
                    {
                        fileOk = true;
                    }
                    else
                    {
                        fileOk = false;
                    }
                }
                else
                {
                    fileOk = false;
                }
            }

            if (!fileOk)
            {
                File.WriteAllBytes(tempFile, ba);
            }

            // Add throws ArgumentException if an assembly with this full name is already cached.
            asm = Assembly.LoadFile(tempFile);
            dic.Add(asm.FullName, asm);
        }

        /// <summary>
        /// Returns the assembly that Load cached under exactly this full name, or null when nothing
        /// matches or nothing has been loaded.
        /// </summary>
        public static Assembly Get(string assemblyFullName)
        {
            if (dic == null || dic.Count == 0) return null;
            
            if (dic.ContainsKey(assemblyFullName))
                return dic[assemblyFullName];
            return null;
        }

        #region resource type stuff
        private enum ResourceType { None, CopyAlways, CopyIfNotExist, CheckBrothers }

        /// <summary>
        /// Finds the first "res-" followed by four lowercase letters in the name and maps it to a
        /// ResourceType; no match or an unknown marker gives None. splitedNames holds the
        /// dot-separated segments, and resDescriptorIndex holds the index of the segment equal to
        /// the marker, or -1 if no segment equals it exactly. When nothing matches, they stay null
        /// and -1.
        /// </summary>
        private static ResourceType evaluateResourceType(string resourceName, out string[] splitedNames, out int resDescriptorIndex)
        {
            resDescriptorIndex = -1;
            splitedNames = null;
            var regex = new Regex("res-[a-z]{4}");
            var m = regex.Match(resourceName);
            if (m.Success)
            {
                var identifier = m.Value;
                splitedNames = resourceName.Split(new[] { '.' });
                resDescriptorIndex = Array.IndexOf(splitedNames, identifier);

                switch (identifier)
                {
                    case _COPY_ALWAYS:
                        return ResourceType.CopyAlways;
                    case _COPY_IfNotExist:
                        return ResourceType.CopyIfNotExist;
                    case _CHECK_BROTHERS:
                        return ResourceType.CheckBrothers;
                }
            }
            else
            {
                return ResourceType.None;
            }

            return ResourceType.None;
        }
        #endregion
    }
}
