/*
 * Base for library configuration entries that serialize themselves as an XML "Library" element.
 * Subclasses supply the description, type name, schema and XML read and write logic. The base
 * keeps the alias, raises AliasChanging before replacing it, and counts a configuration as valid
 * only when the alias is set.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Belbedor.API.Configuration
{
	[XmlRoot(ElementName = "Library")]
	public abstract class LibraryConfigurationBase : IXmlSerializable
	{
		#region Private members
		private String _alias = String.Empty;
		#endregion

		#region Constructors
		protected LibraryConfigurationBase()
		{
		}
		#endregion

		/// <summary>
		/// Gets the alias.
		/// </summary>
		/// <value>The alias.</value>
		[XmlAttribute(AttributeName = "Alias")]
		public String Alias
		{
			get { return _alias; }
			set
			{
				// The event fires only for a real change and before the field is updated, so both
				// the old and new alias are in the arguments; assigning the same alias raises
				// nothing.
				if (_alias != value)
				{
					OnAliasChanging(new PropertyChangingEventArgs("Alias", _alias, value));
					_alias = value;
				}
			}
		}

		/// <summary>
		/// Abstract property containing a description of the repository type.
		/// </summary>
		/// <value>The description.</value>
		[XmlIgnore]
		public abstract String Description { get; }

		[XmlAttribute(AttributeName = "Type")] 
		public abstract String LibraryType { get; }

		/// <summary>
		/// Validates the specified configuration.
		/// </summary>
		public virtual Boolean Validate()
		{
			// Null and empty aliases both fail, while a whitespace-only alias passes. Overrides
			// that skip the base call lose this check.
			if (String.IsNullOrEmpty(Alias))
			{
				return false;
			}
			return true;
		}

		public abstract XmlSchema GetSchema();
		public abstract void ReadXml(XmlReader reader);
		public abstract void WriteXml(XmlWriter writer);

		#region Public events
		public event EventHandler<PropertyChangingEventArgs> AliasChanging;
		#endregion

		#region Protected methods
		protected virtual void OnAliasChanging(PropertyChangingEventArgs e)
		{
			if (AliasChanging != null)
			{
				AliasChanging(this, e);
			}
		}
		#endregion
	}
}
