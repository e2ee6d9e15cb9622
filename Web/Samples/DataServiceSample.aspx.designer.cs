namespace Syvevia.Web.Samples
{
    public partial class DataServiceSample
    {
        protected global::Syvevia.Web.UI.ClientResourceControl ClientResourceControl;
    }
}
