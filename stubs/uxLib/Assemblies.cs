// Stand-in for uxLib's assembly classes (namespace uxLib.Assemblies): the base of the project's
// uxAssembly settings object and the per-platform assembly types.
namespace uxLib.Assemblies
{
    public abstract class uxAssemblyBase
    {
        /// <summary>The running assembly; the project's start sets it to its uxAssembly.</summary>
        public static uxAssemblyBase Instance { get; set; }

        /// <summary>The app package id.</summary>
        public string BundleId
        {
            get { return "com.example.game"; }
        }
    }

    public class uxIosAssembly : uxAssemblyBase
    {
    }

    public class uxAndroidAssembly : uxAssemblyBase
    {
    }

    public class uxGooglePlayAssembly : uxAssemblyBase
    {
    }

    public class uxAmazonAssembly : uxAssemblyBase
    {
    }

    public class uxUwpAssembly : uxAssemblyBase
    {
    }
}
