using System;
using System.Collections.Specialized;
using Syvevia.Interfaces;

namespace Syvevia.Entities
{
	/// <summary>
	/// Represents a Data Service Parameter for use on <seealso cref="Syvevia.DataServices.UserService"/>.
	/// </summary>
	public sealed class User : IParameter
	{
		private string _name;

		/// <remarks />
		public User() {}

		/// <summary> The Name of the user </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		#region | IParameter |
		/// <summary>
		/// Returns the same key whatever the method name or inputs are.
		/// </summary>
		public string GetCacheKey( string fullMethodName, NameValueCollection inputs )
		{
			return "";
		}
		#endregion
		#region | ICloneable |
		/// <summary>
		/// Copies the field directly; strings are immutable, so sharing the reference is enough.
		/// </summary>
		public object Clone()
		{
			var user = new User
			{
				_name = _name
			};

			return user;
		}
		#endregion
	}
}
