// Stand-in: namespaces of the maker's libraries that the instrument's sources name in a using
// directive. A namespace exists only through a type.
namespace RaltaLia.Common
{
    /// <summary>The sources call nothing from this namespace.</summary>
    public static class Namespace
    {
    }
}

namespace RaltaLia.LVEmsCommon.Resources.Translation
{
    /// <summary>
    /// The captions of RaltaLia.LVDacEms.LVEmsCommon's Strings: inside the instrument's namespace,
    /// LVAnalogOutputSettings' `LVEmsCommon.` finds RaltaLia.LVEmsCommon (which LVAnalogOutputModule
    /// uses) before its own using alias.
    /// </summary>
    public class Strings : RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings
    {
        internal Strings()
        {
        }
    }
}
