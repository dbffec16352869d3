/*
 * Holds an id and flag bits; Check reports any overlap.
 */
using java.lang;
namespace game {
	public class BaseData {
		public int id_;
		public int flag_;
		public BaseData() {
			// do nothing
		}
		public bool Check(int bit) {
			return (flag_ & bit) != 0;
		}
	}
}
