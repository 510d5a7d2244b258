// Stand-in for EZData's Property and Property<T> (the binding library is not available here): a value
// that raises OnChange when it is set to something different.
using System.Collections.Generic;

namespace EZData
{
	public abstract class Property
	{
		public event NotifyPropertyChanged OnChange;

		protected void NotifyChange()
		{
			if (OnChange != null)
				OnChange();
		}
	}

	public class Property<T> : Property
	{
		T _value;

		public T GetValue()
		{
			return _value;
		}

		public void SetValue(T value)
		{
			if (EqualityComparer<T>.Default.Equals(_value, value))
				return;
			_value = value;
			NotifyChange();
		}
	}
}
