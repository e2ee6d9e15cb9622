/*
 * An ASP.NET page with an empty load handler, so it adds no server-side logic.
 */
using System;
using System.Web.UI;
using Syvevia.DataServices;

namespace Syvevia
{
	public class DataServiceSample : Page
	{
		 protected global::Syvevia.Controls.ClientResourceControl ClientResourceControl;

		 protected void Page_Load( object sender, EventArgs e )
		{}
	}
}
