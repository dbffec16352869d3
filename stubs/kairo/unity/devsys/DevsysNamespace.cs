// Stand-in for the maker's framework, written from its callers: kairo.unity.devsys.
// form.SubForm imports the namespace and uses nothing of it, so it only has to exist.
namespace kairo.unity.devsys
{
	internal static class DevsysNamespace
	{
	}
}
