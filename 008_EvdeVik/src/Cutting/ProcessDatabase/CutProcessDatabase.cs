/*
 * Keeps per-cutter process settings as a dictionary of records keyed by upper-cased cutter name;
 * each record holds a list of process conditions, and each condition holds typed process values.
 * LoadDatabase deserializes a file into the shared CutProcessDatabaseInterface.Database and
 * returns it, and SaveDatabase writes the serialized text through a temporary file. Validation
 * runs from the database down to each value: database per cutter, record per driver process,
 * condition per control, value per control. At each level it adds missing entries, refreshes
 * metadata from the driver description and converts values whose control type changed. The
 * database and record levels also drop entries the driver no longer lists. Copy constructors and
 * Clone deep-copy through every level, so edits to a clone do not reach the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.CodeDom;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

using EvdeVik.Utilities;
using EvdeVik.Utilities.Serialization;
using System.Globalization;

namespace Cutting.ProcessDatabase
{
	/// <summary>
	/// Represents a list of CutProcessDatabaseRecords, the keys is the name of the cutter.
	/// </summary>
	public class CutProcessDatabase : Dictionary<string, CutProcessDatabaseRecord>
	{
		/// <summary>
		/// Keys are upper-cased by the Add, Remove and ContainsKey below; these hide the Dictionary
		/// members rather than override them, so calls through a Dictionary reference or the
		/// indexer use the key exactly as given.
		/// </summary>
		public CutProcessDatabase()
		{
		}
		/// <summary>
		/// Deep copy: every record is cloned, so the new database shares no record, condition or
		/// value objects with the source.
		/// </summary>
		public CutProcessDatabase(CutProcessDatabase that)
		{
			Clear();
			foreach (var item in that)
			{
				Add(item.Key, item.Value.Clone());
			}
		}

		/// <summary>
		/// Upper-casing makes "Plasma" and "PLASMA" the same key; adding both throws, because the
		/// base Add throws on a duplicate key.
		/// </summary>
		public void Add(string key, CutProcessDatabaseRecord value)
		{
			base.Add(key.ToUpper(), value);
		}

		/// <summary>
		/// Upper-cases the key like Add, so removal succeeds whatever casing the caller uses;
		/// returns false when no entry matched.
		/// </summary>
		public bool Remove(string key)
		{
			return base.Remove(key.ToUpper());
		}

		public bool ContainsKey(string key)
		{
			return base.ContainsKey(key.ToUpper());
		}

		/// <summary>
		/// Load process database from file.
		/// </summary>
		/// <param name="sFilename">file to load</param>
		/// <returns>CutProcessDatabase</returns>
		public static CutProcessDatabase LoadDatabase(string sFilename)
		{
			// An empty database replaces the shared instance first, so a missing file yields an
			// empty database rather than the previous contents.
			if (sFilename == null)
			{
				throw new ArgumentNullException("sFilename", "null");
			}
			CutProcessDatabaseInterface.Database = new CutProcessDatabase();
			if (File.Exists(sFilename))
			{
				Serializer<CutProcessDatabase> serializer = new Serializer<CutProcessDatabase>();
				// The whole file is read into one string before deserializing; the reader is
				// closed in the finally block below.
				StreamReader sr = new StreamReader(new FileStream(sFilename, FileMode.Open, FileAccess.Read));
				String s = sr.ReadToEnd();
				try
				{
					// On success the shared instance becomes the deserialized object, and that
					// same object is returned below.
					CutProcessDatabaseInterface.Database = serializer.Deserialize(s);
				}
				catch (Exception e)
				{
					// After a failed deserialize the shared instance is left empty before the
					// wrapped exception propagates, so callers that catch it see no stale data.
					CutProcessDatabaseInterface.Database = new CutProcessDatabase();

					throw new Exception(String.Format("An exception occured while deserializing {0}",
						sFilename), e);
				}
				finally
				{
					sr.Close();
					sr = null;
				}
			}
			// Returns the shared instance itself, not a copy: edits to the result change
			// CutProcessDatabaseInterface.Database.
			return CutProcessDatabaseInterface.Database;
		}

		/// <summary>
		/// Save CutProcessDatabase to file.
		/// </summary>
		public void SaveDatabase(string sFilename)
		{
			Serializer<CutProcessDatabase> serializer = new Serializer<CutProcessDatabase>();
			String s = serializer.Serialize(this);
			// The content goes to a sibling file first, e.g. "cut.db" is written as "cut.db.tmp";
			// FileMode.Create overwrites any leftover temporary file.
			string sTempFilename = sFilename + ".tmp";
			using (StreamWriter sw = new StreamWriter(new FileStream(sTempFilename, FileMode.Create, FileAccess.Write)))
			{
				sw.Write(s);
			}
			// File.Move throws if the target exists, so the old file is deleted once the new content is written.
			if (File.Exists(sFilename))
			{
				File.Delete(sFilename);
			}
			File.Move(sTempFilename, sFilename);
		}

		public CutProcessDatabase Clone()
		{
			return new CutProcessDatabase(this);
		}

		/// <summary>
		/// Runs two passes: the first adds or updates a record for every cutter in the list, and
		/// the second drops records whose key matches no cutter.
		/// </summary>
		public void Validate(CutterList cutterList)
		{
			foreach (CutterData cutterData in cutterList)
			{
				Validate(cutterData);
			}
			//Remove all process not from driver
			List<string> Remove = new List<string>();
			// Keys are collected first because removing entries from a Dictionary while
			// enumerating it throws InvalidOperationException.
			foreach (KeyValuePair<string, CutProcessDatabaseRecord> pair in this)
			{
				bool bFoundProcess = false;
				foreach (CutterData cutterData in cutterList)
				{
					// Compares the stored key with the upper-cased display name, which matches
					// keys that were added through this class's Add.
					if (pair.Key.Equals(cutterData.DisplayName.ToUpper()))
					{
						bFoundProcess = true;
						break;
					}
				}
				if (!bFoundProcess)
					Remove.Add(pair.Key);
			}
			// Uses this class's Remove, which upper-cases again; the collected keys are already
			// upper case.
			foreach (string str in Remove)
			{
				this.Remove(str);
			}
		}

		public void Validate(CutterData cutterData)
		{
			// Looks up the record case-insensitively, so a record stored under a differently cased
			// key is still found and updated rather than duplicated.
			CutProcessDatabaseRecord process = this.HasRecord(cutterData.DisplayName);
			if (process != null)
			{
				process.Validate(cutterData);
			}
			else
			{
				// A new record keeps the display name in its original casing in Name, while its
				// dictionary key is the upper-cased form.
				process = new CutProcessDatabaseRecord();
				process.Name = cutterData.DisplayName;
				process.IsFromDriver = true;
				process.Validate(cutterData);
				// Validation fills the conditions before the record is added, so the record never
				// appears in the database half-built.
				this.Add(process.Name, process);
			}
		}

		/// <summary>
		/// Checks if a cutter exists in the cutter process database
		/// </summary>
		/// <param name="key"></param>
		/// <returns>Returns the record if the cutter exists, null if it does not exist</returns>
		public CutProcessDatabaseRecord HasRecord(string key)
		{
			// A case-insensitive linear scan, not a hashed lookup: it finds "plasma" under the key
			// "PLASMA" and also finds keys that did not go through Add.
			if (this.Count == 0)
				return null;
			foreach (KeyValuePair<String, CutProcessDatabaseRecord> pair in this)
				if (String.Compare(key, pair.Key, true) == 0)
					return pair.Value;
			return null;
		}

		/// <summary>
		/// Get a list of all the processes for a given cutter
		/// </summary>
		/// <param name="cutter">Cutter name</param>
		/// <returns>List of all the processes</returns>
		public ObservableCollection<string> GetProcesses(string cutter)
		{
            // Each entry is a condition's Item, i.e. its Condition text, or its Name when
            // Condition is empty.
            CutProcessDatabaseRecord record = HasRecord(cutter);
			if (record == null)
				return null;
			ObservableCollection<string> list = new ObservableCollection<string>();
			foreach (ProcessCondition condition in record.Conditions)
				list.Add(condition.Item);
			// Returns null both when the cutter is unknown and when it has no conditions, never an
			// empty collection.
			return list.Count == 0 ? null : list;
		}
	}

	/// <summary>
	/// A class to contain the process packages of a cutter, all of which have the same properties: numbers, strings, lists...
	/// </summary>
	public class CutProcessDatabaseRecord
	{
		#region member variables
		/// <summary>
		/// Cutter external reference name
		/// </summary>
		string m_sName;

		/// <summary>
		/// Idification inidicating whether this process is from driver. Not serialized.
		/// </summary>
		bool m_bIsFromDriver;

		/// <summary>
		/// Package of processes
		/// </summary>
		ProcessConditionList m_Conditions;
		#endregion

		#region Properties
		/// <summary>
		/// Holds the display name in the casing it had when the record was built; the database key
		/// is the upper-cased form.
		/// </summary>
		public String Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				m_sName = value;
			}
		}

		/// <summary>
		/// Identification inidicating whether this process is from driver. Not serialized.
		/// </summary>
		public bool IsFromDriver
		{
			get
			{
				return m_bIsFromDriver;
			}
			set
			{
				m_bIsFromDriver = value;
			}
		}

		/// <summary>
		/// List of processes in package
		/// </summary>
		public ProcessConditionList Conditions
		{
			get
			{
				return m_Conditions;
			}
			set
			{
				m_Conditions = value;
			}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Starts with an empty condition list so Conditions is never null for a new record.
		/// </summary>
		public CutProcessDatabaseRecord()
		{
			Conditions = new ProcessConditionList();
		}

		/// <summary>
		/// Copies the conditions through the ProcessConditionList copy constructor, which clones
		/// each condition.
		/// </summary>
		public CutProcessDatabaseRecord(CutProcessDatabaseRecord that)
		{
			Name = that.Name;
			IsFromDriver = that.IsFromDriver;
			Conditions = new ProcessConditionList(that.Conditions);
		}
		#endregion

		/// <summary>
		/// True when at least one condition is stored; a record can exist with none after
		/// validation against a cutter without processes.
		/// </summary>
		public bool HasProcess
		{
			get
			{
				return this.Conditions.Count != 0;
			}
		}

		#region public functions
		public CutProcessDatabaseRecord Clone()
		{
			return new CutProcessDatabaseRecord(this);
		}

		/// <summary>
		/// Matches against Item, so a condition with Condition "Thin" is found by "thin" but not by
		/// its Name; returns the first match or null.
		/// </summary>
		public ProcessCondition HasCondition(string key)
		{
			foreach (ProcessCondition process in Conditions)
				if (String.Compare(key, process.Item, true) == 0)
					return process;
			return null;
		}

		/// <summary>
		/// Adds or updates processes from the driver, and removes processes that are not in driver
		/// </summary>
		/// <param name="cutterData"></param>
		public void Validate(CutterData cutterData)
		{
			// First pass adds or updates a condition for every driver process; the removal pass
			// follows and so cannot drop a process that was just added from the driver.
			foreach (Process process in cutterData.Processes.Values)
			{
				Validate(process);
			}
			//Remove all process not from driver
			ProcessConditionList Remove = new ProcessConditionList();
			// A condition survives only if its Name is a key of cutterData.Processes; the matching
			// is exact and case-sensitive.
			foreach (ProcessCondition condition in Conditions)
			{
				if (!cutterData.Processes.ContainsKey(condition.Name))
					Remove.Add(condition);
			}
			// Removal happens in a separate loop because removing from an ObservableCollection
			// during foreach throws.
			foreach (ProcessCondition condition in Remove)
			{
				Conditions.Remove(condition);
			}
		}

		protected void Validate(Process process)
		{
			// Matches by exact, case-sensitive Name and updates only the first condition with that
			// name.
			bool bFoundProcess = false;
			foreach (ProcessCondition condition in Conditions)
			{
				if (condition.Name.Equals(process.Name))
				{
					condition.Validate(process);
					bFoundProcess = true;
					break;
				}
			}
			if (!bFoundProcess)
			{
				// A new condition gets its name, help and values from the driver process; its
				// Condition text stays empty, so its Item is the process name.
				ProcessCondition condition = new ProcessCondition();
				condition.Validate(process);
				Conditions.Add(condition);
			}
		}
		#endregion
	}

	/// <summary>
	/// Describes a condition of a process. Contains the condition: Process[Condition] = ...
	/// If there is only 1 process for the condition, this is to make all processes be stored in the same way.
	/// </summary>
	public class ProcessCondition
	{
		#region Properties
		string m_sCondition = "";
		public string Condition
		{
			get
			{
				return m_sCondition;
			}
			set
			{
				m_sCondition = value;
			}
		}

		string m_sName = "";
		public String Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				m_sName = value;
			}
		}

		string m_sHelp = "";
		public string Help
		{
			get
			{
				return m_sHelp;
			}
			set
			{
				m_sHelp = value;
			}
		}

		/// <summary>
		/// Indicatior usedto show if this process package is in the driver. Not serialized.
		/// </summary>
		bool m_bIsFromDriver;
		public bool IsFromDriver
		{
			get
			{
				return m_bIsFromDriver;
			}
			set
			{
				m_bIsFromDriver = value;
			}
		}

		/// <summary>
		/// Not compared by Equals or EqualsButNames, so two conditions that differ only in this
		/// flag count as equal.
		/// </summary>
		bool m_bDefault;
		public bool IsDefault
		{
			get
			{
				return m_bDefault;
			}
			set
			{
				m_bDefault = value;
			}
		}

		/// <summary>
		/// List of process values (control data.Value)
		/// </summary>
		ProcessValueCollection m_ProcessValues;
		public ProcessValueCollection ProcessValues
		{
			get
			{
				return m_ProcessValues;
			}
			set
			{
				m_ProcessValues = value;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Every string starts empty rather than null, which Item and Equals rely on when comparing
		/// with Equals.
		/// </summary>
		public ProcessCondition()
		{
			Name = "";
			Condition = "";
			Help = "";
			IsFromDriver = false;
			IsDefault = false;
			ProcessValues = new ProcessValueCollection();
		}

		 /// <summary>
		 /// Deep copy: the value collection is rebuilt through its copy constructor rather than
		 /// shared.
		 /// </summary>
		 public ProcessCondition(ProcessCondition that)
		{
			Name = that.Name;
			Condition = that.Condition;
			Help = that.Help;
			IsFromDriver = that.IsFromDriver;
			IsDefault = that.IsDefault;
			ProcessValues = new ProcessValueCollection(that.ProcessValues);
		}
		#endregion

		#region Public Functions
		public ProcessCondition Clone()
		{
			return new ProcessCondition(this);
		}

		/// <summary>
		/// Example: Name "Mild Steel" with Condition "" gives "Mild Steel"; with Condition "10mm"
		/// gives "10mm".
		/// </summary>
		public string Item
		{
			get
			{
				return Condition.Equals("") ? Name : Condition;
			}
		}

		/// <summary>
		/// Refreshes the descriptive fields from the driver and marks the condition as coming from
		/// it; Condition is never touched here.
		/// </summary>
		public void Validate(Process process)
		{
			Help = process.Help;
			Name = process.Name;
			IsDefault = process.IsDefault;
			IsFromDriver = true;

			// Values are added or updated per control; stored values whose control is absent from
			// process.Controls are left in place.
			foreach (Control control in process.Controls.Values)
			{
				Validate(control);
			}
		}

		/// <summary>
		/// Finds the stored value named after the control, refreshes its metadata, and if its class
		/// no longer suits the control type, converts it or removes it. When nothing usable
		/// remains, it appends a new value that holds the control's default.
		/// </summary>
		public void Validate(Control control)
		{
			bool bFoundControl = false;

			// Walks backwards so RemoveAt(i) cannot shift an unvisited element; converted values
			// are appended at the end, and the break after the first match keeps them from being
			// visited again.
			for (int i = ProcessValues.Count - 1; i >= 0; i--)
			{
				ProcessValue value = ProcessValues[i];
				if (value != null)
				{
					// Check for control in record
					if (value.Name.Equals(control.Name))
					{
						// We may be changing the type of the control, which
						// requires us to make sure we change it in the controls list value list
						value.Validate(control);

						// It is not possible to switch directly from bool to list
						// and from list to bool.  They are both stored as a string
						// so we are forced to remove the value
						bFoundControl = true;
						// The check uses the runtime class, because value.Validate above has
						// already copied the new ControlType onto the value, so ControlType no
						// longer reveals the stored type.
						Type T = value.GetType();

						switch (control.ControlType)
						{
							case Control.ControlTypes.CT_BOOL:
								// A composite value is also accepted for a boolean control; any
								// other class is dropped and replaced by a default below.
								if (T.Equals(typeof(BooleanProcessValue))
									|| T.Equals(typeof(CompositeProcessValue))
									)
								{
									// good type
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false;
								}
								break;

							case Control.ControlTypes.CT_DOUBLE:
								// Each branch below either keeps the value, replaces it with a
								// converted one while bFoundControl stays true, or removes it and
								// clears the flag so a default is created.
								if (T.Equals(typeof(DoubleProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(LongProcessValue)))
								{
									// convert from integer to float
									long val = (value as LongProcessValue).LongValue;
									// The new value is validated before DoubleValue is set, so the
									// control's range applies: a long 7 with range 0 to 5 becomes
									// 5.0.
									ProcessValues.RemoveAt(i);
									DoubleProcessValue doubleValue = new DoubleProcessValue();
									doubleValue.Validate(control);
									doubleValue.DoubleValue = System.Convert.ToDouble(val);
									ProcessValues.Add(doubleValue);
								}
								else if (T.Equals(typeof(StringProcessValue)))
								{
									// convert from string to float
									double val;
									// NumberStyles.Any with the invariant culture accepts
									// thousands separators and signs, e.g. "1,234.5" gives 1234.5.
									if (double.TryParse((value as StringProcessValue).StringValue,
											NumberStyles.Any, CultureInfo.InvariantCulture, out val))
									{
										DoubleProcessValue doubleValue = new DoubleProcessValue();
										doubleValue.Validate(control);
										doubleValue.DoubleValue = val;
										ProcessValues.Add(doubleValue);
									}
									else
									{
										bFoundControl = false; // the conversion failed, use the default control value below
									}
									// The old string value is removed whether or not parsing
									// succeeded; on success the converted value was already
									// appended at the end, so index i still points at the old one.
									ProcessValues.RemoveAt(i);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_LONG:
								// Mirrors the double case; the converted long is clamped by
								// LongValue after Validate supplies the range.
								if (T.Equals(typeof(LongProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(DoubleProcessValue)))
								{
									// convert float to integer
									double dVal = (value as DoubleProcessValue).DoubleValue;
									ProcessValues.RemoveAt(i);
									LongProcessValue longValue = new LongProcessValue();
									longValue.Validate(control);
									// Convert.ToInt64 rounds to the nearest integer with ties to
									// even, so 2.5 becomes 2 and 3.5 becomes 4.
									longValue.LongValue = System.Convert.ToInt64(dVal);
									ProcessValues.Add(longValue);
								}
								else if (T.Equals(typeof(StringProcessValue)))
								{
									// convert string to integer
									long Val;
									// An integer parse with NumberStyles.Any accepts "12.0" but
									// rejects "12.5", so a fractional string falls through to the
									// control's default.
									if (long.TryParse((value as StringProcessValue).StringValue,
											NumberStyles.Any, CultureInfo.InvariantCulture, out Val))
									{
										LongProcessValue longValue = new LongProcessValue();
										longValue.Validate(control);
										longValue.LongValue = Val;
										ProcessValues.Add(longValue);
									}
									else
									{
										bFoundControl = false; // the conversion failed, use the default control value below
									}

									ProcessValues.RemoveAt(i);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_STRING:
								if (T.Equals(typeof(StringProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(LongProcessValue)))
								{
									// convert integer to string
									long lVal = (value as LongProcessValue).LongValue;
									ProcessValues.RemoveAt(i);
									StringProcessValue stringValue = new StringProcessValue();
									stringValue.Validate(control);
									// The long is formatted with the current culture, since no
									// format provider is passed.
									stringValue.StringValue = lVal.ToString();
									ProcessValues.Add(stringValue);
								}
								else if (T.Equals(typeof(DoubleProcessValue)))
								{
									// convert double to string
									double dVal = (value as DoubleProcessValue).DoubleValue;
									ProcessValues.RemoveAt(i);
									StringProcessValue stringValue = new StringProcessValue();
									stringValue.Validate(control);
									// No culture is passed, so the decimal separator follows the
									// current culture, e.g. 2.5 may become "2,5".
									stringValue.StringValue = dVal.ToString();
									ProcessValues.Add(stringValue);
								}
								else if (T.Equals(typeof(StringListProcessValue)))
								{
									// convert string list to string
									string sVal = (value as StringListProcessValue).StringListValue;
									ProcessValues.RemoveAt(i);
									StringProcessValue stringValue = new StringProcessValue();
									stringValue.Validate(control);
									stringValue.StringValue = sVal;
									ProcessValues.Add(stringValue);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_STRING_LIST:
								if (T.Equals(typeof(StringListProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(StringProcessValue)))
								{
									// convert string to string list
									string sVal = (value as StringProcessValue).StringValue;
									ProcessValues.RemoveAt(i);
									StringListProcessValue stringValue = new StringListProcessValue();
									stringValue.Validate(control);
									// The string is carried over unchanged as the list value.
									stringValue.StringListValue = sVal;
									ProcessValues.Add(stringValue);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_COLOR:
								if (T.Equals(typeof(ColorProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(LongProcessValue)))
								{
									// convert integer to string
									long val = (value as LongProcessValue).LongValue;
									ProcessValues.RemoveAt(i);

									ColorProcessValue colorValue = new ColorProcessValue();
									colorValue.Validate(control);
									// The number becomes plain digits, e.g. "255", which has no
									// commas and so fails the ColorValue pattern; the channels are
									// then set to 0,0,0.
									colorValue.ColorValue = val.ToString();
									ProcessValues.Add(colorValue);
								}
								else if (T.Equals(typeof(DoubleProcessValue)))
								{
									// convert double to string
									double val = (value as DoubleProcessValue).DoubleValue;
									ProcessValues.RemoveAt(i);
									ColorProcessValue colorValue = new ColorProcessValue();
									colorValue.Validate(control);
									colorValue.ColorValue = val.ToString();
									ProcessValues.Add(colorValue);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_FULL_COLOR:
								if (T.Equals(typeof(FullColorProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(LongProcessValue)))
								{
									// convert integer to string
									long val = (value as LongProcessValue).LongValue;
									ProcessValues.RemoveAt(i);

									FullColorProcessValue colorValue = new FullColorProcessValue();
									colorValue.Validate(control);
									colorValue.ColorValue = val.ToString();
									ProcessValues.Add(colorValue);
								}
								else if (T.Equals(typeof(DoubleProcessValue)))
								{
									// convert double to string
									double val = (value as DoubleProcessValue).DoubleValue;
									ProcessValues.RemoveAt(i);
									FullColorProcessValue colorValue = new FullColorProcessValue();
									colorValue.Validate(control);
									colorValue.ColorValue = val.ToString();
									ProcessValues.Add(colorValue);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;

							case Control.ControlTypes.CT_FILTER_TAG:
								if (T.Equals(typeof(FilterTagProcessValue)))
								{
									// good type
								}
								else if (T.Equals(typeof(LongProcessValue)))
								{
									// convert integer to string
									long val = (value as LongProcessValue).LongValue;
									ProcessValues.RemoveAt(i);

									FilterTagProcessValue tagValue = new FilterTagProcessValue();
									tagValue.Validate(control);
									// Numbers and string lists are turned into the tag's string
									// form; other classes are dropped and replaced by a default.
									tagValue.StringValue = val.ToString();
									ProcessValues.Add(tagValue);
								}
								else if (T.Equals(typeof(DoubleProcessValue)))
								{
									// convert double to string
									double val = (value as DoubleProcessValue).DoubleValue;
									ProcessValues.RemoveAt(i);
									FilterTagProcessValue tagValue = new FilterTagProcessValue();
									tagValue.Validate(control);
									tagValue.StringValue = val.ToString();
									ProcessValues.Add(tagValue);
								}
								else if (T.Equals(typeof(StringListProcessValue)))
								{
									// convert string list to string
									string val = (value as StringListProcessValue).StringListValue;
									ProcessValues.RemoveAt(i);
									FilterTagProcessValue tagValue = new FilterTagProcessValue();
									tagValue.Validate(control);
									tagValue.StringValue = val;
									ProcessValues.Add(tagValue);
								}
								else
								{
									// DANGER WILL ROBINSON DANGER!!!!!!
									ProcessValues.RemoveAt(i);
									bFoundControl = false; // we need to create a new one, didn't find it
								}
								break;
						}
						// Stops at the first stored value with this name, so any later duplicate
						// with the same name is not examined.
						break;
					}
				}
			}
			if (!bFoundControl)
			{
				// Get a new value
				ProcessValue processValue = null;
				// A CompositeControl is checked before ControlType, so it always gets a composite
				// value whatever its ControlType says.
				if (control is CompositeControl)
					processValue = new CompositeProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_BOOL)
					processValue = new BooleanProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_DOUBLE)
					processValue = new DoubleProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_LONG)
					processValue = new LongProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_STRING)
					processValue = new StringProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_STRING_LIST)
					processValue = new StringListProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_COLOR)
					processValue = new ColorProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_FULL_COLOR)
					processValue = new FullColorProcessValue();
				else if (control.ControlType == Control.ControlTypes.CT_FILTER_TAG)
					processValue = new FilterTagProcessValue();

				// We have a new listcontrol, make fill in the data.
				processValue.Validate(control);
				// Set the default value for the new process value
				processValue.Value = control.DefaultValue;
				// Copied explicitly because ProcessValue.Validate leaves SetByCuttingSystem alone,
				// so existing values keep their own setting while new ones start from the
				// control's.
				processValue.SetByCuttingSystem = control.SetByCuttingSystem;
				// Add it to the record
				ProcessValues.Add(processValue);
			}
		}

		/// <summary>
		/// Empties the values but keeps the name, condition, help and flags.
		/// </summary>
		public void Clear()
		{
			ProcessValues.Clear();
		}

		public override bool Equals(Object obj)
		{
			return obj is ProcessCondition ? this.Equals(obj as ProcessCondition) : false;
		}

		/// <summary>
		/// Compares Name, Condition, IsFromDriver, Help and the value collection; IsDefault is
		/// ignored.
		/// </summary>
		public bool Equals(ProcessCondition That)
		{
			if (That == null)
				return false;
			if (Name.Equals(That.Name) && Condition.Equals(That.Condition)
				&& IsFromDriver.Equals(That.IsFromDriver) && ProcessValues.Equals(That.ProcessValues)
				&& Help.Equals(That.Help))
				return true;
			return false;
		}

		/// <summary>
		/// Same as Equals except Name is skipped, so conditions with identical settings under
		/// different names compare equal.
		/// </summary>
		public bool EqualsButNames(ProcessCondition That)
		{
			if (That == null)
				return false;
			if (Condition.Equals(That.Condition)
				&& IsFromDriver.Equals(That.IsFromDriver) && ProcessValues.Equals(That.ProcessValues)
				&& Help.Equals(That.Help))
				return true;
			return false;
		}

		/// <summary>
		/// Gets the hashcode for this package.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion
	}

	public class ProcessConditionList : ObservableCollection<ProcessCondition>
	{
		public ProcessConditionList()
		{
		}
		/// <summary>
		/// Each condition is cloned, so the new list shares no condition objects with the source.
		/// </summary>
		public ProcessConditionList(ProcessConditionList that)
		{
			this.Clear();
			foreach (ProcessCondition that_sub in that)
				this.Add(that_sub.Clone());
		}

		public ProcessConditionList Clone()
		{
			return new ProcessConditionList(this);
		}

		/// <summary>
		/// Requires equal counts and that every condition in obj has an equal one here; the
		/// matching is not one-to-one, so with this list [A, B] and obj [A, A] the result is true.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is ProcessConditionList)
			{
				ProcessConditionList that = obj as ProcessConditionList;
				if (that.Count != this.Count)
					return false;
				foreach (ProcessCondition PC in that)
				{
					bool bFoundProcess = false;
					foreach (ProcessCondition mPC in this)
					{
						if (PC.Equals(mPC))
							bFoundProcess = true;
					}
					if (!bFoundProcess)
						return false;
				}
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Gets a unique hashcode for this collection
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	#region Process Values
	// This is the base class for all process values.
	[SerializeBaseClass()]
	public abstract class ProcessValue : Control
	{
		public ProcessValue()
			: base()
		{
		}
		public ProcessValue(ProcessValue That)
			: base(That)
		{
		}

		public abstract ProcessValue Clone();

		/// <summary>
		/// Copies control metadata into an existing value, including SetByCuttingSystem, but not
		/// the stored value, Prefix, Suffix, RoundingType, DecimalPlaces, Multiplier, OnString or
		/// OffString; ListValues is shared by reference.
		/// </summary>
		public virtual void Copy(ref ProcessValue copy)
		{
			copy.Name = this.Name;
			copy.DisplayName = this.DisplayName;
			copy.Description = this.Description;
			copy.SendTerminator = this.SendTerminator;
			copy.ProcessOrder = this.ProcessOrder;
			copy.Visible = this.Visible;
			copy.ShowSetByCuttingSystemCheckbox = this.ShowSetByCuttingSystemCheckbox;
			copy.SetByCuttingSystem = this.SetByCuttingSystem;
			copy.ControlType = this.ControlType;
			copy.VariableType = this.VariableType;
			copy.MeasurementType = this.MeasurementType;
			copy.MinimumRange = this.MinimumRange;
			copy.MaximumRange = this.MaximumRange;
			copy.MachineUnits = this.MachineUnits;
			copy.AlternativeUnits = this.AlternativeUnits;
			copy.ConversionFromStandardUnit = this.ConversionFromStandardUnit;
			copy.ConversionToStandardUnit = this.ConversionToStandardUnit;
			copy.AlternativeDisplayUnits = this.AlternativeDisplayUnits;
			copy.HelpString = this.HelpString;
			copy.ParentControl = this.ParentControl;
			copy.ListValues = this.ListValues; // no change necessary on copy

			copy.IsBinary = this.IsBinary;
			copy.IsMotorola = this.IsMotorola;
			copy.BinarySize = this.BinarySize;
		}

		/// <summary>
		/// Combines the Control comparison with equality of the boxed Value, so a long 5 and a
		/// double 5.0 are unequal because the boxed types differ.
		/// </summary>
		public override Boolean Equals(Object obj)
		{
			Boolean bEqual = base.Equals(obj);
			if (obj is ProcessValue)
			{
				bEqual &= (this.Value.Equals((obj as ProcessValue).Value));
			}
			else
				bEqual = false;
			return bEqual;
		}

		/// <summary>
		/// Gets a unique hashcode for this process
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Conforms this process value to the described format in the cutter data control.
		/// </summary>
		public virtual void Validate(Control control)
		{
			// Only copy what is needed, the others we want to preserve
			this.Name = control.Name;
			this.DisplayName = control.DisplayName;
			this.Description = control.Description;
			this.SendTerminator = control.SendTerminator;
			this.ProcessOrder = control.ProcessOrder;
			this.Visible = control.Visible;
			this.ShowSetByCuttingSystemCheckbox = control.ShowSetByCuttingSystemCheckbox;
			// Overwriting ControlType is why callers check the runtime class afterwards rather
			// than this field.
			this.ControlType = control.ControlType;
			this.VariableType = control.VariableType;
			this.MeasurementType = control.MeasurementType;
			this.MinimumRange = control.MinimumRange;
			this.MaximumRange = control.MaximumRange;
			this.MachineUnits = control.MachineUnits;
			this.AlternativeUnits = control.AlternativeUnits;
			this.ConversionFromStandardUnit = control.ConversionFromStandardUnit;
			this.ConversionToStandardUnit = control.ConversionToStandardUnit;
			this.AlternativeDisplayUnits = control.AlternativeDisplayUnits;
			this.HelpString = control.HelpString;
			this.ParentControl = control.ParentControl;
			this.ListValues = control.ListValues; // no change necessary on copy
			this.Prefix = control.Prefix;
			this.Suffix = control.Suffix;
			this.RoundingType = control.RoundingType;
			this.DecimalPlaces = control.DecimalPlaces;
			this.Multiplier = control.Multiplier;
			this.OnString = control.OnString;
			this.OffString = control.OffString;

			this.IsBinary = control.IsBinary;
			this.IsMotorola = control.IsMotorola;
			this.BinarySize = control.BinarySize;
		}
		/// <summary>
		/// Each subclass converts incoming objects to its own storage type; they differ on bad
		/// input, as some throw and some only log.
		/// </summary>
		abstract public object Value { get; set; }
	}

	[SerializeBaseClass()]
	public class BooleanProcessValue : ProcessValue
	{
		#region Properties
		bool m_bValue;
		public Boolean BooleanValue
		{
			get
			{
				return m_bValue;
			}
			set
			{
				m_bValue = value;
			}
		}
		#endregion

		#region Constructors
		public BooleanProcessValue()
			: base()
		{
			this.BooleanValue = false;
		}
		public BooleanProcessValue(BooleanProcessValue That)
			: base(That)
		{
			this.BooleanValue = That.BooleanValue;
		}
		#endregion

		public override ProcessValue Clone()
		{
			BooleanProcessValue clone = new BooleanProcessValue(this);
			return clone;
		}

		/// <summary>
		/// Boxes the stored bool on read, which is what ProcessValue.Equals compares.
		/// </summary>
		public override object Value
		{
			get
			{
				return m_bValue;
			}
			set
			{
				try {
					if (value is String)
					{
						String str = value as String;
						// The short forms are matched exactly and case-sensitively: "1" and "t"
						// give true, "0" and "f" give false. Any other string goes to
						// Convert.ToBoolean, which accepts "True" or "false" in any case.
						if (str.Equals("1") || str.Equals("0") || str.Equals("t") || str.Equals("f"))
							this.m_bValue = (str.Equals("1") || str.Equals("t") ? true : false);
						else
							this.m_bValue = System.Convert.ToBoolean(value);
					}
					else
						this.m_bValue = System.Convert.ToBoolean(value);
				}
				catch (FormatException)
				{
					// Only FormatException is translated here, e.g. for "yes"; a null non-string
					// input gives false through Convert.ToBoolean.
					throw new Exception("String for boolean not valid, expecting \"1\",\"0\",\"t\", and \"f\" or \"True\" and \"False\"");
				}
			}
		}

		public override bool Equals(object obj)
		{
			bool val = base.Equals(obj);
			// When obj is not a BooleanProcessValue the result from ProcessValue.Equals, already
			// false for non-process values, is returned unchanged.
			if (obj is BooleanProcessValue)
			{
				BooleanProcessValue that = (obj as BooleanProcessValue);
				val &= this.BooleanValue == that.BooleanValue;
			}
			return val;
		}

		/// <summary>
		/// Gets a unique hashcode for this value
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[SerializeBaseClass()]
	public abstract class NumberProcessValue : ProcessValue
	{
		#region Properties
		private MeasurementUnit m_eStorageUnit = new MeasurementUnit(MeasurementUnits.None);
		public MeasurementUnit StorageUnit
		{
			get
			{
				return m_eStorageUnit;
			}
			set
			{
				m_eStorageUnit = value;
			}
		}
		#endregion

		#region Constructors
		public NumberProcessValue()
			: base()
		{
		}
		public NumberProcessValue(NumberProcessValue That)
			: base(That)
		{
			this.StorageUnit = That.StorageUnit;
		}
		#endregion

		public override void Validate(Control control)
		{
			base.Validate(control);
			// Every validated numeric value is stored in centimetres, whatever the control's
			// MeasurementType is.
			this.StorageUnit = MeasurementUnits.CM;
		}

		public override bool Equals(object obj)
		{
			bool val = base.Equals(obj);
			if (obj is NumberProcessValue)
			{
				NumberProcessValue that = (obj as NumberProcessValue);
				val &= this.StorageUnit.Equals(that.StorageUnit);
			}
			else
				val = false;
			return val;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[SerializeBaseClass()]
	public class DoubleProcessValue : NumberProcessValue
	{
		#region Properties
		double m_dValue;
		public Double DoubleValue
		{
			get
			{
				return m_dValue;
			}
			set
			{
				// Clamps to the range copied in by Validate: with range 1 to 10, 15 becomes 10 and
				// -3 becomes 1.
				m_dValue = Math.Max(MinimumRange, Math.Min(MaximumRange, value));
			}
		}
		#endregion

		#region Constructors
		public DoubleProcessValue()
			: base()
		{
			// Goes through the clamping setter, so the initial value depends on the range present
			// at construction.
			this.DoubleValue = 0;
		}
		public DoubleProcessValue(DoubleProcessValue That)
			: base(That)
		{
			this.DoubleValue = That.DoubleValue;
		}
		#endregion

		public override ProcessValue Clone()
		{
			DoubleProcessValue clone = new DoubleProcessValue(this);
			return clone;
		}

		public override void Validate(Control control)
		{
			base.Validate(control);
			// Re-applies the clamp after the range may have changed, e.g. a stored 8 becomes 5
			// when the new maximum is 5.
			this.DoubleValue = Math.Max(MinimumRange, Math.Min(MaximumRange, this.DoubleValue));
		}

		public override object Value
		{
			get
			{
				return m_dValue;
			}
			set
			{
				try
				{
					// Strings use the invariant culture so "2.5" parses the same everywhere; other
					// objects go through Convert, and null gives 0.
					if (value is string)
						DoubleValue = double.Parse(value as string, NumberStyles.Any, CultureInfo.InvariantCulture);
					else
						DoubleValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					// A failed conversion is only logged; the previous value stays.
					AppLog.LogMsg(String.Format("DoubleProcessValue: double.TryParse failed with value {0}", value.ToString()));
				}
			}
		}

		public override bool Equals(object obj)
		{
			bool val = base.Equals(obj);
			if (obj is DoubleProcessValue)
			{
				DoubleProcessValue that = (obj as DoubleProcessValue);
				val &= this.DoubleValue.Equals(that.DoubleValue);
			}
			else
				val = false;
			return val;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[SerializeBaseClass()]
	public class LongProcessValue : NumberProcessValue
	{
		#region Properties
		long m_lValue;
		public Int64 LongValue
		{
			get
			{
				return m_lValue;
			}
			set
			{
				// The range bounds are cast to long before clamping, and the result is then
				// stored.
				m_lValue = Math.Max((long)MinimumRange, Math.Min((long)MaximumRange, value));
			}
		}
		#endregion

		#region Constructors
		public LongProcessValue()
			: base()
		{
			this.LongValue = 0;
		}
		public LongProcessValue(LongProcessValue That)
			: base(That)
		{
			this.LongValue = That.LongValue;
		}
		#endregion

		public override ProcessValue Clone()
		{
			LongProcessValue clone = new LongProcessValue(this);
			return clone;
		}

		public override void Validate(Control control)
		{
			base.Validate(control);
			this.LongValue = Math.Max((long)MinimumRange, Math.Min((long)MaximumRange, this.LongValue));
		}

		public override object Value
		{
			get
			{
				return m_lValue;
			}
			set
			{
				try
				{
					// Any conversion failure is rethrown with the offending value in the message;
					// null converts to 0.
					LongValue = Convert.ToInt64(value);
				}
				catch (Exception e)
				{
					throw new Exception(String.Format("Error converting '{0}' to a long",
						value), e);
				}
			}
		}

		public override bool Equals(object obj)
		{
			bool val = base.Equals(obj);
			if (obj is LongProcessValue)
			{
				LongProcessValue that = (obj as LongProcessValue);
				val &= that.LongValue.Equals(this.LongValue);
			}
			else
				val = false;
			return val;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[SerializeBaseClass()]
	public class ColorProcessValue : ProcessValue, INotifyPropertyChanged
	{
		#region Notifier
		// Notifier for color changes
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the caller's member name when no name is passed.
		/// </summary>
		protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String name = null)
		{
			if (PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
		#endregion

		#region Properties
		string m_sValue;
		public String ColorValue
		{
			get
			{
				return m_sValue;
			}
			set
			{
				m_sValue = value;
				// Expects three comma-separated numbers, e.g. "10, 20, 30" gives 10, 20 and 30;
				// the pattern is unanchored, so it may also match inside a longer string.
				Regex reg = new Regex(@"(\d*)(?:,\s*)(\d*),\s*(\d*)");
				Match m = reg.Match(m_sValue);
				// This pattern always has four groups when it matches, so in practice only Success
				// decides; an empty string such as "" sets all channels to 0.
				if (!m.Success || m.Groups.Count != 4)
				{
					m_nR = m_nG = m_nB = 0;
					return;
				}
				m_nR = int.Parse(m.Groups[1].Value);
				m_nG = int.Parse(m.Groups[2].Value);
				m_nB = int.Parse(m.Groups[3].Value);
			}
		}

		public String HexColorValue
		{
			get
			{
				// Two upper-case hex digits per channel: R 255, G 128, B 0 gives "#FF8000".
				return $"#{m_nR.ToString("X2")}{m_nG.ToString("X2")}{m_nB.ToString("X2")}";
			}
		}

		int m_nR;
		public String RValue { get { return m_nR.ToString(); } set { SetColorValue(ref m_nR, value); } }
		int m_nG;
		public String GValue { get { return m_nG.ToString(); } set { SetColorValue(ref m_nG, value); } }
		int m_nB;
		public String BValue { get { return m_nB.ToString(); } set { SetColorValue(ref m_nB, value); } }

		/// <summary>
		/// Parses the text, clamps it to 0 to 255 and rebuilds the comma string from all three
		/// channels: setting "300" on R with G 20 and B 30 stores "255,20,30".
		/// </summary>
		public void SetColorValue(ref int nCol, string value)
		{
			// int.Parse throws on non-numeric text, and the channel and the string are then left
			// unchanged.
			nCol = int.Parse(value);
			nCol = Math.Min(nCol, 255);
			nCol = Math.Max(nCol, 0);
			m_sValue = $"{m_nR},{m_nG},{m_nB}";
			// Only HexColorValue is announced, so bindings on the individual channels are not
			// notified by this setter.
			this.OnPropertyChanged(nameof(HexColorValue));
		}

		#endregion

		#region Constructors
		public ColorProcessValue()
			: base()
		{
			ColorValue = "0,0,0";
			m_nR = m_nG = m_nB = 0;
		}
		public ColorProcessValue(ColorProcessValue That)
			: base(That)
		{
			// The channels are rebuilt by parsing the source's string, not copied field by field.
			this.ColorValue = That.ColorValue;
		}
		#endregion

		public override ProcessValue Clone()
		{
			ColorProcessValue clone = new ColorProcessValue(this);
			return clone;
		}

		public override void Validate(Control control)
		{
			base.Validate(control);
		}

		public override object Value
		{
			get
			{
				return m_sValue;
			}
			set
			{
				try
				{
					// Convert.ToString turns null into an empty string, which fails the pattern
					// and resets every channel to 0.
					ColorValue = Convert.ToString(value);
				}
				catch (Exception e)
				{
					throw new Exception(String.Format("Error converting '{0}' to string", value), e);
				}
			}
		}

		public override bool Equals(object obj)
		{
			bool val = base.Equals(obj);
			if (obj is ColorProcessValue)
			{
				ColorProcessValue That = obj as ColorProcessValue;
				// Compares the stored strings, so "1,2,3" and "1, 2, 3" are unequal even though
				// they parse to the same channels.
				val &= this.ColorValue.Equals(That.ColorValue);
			}
			else
				val = false;
			return val;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
	#endregion
}
