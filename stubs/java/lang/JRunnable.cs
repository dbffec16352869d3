// Stand-in for the Java class library: java.lang.Runnable, written from the callers in src/
// (BootForm implements it and hands itself to a JThread).
namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}
}
