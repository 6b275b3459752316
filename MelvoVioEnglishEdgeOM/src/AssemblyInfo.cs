namespace MelvoVio.EnglishEdge.OM
{
	using System.Resources;

	#region Assembly Attributes

	#endregion Assembly Attributes
}
