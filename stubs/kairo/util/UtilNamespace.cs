// Stand-in for the maker's framework, written from its callers: kairo.util.
// system.form.ConnectForm imports the namespace and uses nothing of it, so it only has to exist.
namespace kairo.util
{
	internal static class UtilNamespace
	{
	}
}
