/*
 * Stores settings as XML files under two fixed subfolders of the user's application-data folder,
 * one file per settings class. Load deserializes a second instance of the runtime type with
 * XmlSerializer. It then copies each public readable and writable property onto this instance, so
 * code that already holds this object sees the loaded values. Save writes the instance back,
 * creating the folder first. UserSettings and AppSettings supply the file name, their defaults and
 * their properties; XmlSerializer needs their public parameterless constructors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace IXMENEX
{
	/// <summary>
	/// Settings kept as an XML file in the user's application-data folder. Load leaves the
	/// defaults in place when the file is missing or unreadable.
	/// </summary>
	public abstract class SettingsFile
	{
		private string m_Filename;

		protected SettingsFile(string FileTitle)
		{
			string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso Labs", "CBA III");
			m_Filename = Path.Combine(Folder, FileTitle);
		}

		/// <summary>
		/// Ignored by XmlSerializer; it has no setter, so Load also skips it.
		/// </summary>
		[XmlIgnore]
		public string Filename
		{
			get { return m_Filename; }
		}

		public void Load()
		{
			// With no file, the constructor defaults stay in place.
			if (!File.Exists(m_Filename))
			{
				return;
			}
			try
			{
				object Loaded;
				using (FileStream Stream = File.OpenRead(m_Filename))
				{
					// A property the file lacks takes the value the serializer's new instance got
					// from the constructor, which is the same default.
					Loaded = new XmlSerializer(GetType()).Deserialize(Stream);
				}
				foreach (PropertyInfo Property in GetType().GetProperties())
				{
					if (Property.CanWrite && Property.CanRead)
					{
						Property.SetValue(this, Property.GetValue(Loaded, null), null);
					}
				}
			}
			catch (InvalidOperationException)
			{
			}
		}

		public void Save()
		{
			// The folder may not exist before the first save.
			Directory.CreateDirectory(Path.GetDirectoryName(m_Filename));
			using (FileStream Stream = File.Create(m_Filename))
			{
				new XmlSerializer(GetType()).Serialize(Stream, this);
			}
		}
	}

	public class UserSettings : SettingsFile
	{
		private List<string> m_RecentFiles = new List<string>();

		public UserSettings() : base("UserSettings.xml")
		{
			WindowPosLeft = 100;
			WindowPosTop = 100;
			WindowPosWidth = 800;
			WindowPosHeight = 600;
			OpenFileDirectory = "";
		}

		public int WindowPosLeft { get; set; }
		public int WindowPosTop { get; set; }
		public int WindowPosWidth { get; set; }
		public int WindowPosHeight { get; set; }
		public int WindowState { get; set; }
		public string OpenFileDirectory { get; set; }

		public string[] RecentFiles
		{
			get { return m_RecentFiles.ToArray(); }
			// An array property is what XmlSerializer writes and reads; a null array becomes an
			// empty list.
			set { m_RecentFiles = new List<string>(value ?? new string[0]); }
		}

		public List<string> GetRecentFiles()
		{
			// Returns a copy, so callers can change it without touching the stored list.
			return new List<string>(m_RecentFiles);
		}

		public void SetRecentFiles(List<string> RecentFiles)
		{
			m_RecentFiles = new List<string>(RecentFiles);
		}
	}

	public class AppSettings : SettingsFile
	{
		public AppSettings() : base("AppSettings.xml")
		{
			SaveWindowPos = true;
			TempLimitC = 50;
			// The Fahrenheit default is derived from the Celsius one through Program.CToF.
			TempLimitF = Program.CToF(50);
			Keys = "";
			Names = "";
			DockConfig = "";
			LastFile = "";
			TestProfiles = new List<TestProfile>();
		}

		public bool DisplayFahrenheit { get; set; }
		public bool SaveWindowPos { get; set; }
		public bool OpenLastFiles { get; set; }
		public string LastFile { get; set; }
		public string DockConfig { get; set; }
		public bool TempLimit { get; set; }
		public double TempLimitC { get; set; }
		public double TempLimitF { get; set; }
		public bool PrintBlackWhite { get; set; }
		public bool AntiAliasText { get; set; }
		public bool AntiAliasGraphics { get; set; }
		/// <summary>
		/// Added to the probe's raw reading; set by Calibrate Temperature Probe.
		/// </summary>
		public int ExtTempOffset { get; set; }
		/// <summary>
		/// Lab current offset in mA.
		/// </summary>
		public float LabCalCurrentOffset { get; set; }
		/// <summary>
		/// Test-lead resistance in ohms.
		/// </summary>
		public double TestLeadResistance { get; set; }
		public bool LogCBAData { get; set; }
		public string Keys { get; set; }
		public string Names { get; set; }
		public List<TestProfile> TestProfiles { get; set; }
	}
}
