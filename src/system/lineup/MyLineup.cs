/*
 * Lazily creates one MyLineup in the base class's instance_ slot; Start runs the base Start with
 * 1.
 */
using bririlin.unity.system.lineup.ui;
using form;
using kairo.unity.ui;

namespace system.lineup
{
public class MyLineup : LineupManager
{
	internal MyLineup() {  }

	public static new MyLineup GetInstance() {
		if( MyLineup.instance_==null ) {
			MyLineup.instance_ = new MyLineup();
		}
		return (MyLineup)MyLineup.instance_;
	}

	public void Start() {
		base.Start(1);
	}
}
}
