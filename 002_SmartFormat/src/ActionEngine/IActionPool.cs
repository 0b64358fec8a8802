/*
 * Takes an ActionBase instance back through a single Pool method.
 */
namespace ActionEngine {
	public interface IActionPool {
		void Pool(ActionBase action);
	}
}
