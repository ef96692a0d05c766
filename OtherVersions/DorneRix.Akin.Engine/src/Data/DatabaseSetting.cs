/*
 * Represents one stored setting as a key and secondary key, a value with an alias, and active and
 * primary flags.
 */
#region Imports

using System;

#endregion Imports

namespace DorneRix.Ralvotro.Engine.Data
{
	#region Class DatabaseSetting

	public class DatabaseSetting
	{
		#region Construction

		public DatabaseSetting()
		{
		}

		/// <summary>
		/// Assigns all six properties; null arguments are stored as given and replace the
		/// empty-string defaults.
		/// </summary>
		public DatabaseSetting(String setKey, String setSecondaryKey, String setValue,
			String setValueAlias, Boolean setIsActive, Boolean setIsPrimary)
		{
			Key = setKey;
			SecondaryKey = setSecondaryKey;
			Value = setValue;
			ValueAlias = setValueAlias;
			IsActive = setIsActive;
			IsPrimary = setIsPrimary;
		}

		#endregion Construction

		#region Public Properties

		public String Key
		{
			get { return key; }
			set { key = value; }
		}

		public String SecondaryKey
		{
			get { return secondaryKey; }
			set { secondaryKey = value; }
		}

		public String Value
		{
			// Here the bare name means the field, since a getter has no value parameter; the
			// setter needs this.value to tell the field from its parameter.
			get { return value; }
			set { this.value = value; }
		}

		public String ValueAlias
		{
			get { return valueAlias; }
			set { valueAlias = value; }
		}

		public Boolean IsActive { get; set; }

		public Boolean IsPrimary { get; set; }

		#endregion Public Properties

		#region Private Fields

		/// <summary>
		/// The four strings start empty, so the parameterless constructor yields empty strings
		/// rather than null.
		/// </summary>
		private String key = String.Empty;
		private String secondaryKey = String.Empty;
		private String value = String.Empty;
		private String valueAlias = String.Empty;

		#endregion Private Fields
	}

	#endregion Class DatabaseSetting
}
