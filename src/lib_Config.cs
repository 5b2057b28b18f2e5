/*
 * Reads and writes UTF-8 text config files in several shapes: rows split on a separator,
 * first-separator key/value pairs, or whole lines. It keeps two static dictionaries, settings and
 * locale strings, that LoadSettings and LoadLangConfig fill. Until they are filled, GetSettings
 * returns the caller's default and GetLocaleString returns a placeholder. It also builds
 * placeholder/value pairs from environment variables, special folders and locale strings. It
 * resolves per-user file and directory paths, seeding them from the default profile folder beside
 * the executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MultiSearch
{
    class lib_Config
    {
        public static string gsDefaultConfSettings = "settings.conf";
        /// <summary>
        /// Ends with a backslash so that a file name can be appended directly.
        /// </summary>
        public static string gsDefaultProfileDir = "default\\";

        /// <summary>
        /// When true, UserAppDataPrepare resolves relative paths under the profile directory
        /// instead of the per-user application data folder.
        /// </summary>
        public static bool gbPortableEdition = false;

        public static string gsDefaultComment = "; This file is generated automatically.";
        /// <summary>
        /// With this separator, a line starting with ';', such as gsDefaultComment, splits to an
        /// empty first field and is dropped by the row readers.
        /// </summary>
        public static char gcDefaultSeparator = ';';
        #region ##### Write config file #####
        /// <summary>
        /// Overwrites the file; each row becomes one line with its fields joined by cSeparator. The
        /// header is written only when it is non-empty.
        /// </summary>
        public static void WriteConfig(List<string[]> lsData, string sConfigFile,
            char cSeparator, string sHeader)
        {
            StreamWriter fConfigFile = new StreamWriter(sConfigFile, false, Encoding.UTF8);
            if (fConfigFile != null)
            {
                try
                {
                    if (sHeader.Length > 0)
                    {
                        fConfigFile.WriteLine(sHeader);
                    }
                    string sSepar = cSeparator.ToString();
                    foreach (string[] asWriteData in lsData)
                    {
                        fConfigFile.WriteLine(String.Join(sSepar, asWriteData));
                    }
                }
                finally
                {
                    fConfigFile.Close();
                }
            }
        }

        /// <summary>
        /// Writes each pair as key, separator, value. The dictionary reader splits only at the
        /// first separator, so a value may contain the separator but a key may not.
        /// </summary>
        public static void WriteConfig(Dictionary<string, string> dData, string sConfigFile, char cSeparator, string sHeader)
        {
            StreamWriter fConfigFile = new StreamWriter(sConfigFile, false, Encoding.UTF8);
            if (fConfigFile != null)
            {
                try
                {
                    if (sHeader.Length > 0)
                    {
                        fConfigFile.WriteLine(sHeader);
                    }
                    string sSepar = cSeparator.ToString();
                    foreach (string sKey in dData.Keys)
                    {
                        fConfigFile.WriteLine(sKey + sSepar + dData[sKey]);
                    }
                }
                finally
                {
                    fConfigFile.Close();
                }
            }
        }

        /// <summary>
        /// Always writes gsDefaultComment as the first line. ReadConfig(string) skips lines
        /// starting with ';', so that comment is not read back.
        /// </summary>
        public static void WriteConfig(string sConfigFile, List<string> lsDatas)
        {
            StreamWriter fConfigFile = new StreamWriter(sConfigFile, false, Encoding.UTF8);
            if (fConfigFile == null)
            {
                return;
            }
            try
            {
                fConfigFile.WriteLine(gsDefaultComment);
                foreach (String sData in lsDatas)
                {
                    fConfigFile.WriteLine(sData);
                }
            }
            finally
            {
                fConfigFile.Close();
            }
        }


        #endregion

        #region ##### Read config file #####
        public static List<string[]> ReadConfig(string sConfigFile, int nMinNumCol)
        {
            return ReadConfig(sConfigFile, nMinNumCol, gcDefaultSeparator);
        }
        
        /// <summary>
        /// Splits each line on every separator and keeps a row only if it has at least nMinNumCol
        /// fields and a non-empty first field. With min 2: "a;b" gives ["a","b"], while "a", an
        /// empty line and ";x" are dropped. A row may hold more fields than the minimum.
        /// </summary>
        public static List<string[]> ReadConfig(string sConfigFile, int nMinNumCol, char cSeparator)
        {
            List<string[]> lsReturn = new List<string[]>();
            
            StreamReader fConfigFile = new StreamReader(sConfigFile, Encoding.UTF8);
            if (fConfigFile != null)
            {
                try
                {
                    while (!fConfigFile.EndOfStream)
                    {
                        string sReadLine = fConfigFile.ReadLine();
                        string[] asReadData = sReadLine.Split(cSeparator);
                        if (asReadData.Length >= nMinNumCol
                            && asReadData[0].Length > 0)
                        {
                            lsReturn.Add(asReadData);
                        }
                    }
                }
                finally
                {
                    fConfigFile.Close();
                }
            }
            return lsReturn;
        }

        public static void ReadConfig(List<string[]> lsAppendToData, string sConfigFile, int nMinNumCol)
        {
            ReadConfig(lsAppendToData, sConfigFile, nMinNumCol, gcDefaultSeparator);
        }
        /* This method copy datas from config file to an already exiting list
         */
        public static void ReadConfig(List<string[]> lsAppendToData, string sConfigFile,
            int nMinNumCol, char cSeparator)
        {
            StreamReader fConfigFile = new StreamReader(sConfigFile, Encoding.UTF8);
            if (fConfigFile != null)
            {
                try
                {
                    while (!fConfigFile.EndOfStream)
                    {
                        string sReadLine = fConfigFile.ReadLine();
                        string[] asReadData = sReadLine.Split(cSeparator);
                        if (asReadData.Length >= nMinNumCol
                            && asReadData[0].Length > 0)
                        {
                            lsAppendToData.Add(asReadData);
                        }
                    }
                }
                finally
                {
                    fConfigFile.Close();
                }
            }
        }

        public static Dictionary<string, string> ReadConfig(string sConfigFile, char cSeparator)
        {
            Dictionary<string, string> sReturn = new Dictionary<string, string>();
            
            StreamReader fConfigFile = new StreamReader(sConfigFile, Encoding.UTF8);
            if (fConfigFile != null)
            {
                try
                {
                    while (!fConfigFile.EndOfStream)
                    {
                        string sReadLine = fConfigFile.ReadLine();
                        int ncSeparPos = sReadLine.IndexOf(cSeparator);
                        if (ncSeparPos > 0)
                        {
                            string sKey = sReadLine.Substring(0, ncSeparPos);
                            string sValue = sReadLine.Substring(ncSeparPos + 1);
                            // Ignore duplicate entries
                            if (!sReturn.ContainsKey(sKey))
                            {
                                sReturn.Add(sKey, sValue);
                            }
                        }
                    }
                }
                finally
                {
                    fConfigFile.Close();
                }
            }
            return sReturn;
        }

        /// <summary>
        /// Returns whole lines, skipping empty ones and ';' comments; no separator is applied.
        /// </summary>
        public static List<string> ReadConfig(string sConfigFile)
        {
            List<string> lsReturn = new List<string>();
            
            StreamReader fConfigFile = new StreamReader(sConfigFile, Encoding.UTF8);
            if (fConfigFile == null)
            {
                return lsReturn;
            }
            try
            {
                while (!fConfigFile.EndOfStream)
                {
                    string sReadLine = fConfigFile.ReadLine();
                    if (sReadLine.Length > 0 && !sReadLine.StartsWith(";"))
                    {
                        lsReturn.Add(sReadLine);
                    }
                }
            }
            finally
            {
                fConfigFile.Close();
            }
            return lsReturn;
        }


        #endregion

        #region ##### Setting variables and handling #####
        private static Dictionary<string, string> gdSettings = null;
        /// <summary>
        /// Reads settings.conf from the executable's folder; GetExecPath supplies the trailing
        /// backslash.
        /// </summary>
        public static void LoadSettings()
        {
            gdSettings = ReadConfig(lib_Config.GetExecPath() + gsDefaultConfSettings, gcDefaultSeparator);
        }
        public static void LoadSettings(string sConfigFile)
        {
            gdSettings = ReadConfig(sConfigFile, gcDefaultSeparator);
        }
        
        /// <summary>
        /// Each row must have at least two fields: the first becomes the key, the second the value,
        /// and any further fields are ignored. The first row for a key wins.
        /// </summary>
        public static Dictionary<string, string> Convert(List<string[]> lsDataToConvert)
        {
            Dictionary<string, string> dlReturn = new Dictionary<string, string>();
            foreach (string[] asDataToConvert in lsDataToConvert)
            {
                // Ignore duplicate entries
                if (!dlReturn.ContainsKey(asDataToConvert[0]))
                {
                    dlReturn.Add(asDataToConvert[0], asDataToConvert[1]);
                }
            }
            return dlReturn;
        }
        
        public static List<string[]> Convert(Dictionary<string, string> dDataToConvert)
        {
            List<string[]> lsReturn = new List<string[]>();
            foreach (string sDatakey in dDataToConvert.Keys)
            {
                string[] sKeyAndValue = { sDatakey, dDataToConvert[sDatakey] };
                lsReturn.Add(sKeyAndValue);
            }
            return lsReturn;
        }
        public static string GetSettings(string sValue, string sDefault)
        {
            if (gdSettings == null || 
                !gdSettings.ContainsKey(sValue))
            {
                return sDefault;
            }
            return gdSettings[sValue];
        }
        /// <summary>
        /// Only the exact text "1" is true; "true" or "yes" give false, not the default.
        /// </summary>
        public static bool GetSettings(string sValue, bool bDefault)
        {
            if (gdSettings == null || 
                !gdSettings.ContainsKey(sValue))
            {
                return bDefault;
            }
            if (gdSettings[sValue] == "1")
            {
                return true;
            }
            return false;
        }
        public static long GetSettings(string sValue, long nDefault)
        {
            if (gdSettings == null ||
                !gdSettings.ContainsKey(sValue))
            {
                return nDefault;
            }
            long nReturnValue = 0;
            if (!long.TryParse(gdSettings[sValue], out nReturnValue))
            {
                return nDefault;
            }
            return nReturnValue;
        }
        /// <summary>
        /// A value that fails to parse gives the default. For example, "3000000000" parses in the
        /// long overload but is out of range here, so this overload returns nDefault.
        /// </summary>
        public static int GetSettings(string sValue, int nDefault)
        {
            if (gdSettings == null ||
                !gdSettings.ContainsKey(sValue))
            {
                return nDefault;
            }
            int nReturnValue = 0;
            if (!int.TryParse(gdSettings[sValue], out nReturnValue))
            {
                return nDefault;
            }
            return nReturnValue;
        }
        #endregion

        #region ##### Locale strings and handling #####
        private static Dictionary<string, string> gdLang = null;
        /// <summary>
        /// Locale files hold one entry per line, so a two-character backslash-n sequence stands for
        /// a line break and is turned into a real newline here.
        /// </summary>
        public static string GetLocaleString(string sItem)
        {
            if (lib_Config.gdLang == null ||
                !lib_Config.gdLang.ContainsKey(sItem))
            {
                return "<missingLanguageItem>";
            }
            return gdLang[sItem].Replace("\\n", "\n");
        }
        /// <summary>
        /// Placeholders are numbered from 1: "${1}" takes sParameters[0]. For example, "Found ${1}
        /// of ${2}" with {"3","10"} gives "Found 3 of 10".
        /// </summary>
        public static string GetLocaleString(string sItem, string[] sParameters)
        {
            string sReturn = lib_Config.GetLocaleString(sItem);
            for (int numPars = 0; numPars < sParameters.Length; numPars++)
            {
                sReturn = sReturn.Replace("${" + (numPars + 1).ToString() + "}", sParameters[numPars]);
            }
            return sReturn;
        }
        public static bool LoadLangConfig(string[] sConfFileLang)
        {
            return LoadLangConfig(sConfFileLang, "${LOCALE}", lib_Config.gcDefaultSeparator);
        }
        /// <summary>
        /// Each candidate path has sVarLocale replaced by the current culture's three-letter
        /// language name, and every existing file is merged in array order. Convert keeps the first
        /// value per key, so earlier files win on duplicate keys. If no file yields a row with at
        /// least two fields, gdLang keeps its previous value and false is returned.
        /// </summary>
        public static bool LoadLangConfig(string[] sConfFileLang, string sVarLocale, char cSeparator)
        {
            List<string[]> lsData = new List<string[]>();

            string sLocaleIso3 = System.Windows.Forms.Application.CurrentCulture.ThreeLetterISOLanguageName;
            // we search for each language file 
            for (int numConfigFile = 0; numConfigFile < sConfFileLang.Length; numConfigFile++)
            {
                string sConfigFileTest = sConfFileLang[numConfigFile].Replace(sVarLocale, sLocaleIso3);
                if (File.Exists(sConfigFileTest))
                {
                    lib_Config.ReadConfig(lsData, sConfigFileTest, 2, cSeparator);
                }
            }
            if (lsData.Count == 0)
            {
                // No language file found
                return false;
            }
            gdLang = lib_Config.Convert(lsData);
            return true;
        }
        #endregion
        #region ##### Generate parameters that can be used inside filenames #####
        /// <summary>
        /// Indexes the {key, value} pairs that AddEnvironment and AddSpecialFolders add.
        /// </summary>
        public enum geSpec
        {
            Key = 0,
            Value
        };
        #region Generate environment variables
        /// <summary>
        /// Keys are wrapped as %NAME%. The catch surrounds the whole loop, so a SecurityException
        /// stops all further additions, while pairs already added stay in the list.
        /// </summary>
        public static void AddEnvironment(List<string[]> lsReturn)
        {
            try
            {
                foreach (System.Collections.DictionaryEntry Item in System.Environment.GetEnvironmentVariables())
                {
                    string[] sKeyAndValue = { "%" + Item.Key + "%", (String)Item.Value };
                    lsReturn.Add(sKeyAndValue);
                }
            }
            catch (System.Security.SecurityException)
            {
                // no environment variables could be retrieved due to lack of permissions
            }
        }
        #endregion
        #region Generate special folders
        /// <summary>
        /// Each folder name has its own try, so one failure skips only that folder. Enum aliases
        /// that share a value get separate entries with the same path. A folder that does not exist
        /// on the system is added with an empty path.
        /// </summary>
        public static void AddSpecialFolders(List<string[]> lsReturn)
        {
            string sSpecFold;

            string[] asSpecialFolderNames = System.Enum.GetNames(typeof(System.Environment.SpecialFolder));
            foreach (string sSpecFoldName in asSpecialFolderNames)
            {
                try
                {
                    sSpecFold = System.Environment.GetFolderPath((System.Environment.SpecialFolder)System.Enum.Parse(typeof(System.Environment.SpecialFolder), sSpecFoldName));
                    string[] sNameAndValue = { "${" + sSpecFoldName + "}", sSpecFold };

                    lsReturn.Add(sNameAndValue);
                }
                catch (System.Security.SecurityException)
                {
                    // one or more special folders could not be retrieved due to lack of permissions
                }
            }
        }
        #endregion
        #region Add all strings of the locale file
        /// <summary>
        /// gdLang must already be loaded by LoadLangConfig; keys become ${lang:key}. Values are
        /// added as stored, without the newline conversion of GetLocaleString.
        /// </summary>
        public static void AddLocaleStrings(List<string[]> lsReturn)
        {
            foreach (string sLangKey in gdLang.Keys)
            {
                string[] sNameAndValue = { "${lang:" + sLangKey + "}", gdLang[sLangKey] };
                lsReturn.Add(sNameAndValue);
            }

        }
        #endregion
        #endregion
        #region User config directory
        public static string UserAppDataFile(string sFile)
        {
            return UserAppDataPrepare(sFile, false);
        }
        public static string UserAppDataDirectory(string sFile)
        {
            return UserAppDataPrepare(sFile, true);
        }
        /// <summary>
        /// Rooted paths are returned unchanged. Otherwise the path lies under the per-user
        /// application data folder, and a missing file or directory is seeded from the default
        /// profile folder beside the executable. An existing user copy is never overwritten. The
        /// path is returned even when nothing exists there yet.
        /// </summary>
        public static string UserAppDataPrepare(string sFile, bool bIsDirectory)
        {
            // in case the given path is absolute, we don't touch it
            if (Path.IsPathRooted(sFile))
            {
                return sFile;
            }
            // for the portable edition, files and directories are stored in the profile directory
            // no copy will be made, the file directly used for that directory
            if (gbPortableEdition)
            {
                // This path resolves against the current working directory, not the executable
                // folder. It is made full because Mono, even with MONO_IOMAP, does not map the
                // backslashes of a relative path when it tests, deletes or moves a file.
                return Path.GetFullPath(gsDefaultProfileDir + sFile);
            }
            
            string sBaseDir = Application.UserAppDataPath;
            if (!sBaseDir.EndsWith("\\"))
            {
                sBaseDir += "\\";
            }
            string sUserAppData = sBaseDir + sFile;

            if (bIsDirectory)
            {
                // Only the parent is created up front; the directory itself exists afterwards only
                // if a default directory was found. Just the files at its top level are copied,
                // not subdirectories.
                if (!Directory.Exists(sUserAppData))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(sUserAppData));
                    // Copies content from default dir of the application
                    string sDefaultFilesPath = lib_Config.GetExecPath() + gsDefaultProfileDir + sFile;
                    if (Directory.Exists(sDefaultFilesPath))
                    {
                        Directory.CreateDirectory(sUserAppData);
                        foreach (string sFromFile in Directory.GetFiles(sDefaultFilesPath))
                        {
                            File.Copy(sFromFile, sUserAppData + "\\" + Path.GetFileName(sFromFile));
                        }
                    }
                }
            }
            else
            {
                // If no default file exists, the parent directory is still created but the
                // returned file does not exist.
                if (!File.Exists(sUserAppData))
                {
                    // Prepare directory
                    Directory.CreateDirectory(Path.GetDirectoryName(sUserAppData));
                    // Copy file from default dir of the application
                    string sDefaultFilePath = lib_Config.GetExecPath() + gsDefaultProfileDir + sFile;
                    if (File.Exists(sDefaultFilePath))
                    {
                        File.Copy(sDefaultFilePath, sUserAppData);
                    }
                }
            }
            return sUserAppData;
        }

        private static string gsGetExecPath = null;
        /* This function returns the full path of a file that is in the path of the main executable of the program.
         * If the given path is already absolute, this will be just given back.
         */
        public static string GetAppFilePath(string sFilename)
        {
            // in case the given path is absolute, we don't touch it
            if (Path.IsPathRooted(sFilename))
            {
                return sFilename;
            }
            return GetExecPath() + sFilename;
        }
        /// <summary>
        /// Computed once and cached in gsGetExecPath; the result always ends with a backslash, so
        /// callers concatenate file names without adding one.
        /// </summary>
        public static string GetExecPath()
        {
            if (gsGetExecPath != null)
            {
                return gsGetExecPath;
            }
            gsGetExecPath = Path.GetDirectoryName(Application.ExecutablePath);
            if (!gsGetExecPath.EndsWith("\\"))
            {
                gsGetExecPath += "\\";
            }
            return gsGetExecPath;
        }
        #endregion
    }
}
