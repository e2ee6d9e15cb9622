/*
 * Defines a configuration section holding one boolean, enable-compression, stored in the base
 * property collection.
 */
using System.Configuration;

namespace Syvevia.Web.Configuration {
    public sealed class DataServiceSection : ConfigurationSection {
		/// <summary>
		/// An absent attribute reads as false.
		/// </summary>
		[ConfigurationProperty("enable-compression", DefaultValue = false)]
		public bool EnableCompression {
			get { return (bool) base["enable-compression"]; }
			set { base["enable-compression"] = value; }
		}
    }
}
