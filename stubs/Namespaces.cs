// Stand-in for namespaces of outside libraries that src/ names only in using lines.
namespace SolvaRia
{
}

namespace System.Ext.Collections.Pool
{
}

namespace Core.Utils
{
}

namespace Assets.UnityCode.Config_Scripts.Segment_Configs
{
}
