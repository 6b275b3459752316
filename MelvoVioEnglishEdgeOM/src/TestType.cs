/*
 * Chooses which question files a Test opens. Synonym is 0.
 */
namespace MelvoVio.EnglishEdge.OM {
	public enum TestType {
		Synonym = 0,
		Antonym,
	}
}
