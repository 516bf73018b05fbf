// Stand-in for uxLib's Facebook module (namespace uxLib.Facebook): only its settings class is used.
namespace uxLib.Facebook
{
    public class uxFacebookSettings
    {
    }
}
