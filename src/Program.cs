using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Globalization;

namespace MultiSearch
{
	/// <summary>
	/// Holds application-wide settings read once at startup. frmMain and the search threads read
	/// them afterwards.
	/// </summary>
	static class Program
	{
		#region Static variables

		public static lib_Log glGlobal = new lib_Log();
		public static string gsUserAgent;

		public static List<string[]> glsSpec = new List<string[]>();
		public static List<string[]> glsSearchType = new List<string[]>();
		/// <summary>
		/// These are the minimum column counts passed to ReadConfig for each configuration list.
		/// </summary>
		public static int gnConfMinColSearchTypes = 3;
		public static int gnConfMinColExcludedSites = 1;
		public static int gnConfMinColExcludedTitles = 2;

		/// <summary>
		/// Limit the total number of results
		/// </summary>
		public static int gnMaxNbResultsTotal;
		/// <summary>
		/// Limit the number of results by site
		/// </summary>
		public static int gnMaxNbResultsPerSite;
		/// <summary>
		/// Default number of results, equal or less than gnMaxNbResultsTotal
		/// </summary>
		public static int gnDefaultNbResults;
		public static char gcConfigSeparator;
		public static string gsExportFilename;
		public static string gsExportInvalidChars;	// list of invalid chars for replacement with '-'
		public static bool gbAllowEmptySearch;
		public static int gnMsecBetweenRequests;
		public static bool gbShowFullURL;
		public static string gsResultRow;
		public static string gsDirSearchTypes;
		public static bool gbStop;
		public static string gsDefaultSearch;
		public static bool gbDisableMultiThreading;

		public static string gsConfMain;
		public static string gsConfSearchTypes;
		public static string gsConfExcludedSites;
		public static string gsConfExcludedTitles;
		public static string gsConfDirTypeDefinitions;
		#endregion

		#region Static Void Main
		
		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				// IO library uses this
				lib_Config.gbPortableEdition = true;
				lib_FileCsv.gsExportSeparator = ",";
				// When the culture uses "," as its decimal separator, exported CSV uses ";" so
				// that numbers do not split into extra columns.
				if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(',') > -1)
					lib_FileCsv.gsExportSeparator = ";";

				// default log file path
				lib_Log.gsLogFile = lib_Config.UserAppDataFile(lib_Log.gsLogFile);

				// add environment variables and special folders as specs
				lib_Config.AddEnvironment(glsSpec);
				lib_Config.AddSpecialFolders(glsSpec);

				// read settings from file and initialize paths
				// this will also setup the file language
				if (LoadSettings() == false) return;

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new frmMain());
				
				// This runs only after the main form closes normally. TrackEnd in the finally
				// block runs on every exit path.
				glGlobal.CheckCall(true);
			}
			catch (Exception ex)
			{
				glGlobal.ShowDialogUnhandled(ex);
			}
			finally
			{
				glGlobal.TrackEnd();
			}
		}
		
		#endregion

		#region Static void Load
		
		/// <summary>
		/// The main settings file is read before the language file. Format is same as language files.
		/// This method reads the main settings file, and initializes other config file paths also used by frmMain.
		/// If language file is invalid or not found, error is displayed.
		/// Language loaded after setup, so error message for setup error is in english.
		/// </summary>
		public static bool LoadSettings()
		{
			// These messages stay in English because they can be shown before any language file
			// has loaded.
			string sErrorMessage = "No language file has been found.\n\nPlease reinstall the application.";
			string sErrorMessageFormat = "The file '${1}' has an incorrect format.\n\nPlease reinstall the application.";
			string sErrorMessageNoSetting = "The file '${1}' was not found.\n\nPlease reinstall the application.";

			char cLangSeparator = ';';
			string sConfigFileError = "(no file)";

			try
			{
				// setup default settings file name for FileNotFoundException error display
				sConfigFileError = gsConfMain = lib_Config.UserAppDataFile(lib_Config.gsDefaultConfSettings);
				lib_Config.LoadSettings(gsConfMain);
				
				if (!lib_Config.GetSettings("disableLog", false))
					glGlobal.EnableLogging(false);

				// use logFile from main setup
				string sLogFile = lib_Config.GetSettings("logFile", "global-log.csv");
				// setup default values if not in setup settings
				gsConfSearchTypes = lib_Config.GetSettings("configFileSearchTypes", "searchTypes.conf");
				gsConfExcludedSites = lib_Config.GetSettings("configFileExcludedSites", "excludedSites.conf");
				gsConfExcludedTitles = lib_Config.GetSettings("configFileExcludedTitles", "excludedTitles.conf");
				gsConfDirTypeDefinitions = lib_Config.GetSettings("searchTypesDirectory", "searchTypes");

				// language files have no default in main settings,
				// so first call GetSettings with default string.Empty then split to array
				string sConfigFileLanguage = lib_Config.GetSettings("configFileLanguage", string.Empty);
				// Several language files can be listed, separated by ";". All of them go through
				// the same spec substitution and path lookup.
				string[] slsConfigFileLanguage = sConfigFileLanguage.Split(cLangSeparator);
				// for app stored in ProgramFiles, user may want to save files to ApplicationData instead
				gsExportFilename = lib_Config.GetSettings("exportFilename", "%TEMP%\\MultiSearch\\MultiSearch.csv");

				// replace spec keys by their values in file paths
				foreach (string[] sa in glsSpec)
				{
					sLogFile = sLogFile.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);
					gsConfSearchTypes = gsConfSearchTypes.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);
					gsConfExcludedSites = gsConfExcludedSites.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);
					gsConfExcludedTitles = gsConfExcludedTitles.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);
					gsConfDirTypeDefinitions = gsConfDirTypeDefinitions.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);

					for (int i = 0; i < slsConfigFileLanguage.Length; i++)
						slsConfigFileLanguage[i] = slsConfigFileLanguage[i].Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);

					gsExportFilename = gsExportFilename.Replace(sa[(int)lib_Config.geSpec.Key], sa[(int)lib_Config.geSpec.Value]);
				}
				// update paths of log, type researches and excluded researches
				// user file and directory, _not_ app file
				lib_Log.gsLogFile = lib_Config.UserAppDataFile(sLogFile);
				gsConfSearchTypes = lib_Config.UserAppDataFile(gsConfSearchTypes);
				gsConfExcludedSites = lib_Config.UserAppDataFile(gsConfExcludedSites);
				gsConfExcludedTitles = lib_Config.UserAppDataFile(gsConfExcludedTitles);
				gsConfDirTypeDefinitions = lib_Config.UserAppDataDirectory(gsConfDirTypeDefinitions);

				// found language file in user or app
				for (int i = 0; i < slsConfigFileLanguage.Length; i++)
					slsConfigFileLanguage[i] = lib_Config.GetAppFilePath(slsConfigFileLanguage[i]);

				gsExportFilename = lib_Config.UserAppDataDirectory(gsExportFilename);

				lib_Web.gsUserAgent = gsUserAgent = lib_Config.GetSettings("userAgent", "Mozilla/5.0 (Windows; U; Windows NT)");
				gnMaxNbResultsTotal = lib_Config.GetSettings("maxNbResultsTotal", 100);
				gnMaxNbResultsPerSite = lib_Config.GetSettings("maxNbResultsPerSite", 100);
				gnDefaultNbResults = lib_Config.GetSettings("defaultNbResults", 30);
				string sConfigSeparator = lib_Config.GetSettings("configSeparator", ";");
				// The separator must be exactly one character. Any other length falls back to ";".
				if (sConfigSeparator.Length != 1)
					gcConfigSeparator = ';';
				else
					gcConfigSeparator = sConfigSeparator.ToCharArray()[0];

				gsExportInvalidChars = lib_Config.GetSettings("exportInvalidChars", ";");
				gbAllowEmptySearch = lib_Config.GetSettings("allowEmptySearch", false);
				gnMsecBetweenRequests = lib_Config.GetSettings("msecBetweenRequests", 1000);
				gbShowFullURL = lib_Config.GetSettings("showFullURL", true);
				gsResultRow = lib_Config.GetSettings("resultRow", "${TITLE} (${URL})");

				gsDirSearchTypes = gsConfDirTypeDefinitions;
				gsDefaultSearch = lib_Config.GetSettings("defaultSearch", string.Empty);
				gbDisableMultiThreading = lib_Config.GetSettings("disableMultiThreading", false);

				// now, can read language file
				sConfigFileError = string.Join(";", slsConfigFileLanguage);
				// From this point texts come from the language file, so the later errors use
				// GetLocaleString.
				if (slsConfigFileLanguage.Length == 0 || lib_Config.LoadLangConfig(slsConfigFileLanguage) == false)
				{
					glGlobal.ExceptionManaged(sErrorMessage);
					MessageBox.Show(sErrorMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch (FileNotFoundException)
			{
				string sMsg = sErrorMessageNoSetting.Replace("${1}", sConfigFileError);
				glGlobal.ExceptionManaged(sMsg);
				MessageBox.Show(sMsg, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			catch (FormatException)
			{
				string sMsg = sErrorMessageFormat.Replace("${1}", sConfigFileError);
				glGlobal.ExceptionManaged(sMsg);
				MessageBox.Show(sMsg, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// read search engine configuration file
			try
			{
				sConfigFileError = gsConfSearchTypes;
				// An engine file that parses but has no rows is treated as a format error, since a
				// search needs at least one engine.
				glsSearchType = lib_Config.ReadConfig(sConfigFileError, gnConfMinColSearchTypes, gcConfigSeparator);
				if (glsSearchType.Count == 0)
				{
					string[] sa = { sConfigFileError };
					sErrorMessage = lib_Config.GetLocaleString("errIncorrectFileFormat", sa);
					glGlobal.ExceptionManaged(sErrorMessage);
					MessageBox.Show(sErrorMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch (FileNotFoundException)
			{
				string[] sa = { sConfigFileError };
				sErrorMessage = lib_Config.GetLocaleString("errFileNotFound", sa);
				glGlobal.ExceptionManaged(sErrorMessage);
				MessageBox.Show(sErrorMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			catch (FormatException)
			{
				string[] sa = { sConfigFileError };
				sErrorMessage = lib_Config.GetLocaleString("errIncorrectFileFormat", sa);
				glGlobal.ExceptionManaged(sErrorMessage);
				MessageBox.Show(sErrorMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			
			return true;
		}

		#endregion

		#region Exceptions

		public static void OpenDocument(string sDocRef)
		{
			try
			{
				// The document reference can be a file or a URL. A Win32Exception is only logged
				// and is not shown to the user.
				Process.Start(sDocRef);
			}
			catch (Win32Exception ex)
			{
				glGlobal.ExceptionManaged("Win32Exception: " + ex.Message);
			}
		}

		public static void ExceptionMessage(Exception ex)
		{
			string srTitle = lib_Config.GetLocaleString("errUnknownErrorTitle");
			MessageBox.Show(ex.Message, srTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion
	}
}
