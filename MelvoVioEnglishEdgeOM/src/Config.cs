/*
 * An empty class with only a default constructor, holding no settings.
 */
namespace MelvoVio.EnglishEdge.OM {
	public class Config {
		public Config() {
		}
	}
}
