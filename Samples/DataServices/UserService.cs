/*
 * A data service whose one method builds a greeting from a User, declared as its input type.
 */
using System.Web;
using Syvevia.Attributes;
using Syvevia.Components;
using Syvevia.Entities;

namespace Syvevia.DataServices
{
	public sealed class UserService : DataService, IHttpHandler
	{
		[DataServiceMethod( InputType = typeof(User) )]
		public string SayHi( User user )
		{ return "Hi " + user.Name + "! Thanks for trying my components"; }
	}
}
