// Stand-in for HOTween (Holoville.HOTween, .Plugins) and ResolutionUtility (outside libraries): src/ only names the namespaces in using lines, so each holds one empty type.
namespace Holoville.HOTween
{
	internal class NamespaceOnly { }
}

namespace Holoville.HOTween.Plugins
{
	internal class NamespaceOnly { }
}

namespace ResolutionUtility
{
	internal class NamespaceOnly { }
}
