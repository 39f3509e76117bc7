using System.Resources;

namespace OLB_Workflow.WPF.Properties
{
    /// <summary>
    /// The texts of Resource.resx by name.
    /// </summary>
    internal static class Resource
    {
        private static readonly ResourceManager _resourceManager =
            new ResourceManager("OLB_Workflow.WPF.Properties.Resource", typeof(Resource).Assembly);

        internal static string StrOLBRHViewWindowTitle
        {
            get { return _resourceManager.GetString("StrOLBRHViewWindowTitle"); }
        }

        internal static string StrOLBExpLogFoundInformation
        {
            get { return _resourceManager.GetString("StrOLBExpLogFoundInformation"); }
        }

        internal static string StrServiceProvidedBy
        {
            get { return _resourceManager.GetString("StrServiceProvidedBy"); }
        }

        internal static string StrHttpsOfxProdFilistIntuitComImages
        {
            get { return _resourceManager.GetString("StrHttpsOfxProdFilistIntuitComImages"); }
        }
    }
}
