								
namespace Belbedor.API
{
	/// <summary>
	/// Provides data for the PropertyChanging event.
	/// </summary>
	public class PropertyChangingEventArgs : System.ComponentModel.PropertyChangingEventArgs
	{
		/// <summary>
		/// Carries the old and new values alongside the property name so handlers can compare them
		/// before the change applies.
		/// </summary>
		public PropertyChangingEventArgs(string propertyName, object oldValue, object newValue) : base(propertyName)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
		
		/// <summary>
		/// Property`s old value.
		/// </summary>
		public object OldValue{ get; protected set; }
		/// <summary>
		/// Property`s new value.
		/// </summary>
		public object NewValue{ get; protected set; }
	}
}
