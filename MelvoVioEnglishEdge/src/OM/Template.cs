/*
 * Declares an empty Template class with only a parameterless constructor.
 */
namespace MelvoVio.EnglishEdge.OM
{
	public class Template
	{
		public Template()
		{
		}

	}
}
