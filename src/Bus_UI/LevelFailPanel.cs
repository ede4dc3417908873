/*
 * Level fail screen that uses only the shared Panel show and hide behaviour.
 */
namespace Bus_UI {

	public class LevelFailPanel : Panel {

	}
}
